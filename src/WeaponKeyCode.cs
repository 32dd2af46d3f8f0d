/*
 * A single weapon key code; Fire is two, and zero is not named.
 */
using UnityEngine;

public enum WeaponKeyCode {

    Fire = 2,

}
