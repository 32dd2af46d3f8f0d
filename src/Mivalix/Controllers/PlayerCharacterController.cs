/*
 * Drives a first-person player. Input methods turn move, look and steer vectors into a motor
 * direction and a yaw target in angles, and LateUpdate slerps the body toward that target while
 * deriving CharacterState from water, ground contact and vertical velocity. Setting State raises
 * StateChanged, plays a gender-dependent voice clip, and runs Die or Respawn when entering those
 * states. Trigger codes go to the mounted IControllable when there is one and otherwise drive
 * jumping, mounting and weapon switching, and every code is re-raised as an event. Colliders
 * tagged Controllable record the nearby device that MountControllable and DismountControllable
 * hand control to and from.
 */
using System;
using UnityEngine;
using Mivalix.Maps;
using Random = UnityEngine.Random;

namespace Mivalix.Controllers
{
    public class PlayerCharacterController : MonoBehaviour
    {
        //declare events
        public event Action<CharacterState, CharacterState> StateChanged;
        /// <summary>
        /// Raised from OnTriggerEnter and OnTriggerExit with the IControllable found in the
        /// collider's parents.
        /// </summary>
        public event Action<PlayerCharacterController, IControllable> ControllableDetected;
        public event Action<PlayerCharacterController, IControllable> ControllableLost;
        public event Action<PlayerCharacterController, IControllable> Mount;
        public event Action<PlayerCharacterController, IControllable> Dismount;
        /// <summary>
        /// Raised by MoveInput with the raw input, the motor's grounded flag and the current
        /// velocity; StepManager uses it to drive head bob and footsteps.
        /// </summary>
        public event Action<Vector2, Boolean, Vector3> CharacterMoved;

        /// <summary>
        /// Each trigger event carries the TriggerCode cast to int and fires after the code has been
        /// handled locally or forwarded to a device.
        /// </summary>
        public event Action<int> TriggerDownAction;
        public event Action<int> TriggerUpAction;
        public event Action<int> TriggerHoldAction;

        /// <summary>
        /// Non-null only while mounted: MountControllable sets it and the end of
        /// DismountControllable clears it.
        /// </summary>
        [HideInInspector]
        public IControllable controllingDevice;

        //settings
        public Boolean controlsEnabled = true;
        [Tooltip("Determines if it floats on the water automaticaly")]
        public Boolean autoSwim = true;

        //properties
        public CharacterState State
        {
            get { return state; }
            set
            {
                // Side effects run only on an actual change, so the per-frame reassignments in
                // UpdateCharacterPhysics fire nothing and replay no sound. Respawn sets State to
                // Idle from inside this setter, so listeners see Old→Spawn and then Spawn→Idle,
                // and by the time PlaySound runs here state already reads Idle and no clip plays.
                // Die reassigns Die, which is a no-op.
                CharacterState OldState = state;
                state = value;
                if (OldState != state)
                {
                    if (StateChanged != null)
                        StateChanged(OldState, state);
                    if (state == CharacterState.Die)
                        Die();
                    if (state == CharacterState.Spawn)
                        Respawn();
                    PlaySound(state);
                }
            }
        }

        [Tooltip("Character height")]
        public float height = 1.8f;
        [Tooltip("Character radius")]
        public float radius = 0.3f;
        [Tooltip("Camera look speed")]
        public float cameraSensitivity = 1.0f;

        /// <summary>
        /// Restarts the blood splatter, jolts the camera and enters Reaction, which selects a hit
        /// clip in PlaySound. Swimming skips the state change. On land, the next LateUpdate
        /// replaces Reaction with a movement state.
        /// </summary>
        public void GotDamage()
        {
            levelManager.bloodSplatterAnimation.Stop();
            levelManager.bloodSplatterAnimation.Play("BloodSplatter");
            KickCameraRandom();
            if (State != CharacterState.Swim)
                State = CharacterState.Reaction;
        }

        private Transform transformRef;
        private CharacterState state;

        [HideInInspector]
        public MouseLook mouseLook;//look script the camera uses
        [HideInInspector]
        public Transform characterCameraTransform;
        private IControllable nearbyDevice;
        private VoxelCharacterController voxelController;
        private CharacterMotor movementMotor;

        protected void Awake()
        {
            // find references
            OrganizeCharacter();
        }

        #region Character Effects

        /// <summary>
        /// Yaw target for the body. Look, steer and kick input multiply yaw into it, and LateUpdate
        /// slerps transform.rotation toward it.
        /// </summary>
        Quaternion angles;

        public PlayerWeapons playerWeapons;
        public Renderer rightArmRenderer;
        public Renderer leftArmRenderer;

        public AudioClip[] jumpSoundsMale;
        public AudioClip[] gotHitSoundsMale;
        public AudioClip[] dieSoundsMale;

        public AudioClip[] jumpSoundsFemale;
        public AudioClip[] gotHitSoundsFemale;
        public AudioClip[] dieSoundsFemale;

        [HideInInspector]
        public LevelManager levelManager;
        [HideInInspector]
        public Vector2 moveInput = Vector2.zero;

        /// <summary>
        /// Camera local position saved by Die so that Respawn can put the camera back after the
        /// drop.
        /// </summary>
        private Vector3 mouseLookOriginal;

        private AudioSource audioSource;
        private Gender gender;

        /// <summary>
        /// Picks the voice set from the level's model index: models 1, 5 and 8 use the female clips
        /// and every other index uses the male ones. The arm material comes from the same index
        /// when it is in range, and the array is then nulled on the level manager, so later Start
        /// calls find no materials.
        /// </summary>
        protected void Start()
        {
            if (levelManager != null)
            {
                int model = levelManager.model;
                if (model == 1 || model == 5 || model == 8)
                {
                    gender = Gender.FEMALE;
                }
                else
                {
                    gender = Gender.MALE;
                }
                if (levelManager.characterMaterials != null && model < levelManager.characterMaterials.Length)
                {

                    leftArmRenderer.material = levelManager.characterMaterials[model];
                    rightArmRenderer.material = levelManager.characterMaterials[model];
                    levelManager.characterMaterials = null;
                }
            }
        }

        /// <summary>
        /// While dead, neither physics nor state derivation runs, and nothing here leaves Die;
        /// leaving it requires State to be set to Spawn.
        /// </summary>
        protected void LateUpdate()
        {
            if (State != CharacterState.Die)
                UpdateCharacterPhysics();
        }

        /// <summary>
        /// Only Die, Jump and Reaction have clip sets. Any other state leaves sounds null, so
        /// nothing plays.
        /// </summary>
        private void PlaySound(CharacterState soundType)
        {
            AudioClip[] sounds = null;
            switch (soundType)
            {
                case CharacterState.Die:
                    sounds = gender == Gender.MALE ? dieSoundsMale : dieSoundsFemale;
                    break;
                case CharacterState.Jump:
                    sounds = gender == Gender.MALE ? jumpSoundsMale : jumpSoundsFemale;
                    break;
                case CharacterState.Reaction:
                    sounds = gender == Gender.MALE ? gotHitSoundsMale : gotHitSoundsFemale;
                    break;
            }
            if (sounds != null)
            {
                // A clip is only restarted when nothing is playing or the picked name differs, so
                // the same voice line doesn't cut itself off.
                AudioClip tempSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
                if (!audioSource.isPlaying || tempSound.name != audioSource.clip.name)
                {
                    audioSource.clip = tempSound;
                    audioSource.Play();
                }
            }
        }

        #endregion

        #region Character Controlling

        #region Private Methods

        /// <summary>
        /// Caches components on this object and its children. The camera transform is the
        /// MouseLook's own transform, and height and radius are copied to the voxel controller so
        /// Respawn can restore the height later. angles starts at the current rotation so the first
        /// slerp doesn't turn the body.
        /// </summary>
        private void OrganizeCharacter()
        {
            audioSource = GetComponent<AudioSource>();
            // find mouse look component if not set
            mouseLook = GetComponentInChildren<MouseLook>();
            // and the camera
            characterCameraTransform = mouseLook.transform;
            //find voxel character controller
            voxelController = GetComponent<VoxelCharacterController>();
            //find movement motor
            movementMotor = GetComponent<CharacterMotor>();

            playerWeapons = GetComponentInChildren<PlayerWeapons>();

            // apply character's height and radius
            voxelController.height = height;
            voxelController.radius = radius;

            // set references
            transformRef = transform;

            //camera angle
            angles = transformRef.rotation;
        }

        // die and respawn
        private void Die()
        {
            // Dismounting has to come first because DismountControllable re-enables look and draws
            // the weapon, which the following lines then undo for the dead character.
            DismountControllable();
            State = CharacterState.Die;

            mouseLook.GetComponent<Animation>().Play("CameraDrop", PlayMode.StopAll);
            playerWeapons.currentWeapon.gameObject.SetActive(false);

            // disable look
            mouseLook.enabled = false;
            //lower camera
            Vector3 preCamPos = mouseLook.transform.position;
            // The camera drops 1.4 units locally and the body is lifted by the camera's resulting
            // world drop. At this instant the camera keeps its world height while sitting lower
            // relative to the body; with unit scale the lift is also 1.4.
            mouseLookOriginal = mouseLook.transform.localPosition;
            mouseLook.transform.localPosition += (Vector3.down) * 1.4f;
            transformRef.position += Vector3.up * (preCamPos.y - mouseLook.transform.position.y);
            // lower collider
            voxelController.height = voxelController.radius;

            //stop movements
            movementMotor.inputMoveDirection = Vector3.zero;
        }

        private void Respawn()
        {
            // Runs inside the Spawn setter, so this assignment raises a second StateChanged before
            // the outer setter finishes.
            State = CharacterState.Idle;

            mouseLook.GetComponent<Animation>().Stop("CameraDrop");
            
            // reneable look
            mouseLook.enabled = true;

            // reset mouse look
            mouseLook.transform.localPosition = mouseLookOriginal;

            //rebuild collider
            voxelController.height = height;

            //drop picked up weapons depending on the game mode
            if (GameManager.instance.room.GameMode != (int)GameMode.GunBeast)
                playerWeapons.DropPickedupWeapons();
            playerWeapons.DrawWeapon();
        }

        /// <summary>
        /// Random yaw and pitch of up to 5 degrees either way. The yaw goes into angles and the
        /// pitch is passed as the y component of ChangeLook.
        /// </summary>
        private void KickCameraRandom()
        {
            angles *= Quaternion.Euler(0f, Random.Range(-5f, 5f), 0f);
            mouseLook.ChangeLook(new Vector2(0f, Random.Range(-5f, 5f)));
        }

        /// <summary>
        /// y is added to the yaw target, while x is passed negated as the y component of
        /// ChangeLook.
        /// </summary>
        public void KickCamera(float x, float y)
        {
            angles *= Quaternion.Euler(0f, y, 0f);
            mouseLook.ChangeLook(new Vector2(0f, -x));
        }

        public bool IsInWater()
        {
            return movementMotor.IsInWater();
        }

        // force update of position, mainly for water (always force Y position/rotation to this script's)
        private void UpdateCharacterPhysics()
        {
            // The two water checks run in order, and the second sees the state set by the first,
            // so they can't both fire in one frame. Entering water holsters and switches to Swim,
            // and leaving it redraws and returns to Idle.
            bool inWater = IsInWater();

            if (State == CharacterState.Swim && ! inWater)
            {
                playerWeapons.DrawWeapon();
                State = CharacterState.Idle;
            }

            if (State != CharacterState.Swim && inWater)
            {
                playerWeapons.HolsterWeapon(false, true);
                State = CharacterState.Swim;
            }

            //Underwater effect
            float tempDensity = State == CharacterState.Swim ? 1 : 0;
            //floating effect (works only with the fog)
            tempDensity *= 0.05f + Mathf.Sin(Time.time) * 0.025f;
            RenderSettings.fogDensity = Mathf.SmoothStep(RenderSettings.fogDensity, tempDensity, Time.deltaTime * 10f);

            // At 60 fps t is about 0.42 per frame; Slerp clamps t, so below 25 fps the body snaps
            // straight to angles.
            transform.rotation = Quaternion.Slerp(transform.rotation, angles, 25f * Time.deltaTime);

            // Movement states are derived only on land and not while controlling a device;
            // otherwise Swim or ControlDevice persists.
            if ( ! inWater && State != CharacterState.ControlDevice)
            {
                //walk
                if (movementMotor.character.IsGrounded())
                {
                    if (moveInput.x != 0 || moveInput.y != 0)
                    {
                        // Run when either axis exceeds 0.8 in magnitude. For example (0.5, 0.9)
                        // runs, but (0.7, 0.7) walks even though its length is about 0.99.
                        if (Mathf.Abs(moveInput.x) > 0.8f || Mathf.Abs(moveInput.y) > 0.8f)
                            State = CharacterState.Run;
                        else
                            State = CharacterState.Walk;
                    }
                    else
                    {
                        State = CharacterState.Idle;
                    }
                }
                else
                {
                    //falling
                    if (movementMotor.character.GetVelocity().y < 0)
                        State = CharacterState.Fall;
                    else //jumping
                        State = CharacterState.Jump;
                }
            }
        }

        #region Inputs

        /// <summary>
        /// moveInput keeps the raw value for the run threshold, while the motor gets it halved and
        /// turned into world space by the body's rotation. For example (0,1) becomes 0.5 along
        /// transform.forward.
        /// </summary>
        public void MoveInput(Vector2 move)
        {
            if (State != CharacterState.Die)
            {
                moveInput = move;

                // localize vector so you move towards where the mouse is positioned
                movementMotor.inputMoveDirection = transform.TransformDirection(new Vector3(move.x, 0, move.y) * 0.5f);

                if (CharacterMoved != null)
                    CharacterMoved(move, movementMotor.IsGrounded(), movementMotor.character.GetVelocity());
            }
        }

        /// <summary>
        /// Rate-based turning: the vector is scaled by sensitivity*80*deltaTime, so sensitivity 1
        /// at 60 fps gives about 1.33 degrees per unit of input per frame. x also feeds the yaw
        /// target, and the whole vector goes to ChangeLook.
        /// </summary>
        public void SteerInput(Vector2 steer)
        {
            if (State != CharacterState.Die)
            {
                angles *= Quaternion.Euler(0f, steer.x * cameraSensitivity * 4.0f * Time.deltaTime * 20f, 0f);
                mouseLook.ChangeLook(steer * cameraSensitivity * 4.0f * Time.deltaTime * 20f);
            }
        }

        /// <summary>
        /// Per-call delta scaled only by sensitivity, with no deltaTime, unlike SteerInput.
        /// </summary>
        public void LookInput(Vector2 look)
        {
            if (State != CharacterState.Die)
            {
                angles *= Quaternion.Euler(0f, look.x * cameraSensitivity, 0f);
                mouseLook.ChangeLook(look * cameraSensitivity);
            }
        }

        /// <summary>
        /// Jump only raises the motor's jump request; JumpHold sets the holding flag on each
        /// TriggerHold with the Jump code.
        /// </summary>
        private void Jump()
        {
            if (State != CharacterState.Die)
                movementMotor.inputJump = true;
        }

        private void JumpHold()
        {
            if (State != CharacterState.Die)
                movementMotor.holdingInputJump = true;
        }

        #endregion

        #region Trigger

        /// <summary>
        /// While mounted, every code is forwarded to the device, and Mount also dismounts, so the
        /// same code toggles mounting. Unmounted, Mount needs a nearby device. The event fires in
        /// both cases after handling.
        /// </summary>
        public void TriggerDown(TriggerCode action)
        {
            if (controllingDevice != null)//controlling devices
            {
                controllingDevice.TriggerDown((int)action);
                if (action == TriggerCode.Mount)
                    DismountControllable();
            }
            else //else
            {
                switch (action)
                {
                    case TriggerCode.Mount:
                        if (nearbyDevice != null)
                        {
                            MountControllable(nearbyDevice);
                        }
                        break;
                    case TriggerCode.Jump:
                        Jump();
                        break;
                    case TriggerCode.PreviousWeapon:
                        playerWeapons.OnSelectPreviousWeapon();
                        break;
                    case TriggerCode.NextWeapon:
                        playerWeapons.OnSelectNextWeapon();
                        break;
                    default:
                        break;
                }
            }
            //trigger events
            if (TriggerDownAction != null)
                TriggerDownAction((int)action);
        }

        public void TriggerUp(TriggerCode action)
        {
            if (controllingDevice != null)//controlling devices
                controllingDevice.TriggerUp((int)action);

            //trigger events
            if (TriggerUpAction != null)
                TriggerUpAction((int)action);
        }

        /// <summary>
        /// Unlike Jump in TriggerDown, JumpHold runs whether or not a device is mounted.
        /// </summary>
        public void TriggerHold(TriggerCode action)
        {
            if (controllingDevice != null)//controlling devices
                controllingDevice.TriggerHold((int)action);

            if (action == TriggerCode.Jump)
                JumpHold();

            //trigger events
            if (TriggerHoldAction != null)
                TriggerHoldAction((int)action);
        }

#endregion

        /// <summary>
        /// Any Controllable-tagged collider replaces nearbyDevice. If its parents hold no
        /// IControllable, nearbyDevice becomes null and the event carries null.
        /// </summary>
        protected void OnTriggerEnter(Collider c)
        {
            if (c.CompareTag("Controllable"))//hit
            {
                //find controllable
                nearbyDevice = c.GetComponentInParent<IControllable>();
                if (ControllableDetected != null)
                    ControllableDetected(this, nearbyDevice);
            }
        }

        protected void OnTriggerExit(Collider c)
        {
            // Lost fires only when not mounted and the exited collider belongs to the recorded
            // device. Leaving while mounted keeps nearbyDevice, so the device can be remounted
            // after dismounting.
            if (controllingDevice == null && //not on a controllable
                c.CompareTag("Controllable") && //" "
                c.GetComponentInParent<IControllable>() != null && //" "
                c.GetComponentInParent<IControllable>().Equals(nearbyDevice)) //this item
            {
                if (ControllableLost != null)
                    ControllableLost(this, nearbyDevice);
                nearbyDevice = null;
            }
        }

        #region Controllables
        /// <summary>
        /// Acts only for a device with its own camera, swapping between the character camera and
        /// the device camera object. It reads controllingDevice, so it must run while that is still
        /// set.
        /// </summary>
        private void ToggleControllableCamera(bool isOn)
        {
            //sets off or on camera if exists
            if (controllingDevice != null && controllingDevice.controllableCameraTransform != null)
            {
                characterCameraTransform.GetComponent<Camera>().enabled = ! isOn;
                controllingDevice.controllableCameraTransform.gameObject.SetActive(isOn);
            }
        }

        /// <summary>
        /// The availability check reads nearbyDevice, while the argument is what gets mounted;
        /// TriggerDown passes nearbyDevice, so there they are the same object.
        /// </summary>
        public void MountControllable(IControllable controllable)
        {
            //if controllable is not already in use
            if (! nearbyDevice.IsDisabled && ! nearbyDevice.IsControlled)
            {
                //stop P1 from doing anything
                movementMotor.Stop();
                mouseLook.enabled = false;
                movementMotor.enabled = false;
            
                //point to controllable
                controllingDevice = controllable;
                controllable.Controller = this;

                //tell controllable to mount
                controllingDevice.Mount();

                //holster weapons
                playerWeapons.HolsterWeapon(false, false);

                //trigger event
                if (Mount != null)
                    Mount(this, controllingDevice);

                // Runs after controllingDevice is assigned because the toggle reads it.
                ToggleControllableCamera(true);

                //update state
                State = CharacterState.ControlDevice;
            }
        }

        public void DismountControllable()
        {
            // Only the device's recorded controller may dismount. Calls while not mounted do
            // nothing, which lets Die call this unconditionally.
            if (controllingDevice != null && controllingDevice.Controller.Equals(this))
            {
                //dismount controllable
                controllingDevice.Dismount();

                ToggleControllableCamera(false);
                controllingDevice.Controller = null;
            
                // State goes to Idle (a dying character stays in Die) before the Dismount event,
                // and controllingDevice is cleared only after it, so listeners still see the device.
                if (state != CharacterState.Die)
                    State = CharacterState.Idle;

                if (Dismount != null)
                    Dismount(this, controllingDevice);

                controllingDevice = null;

                //draw weapons
                playerWeapons.DrawWeapon();

                //reverse player state
                movementMotor.enabled = true;
                mouseLook.enabled = true;
            }
        }

        #endregion

        #endregion

        #endregion

        #region Util
        // fire at block - for multiple players
        public bool FireAtMap( Vector3 direction, float distance, float blockDamage, int damageRadius, out Vector3i mapHit, out float hitDistance )
        {
            Vector3i mapHitPrevious;
            // The ray starts at the camera position rather than the body, runs along direction for
            // up to distance, and its hit block and distance come straight from
            // MapRayIntersection.Raycast.
            Ray ray = new Ray(characterCameraTransform.position, direction);
            return MapRayIntersection.Raycast(Map.instance, ray, distance, out mapHit, out mapHitPrevious, out hitDistance);
        }

        // apply damage to map - applied to server for multiple players
        public void ApplyDamageToMap( Vector3i hitPos, int damageRadius, float blockDamage )
        {
            MapManager.instance.ApplyDamage(hitPos, damageRadius, blockDamage, true);
        }

        public void ResetLook()
        {
            // Resets only the yaw target; the body then slerps to it over the following
            // LateUpdates.
            angles = Quaternion.identity;
            mouseLook.Reset();
        }

        public void SetLook(Vector3 forward, float yAngle)
        {
            angles = Quaternion.Euler(0f, yAngle, 0f);
            // Unlike ResetLook, the body snaps to the new yaw at once, so the slerp has nothing to
            // catch up.
            transform.rotation = angles;
            mouseLook.Set(forward);
        }
        #endregion
    }
}
