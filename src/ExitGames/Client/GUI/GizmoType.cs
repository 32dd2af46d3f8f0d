/*
 * Four gizmo shapes: wire and solid spheres, and wire and solid cubes.
 */
using UnityEngine;
using ExitGames.Client.GUI;

namespace ExitGames.Client.GUI
{
	public enum GizmoType
	{
		WireSphere,
		Sphere,
		WireCube,
		Cube
	}
}
