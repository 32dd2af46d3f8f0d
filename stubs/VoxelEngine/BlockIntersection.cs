// Stand-in for the VoxelEngine asset's BlockIntersection (the asset is not available here): a ray against a cell's unit cube.
using UnityEngine;

public static class BlockIntersection
{
    // The distance along the ray where it meets the cube [pos, pos + 1], or -1 when it misses or the cell lets rays pass
    // (empty, fluid, permeable). distance, where the ray entered the cell, is not needed for a full cube.
    public static float BlockRayIntersection(DataBlock block, Vector3i pos, Ray ray, float distance)
    {
        if (block.IsEmpty() || block.IsFluid() || block.IsPermeable())
        {
            return -1f;
        }
        const float tolerance = 1e-4f;
        float[] origins = { ray.origin.x, ray.origin.y, ray.origin.z };
        float[] directions = { ray.direction.x, ray.direction.y, ray.direction.z };
        float[] mins = { pos.x, pos.y, pos.z };
        float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
        for (int axis = 0; axis < 3; axis++)
        {
            float origin = origins[axis], direction = directions[axis], min = mins[axis];
            if (direction == 0f)
            {
                if (origin < min - tolerance || origin > min + 1 + tolerance)
                {
                    return -1f;
                }
                continue;
            }
            float t1 = (min - origin) / direction, t2 = (min + 1 - origin) / direction;
            enter = Mathf.Max(enter, Mathf.Min(t1, t2));
            exit = Mathf.Min(exit, Mathf.Max(t1, t2));
        }
        if (exit < 0f || enter > exit + tolerance)
        {
            return -1f;
        }
        // A ray starting on or in the cube hits at once; 0 would read as no hit.
        return Mathf.Max(enter, Mathf.Epsilon);
    }
}
