/*
 * Seven message targets: all, others, master, buffered variants of all and others, and via-server
 * variants of all.
 */
using UnityEngine;

namespace Mivalix.Network
{
    public enum NetworkTarget {
        All,
        Others,
        Master,
        AllBuffered,
        OthersBuffered,
        AllViaServer,
        AllBufferedViaServer,
    }
}
