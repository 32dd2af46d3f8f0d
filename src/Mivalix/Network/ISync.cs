/*
 * Contract for writing state to a NetworkStream and reading it back from one.
 */
using UnityEngine;

namespace Mivalix.Network
{
    public interface ISync
    {
        void OnStreamWrite(NetworkStream stream);

        void OnStreamRead(NetworkStream stream);
    }
}
