/*
 * Weapon switch request: None, Next, or Previous.
 */
using UnityEngine;

public enum WeaponSwitch {

    None,
    Next,
    Previous
}
