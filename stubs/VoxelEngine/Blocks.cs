// Stand-in for the VoxelEngine asset's blocks (the asset is not available here): Block, FluidBlock, the BlockSet table and the faces' rects in the texture atlas.
using UnityEngine;

public class Block
{
    public int blockID;
    public string name;
    public byte energy;
    public int glow;
    public int lightStep;
    // One clip per era, indexed by TimeZone - 1.
    public AudioClip[] hitAudioClip;
    public AudioClip[] crackAudioClip;

    private readonly bool solid, alpha, permeable, breakable;

    public Block(string name, byte energy, bool solid, bool alpha, bool permeable, bool breakable, int lightStep)
    {
        this.name = name;
        this.energy = energy;
        this.solid = solid;
        this.alpha = alpha;
        this.permeable = permeable;
        this.breakable = breakable;
        this.lightStep = lightStep;
        hitAudioClip = CreateClips(name + "Hit");
        crackAudioClip = CreateClips(name + "Crack");
    }

    public bool IsSolid()
    {
        return solid;
    }

    // See-through: light and neighbouring faces show through it.
    public bool IsAlpha()
    {
        return alpha;
    }

    // Rays pass through it.
    public bool IsPermeable()
    {
        return permeable;
    }

    public bool IsBreakable()
    {
        return breakable;
    }

    public int GetLightStep()
    {
        return lightStep;
    }

    // Blank placeholders: a tenth of a second of silence.
    private static AudioClip[] CreateClips(string name)
    {
        AudioClip[] clips = new AudioClip[3];
        for (int i = 0; i < clips.Length; i++)
        {
            clips[i] = AudioClip.Create(name + "_" + (TimeZone)(i + 1), 4410, 1, 44100, false);
        }
        return clips;
    }
}

public class FluidBlock : Block
{
    public FluidBlock(string name, int lightStep) : base(name, 0, false, true, true, false, lightStep)
    {
    }
}

public static class BlockSet
{
    // A DataBlock id is the index here plus one.
    public static readonly Block[] blockArray = Index(
        new Block("Dirt", 30, true, false, false, true, 1),
        new Block("Grass", 30, true, false, false, true, 1),
        new Block("Stone", 90, true, false, false, true, 1),
        new Block("Wood", 60, true, false, false, true, 1),
        new Block("Bedrock", 255, true, false, false, false, 1),
        new FluidBlock("Water", 2),
        new Block("Leaves", 10, true, true, true, true, 2));

    private static Block[] Index(params Block[] blocks)
    {
        for (int i = 0; i < blocks.Length; i++)
        {
            blocks[i].blockID = i;
        }
        return blocks;
    }
}

public class Face
{
    public Rect rect;

    // Six faces in CubeSide order. The atlas has a column of 1/8 per block and rows of 1/4: sides, top, bottom.
    public static Face[] GetFaceList(Block block)
    {
        if (block == null)
        {
            return new Face[0];
        }
        Face[] faces = new Face[6];
        for (int i = 0; i < faces.Length; i++)
        {
            int row = (CubeSide)i == CubeSide.Top ? 1 : (CubeSide)i == CubeSide.Bottom ? 2 : 0;
            faces[i] = new Face { rect = new Rect((block.blockID % 8) / 8f, row / 4f, 1 / 8f, 1 / 4f) };
        }
        return faces;
    }
}
