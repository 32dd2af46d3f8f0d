/*
 * Two sync kinds, Lerp at zero and Static at one.
 */
using UnityEngine;

namespace Mivalix.Network
{
    public enum SyncType
    {
        Lerp,
        Static
    }
}
