/*
 * Integer keys for per-player values, DeltaTime at zero through Ready at fourteen.
 */
using UnityEngine;

namespace Mivalix.Network
{
public enum PlayerProperty : int {

    DeltaTime,
    Busy,
    ID,
    Name,
    Kill,
    Death,
    Ping,
    Team,
    Era,
    Model,
    PlayerState,
    Weapon,
    WeaponState,
    Score,
    Ready,
};
}
