using Mivalix.Maps;
using UnityEngine;

/// <summary>
/// Lets the player place blocks once the map is synced (LevelManager enables it): Build, which a
/// HUD button calls, places one block of the chosen type in the empty cell before the block that
/// the player's camera looks at.
/// </summary>
public class RuntimeBuilder : MonoBehaviour
{
    /// <summary>
    /// The block to place, as a DataBlock id (the block table's index plus one).
    /// </summary>
    public byte blockID = 1;

    public BlockDirection direction = BlockDirection.FORWARD;

    public float distance = 8f;

    public void Build()
    {
        if (!enabled || Camera.main == null || Map.instance == null)
        {
            return;
        }

        Transform eye = Camera.main.transform;
        Vector3i hit, before;
        float hitDistance;
        if (MapRayIntersection.Raycast(Map.instance, new Ray(eye.position, eye.forward), distance, out hit, out before, out hitDistance))
        {
            MapManager.instance.PlaceBlock(before, new DataBlock(blockID, direction));
        }
    }
}
