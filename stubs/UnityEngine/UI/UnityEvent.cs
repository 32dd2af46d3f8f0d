// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity's engine is not available
// here): runtime listeners only, which are not serialized, so a cloned event starts without them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        List<Delegate> calls;

        internal List<Delegate> Calls
        {
            get { return calls ?? (calls = new List<Delegate>()); }
        }

        internal void Add(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void Invoke()
        {
            // A listener may add or remove listeners: call the ones registered now.
            foreach (Delegate call in Calls.ToArray())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls.ToArray())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
