// Stand-in for the VoxelEngine asset's MapBuilder (the asset is not available here): sets a cell and rebuilds what it touches at once.
public static class MapBuilder
{
    public static void SetBlockAndRebuild(Map map, Vector3i pos, DataBlock block)
    {
        map.PlaceBlock(pos, block);
        map.MarkPending(pos);
        map.PushModifications();
        map.PushLightScattering();
    }
}
