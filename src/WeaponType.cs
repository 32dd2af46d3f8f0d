/*
 * Three weapon kinds: Melee, Launcher and Rifle.
 */
using UnityEngine;

public enum WeaponType
{
    Melee,
    Launcher,
    Rifle
}
