/*
 * Compact per-cell block value: blockID holds the block's index in BlockSet.blockArray plus one,
 * so 0 means an empty cell with no Block. The constructors fill energy and maxEnergy from the
 * block's energy, and the query methods give empty cells fixed answers before deferring to the
 * Block.
 */
using UnityEngine;

public struct DataBlock
{
    public byte blockID;
    public BlockDirection direction;
    public byte energy;
    public byte maxEnergy;

    public DataBlock(byte id, Chunk chunkOwned) : this (id, BlockDirection.FORWARD)
    {
        
    }
    /// <summary>
    /// The id is already offset: id 3 reads blockArray[2], while id 0 skips the lookup and leaves
    /// both energies at zero.
    /// </summary>
    public DataBlock(byte id, BlockDirection direction)
    {
        blockID = id;
        this.direction = direction;
        if (blockID == 0)
        {
            energy = 0;
            maxEnergy = 0;
        }
        else
        {
            energy = BlockSet.blockArray[blockID - 1].energy;
            maxEnergy = BlockSet.blockArray[blockID - 1].energy;
        }
    }
    public DataBlock(Block block) : this(block, BlockDirection.FORWARD)
    {
        
    }
    /// <summary>
    /// Adds one to the block's own index, so a Block with blockID 0 is stored as 1; null becomes
    /// the empty id 0.
    /// </summary>
    public DataBlock(Block block, BlockDirection direction)
    {
        if(block != null)
        {
            blockID = (byte)(block.blockID + 1);
        }
        else
        {
            blockID = 0;
        }
        this.direction = direction;
        if (blockID == 0)
        {
            energy = 0;
            maxEnergy = 0;
        }
        else
        {
            energy = BlockSet.blockArray[blockID - 1].energy;
            maxEnergy = BlockSet.blockArray[blockID - 1].energy;
        }
    }

    public Block block
    {
        get
        {
            if (blockID == 0) return null;

            return BlockSet.blockArray[blockID - 1];
        }
        // Setting only changes blockID; energy and maxEnergy keep their old values.
        set
        {
            if (value != null)
            {
                blockID = (byte)(value.blockID + 1);
            }
            else
            {
                blockID = 0;
            }
        }
    }

    public int GetGlow()
    {
        if (!IsEmpty())
        {
            return block.glow;
        }
        return 1;
    }

    public bool IsAlpha()
    {
        return IsEmpty() || block.IsAlpha();
    }

    public int GetLightStep()
    {
        if (IsEmpty())
        {
            return 1;
        }
        return block.GetLightStep();
    }

    public bool IsSolid()
    {
        return !IsEmpty() && block.IsSolid();
    }

    public bool IsFluid()
    {
        return !IsEmpty() && block is FluidBlock;
    }

    public bool IsEmpty()
    {
        return this.blockID == 0;
    }

    /// <summary>
    /// Unlike the checks above, there is no empty test here: on an empty cell block is null, so
    /// callers must check IsEmpty first.
    /// </summary>
    public bool IsPermeable()
    {
        return block.IsPermeable();
    }

    public bool IsBreakable()
    {
        return block.IsBreakable();
    }

    public override string ToString()
    {
        if (IsEmpty())
        {
            return "Null";
        }
        return block.name;
    }
}
