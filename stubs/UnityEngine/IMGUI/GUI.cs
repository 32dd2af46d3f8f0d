// Stand-in for UnityEngine.GUI, Event and EventType (Unity's engine is not available here):
// nothing is drawn; Begin/End scopes must pair up as Unity's layout requires, GUI.Button answers a
// MouseUp pass inside its rect, and the Repaint pass's draws are recorded in Engine.guiDraws.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseDrag = 3,
        ScrollWheel = 6,
        Repaint = 7
    }

    public sealed class Event
    {
        /// <summary>The event of the OnGUI pass being run; null outside one.</summary>
        public static Event current { get; internal set; }

        public EventType type { get; set; }

        public int button { get; set; }

        /// <summary>In GUI coordinates: from the top left corner of the screen, y down.</summary>
        public Vector2 mousePosition { get; set; }
    }

    public static class GUI
    {
        sealed class Scope
        {
            internal string kind;
            internal Rect? screenRect;
        }

        // The scopes open in the current pass, innermost last; groups and areas carry their
        // rect in screen coordinates, as they move and clip what is inside them.
        static readonly List<Scope> scopes = new List<Scope>();
        static Color colorValue = Color.white;
        static int depthValue;

        static GUI()
        {
            Engine.Resetting += () =>
            {
                scopes.Clear();
                Event.current = null;
            };
        }

        public static Color color
        {
            get
            {
                CheckOnGUI();
                return colorValue;
            }
            set
            {
                CheckOnGUI();
                colorValue = value;
            }
        }

        public static int depth
        {
            get
            {
                CheckOnGUI();
                return depthValue;
            }
            set
            {
                CheckOnGUI();
                depthValue = value;
            }
        }

        /// <summary>True in the MouseUp pass when the mouse is inside the button (and inside its open groups).</summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            CheckOnGUI();
            Record("Button " + position + " \"" + text + "\"");
            Event e = Event.current;
            if (e.type != EventType.MouseUp || e.button != 0)
            {
                return false;
            }
            Vector2 origin = Vector2.zero;
            foreach (Scope s in scopes.Where(s => s.screenRect.HasValue))
            {
                if (!s.screenRect.Value.Contains(e.mousePosition))
                {
                    return false;
                }
                origin = s.screenRect.Value.position;
            }
            return new Rect(position.position + origin, position.size).Contains(e.mousePosition);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            CheckOnGUI();
            if (image == null)
            {
                Debug.LogWarning("GUI.DrawTexture: no texture given, nothing drawn");
                return;
            }
            Record("DrawTexture " + position + " " + image.name + " " + colorValue);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
            CheckOnGUI();
            if (image == null)
            {
                Debug.LogWarning("GUI.DrawTextureWithTexCoords: no texture given, nothing drawn");
                return;
            }
            Record("DrawTextureWithTexCoords " + position + " " + image.name + " texCoords " + texCoords + " " + colorValue);
        }

        public static void BeginGroup(Rect position)
        {
            Push("Group", position, " " + position);
        }

        public static void EndGroup()
        {
            Pop("Group");
        }

        internal static void Push(string kind, Rect? rect, string detail)
        {
            CheckOnGUI();
            Rect? screenRect = null;
            if (rect.HasValue)
            {
                Scope outer = scopes.LastOrDefault(s => s.screenRect.HasValue);
                Vector2 origin = outer != null ? outer.screenRect.Value.position : Vector2.zero;
                screenRect = new Rect(rect.Value.position + origin, rect.Value.size);
            }
            scopes.Add(new Scope { kind = kind, screenRect = screenRect });
            Record("Begin" + kind + detail);
        }

        // A wrong End leaves the scopes as they are, so that the Ends still to come (from using
        // blocks unwinding) close their own Begins.
        internal static void Pop(string kind)
        {
            CheckOnGUI();
            if (scopes.Count == 0)
            {
                throw new InvalidOperationException("GUI layout error: End" + kind + " was called without a matching Begin" + kind + ".");
            }
            string open = scopes[scopes.Count - 1].kind;
            if (open != kind)
            {
                throw new InvalidOperationException("GUI layout error: End" + kind + " was called while Begin" + open + " is the innermost open scope; every End must close its own Begin.");
            }
            scopes.RemoveAt(scopes.Count - 1);
            Record("End" + kind);
        }

        /// <summary>Appends a line to Engine.guiDraws when the current pass is the Repaint pass.</summary>
        internal static void Record(string line)
        {
            if (Event.current != null && Event.current.type == EventType.Repaint)
            {
                Engine.guiDraws.Add(line);
            }
        }

        internal static void CheckOnGUI()
        {
            if (Event.current == null)
            {
                throw new ArgumentException("GUI drawing outside OnGUI: there is no current event");
            }
        }

        internal static void BeginPass(EventType type)
        {
            scopes.Clear();
            colorValue = Color.white;
            depthValue = 0;
            Vector3 mouse = Input.mousePosition;
            Event.current = new Event { type = type, button = 0, mousePosition = new Vector2(mouse.x, Screen.height - mouse.y) };
        }

        /// <summary>Ends an OnGUI pass; throws when a Begin was left without its End.</summary>
        internal static void EndPass()
        {
            Event.current = null;
            if (scopes.Count == 0)
            {
                return;
            }
            string open = string.Join(", ", scopes.Select(s => "Begin" + s.kind).ToArray());
            scopes.Clear();
            throw new InvalidOperationException("GUI layout error: OnGUI ended with " + open + " still open; more clips or layout groups were pushed than popped, so pair every Begin with its End.");
        }
    }
}
