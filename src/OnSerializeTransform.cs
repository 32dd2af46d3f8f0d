/*
 * Which transform parts to serialize: position, rotation, scale, position with rotation, or all.
 */
using UnityEngine;

public enum OnSerializeTransform
{
	OnlyPosition,
	OnlyRotation,
	OnlyScale,
	PositionAndRotation,
	All
}
