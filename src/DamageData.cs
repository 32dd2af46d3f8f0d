/*
 * Carries one hit's damage amount, push force, impact position, direction and the giver's integer
 * id.
 */
using UnityEngine;

public struct DamageData
{
    public float damage;
    public float force;
    public Vector3 position;
    public Vector3 direction;
    public int damageGiverID;
}
