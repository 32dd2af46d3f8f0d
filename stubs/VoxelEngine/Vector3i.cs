// Stand-in for the VoxelEngine asset's Vector3i and WorldPosition (the asset is not available here): integer cell coordinates.
using System;
using UnityEngine;

public struct Vector3i : IEquatable<Vector3i>
{
    public int x;
    public int y;
    public int z;

    public Vector3i(int x, int y, int z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3i Floor(Vector3 v)
    {
        return new Vector3i(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
    }

    // A float, so that MapManager's damage fall-off (distance² / radius²) is gradual.
    public static float SqrDistance(Vector3i a, Vector3i b)
    {
        float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
        return dx * dx + dy * dy + dz * dz;
    }

    public bool InRange(Vector3i center, int radius)
    {
        return SqrDistance(this, center) <= radius * radius;
    }

    public static explicit operator Vector3(Vector3i v)
    {
        return new Vector3(v.x, v.y, v.z);
    }

    public bool Equals(Vector3i other)
    {
        return x == other.x && y == other.y && z == other.z;
    }

    public override bool Equals(object obj)
    {
        return obj is Vector3i && Equals((Vector3i)obj);
    }

    public override int GetHashCode()
    {
        return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ")";
    }
}

public static class WorldPosition
{
    // Arithmetic shifts floor, so negative cells fall in negative chunks.
    public static Vector3i ToChunkPosition(Vector3i pos)
    {
        return new Vector3i(pos.x >> Chunk.SIZE_BITS, pos.y >> Chunk.SIZE_BITS, pos.z >> Chunk.SIZE_BITS);
    }
}
