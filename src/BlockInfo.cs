/*
 * Pairs an integer grid position with the DataBlock value stored there.
 */
using UnityEngine;

public struct BlockInfo {

	public Vector3i position;
	public DataBlock block;

}
