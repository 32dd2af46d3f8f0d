/*
 * Animates the first-person view and footstep audio from the movement reports of the
 * PlayerCharacterController in the parents. Each CharacterMoved call advances a distance counter
 * scaled by input and plays a step or swim clip whenever that counter passes another
 * stepPerDistance. On land the call also bobs the camera up and sideways and rolls it along a sine
 * of the counter. Every call eases the weapons toward their start position plus a breathing
 * offset, minus part of the camera lift and a capped velocity lag. The camera is taken to be the
 * direct parent of the PlayerWeapons object, and both start positions are recorded in Awake.
 */
using UnityEngine;
using Mivalix.Controllers;

namespace Mivalix.Managers
{
    public class StepManager : MonoBehaviour
    {
        public bool playRandomly = true;
        public AudioClip[] stepSounds;
        public AudioClip[] swimSounds;
        public float breathMove = 0.005f;
        public float stepPerDistance = 20f;
        public float stepHeight = 0.5f;
        public AudioSource walkAs;

        private int soundIndex = 0;
        private Transform cameraTransform;
        private Transform weaponsTransform;
        private float stepDistance = 0f;
        private float lastStepSoundOnDistance = 0f;
        private Vector3 initialCameraPosition, initialWeaponsPosition;
        private PlayerCharacterController characterController;

        protected void Awake()
        {
            // Passing true finds the weapons object even while it is inactive.
            weaponsTransform = GetComponentInChildren<PlayerWeapons>(true).transform;
            cameraTransform = weaponsTransform.parent;
            characterController = cameraTransform.GetComponentInParent<PlayerCharacterController>();
            cameraTransform.GetComponentInParent<PlayerCharacterController>().CharacterMoved += CharacterMoved;
            initialWeaponsPosition = weaponsTransform.localPosition;
            initialCameraPosition = cameraTransform.localPosition;
        }

        private void CharacterMoved(Vector2 move, bool isGrounded, Vector3 velocity)
        {
            float cameraHeightModifier = 0f;
            if (move != Vector2.zero)//player moves
            {
                if (! characterController.IsInWater())
                {
                    if (isGrounded)
                    {
                        //step animation
                        float stepSpeed = Mathf.Max(Mathf.Abs(move.x), Mathf.Abs(move.y)) * Time.deltaTime * 30f;
                        stepDistance += stepSpeed;

                        if (stepDistance > lastStepSoundOnDistance + stepPerDistance)
                            if (stepSounds.Length > 0)
                            {
                                lastStepSoundOnDistance = stepDistance;
                                // With playRandomly on, the cycled index is overwritten, so the
                                // same clip may repeat.
                                soundIndex = (soundIndex + 1) % stepSounds.Length;
                                if (playRandomly)
                                    soundIndex = UnityEngine.Random.Range(0, stepSounds.Length);
                                walkAs.clip = stepSounds[soundIndex];
                                walkAs.Play();
                            }

                        //change cameraHeightModifier from 0 to 1
                        cameraHeightModifier = Mathf.Abs(stepHeight * Mathf.Sin(stepDistance % stepPerDistance / stepPerDistance * 180f * Mathf.Deg2Rad));

                        //change in width
                        float cameraWidthModifier = stepHeight * Mathf.Sin(stepDistance % stepPerDistance / stepPerDistance * 360f * Mathf.Deg2Rad) / 4f;

                        //move camera with lerp
                        cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, initialCameraPosition + cameraHeightModifier * Vector3.up + cameraWidthModifier / 2f * Vector3.right, Time.deltaTime * 8f);
                        // The roll target is relative to the current rotation, so each frame adds
                        // a fraction of the roll rather than easing to a fixed angle.
                        cameraTransform.localRotation = Quaternion.Slerp(cameraTransform.localRotation, cameraTransform.localRotation * Quaternion.Euler(0f, 0f, -stepHeight * cameraWidthModifier * 16f), Time.deltaTime * 16f);
                    }
                }
                else
                {
                    //play swim sound
                    float stepSpeed = move.magnitude * Time.deltaTime * 30f;
                    // Swimming uses the full input length at a fifth of the rate, so at equal
                    // input swim sounds are five times farther apart than steps.
                    stepDistance += stepSpeed / 5;

                    if (stepDistance > lastStepSoundOnDistance + stepPerDistance)
                        if (swimSounds.Length > 0)
                        {
                            lastStepSoundOnDistance = stepDistance;
                            soundIndex = (soundIndex + 1) % swimSounds.Length;
                            if (playRandomly)
                                soundIndex = UnityEngine.Random.Range(0, swimSounds.Length);
                            walkAs.clip = swimSounds[soundIndex];
                            walkAs.Play();
                        }
                }
            }
            else
            {
                //reset position near idle position (only works if the player doesn't stay at max and min camera height)
                if (! characterController.IsInWater())
                {
                    // When idle on land, the camera eases to its start position plus stepHeight,
                    // the top of the bob, not to the start position itself.
                    cameraTransform.localPosition = Vector3.Lerp(cameraTransform.localPosition, initialCameraPosition + stepHeight * Vector3.up, Time.deltaTime * 8f);
                }
            }

            //small breath animation on the guns
            float breathModifier = 0;
            breathModifier = breathMove * Mathf.Sin(Time.time * 3f);
            // Breath swings ±breathMove at 3 rad/s. The weapons also dip by a twentieth of the
            // camera lift and trail the velocity in their own local space, capped at 0.03 units.
            weaponsTransform.localPosition = Vector3.Lerp(weaponsTransform.localPosition, initialWeaponsPosition + (breathModifier - cameraHeightModifier / 20f) * Vector3.up - Vector3.ClampMagnitude(weaponsTransform.InverseTransformVector(velocity / 4f), 0.03f), Time.deltaTime * 8f);
        }
    }
}
