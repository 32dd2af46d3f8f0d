// PLACEHOLDER (to be replaced by the IMGUI stand-in)
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7, ScrollWheel = 6 }
    public static class GUI
    {
        internal static void BeginPass(EventType type) { }
        internal static void EndPass() { }
    }
}
