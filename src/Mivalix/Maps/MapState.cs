/*
 * Map synchronization progress: unsynchronized, synchronizing, then synchronized.
 */
using UnityEngine;
namespace Mivalix.Maps
{
    public enum MapState
    {
        UnSynchronized,
        Synchronizing,
        Synchronized
    }
}
