/*
 * Integer key for a siege weapon's controlling player, its only value.
 */
using UnityEngine;

public enum SiegeWeaponProperty : int {

    ControllingPlayer

}
