using UnityEngine;

/// <summary>
/// Kept across scenes by MenuManager. Nothing in the game asks it for anything, so it holds
/// nothing.
/// </summary>
public class NotificationManager : MonoBehaviour
{
}
