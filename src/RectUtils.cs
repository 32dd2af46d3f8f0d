/*
 * Static Rect helpers for growing a rectangle around its centre, transforming it by a matrix and
 * scaling its corners.
 */
using UnityEngine;

public static class RectUtils
{
    public static Rect ResizeAroundCenter(Rect rect, int dx, int dy)
    {
        Vector2 center = rect.center;
        // The size change keeps the centre: a 100×50 rect with dx 10 and dy 4 becomes 110×54
        // around the same centre.
        rect.size += new Vector2(dx, dy);
        rect.center = center;
        return rect;
    }

    public static Rect Mul(Rect rect, Matrix4x4 matrix)
    {
        Vector3 pos = matrix.MultiplyPoint(rect.position);
        // Size is transformed as a vector, so translation leaves it unchanged.
        Vector3 scale = matrix.MultiplyVector(rect.size);
        return new Rect(pos.x, pos.y, scale.x, scale.y);
    }

    public static Rect Scale(Rect rect, Vector2 scale)
    {
        // Both corners are scaled, so the position scales too.
        rect.min = Vector2.Scale(rect.min, scale);
        rect.max = Vector2.Scale(rect.max, scale);
        return rect;
    }
}
