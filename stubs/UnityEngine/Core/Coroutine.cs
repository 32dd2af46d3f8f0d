// Stand-in for Unity's coroutines and yield instructions (Unity's engine is not available here):
// a coroutine runs at once to its first yield, then resumes in later frames when its wait is over.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    // Something a coroutine can wait on until it is done (WWW, AsyncOperation).
    internal interface IAsyncWait
    {
        bool IsDone { get; }
    }

    public class AsyncOperation : YieldInstruction, IAsyncWait
    {
        internal string scene;

        public bool isDone
        {
            get { return scene != null && SceneManagement.SceneManager.GetActiveScene().name == scene; }
        }

        public float progress
        {
            // Progress is fixed at 0.9 until the target scene is the active one, and then it is 1.
            // In Unity, progress climbs from 0 as the load goes on and holds at 0.9 only while
            // activation waits.
            get { return isDone ? 1f : 0.9f; }
        }

        bool IAsyncWait.IsDone
        {
            get { return isDone; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        object waitingOn;
        float resumeAt;
        int lastStepFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Stop()
        {
            done = true;
        }

        internal bool Ready()
        {
            if (lastStepFrame == Time.frameCount)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.time >= resumeAt;
            }
            if (waitingOn is Coroutine)
            {
                return ((Coroutine)waitingOn).done;
            }
            if (waitingOn is IAsyncWait)
            {
                return ((IAsyncWait)waitingOn).IsDone;
            }
            return true;
        }

        internal void Step()
        {
            lastStepFrame = Time.frameCount;
            while (!done)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    more = false;
                }
                if (!more || done)
                {
                    done = true;
                    return;
                }
                waitingOn = routine.Current;
                if (waitingOn is WaitForSeconds)
                {
                    resumeAt = Time.time + ((WaitForSeconds)waitingOn).seconds;
                    return;
                }
                IEnumerator nested = waitingOn as IEnumerator;
                if (nested != null)
                {
                    Coroutine child = new Coroutine(owner, nested);
                    owner.coroutines.Add(child);
                    child.Step();
                    waitingOn = child;
                }
                Coroutine other = waitingOn as Coroutine;
                if (other == null || !other.done)
                {
                    return;
                }
            }
        }
    }
}
