using UnityEngine;
using Mivalix;
using Mivalix.Controllers;

public class TimeTraveller : MonoBehaviour
{
    private ParticleSystem timeTravelParticle;

    private AudioSource audioS;

    protected void Awake()
    {
        audioS = GetComponent<AudioSource>();
        // Requires a parent transform, and that parent must carry the ParticleSystem.
        timeTravelParticle = transform.parent.GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Enter and exit act only for capsules of another team; own-team capsules are ignored.
    /// </summary>
    protected void OnTriggerEnter(Collider c)
    {
        if (c.CompareTag("TimeCapsule"))
        {
            // Anything tagged TimeCapsule must also carry a TimeCapsule component.
            TimeCapsule capsule = c.GetComponent<TimeCapsule>();

            // Check if the capsule belongs to another team.
            if (capsule.team != GameManager.instance.player.Team)
            {
                // Play the time travel particle and the sound.
                timeTravelParticle.Play();
                // A zero delay starts the sound at once.
                audioS.PlayDelayed(0f);
                // Needs a NetworkPlayer on this object or one of its ancestors.
                transform.GetComponentInParent<NetworkPlayer>().PlayTransportSound();

                Mivalix.Maps.MapManager.instance.ChangeZone(capsule.inZone, 0.35f);
            }
        }
    }

    protected void OnTriggerExit(Collider c)
    {
        if (c.CompareTag("TimeCapsule"))
        {
            TimeCapsule capsule = c.GetComponent<TimeCapsule>();

            // Check if the capsule belongs to another team.
            if (capsule.team != GameManager.instance.player.Team)
            {
                // Play the time travel particle and the sound.
                timeTravelParticle.Play();
                audioS.PlayDelayed(0f);
                transform.GetComponentInParent<NetworkPlayer>().PlayTransportSound();

                // Exit uses outZone, so crossing a capsule fully ends in outZone.
                Mivalix.Maps.MapManager.instance.ChangeZone(capsule.outZone, 0.35f);
            }
        }
    }
}
