// Stand-in for the VoxelEngine asset's Map (the asset is not available here): the cells in a fixed grid of chunks, the changes made to them, the pending chunk rebuilds and light, and one collider over the solid blocks in place of the chunks' colliders.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    public static Map instance;

    public int waterLevel;
    public ChunkGrid grid = new ChunkGrid(0, 0, 0);

    // Size in cells.
    internal int sizeX, sizeY, sizeZ;

    // Changed cells in order of their first change; their current state is what gets serialized.
    private readonly List<Vector3i> modifications = new List<Vector3i>();
    private readonly HashSet<Vector3i> modified = new HashSet<Vector3i>();
    private readonly HashSet<Chunk> pendingChunks = new HashSet<Chunk>();
    private readonly HashSet<Vector3i> pendingColumns = new HashSet<Vector3i>();

    protected void Awake()
    {
        instance = this;
    }

    protected void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
            SunLightmap.instance = null;
        }
    }

    // Sizes are multiples of Chunk.SIZE; every chunk starts pending for its first build.
    internal void Init(int sizeX, int sizeY, int sizeZ)
    {
        this.sizeX = sizeX;
        this.sizeY = sizeY;
        this.sizeZ = sizeZ;
        Material[] materials = { CreateMaterial("Voxel"), CreateMaterial("VoxelAlpha"), CreateMaterial("Water") };
        grid = new ChunkGrid(sizeX / Chunk.SIZE, sizeY / Chunk.SIZE, sizeZ / Chunk.SIZE);
        for (int y = 0; y < grid.sizeY; y++)
        {
            for (int z = 0; z < grid.sizeZ; z++)
            {
                for (int x = 0; x < grid.sizeX; x++)
                {
                    Chunk chunk = new Chunk(this, new Vector3i(x, y, z), materials);
                    grid.Set(chunk.position, chunk);
                    pendingChunks.Add(chunk);
                }
            }
        }
        // Triggers meet it; on the Ignore Raycast layer, as shots meet the map through MapRayIntersection.
        gameObject.AddComponent<MapCollider>();
        gameObject.layer = 2;
    }

    private static Material CreateMaterial(string name)
    {
        Material material = new Material(Shader.Find("Diffuse"));
        material.name = name;
        return material;
    }

    public DataBlock GetBlock(Vector3i pos)
    {
        return GetBlock(pos.x, pos.y, pos.z);
    }

    // An empty block outside the map.
    public DataBlock GetBlock(int x, int y, int z)
    {
        Chunk chunk = grid.Get(WorldPosition.ToChunkPosition(new Vector3i(x, y, z)));
        if (chunk == null)
        {
            return new DataBlock();
        }
        return chunk.GetBlock(x & (Chunk.SIZE - 1), y & (Chunk.SIZE - 1), z & (Chunk.SIZE - 1));
    }

    public void PlaceBlock(Vector3i pos, DataBlock block)
    {
        SetBlock(pos, block, true);
    }

    // Breakable blocks lose damage energy and empty at 0; true when the block broke.
    public bool DamageBlock(Vector3i pos, byte damage)
    {
        DataBlock block = GetBlock(pos);
        if (block.IsEmpty() || !block.IsBreakable() || damage == 0)
        {
            return false;
        }
        if (damage >= block.energy)
        {
            SetBlock(pos, new DataBlock(), true);
            return true;
        }
        block.energy -= damage;
        SetBlock(pos, block, true);
        return false;
    }

    public Vector3[] SerializeModificationsIndex()
    {
        Vector3[] result = new Vector3[modifications.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = (Vector3)modifications[i];
        }
        return result;
    }

    public byte[] SerializeModificationsID()
    {
        return SerializeModifications(block => block.blockID);
    }

    public byte[] SerializeModificationsDirection()
    {
        return SerializeModifications(block => (byte)block.direction);
    }

    public byte[] SerializeModificationsEnergy()
    {
        return SerializeModifications(block => block.energy);
    }

    private byte[] SerializeModifications(Func<DataBlock, byte> field)
    {
        byte[] result = new byte[modifications.Count];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = field(GetBlock(modifications[i]));
        }
        return result;
    }

    public void DeserializeModifications(Vector3[] pos, byte[] blockID, byte[] energy, byte[] direction)
    {
        for (int i = 0; i < pos.Length; i++)
        {
            DataBlock block = new DataBlock(blockID[i], (BlockDirection)direction[i]);
            block.energy = energy[i];
            SetBlock(new Vector3i(Mathf.RoundToInt(pos[i].x), Mathf.RoundToInt(pos[i].y), Mathf.RoundToInt(pos[i].z)), block, true);
        }
    }

    public void PushModifications()
    {
        if (pendingChunks.Count == 0)
        {
            return;
        }
        foreach (Chunk chunk in pendingChunks)
        {
            chunk.GetChunkRenderer().Build();
        }
        pendingChunks.Clear();
    }

    public void PushLightScattering()
    {
        if (SunLightmap.instance != null)
        {
            foreach (Vector3i column in pendingColumns)
            {
                MapLightComputer.ComputeColumn(column.x, column.z, SunLightmap.instance, this);
            }
        }
        pendingColumns.Clear();
    }

    // Writes a cell; a real change (recorded when record is set) marks its chunk, the neighbours it touches and its light column.
    internal bool SetBlock(Vector3i pos, DataBlock block, bool record)
    {
        Chunk chunk = grid.Get(WorldPosition.ToChunkPosition(pos));
        if (chunk == null)
        {
            return false;
        }
        int x = pos.x & (Chunk.SIZE - 1), y = pos.y & (Chunk.SIZE - 1), z = pos.z & (Chunk.SIZE - 1);
        DataBlock old = chunk.GetBlock(x, y, z);
        if (old.blockID == block.blockID && old.direction == block.direction && old.energy == block.energy)
        {
            return false;
        }
        chunk.SetBlock(x, y, z, block);
        if (record && modified.Add(pos))
        {
            modifications.Add(pos);
        }
        MarkPending(pos);
        return true;
    }

    internal void MarkPending(Vector3i pos)
    {
        AddPendingChunk(pos.x, pos.y, pos.z);
        AddPendingChunk(pos.x - 1, pos.y, pos.z);
        AddPendingChunk(pos.x + 1, pos.y, pos.z);
        AddPendingChunk(pos.x, pos.y - 1, pos.z);
        AddPendingChunk(pos.x, pos.y + 1, pos.z);
        AddPendingChunk(pos.x, pos.y, pos.z - 1);
        AddPendingChunk(pos.x, pos.y, pos.z + 1);
        pendingColumns.Add(new Vector3i(pos.x, 0, pos.z));
    }

    // The chunk holding a cell, when the cell is in the map.
    private void AddPendingChunk(int x, int y, int z)
    {
        Chunk chunk = grid.Get(WorldPosition.ToChunkPosition(new Vector3i(x, y, z)));
        if (chunk != null)
        {
            pendingChunks.Add(chunk);
        }
    }
}

public class MapCollider : Collider
{
    // The nearest point of a solid block: boxes of cells around position, doubled until the nearest point
    // found lies within the box or the box holds the whole map.
    public override Vector3 ClosestPoint(Vector3 position)
    {
        Map map = GetComponent<Map>();
        Vector3 best = Vector3.one * Mathf.Infinity;
        for (int reach = 1; ; reach *= 2)
        {
            Vector3i min = Vector3i.Floor(position - Vector3.one * reach), max = Vector3i.Floor(position + Vector3.one * reach);
            min = new Vector3i(Mathf.Max(min.x, 0), Mathf.Max(min.y, 0), Mathf.Max(min.z, 0));
            max = new Vector3i(Mathf.Min(max.x, map.sizeX - 1), Mathf.Min(max.y, map.sizeY - 1), Mathf.Min(max.z, map.sizeZ - 1));
            for (int x = min.x; x <= max.x; x++)
            {
                for (int y = min.y; y <= max.y; y++)
                {
                    for (int z = min.z; z <= max.z; z++)
                    {
                        Vector3 point = new Vector3(Mathf.Clamp(position.x, x, x + 1), Mathf.Clamp(position.y, y, y + 1), Mathf.Clamp(position.z, z, z + 1));
                        if (map.GetBlock(x, y, z).IsSolid() && (point - position).sqrMagnitude < (best - position).sqrMagnitude)
                        {
                            best = point;
                        }
                    }
                }
            }
            if ((best - position).magnitude <= reach || (min.Equals(new Vector3i(0, 0, 0)) && max.Equals(new Vector3i(map.sizeX - 1, map.sizeY - 1, map.sizeZ - 1))))
            {
                return best;
            }
        }
    }
}
