/*
 * Tags a capsule with an owning team, Red by default, and entry and exit time zones, both StoneAge
 * by default.
 */
using UnityEngine;
using Mivalix;
using Mivalix.Maps;

public class TimeCapsule : MonoBehaviour
{
    public Team team = Team.Red;
    public TimeZone inZone = TimeZone.StoneAge;
    public TimeZone outZone = TimeZone.StoneAge;
}
