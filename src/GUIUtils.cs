/*
 * Static immediate-mode GUI helpers. FillRect draws solid-colour rectangles by tinting one shared
 * white texture, GetStateObject is a typed wrapper for GUIUtility state objects, and Separate
 * splits a rectangle into a grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIUtils
{
    /// <summary>
    /// Created on first use and then reused; Unity's null check also recreates it if the texture
    /// was destroyed.
    /// </summary>
    private static Texture2D _whiteTexture;

    public static Texture2D whiteTexture
    {
        get
        {
            if (_whiteTexture == null)
            {
                _whiteTexture = new Texture2D(1, 1);
                _whiteTexture.SetPixel(0, 0, Color.white);
                _whiteTexture.Apply();
            }

            return _whiteTexture;
        }
    }

    /// <summary>
    /// Casts the per-control state object of type T kept for controlID.
    /// </summary>
    public static T GetStateObject<T>(int controlID)
    {
        return (T)GUIUtility.GetStateObject(typeof(T), controlID);
    }

    public static void FillRect(Rect rect, Color color)
    {
        // Draws only in the Repaint event, since other event passes draw nothing. GUI.color is
        // restored afterwards so later controls keep their own tint.
        if (Event.current.type == EventType.Repaint)
        {
            Color old = GUI.color;
            GUI.color = color;
            GUI.DrawTexture(rect, whiteTexture);
            GUI.color = old;
        }
    }

    public static Rect[] Separate(Rect mainRect, int xCount, int yCount)
    {
        // Cells are listed row by row. A 200×100 rect with xCount 2 and yCount 2 gives four 100×50
        // rects in the order top-left, top-right, bottom-left, bottom-right.
        float itemWidth = mainRect.width / xCount;
        float itemHeight = mainRect.height / yCount;
        var list = new List<Rect>();

        for (int i = 0; i < yCount; i++)
        {
            for (int j = 0; j < xCount; j++)
            {
                list.Add(new Rect(mainRect.x + itemWidth * j, mainRect.y + itemHeight * i, itemWidth, itemHeight));
            }
        }

        return list.ToArray();
    }
}
