using System;
using UnityEngine;

/// <summary>
/// The player's health. Every hit raises GotHit (NetworkPlayer forwards a hit on another client's
/// player to its owner); TakeDamage returns true for the hit that kills.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    public float maxHealth = 100f;

    public DisplayBar healthBar;

    public event Action<float, float, Vector3, Vector3> GotHit;

    public event Action ReviveEvent;

    private float health;

    public bool isAlive
    {
        get { return health > 0f; }
    }

    protected void Awake()
    {
        health = maxHealth;
    }

    protected void Start()
    {
        ShowHealth();
    }

    public bool TakeDamage(float damage, float force, Vector3 point, Vector3 direction)
    {
        if (GotHit != null)
        {
            GotHit(damage, force, point, direction);
        }

        if (!isAlive)
        {
            return false;
        }

        health = Mathf.Max(0f, health - damage);
        ShowHealth();
        return !isAlive;
    }

    /// <summary>
    /// Restores full health; ReviveEvent is raised only when asked, by the owner's own revive.
    /// </summary>
    public void Revive(bool raiseEvent)
    {
        health = maxHealth;
        ShowHealth();

        if (raiseEvent && ReviveEvent != null)
        {
            ReviveEvent();
        }
    }

    private void ShowHealth()
    {
        if (healthBar != null)
        {
            healthBar.SetValue(health, maxHealth);
        }
    }
}
