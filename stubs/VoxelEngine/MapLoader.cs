// Stand-in for the VoxelEngine asset's MapLoader (the asset is not available here): builds the Map and its SunLightmap from a map file.
using System.IO;
using SevenZip.Compression.LZMA;
using UnityEngine;

// A map file is SevenZipHelper.Compress of: the ASCII bytes "VXMP", a version byte (1), sizeX, sizeY, sizeZ and waterLevel
// (Int16 each, little-endian; sizes are multiples of Chunk.SIZE), then one DataBlock id per cell (0 empty, else the
// BlockSet.blockArray index + 1), x fastest, then z, then y.
public static class MapLoader
{
    public static Map Import(byte[] bytes)
    {
        using (BinaryReader reader = new BinaryReader(new MemoryStream(SevenZipHelper.Decompress(bytes))))
        {
            byte[] magic = reader.ReadBytes(5);
            if (magic.Length < 5 || magic[0] != 'V' || magic[1] != 'X' || magic[2] != 'M' || magic[3] != 'P' || magic[4] != 1)
            {
                throw new InvalidDataException("Not a map file");
            }
            int sizeX = reader.ReadInt16(), sizeY = reader.ReadInt16(), sizeZ = reader.ReadInt16();
            int waterLevel = reader.ReadInt16();
            if (sizeX <= 0 || sizeY <= 0 || sizeZ <= 0 || sizeX % Chunk.SIZE != 0 || sizeY % Chunk.SIZE != 0 || sizeZ % Chunk.SIZE != 0)
            {
                throw new InvalidDataException("Bad map size");
            }
            byte[] cells = reader.ReadBytes(sizeX * sizeY * sizeZ);
            if (cells.Length < sizeX * sizeY * sizeZ)
            {
                throw new InvalidDataException("Map file cut short");
            }

            Map map = new GameObject("Map").AddComponent<Map>();
            map.waterLevel = waterLevel;
            map.Init(sizeX, sizeY, sizeZ);
            int i = 0;
            for (int y = 0; y < sizeY; y++)
            {
                for (int z = 0; z < sizeZ; z++)
                {
                    for (int x = 0; x < sizeX; x++, i++)
                    {
                        if (cells[i] > BlockSet.blockArray.Length)
                        {
                            throw new InvalidDataException("Unknown block " + cells[i]);
                        }
                        map.SetBlock(new Vector3i(x, y, z), new DataBlock(cells[i], BlockDirection.FORWARD), false);
                    }
                }
            }
            SunLightmap.instance = new SunLightmap(sizeX, sizeZ);
            return map;
        }
    }
}
