/*
 * Two sync states: Waiting, the default zero, and Synced.
 */
using UnityEngine;
using Mivalix.Maps;

namespace Mivalix.Network
{
    public enum SyncState
    {
        Waiting,
        Synced
    }
}
