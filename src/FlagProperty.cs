/*
 * Integer keys for a flag's current and home coordinates and its carrier player id, zero to six.
 */
using UnityEngine;

 public enum FlagProperty : int {

    PositionX,
    PositionY,
    PositionZ,

    HomePositionX,
    HomePositionY,
    HomePositionZ,

    CarrierPlayerID,
}
