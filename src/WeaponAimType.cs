/*
 * Aim views: FirstPerson at zero and ThirdPerson at one.
 */
using UnityEngine;

public enum WeaponAimType : int {

    FirstPerson,
    ThirdPerson,

};
