/*
 * Six cube faces numbered zero to five: front, back, right, left, top, bottom.
 */
using UnityEngine;
public enum CubeSide
{
	Front,
	Back,
	Right,
	Left,
	Top,
	Bottom
}
