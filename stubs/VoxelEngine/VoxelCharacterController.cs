// Stand-in for the VoxelEngine asset's VoxelCharacterController (the asset is not available here): moves the character's box through the map's cells.
using UnityEngine;

// The box stands on transform.position: radius around it in x and z, height above it.
public class VoxelCharacterController : MonoBehaviour
{
    public float height = 1.8f;
    public float radius = 0.3f;

    private const float tolerance = 1e-4f;
    private Vector3 velocity;
    private bool grounded;

    // Axis by axis, each stopping at the first solid cell in the way; without a map, freely.
    public void Move(Vector3 motion)
    {
        Vector3 start = transform.position;
        Map map = Map.instance;
        if (map == null)
        {
            transform.position = start + motion;
            grounded = false;
        }
        else
        {
            transform.position += new Vector3(0f, MoveAxis(map, 1, motion.y), 0f);
            transform.position += new Vector3(MoveAxis(map, 0, motion.x), 0f, 0f);
            transform.position += new Vector3(0f, 0f, MoveAxis(map, 2, motion.z));
            Vector3 feet = transform.position;
            int below = Mathf.FloorToInt(feet.y - 0.01f);
            grounded = below < Mathf.FloorToInt(feet.y + tolerance) && AnySolid(map, 1, below, Min(feet), Max(feet));
        }
        velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
    }

    public bool IsGrounded()
    {
        return grounded;
    }

    public Vector3 GetVelocity()
    {
        return velocity;
    }

    // How far the box can go along axis (0 x, 1 y, 2 z), up to d.
    private float MoveAxis(Map map, int axis, float d)
    {
        if (d == 0f)
        {
            return 0f;
        }
        Vector3 feet = transform.position;
        Vector3 min = Min(feet), max = Max(feet);
        float from = d > 0f ? Get(max, axis) : Get(min, axis);
        float to = from + d;
        if (d > 0f)
        {
            for (int c = Mathf.CeilToInt(from - tolerance); c < to; c++)
            {
                if (AnySolid(map, axis, c, min, max))
                {
                    return Mathf.Max(0f, c - from);
                }
            }
        }
        else
        {
            for (int c = Mathf.FloorToInt(from + tolerance) - 1; c + 1 > to; c--)
            {
                if (AnySolid(map, axis, c, min, max))
                {
                    return Mathf.Min(0f, c + 1 - from);
                }
            }
        }
        return d;
    }

    // Any solid cell in the box's cross-section at cell index c along axis.
    private static bool AnySolid(Map map, int axis, int c, Vector3 min, Vector3 max)
    {
        int x0 = Mathf.FloorToInt(min.x + tolerance), x1 = Mathf.FloorToInt(max.x - tolerance);
        int y0 = Mathf.FloorToInt(min.y + tolerance), y1 = Mathf.FloorToInt(max.y - tolerance);
        int z0 = Mathf.FloorToInt(min.z + tolerance), z1 = Mathf.FloorToInt(max.z - tolerance);
        if (axis == 0)
        {
            x0 = x1 = c;
        }
        else if (axis == 1)
        {
            y0 = y1 = c;
        }
        else
        {
            z0 = z1 = c;
        }
        for (int x = x0; x <= x1; x++)
        {
            for (int y = y0; y <= y1; y++)
            {
                for (int z = z0; z <= z1; z++)
                {
                    if (map.GetBlock(x, y, z).IsSolid())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private Vector3 Min(Vector3 feet)
    {
        return new Vector3(feet.x - radius, feet.y, feet.z - radius);
    }

    private Vector3 Max(Vector3 feet)
    {
        return new Vector3(feet.x + radius, feet.y + height, feet.z + radius);
    }

    private static float Get(Vector3 v, int axis)
    {
        return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
    }
}
