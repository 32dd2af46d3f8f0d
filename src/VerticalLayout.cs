/*
 * Wraps a GUILayout vertical group in an IDisposable: a using block begins the group in the
 * constructor and ends it in Dispose.
 */
using UnityEngine;

public class VerticalLayout : System.IDisposable
{
    private int bottom;

    public VerticalLayout(params GUILayoutOption[] options)
    {
        GUILayout.BeginVertical(options);
    }

    public VerticalLayout(GUIStyle style, params GUILayoutOption[] options)
    {
        GUILayout.BeginVertical(style, options);
    }

    /// <summary>
    /// Adds top flexible spaces now and bottom ones in Dispose, so equal counts centre the content
    /// vertically. The other constructors leave bottom at 0.
    /// </summary>
    public VerticalLayout(int top, int bottom)
    {
        this.bottom = bottom;
        GUILayout.BeginVertical();

        for (int i = 0; i < top; i++)
        {
            GUILayout.FlexibleSpace();
        }
    }

    public void Dispose()
    {
        for (int i = 0; i < bottom; i++)
        {
            GUILayout.FlexibleSpace();
        }

        GUILayout.EndVertical();
    }
}
