// Stand-in for the VoxelEngine asset's light (the asset is not available here): the sun's reach per column and the light of a cell worked out from it.
using UnityEngine;

public class SunLightmap
{
    public static SunLightmap instance;

    private readonly int sizeX, sizeZ;
    // Per column, the lowest y that the sun reaches: one above its highest opaque cell.
    private readonly int[] heights;

    internal SunLightmap(int sizeX, int sizeZ)
    {
        this.sizeX = sizeX;
        this.sizeZ = sizeZ;
        heights = new int[sizeX * sizeZ];
    }

    // Outside the map the sun reaches everything.
    internal int GetSunHeight(int x, int z)
    {
        if (x < 0 || z < 0 || x >= sizeX || z >= sizeZ)
        {
            return int.MinValue;
        }
        return heights[z * sizeX + x];
    }

    internal void SetSunHeight(int x, int z, int height)
    {
        if (x >= 0 && z >= 0 && x < sizeX && z < sizeZ)
        {
            heights[z * sizeX + x] = height;
        }
    }
}

public static class MapLightComputer
{
    // The columns of chunk, or of the whole map when chunk is null.
    public static void ComputeSunLight(Chunk chunk, SunLightmap lightmap, Map map)
    {
        if (lightmap == null || map == null)
        {
            return;
        }
        int startX = chunk == null ? 0 : chunk.position.x * Chunk.SIZE;
        int startZ = chunk == null ? 0 : chunk.position.z * Chunk.SIZE;
        int endX = chunk == null ? map.sizeX : startX + Chunk.SIZE;
        int endZ = chunk == null ? map.sizeZ : startZ + Chunk.SIZE;
        for (int x = startX; x < endX; x++)
        {
            for (int z = startZ; z < endZ; z++)
            {
                ComputeColumn(x, z, lightmap, map);
            }
        }
    }

    // Empty and see-through cells (water, leaves) let the sun down.
    internal static void ComputeColumn(int x, int z, SunLightmap lightmap, Map map)
    {
        int y = map.sizeY - 1;
        while (y >= 0 && map.GetBlock(x, y, z).IsAlpha())
        {
            y--;
        }
        lightmap.SetSunHeight(x, z, y + 1);
    }
}

public static class LightComputerUtils
{
    public const int MAX_LIGHT = 15;

    private static readonly Vector3i[] neighbours =
    {
        new Vector3i(1, 0, 0), new Vector3i(-1, 0, 0), new Vector3i(0, 1, 0),
        new Vector3i(0, -1, 0), new Vector3i(0, 0, 1), new Vector3i(0, 0, -1)
    };

    // Full light where the sun reaches; beside a sunlit cell, full light less this cell's light step; at least the cell's glow.
    public static int ComputeLight(Vector3i pos, SunLightmap lightmap, Map map)
    {
        if (map == null || lightmap == null)
        {
            return MAX_LIGHT;
        }
        DataBlock block = map.GetBlock(pos);
        int light = Mathf.Max(block.GetGlow(), SunLight(pos, lightmap));
        foreach (Vector3i n in neighbours)
        {
            light = Mathf.Max(light, SunLight(new Vector3i(pos.x + n.x, pos.y + n.y, pos.z + n.z), lightmap) - block.GetLightStep());
        }
        return Mathf.Clamp(light, 0, MAX_LIGHT);
    }

    private static int SunLight(Vector3i pos, SunLightmap lightmap)
    {
        return pos.y >= lightmap.GetSunHeight(pos.x, pos.z) ? MAX_LIGHT : 0;
    }
}
