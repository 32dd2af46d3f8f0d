/*
 * Match phases numbered one to three, so a default zero value is not a named state.
 */
using UnityEngine;
using Mivalix.Maps;

namespace Mivalix.Network
{
    public enum GameState
    {
        Start = 1,
        Running = 2,
        End = 3
    }
}
