// Stand-in for the Heyzap ad network (there are no ads here): the settings that the start and the tests use, and
// the ad events reported to the display listeners on later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapStandIn
    {
        /// <summary>When set, every fetch fails ("fetch_failed").</summary>
        public static bool noAds;

        /// <summary>When set, rewarded videos end unwatched ("incentivized_result_incomplete").</summary>
        public static bool incompleteRewardedVideo;

        // Seconds of Time.realtimeSinceStartup that a shown ad stays up before "hide".
        const float ShownSeconds = 3f;

        internal sealed class Channel
        {
            internal Action<string, string> listener;
            internal readonly bool incentivized;
            internal readonly List<string> available = new List<string>();

            internal Channel(bool incentivized)
            {
                this.incentivized = incentivized;
                channels.Add(this);
            }

            internal void Fetch(string tag)
            {
                Report(this, noAds ? "fetch_failed" : "available", tag, 0f);
            }

            internal bool IsAvailable(string tag)
            {
                return available.Contains(tag);
            }

            // Shows the last fetched ad that is still available.
            internal void Show()
            {
                if (available.Count == 0)
                {
                    return;
                }
                string tag = available[available.Count - 1];
                available.RemoveAt(available.Count - 1);
                Report(this, "show", tag, 0f);
                if (incentivized)
                {
                    Report(this, incompleteRewardedVideo ? "incentivized_result_incomplete" : "incentivized_result_complete", tag, ShownSeconds);
                }
                Report(this, "hide", tag, ShownSeconds);
            }
        }

        sealed class AdEvent
        {
            internal Channel channel;
            internal string state;
            internal string tag;
            internal int frame;
            internal float due;
        }

        static readonly List<Channel> channels = new List<Channel>();
        static readonly List<AdEvent> pending = new List<AdEvent>();

        static HeyzapStandIn()
        {
            Engine.FrameStarted += OnFrame;
            Engine.Resetting += Reset;
        }

        // Clears the pending ads and the settings; the display listeners stay, as the game registers them once.
        static void Reset()
        {
            pending.Clear();
            foreach (Channel c in channels)
            {
                c.available.Clear();
            }
            noAds = false;
            incompleteRewardedVideo = false;
        }

        static void Report(Channel channel, string state, string tag, float delay)
        {
            pending.Add(new AdEvent { channel = channel, state = state, tag = tag, frame = Time.frameCount, due = Time.realtimeSinceStartup + delay });
        }

        static void OnFrame()
        {
            foreach (AdEvent e in pending.ToArray())
            {
                if (e.frame >= Time.frameCount || Time.realtimeSinceStartup + 1e-4f < e.due)
                {
                    continue;
                }
                pending.Remove(e);
                if (e.state == "available")
                {
                    e.channel.available.Add(e.tag);
                }
                if (e.channel.listener == null)
                {
                    continue;
                }
                try
                {
                    e.channel.listener(e.state, e.tag);
                }
                catch (Exception ex)
                {
                    Engine.errors.Add(ex);
                    Debug.LogException(ex);
                }
            }
        }
    }
}
