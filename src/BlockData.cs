/*
 * Holds one block's integer grid position plus byte-sized block id, direction and energy values.
 */
using UnityEngine;

public struct BlockData {

	public int x;
	public int y;
	public int z;

	public byte blockID;
	public byte direction;
	public byte energy;

}
