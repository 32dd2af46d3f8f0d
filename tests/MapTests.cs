using System.Linq;
using SevenZip.Compression.LZMA;
using UnityEngine;
using Xunit;

/// <summary>
/// The map's own code without a scene: LZMA and rays through the shipped STONE map_1.
/// </summary>
public class MapTests
{
    // 24 x 16 x 24: bedrock y0, stone y1, dirt y2, grass y3; water at y 2..3 in the pool at x, z 1..3;
    // leaves at y 6 around the tree at (22, 16).
    static Map LoadMap()
    {
        Engine.Reset();
        return MapLoader.Import(Resources.Load<TextAsset>("Maps/STONE/map_1").bytes);
    }

    static Ray Down(float x, float z)
    {
        return new Ray(new Vector3(x, 9.5f, z), Vector3.down);
    }

    [Fact]
    public void LzmaRoundTripGivesTheBytesBack()
    {
        System.Random random = new System.Random(3);
        foreach (int length in new[] { 0, 1, 100, 70000 })
        {
            // Half random, half repeated, so both literals and matches get coded.
            byte[] data = new byte[length];
            random.NextBytes(data);
            for (int i = length / 2; i < length; i++)
            {
                data[i] = data[i % 7];
            }
            Assert.Equal(data, SevenZipHelper.Decompress(SevenZipHelper.Compress(data)));
        }
    }

    [Fact]
    public void RaycastGivesTheHitCellAndTheEmptyCellBeforeIt()
    {
        Map map = LoadMap();
        Vector3i pos, prevPos;
        float hitDistance;

        Assert.True(MapRayIntersection.Raycast(map, Down(10.5f, 10.5f), 20f, out pos, out prevPos, out hitDistance));
        Assert.Equal(new Vector3i(10, 3, 10), pos);
        Assert.Equal(new Vector3i(10, 4, 10), prevPos);
        Assert.True(map.GetBlock(prevPos).IsEmpty());
        // Where the ray entered the cell's top, not its corner.
        Assert.Equal(5.5f, hitDistance, 3);

        // Leaves (permeable) and water (fluid) let the ray pass.
        Assert.True(MapRayIntersection.Raycast(map, Down(21.5f, 16.5f), 20f, out pos, out prevPos, out hitDistance));
        Assert.Equal(new Vector3i(21, 3, 16), pos);
        Assert.True(MapRayIntersection.Raycast(map, Down(2.5f, 2.5f), 20f, out pos, out prevPos, out hitDistance));
        Assert.Equal(new Vector3i(2, 1, 2), pos);
        Assert.True(map.GetBlock(prevPos).IsFluid());
    }

    [Fact]
    public void RaycastGivesUpPastTheDistance()
    {
        Map map = LoadMap();
        Vector3i pos, prevPos;
        float hitDistance;
        Assert.False(MapRayIntersection.Raycast(map, Down(10.5f, 10.5f), 5f, out pos, out prevPos, out hitDistance));

        float distance = 5f;
        Assert.False(MapRayIntersection.Raycast(map, Down(10.5f, 10.5f), ref distance));
        Assert.Equal(5f, distance);
    }

    [Fact]
    public void RaycastByRefSetsTheHitDistance()
    {
        Map map = LoadMap();
        float distance = 20f;
        Assert.True(MapRayIntersection.Raycast(map, Down(10.5f, 10.5f), ref distance));
        Assert.Equal(5.5f, distance, 3);

        // Through the pool's water to the stone's top at y 2.
        distance = 20f;
        Assert.True(MapRayIntersection.Raycast(map, Down(2.5f, 2.5f), ref distance));
        Assert.Equal(7.5f, distance, 3);
    }
}
