using UnityEngine;

public static class Vector3Extension
{
    /// <summary>
    /// The angle in degrees between two directions, positive when the second points above the
    /// first and negative when below.
    /// </summary>
    public static float Angle(Vector3 from, Vector3 to)
    {
        float angle = Vector3.Angle(from, to);
        return to.normalized.y >= from.normalized.y ? angle : -angle;
    }
}
