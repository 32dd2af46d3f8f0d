/*
 * Ten weapon states, Locked at zero through PreDraw at nine.
 */
using UnityEngine;

public enum WeaponState {

    Locked,
    Holstering,
    Holstered,
    Drawing,
    Drawn,
    Firing,
    BeforeReload,
    Reloading,
    Feeding,
    PreDraw,
}
