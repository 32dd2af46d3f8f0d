/*
 * Adds GetActive to GameObject, which is true only when the object is active in the hierarchy,
 * parents included.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target)
    {
        return target.activeInHierarchy;
    }
}
