/*
 * Synchronises a player character across the network. The owning client turns controller, weapon
 * and health events into synced properties and stream values, and every other client rebuilds the
 * avatar from them. On remote copies, DSStart strips input, motor and camera components.
 * PropertyChanged then reacts to each synced key by animating, equipping, dropping a weapon or
 * swapping models, and LateUpdate layers aim, head-look, fire timing, sound and particles onto the
 * animated pose. Damage is detected on a remote copy, applied on the owner's client through
 * GotDamageNetwork, and a kill is confirmed back to the shooter's client. A weapon assignment that
 * arrives before the model's bones exist is deferred until the Model property is handled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Mivalix;
using Mivalix.Controllers;
using Mivalix.Network;
using Mivalix.Particles;

public class NetworkPlayer : PlayerView {
    /// <summary>
    /// Bone handles of the current model; the Model case replaces it with the new model's
    /// BoneDefiner.
    /// </summary>
    public BoneDefiner boneDefiner;
		/// <summary>
		/// Candidate avatar meshes indexed by the synced Model value; SetModel keeps at most one,
		/// destroys the rest and then nulls the array, so later calls do nothing.
		/// </summary>
		public GameObject[] models;
		private GameObject model;
		private AnimController animController;
		private PlayerHealth playerHealth;
		/// <summary>
		/// Signed move speed: computed by CharacterMoved on the owner, read from the stream on
		/// remote copies and passed to the animation controller.
		/// </summary>
		private float moveSpeed;
		private PlayerCharacterController characterController;
		private PlayerWeapons playerWeapons;
		/// <summary>
		/// Head-look offset eased each frame toward newLookAt; it starts at identity, so the first
		/// frames add no head turn.
		/// </summary>
		private Quaternion oldLookAt = Quaternion.identity;
		/// <summary>
		/// weaponAngle eases toward weaponToAngle, the pitch received from the owner in StreamRead.
		/// </summary>
		private float weaponAngle;
		private float weaponToAngle;
		/// <summary>
		/// Time of the last simulated shot on a remote copy, used to space shots by the weapon's
		/// fire rate.
		/// </summary>
		private float lastFire;
		/// <summary>
		/// firing follows the synced Firing weapon state; fireOneShot asks for a single shot and is
		/// cleared at the end of every remote LateUpdate.
		/// </summary>
		private bool firing;
		private bool fireOneShot;
		/// <summary>
		/// Held weapon of a remote copy as returned by AssignWeapon; null when unarmed, after
		/// death, or after entering the swim or device state.
		/// </summary>
		private LevelManager.WeaponInfo? activeWeaponInfo;
		public AudioClip travelSound;
		public AudioClip pickupSound;
		/// <summary>
		/// Set once the name tag has been filled and coloured, so SetName does its work only once.
		/// </summary>
		private bool nameSet;
		private Quaternion newLookAt;
		/// <summary>
		/// Time at which the next random head-look target is picked.
		/// </summary>
		private float newLookAtTime;
		/// <summary>
		/// Set when a weapon had to be assigned before boneDefiner existed; the Model case retries
		/// the assignment.
		/// </summary>
		private bool lateWeaponAssignment;

		/// <summary>
		/// Handler that attaches the named weapon prefab under the given bone and returns its info,
		/// or null.
		/// </summary>
		public static event Func<GameObject, string, LevelManager.WeaponInfo?> AssignWeapon;

		public bool IsAlive {
			get {
				return playerHealth.isAlive;
			}
		}

		/// <summary>
		/// Caches sibling components; playerHealth is fetched later, in the online paths of
		/// DSStart.
		/// </summary>
		protected void Awake() {
            base.Awake();
			animController = GetComponent<AnimController>();
			characterController = GetComponent<PlayerCharacterController>();
			playerWeapons = GetComponentInChildren<PlayerWeapons>();
		}

		/// <summary>
		/// Runs only on remote copies of other clients' players. Unity calls LateUpdate after
		/// animation has been applied, so the bone rotations here sit on top of the pose sampled
		/// for the frame.
		/// </summary>
		protected void LateUpdate() {
			if (!IsMine()) {
				SetName();
                Vector3 weaponAngleOffset = Vector3.zero;

                // Random recoil jitter of up to ±recoil degrees, applied only while a shot is
                // being simulated.
                if (firing || fireOneShot) {
                    if (activeWeaponInfo != null)
                    {
                        float angle = activeWeaponInfo.Value.weaponBehaviour.recoil;
                        weaponAngleOffset.y = UnityEngine.Random.Range(-angle, angle);
                    }
                }
                
                if (boneDefiner != null)
                {
                    // Arms are posed only when holding a real weapon or while operating a device.
                    if ((activeWeaponInfo != null && !activeWeaponInfo.Value.weaponBehaviour.noWeapon) || PlayerState == CharacterState.ControlDevice)
                    {
                        // For devices the received pitch is negated back, since StreamWrite sends
                        // the negated device angle; both arms and the chest follow it.
                        if (PlayerState == CharacterState.ControlDevice)
                        {
                            animController.Animate(PlayerState);

                            // SmoothStep with t = Time.deltaTime * 16 (about 0.27 at 60 fps) eases
                            // the angle part of the way each frame; t is clamped to 1, so at very
                            // low frame rates the angle snaps to the target.
                            weaponAngle = Mathf.SmoothStep(weaponAngle, -weaponToAngle, Time.deltaTime * 16);

                            boneDefiner.RightHand.transform.parent.parent.Rotate(transform.right, -weaponAngle / 10, Space.World);
                            boneDefiner.RightHand.transform.parent.Rotate(transform.right, -weaponAngle * 1.25f, Space.World);

                            boneDefiner.LeftHand.transform.parent.parent.Rotate(transform.right, -weaponAngle / 10, Space.World);
                            boneDefiner.LeftHand.transform.parent.Rotate(transform.right, -weaponAngle * 1.25f, Space.World);

                            boneDefiner.Chest.transform.localRotation *= Quaternion.Euler(0, -weaponAngle * 1.5f, 0);
                        }
                        else
                        {
                            // The right hand's grandparent bone takes half the pitch plus recoil
                            // and its parent a third; the left hand's grandparent takes the pitch
                            // capped at 45 degrees plus recoil.
                            weaponAngle = Mathf.SmoothStep(weaponAngle, weaponToAngle, Time.deltaTime * 16);

                            boneDefiner.RightHand.transform.parent.parent.Rotate(transform.right, weaponAngle / 2 + weaponAngleOffset.y, Space.World);
                            boneDefiner.RightHand.transform.parent.Rotate(transform.right, weaponAngle / 3, Space.World);
                            
                            boneDefiner.LeftHand.transform.parent.parent.Rotate(transform.right, Mathf.Min(45, weaponAngle) + weaponAngleOffset.y, Space.World);
                        }
                    }

                    // Once per second a random head target is picked: integer pitch from −60 to 39
                    // and yaw from −20 to 19 degrees, with 1.5 × the device pitch added to yaw
                    // while controlling a device.
                    if (Time.time > newLookAtTime)
                    {
                        newLookAtTime = Time.time + 1;
                        if (PlayerState == CharacterState.ControlDevice)
                        {
                            newLookAt = Quaternion.Euler(UnityEngine.Random.Range(-60, 40), UnityEngine.Random.Range(-20, 20) + weaponAngle * 1.5f, 0);
                        }
                        else
                        {
                            newLookAt = Quaternion.Euler(UnityEngine.Random.Range(-60, 40), UnityEngine.Random.Range(-20, 20), 0);
                        }
                    }
                    // The head gets the eased look offset plus half the weapon pitch as yaw; the
                    // Slerp then moves oldLookAt a Time.deltaTime * 2 fraction toward the target.
                    boneDefiner.Head.transform.localRotation *= oldLookAt * Quaternion.Euler(0, weaponAngle / 2, 0);
                    oldLookAt = Quaternion.Slerp(oldLookAt, newLookAt, Time.deltaTime * 2);
                }
                if (firing || fireOneShot)
                {
                    if (activeWeaponInfo != null)
                    {
                        const int updatePerSecond = 1;
                        // The shot interval in seconds is 60 / fireRate: a fireRate of 600 gives 1
                        // / (600 / 60) = 0.1 s between simulated shots. updatePerSecond is 1, so
                        // dividing by it changes nothing.
                        if (Time.time > lastFire + (1f / (activeWeaponInfo.Value.weaponBehaviour.fireRate / 60)) / updatePerSecond)
                        {
                            lastFire = Time.time;
                            if (activeWeaponInfo.Value.animation != null)
                            {
                                // Restarts the weapon's own fire clip from the beginning on every
                                // shot.
                                if (activeWeaponInfo.Value.animation["fire"] != null)
                                {
                                    activeWeaponInfo.Value.animation.Stop();
                                    activeWeaponInfo.Value.animation.Play("fire");
                                }
                            }
                            if (activeWeaponInfo.Value.audio != null) {
                                if (activeWeaponInfo.Value.weaponBehaviour.fireClip) {
                                    // The fire sound plays only when the main camera is within 12
                                    // world units of this player.
                                    if (Camera.main != null && (Camera.main.transform.position - transform.position).magnitude < 12) {
                                        if (activeWeaponInfo.Value.audio.isActiveAndEnabled) {
                                            activeWeaponInfo.Value.audio.clip = activeWeaponInfo.Value.weaponBehaviour.fireClip;
                                            activeWeaponInfo.Value.audio.Play();
                                        }
                                    }
                                }
                            }
                            StartFireParticle();
                            if (activeWeaponInfo.Value.weaponBehaviour.playerFireAnimation != string.Empty) {
                                    animController.AnimateWeapon(activeWeaponInfo.Value.weaponBehaviour.playerFireAnimation, false, 1f);
                            }
                        }
                    }
                    else
                    {
                        // No held weapon, or not firing: halt any looping muzzle particles.
                        StopFireParticle();
                    }
                }
                else
                {
                    StopFireParticle();
                }
                // A one-shot request lasts a single frame, whether or not the cooldown allowed the
                // shot.
                fireOneShot = false;
            }
		}

		/// <summary>
		/// Looping systems are started once and left running while firing continues. Non-looping
		/// systems get a burst per call sized to one frame of emission: rate 50 × lifetime 1 ×
		/// deltaTime 0.016 = 0.8 truncates to 0 and is raised to the minimum of 1.
		/// </summary>
		private void StartFireParticle() {
			if (activeWeaponInfo != null) {
				if (activeWeaponInfo.Value.particle != null) {
					if (!activeWeaponInfo.Value.particle.isPlaying || !activeWeaponInfo.Value.particle.loop) {
						if (activeWeaponInfo.Value.particle.loop) {
							activeWeaponInfo.Value.particle.Play();
						} else {
							ParticleSystem particle = activeWeaponInfo.Value.particle;
							activeWeaponInfo.Value.particle.Emit(Mathf.Max(1, (int) (particle.emission.rate.constantMax * particle.startLifetime * Time.deltaTime)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Stops the held weapon's particle system if it is playing; does nothing when unarmed or
		/// when the weapon has no particles.
		/// </summary>
		private void StopFireParticle() {
			if (activeWeaponInfo != null) {
				if (activeWeaponInfo.Value.particle != null) {
					if (activeWeaponInfo.Value.particle.isPlaying) {
						activeWeaponInfo.Value.particle.Stop();
					}
				}
			}
		}
		
		/// <summary>
		/// True when this avatar belongs to the local network player.
		/// </summary>
		private bool IsMine() {
			return ownerId == Networking.Player.ID;
		}

		/// <summary>
		/// Online, remote copies lose input, motor, crosshair and camera so that only synced data
		/// drives them; they listen for hits and stay inactive until the Ready property turns them
		/// on. The owner instead feeds controller and weapon events into synced properties and
		/// discards all alternate models. Offline, only base.DSStart runs.
		/// </summary>
		protected override void DSStart() {
			if (GameManager.instance.IsOnline()) {
				if (!IsMine()) {
					Destroy(GetComponent<PlayerCharacterController>());
					Destroy(GetComponent<InputControl>());
					Destroy(GetComponent<VoxelCharacterController>());
					Destroy(GetComponent<CharacterMotor>());
					Destroy(GetComponent<Mivalix.Crosshair.CrosshairBehaviour>());
					Destroy(GetComponentInChildren<Camera>().gameObject);

					playerHealth = GetComponent<PlayerHealth>();
					playerHealth.GotHit += GotHit;

                    gameObject.SetActive(false);
				} else {
					characterController.StateChanged += StateChanged;
					characterController.CharacterMoved += CharacterMoved;
					playerHealth = GetComponent<PlayerHealth>();
					playerHealth.ReviveEvent += Revive;
					GetComponentInChildren<PlayerWeapons>().WeaponStateChanged += NetworkPlayer_WeaponStateChanged;
					GetComponentInChildren<PlayerWeapons>().WeaponChanged += NetworkPlayer_WeaponChanged;

                    // -1 selects no model, so every entry in models is destroyed.
                    SetModel(-1);
                }
			}
			base.DSStart();
		}

        /// <summary>
        /// Syncs the equipped weapon's prefab name, or an empty string when unequipped; remote
        /// copies equip it in PropertyChanged.
        /// </summary>
        private void NetworkPlayer_WeaponChanged(WeaponBehaviour weapon) {
            if (weapon != null) {
                Weapon = weapon.weaponPrefab;
            } else {
                Weapon = string.Empty;
            }
        }

        private void NetworkPlayer_WeaponStateChanged(WeaponState weaponState)
        {
            // Skips the sync when the state is unchanged.
            if (WeaponState != (int) weaponState) {
                WeaponState = (int) weaponState;
            }
        }

        /// <summary>
        /// Runs on remote copies. The hit is not applied here but sent to the owner's client along
        /// with the local player's ID, so the owner can confirm a kill back. Dead players ignore
        /// hits, and swimming players get no reaction or blood.
        /// </summary>
        private void GotHit(float damage, float force, Vector3 position, Vector3 direction) {
			if (PlayerState != CharacterState.Die) {
				properties.view.RPC("GotDamageNetwork", properties.view.owner, damage, force, position, direction, Networking.ID);
				if (PlayerState != CharacterState.Swim) {
					animController.Animate(CharacterState.Reaction);
					ParticleManager.InstantiateOne(ParticleType.BLOOD, transform.position + Vector3.up * UnityEngine.Random.Range(1, 1.5f), transform.rotation);
				}
			}
		}

		/// <summary>
		/// Mirrors the owner's revive event to every other client.
		/// </summary>
		private void Revive() {
			properties.view.RPC("ReviveRPC", NetworkTarget.Others);
		}
		
		/// <summary>
		/// Collapses 2D input into one signed speed: the larger axis wins, signed by the forward
		/// axis. Examples: (0.5, 0) gives 0.5; (0.8, 0.3) gives 0.8; (0.3, −0.8) gives −0.8; (−0.9,
		/// −0.2) gives −0.9.
		/// </summary>
		private void CharacterMoved(Vector2 move, bool isGrounded, Vector3 velocity) {
			moveSpeed = move.y;
            if (move.y == 0) {
				moveSpeed = Mathf.Abs(move.x);
			}
			else {
                if (Mathf.Abs(move.x) > Mathf.Abs(move.y)) {
					moveSpeed = Mathf.Abs(move.x) * Mathf.Sign(move.y);
				}
			}
		}

		/// <summary>
		/// Mirrors controller state changes into the synced PlayerState.
		/// </summary>
		private void StateChanged(CharacterState oldState, CharacterState newState) {
			if (oldState != newState) {
                PlayerState = newState;
			}
        }
        
		/// <summary>
		/// Spawns the projectile locally. When this client fired it, the others are also told to
		/// spawn one at a position shifted by offsetThirdParty in the projectile's rotation.
		/// Receivers pass ownedByMe as false, so they never rebroadcast.
		/// </summary>
		public void FireSiegeWeapon(string prefabName, Vector3 position, Quaternion rotation, Vector3 direction, bool ownedByMe, Vector3 offsetThirdParty) {
			Instantiate(UnityEngine.Resources.Load<GameObject>("Projectiles/" + prefabName), position, rotation).GetComponent<ProjectileAmmoManager>().Fire(direction, ownedByMe, Team);
			if (ownedByMe) {
				properties.view.RPC("FireSiegeWeaponNetwork", NetworkTarget.Others, prefabName, position + rotation * offsetThirdParty, rotation, direction);
			}
		}
		
		/// <summary>
		/// -1 destroys every entry. Any other index keeps that model when an AnimController is
		/// present and destroys the rest. models is nulled afterwards, so only the first call has
		/// any effect; the kept model is activated and handed to the animation controller.
		/// </summary>
		public void SetModel(int characterModel) {
			if (models != null) {
                if (characterModel != -1) { 
                    model = models[characterModel];
                }
				for (int i = 0; i < models.Length; i++) {
					if (i != characterModel || GetComponent<AnimController>() == null) {
						Destroy(models[i]);
					}
				}
				models = null;
                if (model != null)
                {
                    model.SetActive(true);
                    animController.Initialize(model.GetComponent<Animation>());
                }
			}
		}

		/// <summary>
		/// Only the owner picks up weapons, and only ones not already carried. The others are told
		/// the pickup's object name so they can remove their copy in WeaponGrabbedNetwork.
		/// </summary>
		protected void OnTriggerEnter(Collider col) {
			if (IsMine() && PlayerState != CharacterState.Die) {
				if (col.CompareTag("Weapon")) {
					string weaponPrefab = col.GetComponent<WeaponBehaviour>().weaponPrefab;
					if (!playerWeapons.HasWeapon(weaponPrefab)) {
						playerWeapons.InstantiateWeapon(weaponPrefab, 1);
						properties.view.RPC("WeaponGrabbedNetwork", NetworkTarget.Others, col.gameObject.name);
						Destroy(col.gameObject);
						LevelManager.PlayClipAtPoint(pickupSound, transform.position);
					}
				}
			}
		}
		
		/// <summary>
		/// Clearing the fire flags stops LateUpdate from simulating shots with no weapon.
		/// </summary>
		private void DestroyCurrentWeapon() {
			if (activeWeaponInfo != null) {
				Destroy(activeWeaponInfo.Value.go);
				activeWeaponInfo = null;
				firing = false;
				fireOneShot = false;
            }
		}

        /// <summary>
        /// Called on every remote LateUpdate until it succeeds; it needs bones, a non-empty name
        /// and the local player. Enemies, and any player on Gray or None, show red; teammates show
        /// green.
        /// </summary>
        private void SetName() {
            if (!nameSet && boneDefiner != null && Name.Length != 0 && GameManager.instance.player != null) {
                boneDefiner.PlayerName.text = Name;
                if (Team == global::Team.Gray || Team == global::Team.None || Team != GameManager.instance.player.Team)
                {
                    boneDefiner.PlayerName.color = Color.red;
                }
                else
                {
                    boneDefiner.PlayerName.color = Color.green;
                }
                nameSet = true;
            }
        }

		/// <summary>
		/// Scrolls the main texture's vertical offset from 0 toward 1 over 0.3 s (0.15 s in gives
		/// 0.5), then resets it to zero.
		/// </summary>
		private IEnumerator Transport() {
			float time = Time.time;
			float duration = 0.3f;
            Material material = model.GetComponentInChildren<SkinnedMeshRenderer>().material;
			while (Time.time < time + duration) {
				material.mainTextureOffset = new Vector2(0, (Time.time - time) / duration);
				yield return null;
			}
			material.mainTextureOffset = Vector2.zero;
		}

		/// <summary>
		/// Called on the travelling client; the other clients play the sound and the texture
		/// scroll.
		/// </summary>
		public void PlayTransportSound() {
			RPC("PlayTravelSoundNetwork", NetworkTarget.Others);
		}

        /// <summary>
        /// Reacts to each synced key as its value changes; the property getters below read the new
        /// value.
        /// </summary>
        protected override void PropertyChanged(byte key)
        {
            switch ((PlayerProperty)key)
            {
                case PlayerProperty.PlayerState:
                    if (animController != null)
                    {
                        animController.Animate(PlayerState);
                    }
                    switch (PlayerState) {
                        case CharacterState.Die:
                            // Outside GunBeast mode, a dying player with a real weapon leaves a
                            // pickup copy. It is a trigger sphere tagged Weapon so OnTriggerEnter
                            // sees it, is named after the owner so WeaponGrabbedNetwork can find
                            // it, and is gone after 21 s. The held weapon is destroyed in every
                            // mode.
                            if (activeWeaponInfo != null) {
                                if (GameManager.instance.room.GameMode != (int)GameMode.GunBeast) {
                                    if (!activeWeaponInfo.Value.weaponBehaviour.noWeapon) {
                                        GameObject weaponDrop = (GameObject)Instantiate(Resources.Load("Weapons/" + activeWeaponInfo.Value.weaponBehaviour.weaponPrefab), transform.position + Vector3.up * 0.2f, Quaternion.identity);
                                        weaponDrop.SetActive(true);
                                        weaponDrop.name = "DropWeapon-" + properties.view.ownerId;
                                        SphereCollider weaponDropSphereCollider = weaponDrop.AddComponent<SphereCollider>();
                                        weaponDropSphereCollider.isTrigger = true;
                                        // The radius is divided by the length of the world scale:
                                        // with unit scale, 0.5 / 1.732 ≈ 0.29.
                                        weaponDropSphereCollider.radius = 0.5f / weaponDrop.transform.lossyScale.magnitude;
                                        weaponDrop.tag = "Weapon";
                                        Destroy(weaponDrop, 21);
                                    }
                                }
                                DestroyCurrentWeapon();
                            }
                            break;
                        case CharacterState.Spawn:
                            // GunBeast mode skips this. Without bones or a handler, the assignment
                            // waits for the Model case.
                            if (GameManager.instance.room.GameMode != (int)GameMode.GunBeast) {
                                if (AssignWeapon != null && boneDefiner != null) {
                                    activeWeaponInfo = AssignWeapon.Invoke(boneDefiner.RightHand.gameObject, Weapon);
                                    // Re-running the WeaponState case applies the new weapon's
                                    // idle animation immediately.
                                    PropertyChanged((byte)PlayerProperty.WeaponState); // Fix Invalid Idle Animation
                                } else {
                                    lateWeaponAssignment = true;
                                }
                            }
                            break;
                        // Devices and swimming both remove the held weapon without leaving a
                        // pickup.
                        case CharacterState.ControlDevice:
                            if (activeWeaponInfo != null) {
                                DestroyCurrentWeapon();
                            }
                            break;
                        case CharacterState.Swim:
                            if (activeWeaponInfo != null) {
                                DestroyCurrentWeapon();
                            }
                            break;
                        case CharacterState.Reaction:
                            ParticleManager.InstantiateOne(ParticleType.BLOOD, transform.position + Vector3.up * UnityEngine.Random.Range(1, 1.5f), transform.rotation);
                            break;
                    }
                    break;
                case PlayerProperty.Weapon:
                    // The owner equips through PlayerWeapons, so only remote copies attach a
                    // weapon here.
                    if (AssignWeapon != null && !IsMine()) {
                        if (boneDefiner != null) {
                            activeWeaponInfo = AssignWeapon.Invoke(boneDefiner.RightHand.gameObject, Weapon);
                            PropertyChanged((byte)PlayerProperty.WeaponState); // Fix Invalid Idle Animation
                        } else {
                            lateWeaponAssignment = true;
                        }
                    }
                    break;
                case PlayerProperty.WeaponState:
                    if (animController != null)
                    {
                        switch ((WeaponState)WeaponState)
                        {
                            case global::WeaponState.Holstering:
                                animController.Animate(CharacterState.Holster);
                                break;
                            case global::WeaponState.Drawing:
                                animController.Animate(CharacterState.Draw);
                                break;
                            // Firing and BeforeReload only set flags, which LateUpdate turns into
                            // timed shots; BeforeReload allows one last shot.
                            case global::WeaponState.Firing:
                                firing = true;
                                break;
                            case global::WeaponState.BeforeReload:
                                firing = false;
                                fireOneShot = true;
                                break;
                            // Drawn ends firing and loops the weapon's idle pose on the body.
                            case global::WeaponState.Drawn:
                                if (activeWeaponInfo != null)
                                {
                                    if (activeWeaponInfo.Value.weaponBehaviour.playerIdleAnimation != string.Empty) {
                                        animController.AnimateWeapon(activeWeaponInfo.Value.weaponBehaviour.playerIdleAnimation, true, 1f);
                                    }
                                }
                                firing = false;
                                break;
                            // Reloading plays the weapon's reload clip, the body reload animation
                            // at 0.75 speed (only when the weapon has an Animation) and the reload
                            // sound, each only if present.
                            case global::WeaponState.Reloading:
                                firing = false;
                                if (activeWeaponInfo != null)
                                {
                                    if (activeWeaponInfo.Value.animation != null)
                                    {
                                        if (activeWeaponInfo.Value.animation["reload"] != null)
                                        {
                                            activeWeaponInfo.Value.animation.Stop();
                                            activeWeaponInfo.Value.animation.Play("reload");
                                        }
                                    }
                                }
                                if (activeWeaponInfo != null) {
                                    if (activeWeaponInfo.Value.animation != null) {
                                        if (activeWeaponInfo.Value.weaponBehaviour.playerReloadAnimation != string.Empty) {
                                            animController.AnimateWeapon(activeWeaponInfo.Value.weaponBehaviour.playerReloadAnimation, false, 0.75f);
                                        }
                                    }
                                    
                                }
                                if (activeWeaponInfo != null)
                                {
                                    if (activeWeaponInfo.Value.audio != null)
                                    {
                                        if (activeWeaponInfo.Value.weaponBehaviour.reloadClip != null)
                                        {
                                            if (activeWeaponInfo.Value.audio.isActiveAndEnabled)
                                            {
                                                activeWeaponInfo.Value.audio.clip = activeWeaponInfo.Value.weaponBehaviour.reloadClip;
                                                activeWeaponInfo.Value.audio.Play();
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case PlayerProperty.Ready:
                    // Reveals a remote copy that DSStart hid.
                    if (Ready)
                    {
                        gameObject.SetActive(true);
                    }
                    break;
                case PlayerProperty.Model:
                    // Bones are taken from the new model, inactive children included; a pending
                    // weapon is attached now that the hand exists.
                    SetModel(Model);
                    boneDefiner = model != null ? model.GetComponentInChildren<BoneDefiner>(true) : null;
                    if (lateWeaponAssignment && AssignWeapon != null && !IsMine())
                    {
                        activeWeaponInfo = AssignWeapon.Invoke(boneDefiner.RightHand.gameObject, Weapon);
                        PropertyChanged((byte)PlayerProperty.WeaponState); // Fix Invalid Idle Animation
                    }
                    break;
            }
		}

        /// <summary>
        /// Writing and reading must keep the same order: move speed first, then pitch.
        /// </summary>
        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                StreamWrite(stream);
            }
            else
            {
                StreamRead(stream);
            }
        }
        
        protected void StreamWrite(PhotonStream stream)
        {
			stream.SendNext(moveSpeed);
            if (PlayerState == CharacterState.ControlDevice)
            {
                // A controlled device's angle is sent negated; LateUpdate negates it back.
                stream.SendNext(-characterController.controllingDevice.mouseLookRef.angles.x);
            } else
            {
                stream.SendNext(characterController.mouseLook.angles.x);
            }
        }

		protected void StreamRead(PhotonStream stream)
        {
			moveSpeed = (float) stream.ReceiveNext();
            weaponToAngle = (float)stream.ReceiveNext();
            if (animController != null)
            {
                animController.SetMoveSpeed(moveSpeed);
            }
		}

        protected override void DSUpdateMine()
        {
        }

        /// <summary>
        /// Acts only when dead: moves to a random team spawn, faces its forward direction, enters
        /// Spawn, hides the death UI and revives.
        /// </summary>
        public void ReSpawn() {
            if (!IsAlive) {
                Transform spawn = GameManager.instance.GetRandomSpawnPosition(Team);
                transform.position = spawn.position;
                transform.rotation = spawn.rotation;
                characterController.mouseLook.Set(transform.forward);
                characterController.State = CharacterState.Spawn;
                characterController.levelManager.ToggleDieUI(false);
                playerHealth.Revive(true);
            }
        }

        /// <summary>
        /// Runs on the owner's client, where health is applied. A kill sets Die, counts a death and
        /// sends ConfirmKillRPC to the shooter's client through this victim's view.
        /// </summary>
        [NetworkRPC]
        private void GotDamageNetwork(float damage, float force, Vector3 position, Vector3 direction, int damageGiverID) {
			bool dead = playerHealth.TakeDamage(damage, force, position, direction);
			if (dead) {
                characterController.levelManager.Die();
                characterController.State = CharacterState.Die;
				properties.view.RPC("ConfirmKillRPC", damageGiverID);
				Death++;
			} else {
				characterController.GotDamage();
			}
		}

        [NetworkRPC]
		private void PlayTravelSoundNetwork() {
			LevelManager.PlayClipAtPoint(travelSound, transform.position);
			StartCoroutine(Transport());
        }

        /// <summary>
        /// Arrives on the victim's object on the shooter's client, so credit goes to the local
        /// player's own NetworkPlayer rather than to this one.
        /// </summary>
        [NetworkRPC]
        private void ConfirmKillRPC() {
            GameManager.instance.levelManager.networkPlayer.ConfirmKill();
        }

        /// <summary>
        /// A kill gives 50 experience and 50 score; in GunBeast mode it also advances the player to
        /// the next weapon.
        /// </summary>
        private void ConfirmKill() {
            Prefs.IncrementInt("Experience", 50);
            Kill++;
            Score += 50;
            if (GameManager.instance.room.GameMode == (int)GameMode.GunBeast) {
                playerWeapons.CheckMoveToNextWeapon();
            }
        }

        /// <summary>
        /// Mirrors the owner's revive on remote copies; skipped where playerHealth was never
        /// fetched, as happens offline.
        /// </summary>
        [NetworkRPC]
		private void ReviveRPC() {
			if (playerHealth != null) {
				playerHealth.Revive(false);
			}
		}

        [NetworkRPC]
        public void FireSiegeWeaponNetwork(string prefabName, Vector3 position, Quaternion rotation, Vector3 direction) {
			FireSiegeWeapon(prefabName, position, rotation, direction, false, Vector3.zero);
		}

        /// <summary>
        /// Removes the picked-up weapon by object name; nothing happens if no object has that name.
        /// </summary>
        [NetworkRPC]
        public void WeaponGrabbedNetwork(string goName) {
			GameObject go = GameObject.Find(goName);
			if (go != null) {
				Destroy(go);
			}
        }

        #region Properties
        /// <summary>
        /// Each property is stored in the synced bag under its PlayerProperty key. Getters fall
        /// back to a default (Idle, empty, 0, false, model 1) until a value exists, and setters
        /// send the new value through Sync.
        /// </summary>
        public CharacterState PlayerState
        {
            get
            {
                return (CharacterState)(int)properties.Get((byte)PlayerProperty.PlayerState, CharacterState.Idle);
            }
            set
            {
                properties.Sync((byte)PlayerProperty.PlayerState, (int)value);
            }
        }
        public string Weapon
        {
            get
            {
                return (string)properties.Get((byte)PlayerProperty.Weapon, string.Empty);
            }
            set
            {
                properties.Sync((byte)PlayerProperty.Weapon, value);
            }
        }
        public int WeaponState
        {
            get
            {
                return (int)properties.Get((byte)PlayerProperty.WeaponState, 0);
            }
            set
            {
                properties.Sync((byte)PlayerProperty.WeaponState, value);
            }
        }
        public bool Ready
        {
            get
            {
                return (bool)properties.Get((byte)PlayerProperty.Ready, false);
            }
            set
            {
                properties.Sync((byte)PlayerProperty.Ready, value);
            }
        }
        public int Model
        {
            get
            {
                return (int)properties.Get((byte)PlayerProperty.Model, 1);
            }
            set
            {
                properties.Sync((byte)PlayerProperty.Model, value);
            }
        }
        #endregion

        /// <summary>
        /// Destroys any model entries still held before the base cleanup.
        /// </summary>
        void OnDestroy()
        {
            SetModel(-1);
            base.OnDestroy();
        }
    }
