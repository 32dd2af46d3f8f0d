using UnityEngine;

/// <summary>
/// Abstract class that all screens must inherit.
/// </summary>
public abstract class GUIScreen : MonoBehaviour
{
    /// <summary>
    /// Disables all other screens and enables the screen specified
    /// </summary>
    public void SetScreen<T>()
    {
        foreach (GUIScreen screen in GetComponents<GUIScreen>())
        {
            // Only components of type T stay enabled. If none match, every screen ends up
            // disabled.
            screen.enabled = (screen is T);
        }
    }
}
