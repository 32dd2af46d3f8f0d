// Stand-in for UnityEngine.GUIUtility (Unity's engine is not available here): state objects kept
// per type and control id until the world is reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUIUtility
    {
        static readonly Dictionary<KeyValuePair<Type, int>, object> stateObjects = new Dictionary<KeyValuePair<Type, int>, object>();

        static GUIUtility()
        {
            Engine.Resetting += stateObjects.Clear;
        }

        public static object GetStateObject(Type t, int controlID)
        {
            KeyValuePair<Type, int> key = new KeyValuePair<Type, int>(t, controlID);
            object state;
            if (!stateObjects.TryGetValue(key, out state))
            {
                state = Activator.CreateInstance(t);
                stateObjects[key] = state;
            }
            return state;
        }
    }
}
