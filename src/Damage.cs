/*
 * Casts bullet rays against physics colliders and applies a hit's effect. Players take damage
 * through PlayerHealth, with a team check when online, and objects tagged TimeCapsule spawn a
 * destruct particle at the hit point.
 */
using Mivalix;
using UnityEngine;

public class Damage {

	static float maxDistance = 20* 20; // Always assume the max distance

	/// <summary>
	/// The cast length is the smaller of maxDistance (400) and maxCheckDistance, and trigger
	/// colliders count as hits. On a miss, hitPoint stays 400 units along the direction even when
	/// maxCheckDistance is shorter, and distance stays float.MaxValue.
	/// </summary>
	public static bool Raycast(Vector3 origin, Vector3 direction, LayerMask bulletMask,
		out Vector3 hitPoint, out float distance, out RaycastHit hit, float maxCheckDistance) {

		// Assume hitPoint is maximum distance
		hitPoint = origin + maxDistance * direction.normalized;

		// Initialize distance
		distance = float.MaxValue;

		if (Physics.Raycast(origin, direction, out hit, Mathf.Min(maxDistance, maxCheckDistance), (int)bulletMask, QueryTriggerInteraction.Collide)) {
			hitPoint = hit.point;
			distance = hit.distance;
			return true;
		}

		return false;
	}

    public static void HitObject(RaycastHit hitObject, Vector3 direction, float weaponDamage, float weaponForce)
    {
		if (hitObject.collider.CompareTag("Player")) {
			if (!GameManager.instance.isOnline) {
				hitObject.transform.root.GetComponent<PlayerHealth>().TakeDamage(weaponDamage, weaponForce, hitObject.point, direction);
			}
			else {
				// The team is read from the hit collider's root object. Gray players are always
				// damaged; players on any other team are damaged only when their team differs from
				// the local player's.
				Team team = hitObject.transform.root.GetComponent<NetworkPlayer>().Team;

				// If enemy, kill!
				if (team == Team.Gray || (team != Team.Gray && team != GameManager.instance.player.Team)) {
					hitObject.transform.root.GetComponent<PlayerHealth>().TakeDamage(weaponDamage, weaponForce, hitObject.point, direction);
				}
			}
		}
		else if (hitObject.collider.CompareTag("TimeCapsule")) {
			Mivalix.Particles.ParticleManager.InstantiateOne(Mivalix.Particles.ParticleType.DESTRUCT, hitObject.point, Quaternion.identity);
		}
	}
}
