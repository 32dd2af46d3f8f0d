/*
 * Wraps Unity IMGUI calls in two kinds of helpers. The extension methods test an Event's type and,
 * in the overloads that take one, its mouse button. The IDisposable scopes open a GUI or GUILayout
 * area, group, scroll view or horizontal row in their constructor and close it in Dispose, so a
 * using block keeps each Begin paired with its End even when the block exits early.
 */
using UnityEngine;

//fancy unity3d extension methods for gui events

public static class EventExtensions
{
    public static bool IsMouseDown ( this Event evt )
    {
        return evt.type == EventType.MouseDown;
    }
    public static bool IsMouseDown ( this Event evt, int button )
    {
        return evt.type == EventType.MouseDown && evt.button == button;
    }

    public static bool IsMouseDrag ( this Event evt )
    {
        return evt.type == EventType.MouseDrag;
    }
    public static bool IsMouseDrag ( this Event evt, int button )
    {
        return evt.type == EventType.MouseDrag && evt.button == button;
    }

    public static bool IsMouseUp ( this Event evt )
    {
        return evt.type == EventType.MouseUp;
    }
    public static bool IsMouseUp ( this Event evt, int button )
    {
        return evt.type == EventType.MouseUp && evt.button == button;
    }

    public static bool IsScrollWheel ( this Event evt )
    {
        return evt.type == EventType.ScrollWheel;
    }
}

//groups

public class AreaLayout : System.IDisposable
{
    public AreaLayout ( Rect rect )
    {
        GUILayout.BeginArea ( rect );
    }

    public void Dispose ()
    {
        GUILayout.EndArea ();
    }
}

public class Group : System.IDisposable
{
    public Group ( Rect rect )
    {
        GUI.BeginGroup ( rect );
    }

    public void Dispose ()
    {
        GUI.EndGroup ();
    }
}

public class ScrollView : System.IDisposable
{

    public ScrollView ( ref Vector2 position )
    {
        // The offset is passed by ref so the caller's field receives the position that
        // BeginScrollView returns after this frame's scrolling.
        position = GUILayout.BeginScrollView ( position );
    }

    public void Dispose ()
    {
        GUILayout.EndScrollView ();
    }
}

public class HorizontalLayout : System.IDisposable
{
    /// <summary>
    /// Stays 0 for the other two constructors, so Dispose adds no trailing space for them.
    /// </summary>
    int right;

    public HorizontalLayout ( params GUILayoutOption [] options )
    {
        GUILayout.BeginHorizontal( options );
    }

    public HorizontalLayout ( GUIStyle style, params GUILayoutOption [] options )
    {
        GUILayout.BeginHorizontal ( style, options );
    }

    /// <summary>
    /// Pads the row with flexible spaces, left count before the contents and right count after. For
    /// example (1,1) centres the row and (1,0) right-aligns it, while zero or negative counts add
    /// nothing.
    /// </summary>
    public HorizontalLayout ( int left, int right )
    {
        this.right = right;
        GUILayout.BeginHorizontal ();
        for ( int i = 0; i < left; i++ ) GUILayout.FlexibleSpace ();
    }

    public void Dispose ()
    {
        for ( int i = 0; i < right; i++ ) GUILayout.FlexibleSpace ();
        GUILayout.EndHorizontal ();
    }
}
