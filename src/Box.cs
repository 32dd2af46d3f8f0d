/*
 * Axis-aligned box stored as its min and max corners; center and size are derived from those
 * corners, and each setter rewrites both corners while keeping the other quantity fixed.
 */
using UnityEngine;

public struct Box
{
    public Vector3 min;
    public Vector3 max;
    public Vector3 center
    {
        get
        {
            return (max + min) * 0.5f;
        }
        set
        {
            Vector3 s = size * 0.5f;
            min = value - s;
            max = value + s;
        }
    }
    public Vector3 size
    {
        get
        {
            return max - min;
        }
        set
        {
            Vector3 c = center;
            min = c - value * 0.5f;
            max = c + value * 0.5f;
        }
    }

    public static Box MinMax(Vector3 min, Vector3 max)
    {
        return new Box
        {
            min = min,
            max = max
        };
    }

    public static Box CenterSize(Vector3 center, Vector3 size)
    {
        return new Box()
        {
            center = center,
            size = size
        };
    }

    /// <summary>
    /// Translates the box: both corners move by v, so the size stays the same.
    /// </summary>
    public void Add(Vector3 v)
    {
        min += v;
        max += v;
    }
}
