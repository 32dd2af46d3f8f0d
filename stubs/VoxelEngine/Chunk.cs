// Stand-in for the VoxelEngine asset's chunks (the asset is not available here): Chunk, the chunk grid and ChunkRenderer, which counts the faces it would draw.
using UnityEngine;

public class Chunk
{
    public const int SIZE_BITS = 3;
    public const int SIZE = 1 << SIZE_BITS;

    internal readonly Map map;
    internal readonly Vector3i position;
    private readonly DataBlock[] blocks = new DataBlock[SIZE * SIZE * SIZE];
    private readonly ChunkRenderer chunkRenderer;

    internal Chunk(Map map, Vector3i position, Material[] materials)
    {
        this.map = map;
        this.position = position;
        GameObject go = new GameObject("Chunk " + position);
        go.transform.SetParent(map.transform, false);
        go.transform.localPosition = (Vector3)position * SIZE;
        go.AddComponent<MeshRenderer>().sharedMaterials = materials;
        chunkRenderer = go.AddComponent<ChunkRenderer>();
        chunkRenderer.chunk = this;
        chunkRenderer.originalMaterials = materials;
    }

    public ChunkRenderer GetChunkRenderer()
    {
        return chunkRenderer;
    }

    internal DataBlock GetBlock(int localX, int localY, int localZ)
    {
        return blocks[(localY * SIZE + localZ) * SIZE + localX];
    }

    internal void SetBlock(int localX, int localY, int localZ, DataBlock block)
    {
        blocks[(localY * SIZE + localZ) * SIZE + localX] = block;
    }
}

public class ChunkGrid
{
    internal readonly int sizeX, sizeY, sizeZ;
    internal readonly Chunk[] chunks;

    internal ChunkGrid(int sizeX, int sizeY, int sizeZ)
    {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.sizeZ = sizeZ;
        chunks = new Chunk[sizeX * sizeY * sizeZ];
    }

    // null outside the grid.
    public Chunk Get(Vector3i chunkPosition)
    {
        if (chunkPosition.x < 0 || chunkPosition.y < 0 || chunkPosition.z < 0 || chunkPosition.x >= sizeX || chunkPosition.y >= sizeY || chunkPosition.z >= sizeZ)
        {
            return null;
        }
        return chunks[(chunkPosition.y * sizeZ + chunkPosition.z) * sizeX + chunkPosition.x];
    }

    internal void Set(Vector3i chunkPosition, Chunk chunk)
    {
        chunks[(chunkPosition.y * sizeZ + chunkPosition.z) * sizeX + chunkPosition.x] = chunk;
    }
}

public class ChunkRenderer : MonoBehaviour
{
    public Material[] originalMaterials;

    internal Chunk chunk;

    private static readonly Vector3i[] neighbours =
    {
        new Vector3i(0, 0, 1), new Vector3i(0, 0, -1), new Vector3i(1, 0, 0),
        new Vector3i(-1, 0, 0), new Vector3i(0, 1, 0), new Vector3i(0, -1, 0)
    };

    internal void Build()
    {
        Vector3i origin = new Vector3i(chunk.position.x * Chunk.SIZE, chunk.position.y * Chunk.SIZE, chunk.position.z * Chunk.SIZE);
        int faces = 0;
        for (int y = 0; y < Chunk.SIZE; y++)
        {
            for (int z = 0; z < Chunk.SIZE; z++)
            {
                for (int x = 0; x < Chunk.SIZE; x++)
                {
                    DataBlock block = chunk.GetBlock(x, y, z);
                    if (block.IsEmpty())
                    {
                        continue;
                    }
                    foreach (Vector3i n in neighbours)
                    {
                        DataBlock other = chunk.map.GetBlock(origin.x + x + n.x, origin.y + y + n.y, origin.z + z + n.z);
                        if (other.IsEmpty() || (other.IsAlpha() && other.blockID != block.blockID))
                        {
                            faces++;
                        }
                    }
                }
            }
        }
        GetComponent<Renderer>().enabled = faces > 0;
    }
}
