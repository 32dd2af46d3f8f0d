// Stand-in for UnityEngine.GUILayout, GUILayoutOption and GUIStyle (Unity's engine is not
// available here): no layout is computed; the scopes are paired and recorded through GUI.
using System;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
    }

    [Serializable]
    public class GUIStyle
    {
    }

    public static class GUILayout
    {
        /// <summary>An area moves and clips what is inside it, as a group does.</summary>
        public static void BeginArea(Rect screenRect)
        {
            GUI.Push("Area", screenRect, " " + screenRect);
        }

        public static void EndArea()
        {
            GUI.Pop("Area");
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition)
        {
            GUI.Push("ScrollView", null, " " + scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            GUI.Pop("ScrollView");
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
            GUI.Push("Horizontal", null, string.Empty);
        }

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Push("Horizontal", null, string.Empty);
        }

        public static void EndHorizontal()
        {
            GUI.Pop("Horizontal");
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
            GUI.Push("Vertical", null, string.Empty);
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Push("Vertical", null, string.Empty);
        }

        public static void EndVertical()
        {
            GUI.Pop("Vertical");
        }

        public static void FlexibleSpace()
        {
            GUI.CheckOnGUI();
            GUI.Record("FlexibleSpace");
        }
    }
}
