// Stand-in for UnityEngine.LayerMask (Unity's engine is not available here): the members the game calls, with Unity's semantics.
using System;

namespace UnityEngine
{
    // A bit mask of layers: bit n set means layer n is included.
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
