// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip, PlayMode and QueueMode (Unity's
// engine is not available here): legacy clips by name that only keep which of them play, no clip time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds the clip lasts; settable so that the start can give a placeholder clip its length.</summary>
        public float length { get; set; }
    }

    [Serializable]
    public sealed class AnimationState
    {
        [SerializeField]
        string nameValue;
        [SerializeField]
        int layerValue;
        [SerializeField]
        float weightValue = 1f;
        [SerializeField]
        float speedValue = 1f;
        [SerializeField]
        internal bool playing;
        [SerializeField]
        internal bool queued;
        [SerializeField]
        internal PlayMode queuedMode;
        [SerializeField]
        internal int queueTicket;

        internal AnimationState(string name)
        {
            nameValue = name;
        }

        public string name
        {
            get { return nameValue; }
            set { nameValue = value; }
        }

        public int layer
        {
            get { return layerValue; }
            set { layerValue = value; }
        }

        public float weight
        {
            get { return weightValue; }
            set { weightValue = value; }
        }

        public float speed
        {
            get { return speedValue; }
            set { speedValue = value; }
        }
    }

    // A queued clip (CompleteOthers) starts as soon as no other clip of its layer plays (with
    // PlayMode.StopAll: no other clip at all), checked at once and after every call that stops clips.
    public sealed class Animation : Behaviour
    {
        [SerializeField]
        List<AnimationState> states = new List<AnimationState>();
        [SerializeField]
        int nextTicket;

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            // The clip argument is ignored in this stub, so the new state has no clip and no
            // length; Unity's AddClip keeps the given clip in the new state.
            states.Add(new AnimationState(newName));
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.playing;
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return false;
            }
            StartState(state, mode);
            return true;
        }

        public void CrossFade(string animation, float fadeLength, PlayMode mode = PlayMode.StopSameLayer)
        {
            // fadeLength is ignored here: the clip starts and the others stop at once, where Unity
            // blends their weights over fadeLength seconds.
            Play(animation, mode);
        }

        /// <summary>
        /// This stub queues and returns the named state itself, and it does nothing when that state
        /// already plays; Unity returns a new queued copy of the state, so a clip that is playing
        /// can be queued again.
        /// </summary>
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return null;
            }
            if (queue == QueueMode.PlayNow)
            {
                StartState(state, mode);
            }
            else if (!state.playing)
            {
                state.queued = true;
                state.queuedMode = mode;
                state.queueTicket = nextTicket++;
                StartQueued();
            }
            return state;
        }

        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.playing = false;
                s.queued = false;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.playing = false;
                state.queued = false;
                StartQueued();
            }
        }

        AnimationState Find(string name)
        {
            AnimationState state = this[name];
            if (state == null)
            {
                Debug.LogWarning("Animation: no clip '" + name + "' on '" + gameObject.name + "'");
            }
            return state;
        }

        void StartState(AnimationState state, PlayMode mode)
        {
            foreach (AnimationState s in states)
            {
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer))
                {
                    s.playing = false;
                }
            }
            state.playing = true;
            state.queued = false;
            StartQueued();
        }

        void StartQueued()
        {
            List<AnimationState> waiting = states.FindAll(s => s.queued);
            waiting.Sort((a, b) => a.queueTicket.CompareTo(b.queueTicket));
            foreach (AnimationState q in waiting)
            {
                if (!states.Exists(s => s != q && s.playing && (q.queuedMode == PlayMode.StopAll || s.layer == q.layer)))
                {
                    q.queued = false;
                    q.playing = true;
                }
            }
        }
    }
}
