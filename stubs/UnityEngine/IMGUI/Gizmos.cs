// Stand-in for UnityEngine.Gizmos (Unity's engine is not available here): nothing is drawn; each
// draw is recorded in Engine.guiDraws, unless it comes in an OnGUI pass other than Repaint.
namespace UnityEngine
{
    public static class Gizmos
    {
        static Gizmos()
        {
            Engine.Resetting += () => color = Color.white;
        }

        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            Record("DrawCube " + center + " size " + size);
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
            Record("DrawSphere " + center + " radius " + radius.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
            Record("DrawWireCube " + center + " size " + size);
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
            Record("DrawWireSphere " + center + " radius " + radius.ToString("F2", System.Globalization.CultureInfo.InvariantCulture));
        }

        static void Record(string line)
        {
            if (Event.current == null || Event.current.type == EventType.Repaint)
            {
                Engine.guiDraws.Add("Gizmos." + line + " " + color);
            }
        }
    }
}
