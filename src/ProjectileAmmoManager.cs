using UnityEngine;

/// <summary>
/// On launcher and siege weapon projectiles: sends the projectile on its way through ProjectileAmmo
/// with the blast, mask, damage, force, speed and distance this prefab holds.
/// </summary>
public class ProjectileAmmoManager : MonoBehaviour
{
    /// <summary>
    /// The name under Resources/Projectiles, which other clients instantiate.
    /// </summary>
    public string prefabName;

    /// <summary>
    /// Where, relative to the muzzle, other clients see the projectile leave the third-person
    /// weapon.
    /// </summary>
    public Vector3 thirdPersonOffset;

    public GameObject blastPrefab;
    public LayerMask bulletMask;
    public float damage;
    public float force;
    public float muzzleVelocity = 1f;
    public float distance = 30f;

    private bool ownedByMe;

    /// <summary>
    /// Only the owner's projectile deals damage; Damage.HitObject holds the team rule against the
    /// local player's team, which is the owner's team here.
    /// </summary>
    public void Fire(Vector3 direction, bool ownedByMe, Team team)
    {
        this.ownedByMe = ownedByMe;
        GetComponent<ProjectileAmmo>().Build(blastPrefab, bulletMask, transform.position + direction.normalized * distance, damage, force, muzzleVelocity, distance);
    }

    /// <summary>
    /// Beside ProjectileAmmo's blast: the players within distance take the damage, and so does the
    /// block met along the flight, as a shot's.
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        if (!ownedByMe)
        {
            return;
        }
        // One blast deals damage once, whatever else it touches in the same step.
        ownedByMe = false;
        foreach (RaycastHit hit in Physics.SphereCastAll(transform.position, distance, Vector3.zero))
        {
            if (hit.collider.CompareTag("Player"))
            {
                Damage.HitObject(hit, transform.forward, damage, force);
            }
        }
        Vector3i mapHit, mapHitPrevious;
        float mapHitDistance;
        if (MapRayIntersection.Raycast(Map.instance, new Ray(transform.position - transform.forward, transform.forward), 2f, out mapHit, out mapHitPrevious, out mapHitDistance))
        {
            Mivalix.Maps.MapManager.instance.ApplyDamage(mapHit, 1, damage);
        }
    }
}
