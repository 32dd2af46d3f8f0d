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

    public void Fire(Vector3 direction, bool ownedByMe, Team team)
    {
        GetComponent<ProjectileAmmo>().Build(blastPrefab, bulletMask, transform.position + direction.normalized * distance, damage, force, muzzleVelocity, distance);
    }
}
