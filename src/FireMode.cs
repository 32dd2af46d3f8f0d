/*
 * Four firing modes: semi-automatic, double and triple bursts, and automatic.
 */
using UnityEngine;

public enum FireMode {
    SemiAuto,
    BurstDouble,
    BurstTriple,
    Auto
}
