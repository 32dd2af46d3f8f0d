/*
 * Flies a spawned projectile in a straight line toward a point given to Build, spawns a blast
 * object when it enters a trigger, then destroys itself. Update does nothing until Build has run,
 * and the projectile also removes itself after four seconds of flight.
 */
using UnityEngine;

public class ProjectileAmmo : MonoBehaviour
{
	private bool isBuilt;
	private GameObject blastPrefab;
	private RaycastHit[] shrapnelTargets;
	private LayerMask bulletMask;
	private Vector3 target;
	private Vector3 origin;
	private float flightTime;
	private float damage;
	private float force;
	private float muzzleVelocity;
	private float distance;
	private float playerHitDistance;
	private float mapHitDistance;
	private bool isPlayerHit;
	private bool isMapHit;

	public void Build(GameObject blastPrefab, LayerMask bulletMask, Vector3 target, float damage, float force, float muzzleVelocity, float distance)
	{
		isBuilt = true;
		this.blastPrefab = blastPrefab;
		this.bulletMask = bulletMask;
		// The start position is kept so that every frame moves along the same origin-to-target
		// offset.
		origin = base.transform.position;
		this.target = target;
		this.damage = damage;
		this.force = force;
		this.muzzleVelocity = muzzleVelocity;
		this.distance = distance;
		base.transform.LookAt(target);
		// The launch time is recorded for the four-second lifetime check in Update.
		flightTime = Time.time;
	}

	protected void Update()
	{
		if (isBuilt)
		{
			// Speed scales with target distance: a target 10 units away with muzzleVelocity 2
			// moves 20 units per second.
			base.transform.position += (target - origin) * muzzleVelocity * Time.deltaTime;
			if (Time.time - flightTime > 4f)
			{
				Object.Destroy(base.gameObject);
			}
		}
	}

	protected void OnTriggerEnter(Collider other)
	{
		Object.Instantiate(blastPrefab, base.transform.position, Quaternion.identity);
		shrapnelTargets = Physics.SphereCastAll(base.transform.position, distance, Vector3.zero);
		for (int i = 0; i < shrapnelTargets.Length; i++)
		{
		}
		Object.Destroy(base.gameObject);
	}
}
