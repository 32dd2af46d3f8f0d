// Stand-in for UnityEngine.Input (Unity's engine is not available here): keys, axes, mouse and
// touches are set from outside by the start; a key is "down" or "up" only in the frame it changed.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps, per key or mouse button, its held state and the frame of its last change; Set stamps
    /// the frame after the current one, so the Down and Up queries are true only in that next
    /// frame.
    /// </summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Per key or mouse button: whether it is held, and the frame of its last change.
        static readonly Dictionary<string, bool> held = new Dictionary<string, bool>();
        static readonly Dictionary<string, int> changedFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool touchSupported { get; set; }

        public static Touch[] touches { get; set; } = new Touch[0];

        public static string[] joystickNames { get; set; } = new string[0];

        public static string[] GetJoystickNames()
        {
            return joystickNames;
        }

        /// <summary>Presses or releases a key (by Unity's key name) from the next frame on.</summary>
        public static void SetKey(string name, bool down)
        {
            Set(name.ToLowerInvariant(), down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Set("mouse " + button, down);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }

        static void Set(string name, bool down)
        {
            if (Is(name) != down)
            {
                held[name] = down;
                changedFrame[name] = Time.frameCount + 1;
            }
        }

        static bool Is(string name)
        {
            bool down;
            return held.TryGetValue(name, out down) && down;
        }

        static bool ChangedNow(string name)
        {
            int frame;
            return changedFrame.TryGetValue(name, out frame) && frame == Time.frameCount;
        }

        public static bool GetKey(string name)
        {
            return Is(name.ToLowerInvariant());
        }

        public static bool GetKeyDown(string name)
        {
            return GetKey(name) && ChangedNow(name.ToLowerInvariant());
        }

        public static bool GetKeyUp(string name)
        {
            return !GetKey(name) && ChangedNow(name.ToLowerInvariant());
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis name that has no value and no key fallback gives 0 here, where Unity throws
            // an ArgumentException; keys also set the axis at once, without Unity's smoothing.
            if (axes.TryGetValue(axisName, out value) && value != 0f)
            {
                return value;
            }
            // Unity's default input manager: WASD and the arrow keys drive Horizontal and Vertical.
            switch (axisName)
            {
                case "Horizontal":
                    return Held("d", "right") - Held("a", "left");
                case "Vertical":
                    return Held("w", "up") - Held("s", "down");
            }
            return 0f;
        }

        static float Held(string key, string arrow)
        {
            return Is(key) || Is(arrow) ? 1f : 0f;
        }

        public static bool GetMouseButton(int button)
        {
            return Is("mouse " + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Is("mouse " + button) && ChangedNow("mouse " + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !Is("mouse " + button) && ChangedNow("mouse " + button);
        }

        internal static void Reset()
        {
            held.Clear();
            changedFrame.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
            touchSupported = false;
            touches = new Touch[0];
            joystickNames = new string[0];
        }
    }
}
