/*
 * Walks a ray through the map's unit grid one cell at a time, always stepping across whichever
 * cell boundary the ray reaches next. It stops at the first cell that counts as a hit, or once the
 * next boundary lies beyond the given distance. The three casts share this setup: one judges hits
 * by block flags and reports the hit cell and the cell before it, and the other two ask
 * BlockIntersection for an exact hit length, with FarRaycast allowing ten times as many steps.
 */
using UnityEngine;

public static class MapRayIntersection {

	/// <summary>
	/// A cast gives up after this many cell steps, even if distance has not been reached.
	/// </summary>
	private static int Limit = 30;

	public static bool Raycast(Map map, Ray ray, float distance, out Vector3i pos, out Vector3i prevPos, out float hitDistance) {
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;
		pos = prevPos = Vector3i.Floor(origin);
		hitDistance = float.MaxValue;
		Vector3i sign = Sign(direction);
		Vector3i dir = new Vector3i(
			direction.x >= 0 ? pos.x + 1 : pos.x,
			direction.y >= 0 ? pos.y + 1 : pos.y,
			direction.z >= 0 ? pos.z + 1 : pos.z
			);
		// Per axis, tMax is the ray length at which the next grid plane is crossed, and tDelta is
		// the length needed to cross one whole cell. A zero direction component gives an infinite
		// tMax and tDelta, so that axis never steps. Example: origin x 0.25 with direction (1,0,0)
		// gives tMax.x 0.75 and tDelta.x 1.
		Vector3 tMax = Div((Vector3)dir - origin, direction);
		Vector3 tDelta = new Vector3(
			1 / Mathf.Abs(direction.x),
			1 / Mathf.Abs(direction.y),
			1 / Mathf.Abs(direction.z)
			);

		for (int i = 0; i < Limit; i++) {
			// On ties, x is stepped before y and y before z.
			float currDist = Mathf.Min(tMax.x, Mathf.Min(tMax.y, tMax.z));
			if (currDist > distance) {
				break;
			}
			
			prevPos = pos;
			if (currDist == tMax.x) {
				tMax.x += tDelta.x;
				pos.x += sign.x;
			}
			else if (currDist == tMax.y) {
				tMax.y += tDelta.y;
				pos.y += sign.y;
			}
			else {
				tMax.z += tDelta.z;
				pos.z += sign.z;
			}
			// The ray length where it entered the cell.
			hitDistance = currDist;
			// The starting cell is never tested; checks begin with the first cell entered. On a
			// hit, prevPos is the cell the ray came from: with the example above, the ray enters x
			// 1 from x 0 at length 0.75.
			DataBlock block = map.GetBlock(pos);

			if (!block.IsFluid() && !block.IsEmpty() && !block.IsPermeable()) {
				return true;
			}
		}
		return false;
	}

	public static bool Raycast(Map map, Ray ray, ref float distance) {
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;
		Vector3i pos = Vector3i.Floor(origin);
		Vector3i sign = Sign(direction);
		Vector3i dir = new Vector3i(
			direction.x >= 0 ? pos.x + 1 : pos.x,
			direction.y >= 0 ? pos.y + 1 : pos.y,
			direction.z >= 0 ? pos.z + 1 : pos.z
			);
		Vector3 tMax = Div((Vector3)dir - origin, direction);
		Vector3 tDelta = new Vector3(
			1 / Mathf.Abs(direction.x),
			1 / Mathf.Abs(direction.y),
			1 / Mathf.Abs(direction.z)
			);

		for (int i = 0; i < Limit; i++) {
			float currDist = Mathf.Min(tMax.x, Mathf.Min(tMax.y, tMax.z));
			if (currDist > distance) {
				break;
			}
			if (tMax.x == currDist) {
				tMax.x += tDelta.x;
				pos.x += sign.x;
			}
			else if (tMax.y == currDist) {
				tMax.y += tDelta.y;
				pos.y += sign.y;
			}
			else {
				tMax.z += tDelta.z;
				pos.z += sign.z;
			}
			// BlockIntersection receives the entry length, and a positive result is taken as the
			// hit length. distance is overwritten only on a hit.
			currDist = BlockIntersection.BlockRayIntersection(map.GetBlock(pos), pos, ray, currDist);
			if (currDist > 0) {
				distance = currDist;
				return true;
			}
		}

		return false;
	}

	public static bool FarRaycast(Map map, Ray ray, ref float distance) {
		Vector3 origin = ray.origin;
		Vector3 direction = ray.direction;
		Vector3i pos = Vector3i.Floor(origin);
		Vector3i sign = Sign(direction);
		Vector3i dir = new Vector3i(
			direction.x >= 0 ? pos.x + 1 : pos.x,
			direction.y >= 0 ? pos.y + 1 : pos.y,
			direction.z >= 0 ? pos.z + 1 : pos.z
			);
		Vector3 tMax = Div((Vector3)dir - origin, direction);
		Vector3 tDelta = new Vector3(
			1 / Mathf.Abs(direction.x),
			1 / Mathf.Abs(direction.y),
			1 / Mathf.Abs(direction.z)
			);

		for (int i = 0; i < Limit * 10; i++) {
			float currDist = Mathf.Min(tMax.x, Mathf.Min(tMax.y, tMax.z));
			if (currDist > distance) {
				break;
			}
			if (tMax.x == currDist) {
				tMax.x += tDelta.x;
				pos.x += sign.x;
			}
			else if (tMax.y == currDist) {
				tMax.y += tDelta.y;
				pos.y += sign.y;
			}
			else {
				tMax.z += tDelta.z;
				pos.z += sign.z;
			}
			currDist = BlockIntersection.BlockRayIntersection(map.GetBlock(pos), pos, ray, currDist);
			if (currDist > 0) {
				distance = currDist;
				return true;
			}
		}
		return false;
	}

	private static Vector3 Div(Vector3 a, Vector3 b) {
		return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
	}
	private static Vector3i Sign(Vector3 v) {
		return new Vector3i(v.x > 0 ? 1 : -1, v.y > 0 ? 1 : -1, v.z > 0 ? 1 : -1);
	}
}
