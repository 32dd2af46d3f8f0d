/*
 * Three weapon slots: Primary zero, Secondary one, Melee two.
 */
using UnityEngine;

public enum WeaponSlot : int {

    Primary,
    Secondary,
    Melee,

}
