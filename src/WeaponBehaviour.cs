/*
 * Runs one player weapon's firing, reloading, drawing and holstering as a state machine driven by
 * trigger events from the character controller. Build must run first: it wires in the owner
 * objects and derives the shot timing. Draw then subscribes the trigger handlers, and Holster
 * removes them. Holding fire goes through DoFireActions and Fire, which check the state and the
 * fire rate, then start one coroutine per shot: a hitscan against players and the block map, a
 * melee check, or a launched projectile. Every state change passes through ChangeWeaponState,
 * which raises WeaponStateChanged and drives the animations and the fire particle.
 */
using Mivalix;
using Mivalix.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponBehaviour : MonoBehaviour
{
	public string weaponName;
	public WeaponType weaponType;
	public ActionType actionType;
	public FireMode fireMode;
	public float force;
	public float damage;
	public float blockDamage;
	public int clipSize;
	/// <summary>
	/// Rounds per minute; Build turns it into the minimum gap between shots.
	/// </summary>
	public int fireRate;
	/// <summary>
	/// Rounds loaded per reload step. When it equals clipSize the whole clip is refilled after one
	/// wait; otherwise Reload repeats one step at a time.
	/// </summary>
	public int bulletReloadCount;
	public LayerMask bulletMask;
	public float distance;
	public float muzzleVelocity;
	public float reloadTime;
	public float reloadAnimationSpeed = 1f;
	public float drawTimeout;
	public float holsterTimeout;
	public float recoil;
	public float recoilDecrease;
	public float spreadMin;
	public float spreadMax;
	public float spreadIncrease;
	public float spreadDecrease;
	public AudioClip fireClip;
	public AudioClip dryFireClip;
	public AudioClip reloadClip;
	public AudioClip feedClip;
	public Sprite icon;
	public string weaponPrefab;
	private float lastDryClipSound;
	[HideInInspector]
	public Transform muzzle;
	[HideInInspector]
	public Transform weaponMuzzle;
	[HideInInspector]
	public ParticleSystem dispose;
	private PlayerCharacterController characterController;
	private PlayerWeapons playerWeapons;
	/// <summary>
	/// Rounds in the loaded clip. Fire dry-fires when it is zero or less, and Reload refills it
	/// from currentAmmo.
	/// </summary>
	private int bulletsLeftInClip;
	private int bulletsToReload;
	private int bulletsNeeded;
	/// <summary>
	/// Seconds between shots, equal to 60 / fireRate; for example, 600 rounds per minute gives 0.1
	/// s.
	/// </summary>
	private float fireRateInSeconds;
	private float shootStartTime;
	/// <summary>
	/// Set after the first semi-auto shot of a press and cleared on trigger release, so each press
	/// fires once.
	/// </summary>
	private bool semiState;
	/// <summary>
	/// Burst length (2 or 3), set by ClearBurstMode from fireMode.
	/// </summary>
	private int burstShots;
	private int burstShotsFired;
	/// <summary>
	/// burstState keeps Fire being called on each hold tick until the burst count is reached;
	/// burstHold stops a new burst from starting until the trigger is released.
	/// </summary>
	private bool burstState;
	private bool burstHold;
	private float currentSpread;
	private float currentSpreadMin;
	private float currentSpreadMax;
	private float currentSpreadIncrease;
	private float currentSpreadDecrease;
	private float currentRecoil;
	private float currentRecoilDecrease;
	/// <summary>
	/// Reserve rounds outside the clip, drawn down by Reload.
	/// </summary>
	private int currentAmmo;
	private float materialPenetration;
	private Vector3 hitPoint;
	private RaycastHit hit;
	private RaycastHit[] hits;
	private Vector3 sprayDirection;
	private Vector3 pelletSpray;
	/// <summary>
	/// Set when fire is pressed during a reload; a per-round reload checks it to stop after the
	/// current step.
	/// </summary>
	private bool isReloadInterrupted;
	private AudioSource audioSource;
	private float sprayDirectionRandomRadius;
	private float sprayDirectionRandomAngle;
	private float sprayDirectionVectorX;
	private float sprayDirectionVectorY;
	private float pelletSprayDirectionRandomAngle;
	private float pelletSprayDirectionVectorX;
	private float pelletSprayDirectionVectorY;
	private float kickRandomX;
	private float kickRandomY;
	private GameObject muzzleFlash;
	private Renderer muzzleFlashRenderer;
	private Light muzzleFlashLight;
	private List<Tracer> bulletTracers = new List<Tracer>();
	private bool skipRoundFeed;
	private bool isFirstShot;
	public GameObject projectilePrefab;
	public Transform projectileMuzzle;
	private GameObject blastPrefab;
	private GameObject bulletTracerPrefab;
	private GameObject muzzleFlashPrefab;
	/// <summary>
	/// Flash tint whose alpha is reset to 1 on each shot and lowered by the fade method.
	/// </summary>
	private Color muzzleFlashColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	private Animation animation;
	[HideInInspector]
	public WeaponState weaponState;
	
	[HideInInspector]
	public Animation fpsHandAnimation;
	
	public string handFireAnimation;
	public string handReloadAnimation;
	public string handHolsterAnimation;
	public string handDrawAnimation;
	public string playerIdleAnimation;
	public string playerFireAnimation;
	public string playerReloadAnimation;
	public float waitForFireDelay = 1f;
	private float playerHitDistance;
	private float mapHitDistance;
	private bool isPlayerHit;
	private bool isMapHit;
	private RaycastHit playerHit;
	private Vector3i mapHit;
	public int initialBulletCount;
	public float projectileInitializeDelay;
	public bool noWeapon;
	public ParticleSystem fireParticle;

	private static Dictionary<string, int> bm;

	public event Action<WeaponState> WeaponStateChanged;


	public void Subscribe()
	{
		// Handlers are attached by Draw and removed by Holster, so a holstered weapon does not
		// react to the trigger.
		characterController.TriggerDownAction += OnButtonDown;
		characterController.TriggerUpAction += OnButtonUp;
		characterController.TriggerHoldAction += OnButtonHold;
	}

	public void Unsubscribe()
	{
		characterController.TriggerDownAction -= OnButtonDown;
		characterController.TriggerUpAction -= OnButtonUp;
		characterController.TriggerHoldAction -= OnButtonHold;
	}

	protected void Start()
	{
		// Emits one particle at size zero, then restores the configured size, so the system runs
		// once without a visible particle.
		if (fireParticle != null)
		{
			float startSize = fireParticle.startSize;
			fireParticle.startSize = 0f;
			fireParticle.Emit(1);
			fireParticle.startSize = startSize;
		}
	}

	public void Build(PlayerWeapons pw, PlayerCharacterController cc)
	{
		playerWeapons = pw;
		characterController = cc;
		muzzle = cc.characterCameraTransform;
		audioSource = GetComponent<AudioSource>();
		animation = GetComponent<Animation>();
		// Cached here because Fire compares Time.time against shootStartTime plus this gap on
		// every call.
		fireRateInSeconds = 60f / (float)fireRate;
		currentRecoil = recoil;
		currentRecoilDecrease = recoilDecrease;
		currentSpread = spreadMin;
		currentSpreadMin = spreadMin;
		currentSpreadMax = spreadMax;
		currentSpreadDecrease = spreadDecrease;
		currentSpreadIncrease = spreadIncrease;
		// Reserve ammo is clipSize times 100000; for example, a clip of 30 gives 3,000,000 reserve
		// rounds.
		currentAmmo = clipSize * 100000;

		// Launchers start with initialBulletCount rounds; other weapons start with a full clip.
		if (weaponType == WeaponType.Launcher)
		{
			bulletsLeftInClip = initialBulletCount;
		}
		else
		{
			bulletsLeftInClip = clipSize;
		}

		if (fireMode == FireMode.BurstDouble || fireMode == FireMode.BurstTriple)
		{
			ClearBurstMode();
		}

		isReloadInterrupted = false;
		weaponState = WeaponState.Holstered;
		UpdateBulletInfo();

		if (weaponType == WeaponType.Launcher)
		{
			// Starts a reload right away for launchers, which tops the clip up to clipSize if
			// reserve ammo allows.
			StartCoroutine(Reload());
		}
	}

	public void Draw()
	{
		// Cancels any pending reload, shot or holster coroutine from earlier use before drawing
		// again.
		StopAllCoroutines();

		if (muzzleFlashLight != null)
		{
			muzzleFlashLight.enabled = false;
		}

		if (muzzleFlashRenderer != null)
		{
			muzzleFlashRenderer.enabled = false;
		}

		StartCoroutine(DrawCoroutine());
		Subscribe();
	}

	public void Holster()
	{
		// The holster coroutine can only start on an active, enabled object, but the handlers are
		// removed either way.
		StopAllCoroutines();

		if (isActiveAndEnabled)
		{
			StartCoroutine(HolsterCoroutine());
		}

		Unsubscribe();
	}

	private void Animate(string clip)
	{
		// Restarts the weapon's own clip of this name, if it exists, then maps the same name to
		// the configured first-person hand animation. An empty hand animation name skips that
		// part.
		if (animation != null && animation[clip] != null)
		{
			animation.Stop(clip);
			animation.CrossFade(clip, 0.05f);
		}

		if (playerWeapons != null && fpsHandAnimation != null)
		{
			switch (clip)
			{
				case "fire":
					if (handFireAnimation != string.Empty)
					{
						fpsHandAnimation[handFireAnimation].speed = 2f;
						fpsHandAnimation.CrossFade(handFireAnimation, 0.1f, PlayMode.StopSameLayer);
					}
					break;
				case "reload":
					if (handReloadAnimation != string.Empty)
					{
						// Reload stops every hand animation first and plays at
						// reloadAnimationSpeed. Fire plays at speed 2, and draw and holster at
						// 1.75.
						fpsHandAnimation.Stop();
						fpsHandAnimation[handReloadAnimation].speed = reloadAnimationSpeed;
						fpsHandAnimation.CrossFade(handReloadAnimation, 0.5f, PlayMode.StopSameLayer);
					}
					break;
				case "draw":
					if (handDrawAnimation != string.Empty)
					{
						fpsHandAnimation[handDrawAnimation].speed = 1.75f;
						fpsHandAnimation.CrossFade(handDrawAnimation, 0.5f, PlayMode.StopSameLayer);
					}
					break;
				case "holster":
					if (handHolsterAnimation != string.Empty)
					{
						fpsHandAnimation[handHolsterAnimation].speed = 1.75f;
						fpsHandAnimation.CrossFade(handHolsterAnimation, 0.5f, PlayMode.StopSameLayer);
					}
					break;
			}
		}
	}

	private void DoFireActions()
	{
		switch (fireMode)
		{
			// Auto fires on every hold tick; Fire's rate check spaces the shots out.
			case FireMode.Auto:
				Fire();
				break;
			case FireMode.SemiAuto:
				// Semi-auto fires only on the first hold tick of a press. Later ticks while held
				// return the weapon to Drawn.
				if (!semiState)
				{
					Fire();
					semiState = true;
				}
				else
				{
					ChangeWeaponState(WeaponState.Drawn);
				}
				break;
			case FireMode.BurstDouble:
			case FireMode.BurstTriple:
				// A burst starts only if none is running and the trigger has not been released
				// since the last burst.
				if (!burstState && !burstHold)
				{
					burstState = true;
					burstHold = true;
				}
				break;
		}

		// Burst shots go through this check on each hold tick. FireOneShot clears burstState once
		// burstShots rounds have fired.
		if (burstState)
		{
			Fire();
		}
	}

	private void Fire()
	{
		if (!base.enabled || !base.isActiveAndEnabled)
			return;

		// A dead character cannot fire.
		if (playerWeapons.characterController.State == CharacterState.Die)
		{
			return;
		}

		// The dry-fire click plays at most once every 2 seconds.
		if (bulletsLeftInClip <= 0 && Time.time > lastDryClipSound + 2)
		{
			PlayOneShot(dryFireClip);
			lastDryClipSound = Time.time;
			return;
		}

		if (Time.time < shootStartTime + fireRateInSeconds)
			return;

		if (weaponState == WeaponState.Holstered)
		{
			return;
		}

		if (weaponState == WeaponState.Reloading || weaponState == WeaponState.BeforeReload)
		{
			return;
		}

		// Marks the shot time a twentieth of a frame earlier than now, so the next shot's gap is
		// measured from slightly before this frame.
		shootStartTime = (Time.time - Time.deltaTime / 20f);
		ChangeWeaponState(WeaponState.Firing);

		// Melee and launcher weapons have their own shot routines; every other weapon type uses
		// the hitscan shot.
		switch (weaponType)
		{
			case WeaponType.Melee:
				StartCoroutine(MeleeOneShot());
				break;
			case WeaponType.Launcher:
				StartCoroutine(LaunchOneShot());
				break;

			default:
				StartCoroutine(FireOneShot());
				break;
		}
	}

	private IEnumerator FireOneShot()
	{
		bulletsLeftInClip--;
		UpdateBulletInfo();
		// Kick, sound, flash and hit test all happen in the same frame, because this coroutine
		// never yields before yield break.
		WeaponKick();
		PlayOneShot(fireClip);
		ShowMuzzleFlashAndLightAndTracers();
		CheckHit();

		if (IsInBurstMode())
		{
			burstShotsFired++;
			// For example, in BurstTriple the third shot resets the counter and returns the weapon
			// to Drawn.
			if (burstShotsFired == burstShots)
			{
				burstState = false;
				burstShotsFired = 0;
				ChangeWeaponState(WeaponState.Drawn);
			}
		}
		// An empty clip starts an automatic reload.
		if (bulletsLeftInClip <= 0)
		{
			StartCoroutine(Reload());
		}
		yield break;
	}

	private void CheckHit()
	{
		sprayDirection = SprayDirection();
		// Two separate tests are cast along the same spread direction: one against objects in
		// bulletMask and one against the block map, both limited to distance.
		isPlayerHit = Damage.Raycast(muzzle.transform.position, sprayDirection, bulletMask, out hitPoint, out playerHitDistance, out playerHit, distance);
		isMapHit = characterController.FireAtMap(sprayDirection, distance, blockDamage, 1, out mapHit, out mapHitDistance);
		// When both tests hit, only the nearer target takes damage. Blocks take blockDamage and
		// objects take damage, each scaled by the experience multiplier read from the saved
		// "Experience" value.
		if (isPlayerHit && isMapHit)
		{
			if (mapHitDistance < playerHitDistance)
			{
				characterController.ApplyDamageToMap(mapHit, 1, blockDamage * Experience.GetXPDamageMultiplier(playerWeapons.weaponDamageCurve, Prefs.GetInt("Experience")));
			}
			else
			{
				Damage.HitObject(playerHit, sprayDirection, damage * Experience.GetXPDamageMultiplier(playerWeapons.weaponDamageCurve, Prefs.GetInt("Experience")), force);
			}
		}
		else if (isPlayerHit)
		{
			Damage.HitObject(playerHit, sprayDirection, damage * Experience.GetXPDamageMultiplier(playerWeapons.weaponDamageCurve, Prefs.GetInt("Experience")), force);
		}
		else if (isMapHit)
		{
			characterController.ApplyDamageToMap(mapHit, 1, blockDamage * Experience.GetXPDamageMultiplier(playerWeapons.weaponDamageCurve, Prefs.GetInt("Experience")));
		}
	}

	private IEnumerator MeleeOneShot()
	{
		PlayOneShot(fireClip);
		CheckHit();
		yield break;
	}

	private IEnumerator LaunchOneShot()
	{
		// The projectile spawns only after projectileInitializeDelay seconds, so the clip is
		// decremented at that point rather than on the trigger press.
		yield return new WaitForSeconds(projectileInitializeDelay);
		bulletsLeftInClip--;
		WeaponKick();
		PlayOneShot(fireClip);
		Vector3 cameraDirection = playerWeapons.characterController.characterCameraTransform.forward;

		// Online, the network player is asked to spawn the projectile by prefab name. Offline, it
		// is created locally and fired with no team.
		if (GameManager.instance.IsOnline())
		{
			GameManager.instance.levelManager.networkPlayer.FireSiegeWeapon(projectilePrefab.GetComponent<ProjectileAmmoManager>().prefabName, projectileMuzzle.position, projectileMuzzle.rotation, cameraDirection, true, projectilePrefab.GetComponent<ProjectileAmmoManager>().thirdPersonOffset);
		}
		else
		{
			GameObject projectile = Instantiate(projectilePrefab, projectileMuzzle.position, projectileMuzzle.rotation);
			projectile.GetComponent<ProjectileAmmoManager>().Fire(cameraDirection, true, Team.None);
		}

		if (bulletsLeftInClip <= 0)
		{
			StartCoroutine(Reload());
		}
	}

	private IEnumerator Reload(bool isRecursive = false)
	{
		// Reloads only when the clip is not full and reserve ammo remains. Otherwise a weapon
		// still marked Reloading is returned to Drawn.
		if (bulletsLeftInClip < clipSize && currentAmmo > 0)
		{
			// If the weapon was firing, it waits waitForFireDelay seconds in BeforeReload first;
			// Fire refuses to shoot in that state.
			if (waitForFireDelay > 0f && weaponState == WeaponState.Firing)
			{
				ChangeWeaponState(WeaponState.BeforeReload);
				yield return new WaitForSeconds(waitForFireDelay);
			}

			if (!isRecursive)
			{
				// Only the first call of a reload records whether rounds were still in the clip;
				// recursive steps keep that value.
				skipRoundFeed = bulletsLeftInClip > 0;
			}
			ChangeWeaponState(WeaponState.Reloading);
			PlayOneShot(reloadClip);

			if (clipSize == bulletReloadCount)
			{
				yield return new WaitForSeconds(reloadTime);

				// Example with a clip of 30, 5 loaded and 100 in reserve: 25 are moved, leaving 30
				// in the clip and 75 in reserve. With only 10 in reserve, the clip gets 15 and the
				// reserve becomes 0.
				if (currentAmmo + bulletsLeftInClip >= clipSize)
				{
					bulletsToReload = clipSize - bulletsLeftInClip;
					currentAmmo -= bulletsToReload;
					bulletsLeftInClip += bulletsToReload;
				}
				else
				{
					bulletsToReload = currentAmmo + bulletsLeftInClip;
					currentAmmo = 0;
					bulletsLeftInClip = bulletsToReload;
				}

				UpdateBulletInfo();
				PrepareForFire();
			}
			else
			{
				// Example with a clip of 8, 5 loaded and 1 per step: 3 are needed, so one round is
				// loaded per reloadTime wait. Each step is a new Reload(true) call that recomputes
				// the need, until the clip is full or fire was pressed.
				bulletsNeeded = clipSize - bulletsLeftInClip;

				if (bulletsNeeded >= bulletReloadCount)
				{
					bulletsToReload = bulletReloadCount;
				}
				else
				{
					bulletsToReload = bulletsNeeded;
				}

				yield return new WaitForSeconds(reloadTime);

				bulletsLeftInClip += bulletsToReload;
				currentAmmo -= bulletsToReload;
				bulletsNeeded -= bulletsToReload;
				UpdateBulletInfo();

				if (bulletsNeeded > 0 && !isReloadInterrupted)
				{
					StartCoroutine(Reload(true));
				}
				else
				{
					// Clears the interrupt flag so the next reload is not cut short.
					isReloadInterrupted = false;
					PrepareForFire();
				}
			}
		}
		else if (weaponState == WeaponState.Reloading)
		{
			PrepareForFire();
		}
	}

	private void PrepareForFire()
	{
		ChangeWeaponState(WeaponState.Drawn);
	}

	private IEnumerator DrawCoroutine()
	{
		ChangeWeaponState(WeaponState.Drawing);
		yield return new WaitForSeconds(drawTimeout);

		// A weapon drawn with an empty clip goes straight into a reload instead of the Drawn
		// state.
		if (bulletsLeftInClip == 0)
		{
			StartCoroutine(Reload());
		}
		else
		{
			ChangeWeaponState(WeaponState.Drawn);
		}
	}

	private IEnumerator HolsterCoroutine()
	{
		ChangeWeaponState(WeaponState.Holstering);
		yield return new WaitForSeconds(holsterTimeout);
		// The owner is told only after holsterTimeout, once the holster animation has had time to
		// play.
		playerWeapons.OnWeaponHolstered(this);
	}

	private bool IsInBurstMode()
	{
		return fireMode == FireMode.BurstDouble || fireMode == FireMode.BurstTriple;
	}

	private Vector3 SprayDirection()
	{
		// Picks a random point in a disc of radius tan(spread) one unit ahead of the muzzle. For
		// example, a spread of 2 degrees gives a radius of up to about 0.035. The spread is read
		// before it grows, so the first shot uses spreadMin, and each shot adds spreadIncrease up
		// to spreadMax.
		sprayDirectionRandomRadius = UnityEngine.Random.Range(0f, Mathf.Tan(currentSpread * Mathf.Deg2Rad));
		sprayDirectionRandomAngle = UnityEngine.Random.Range(0f, 6.2831855f);
		sprayDirectionVectorX = sprayDirectionRandomRadius * Mathf.Cos(sprayDirectionRandomAngle);
		sprayDirectionVectorY = sprayDirectionRandomRadius * Mathf.Sin(sprayDirectionRandomAngle);
		currentSpread = Mathf.Clamp(currentSpread + currentSpreadIncrease, currentSpreadMin, currentSpreadMax);
		return muzzle.TransformDirection(new Vector3(sprayDirectionVectorX, sprayDirectionVectorY, 1f));
	}

	private void WeaponKick()
	{
		if (isFirstShot)
		{
			kickRandomX = UnityEngine.Random.Range(0f, currentRecoil);
			kickRandomY = UnityEngine.Random.Range(-currentRecoil, currentRecoil);
		}
		else
		{
			kickRandomX = UnityEngine.Random.Range(0f, currentRecoil);
			kickRandomY = UnityEngine.Random.Range(-currentRecoil, currentRecoil);
		}
		// The camera pitch kick is random between 0 and recoil, and the yaw kick is random between
		// -recoil and +recoil.
		characterController.KickCamera(-kickRandomX, kickRandomY);
		isFirstShot = false;
	}

	private void ClearBurstMode()
	{
		burstHold = false;
		burstState = false;
		burstShotsFired = 0;
		// Any other fire mode leaves burstShots unchanged.
		switch (fireMode)
		{
			case FireMode.BurstDouble:
				burstShots = 2;
				break;
			case FireMode.BurstTriple:
				burstShots = 3;
				break;
		}
	}

	private void PlayOneShot(AudioClip clipToPlay)
	{
		audioSource.PlayOneShot(clipToPlay);
	}

	private void ShowMuzzleFlashAndLightAndTracers()
	{
		// Without a flash light the whole effect is skipped; the renderer is only used once the
		// light exists.
		if (muzzleFlashLight == null)
			return;
		// Adds a random roll of up to 25 degrees either way to the existing rotation, so the flash
		// looks different on each shot.
		muzzleFlashRenderer.transform.localRotation *= Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-25f, 25f));
		muzzleFlashRenderer.enabled = true;
		muzzleFlashColor.a = 1f;
		muzzleFlashRenderer.material.SetColor("_TintColor", muzzleFlashColor);
		muzzleFlashLight.enabled = true;
		muzzleFlashLight.color = muzzleFlashColor;
	}

	private void FadeMuzzleFlashAndLightAndTracers()
	{
		if (muzzleFlashLight == null)
			return;

		// Alpha drops by 5 per second, so a full flash fades in about 0.2 s (about 12 calls at 60
		// fps), after which the renderer and light are turned off.
		if (muzzleFlashColor.a > 0f)
		{
			muzzleFlashColor.a -= 5f * Time.deltaTime;
			muzzleFlashRenderer.material.SetColor("_TintColor", muzzleFlashColor);
			muzzleFlashLight.color = muzzleFlashColor;
		}
		else
		{
			muzzleFlashRenderer.enabled = false;
			muzzleFlashLight.enabled = false;
		}
	}

	private void ChangeWeaponState(WeaponState newState)
	{
		// Listeners are notified before the animations and particles change, and Drawn also tells
		// the owner weapon set.
		weaponState = newState;

		if (WeaponStateChanged != null)
		{
			WeaponStateChanged(newState);
		}

		if (newState == WeaponState.Drawn)
		{
			playerWeapons.OnWeaponDrawn();
			UpdateBulletInfo();
		}

		switch (newState)
		{
			case WeaponState.Firing:
				Animate("fire");
				StartFireParticle();
				break;

			case WeaponState.Reloading:
				Animate("reload");		
				StopFireParticle();
				break;

			case WeaponState.Drawing:
				Animate("draw");
				StopFireParticle();
				break;

			case WeaponState.Holstering:
				Animate("holster");
				StopFireParticle();
				break;

			case WeaponState.Drawn:
				StopFireParticle();
				break;
		}
	}

	private void StartFireParticle()
	{
		if (fireParticle != null)
		{
			// Looping systems play until stopped; non-looping ones emit two particles per shot,
			// and stopping them has no effect.
			if (fireParticle.loop)
			{
				fireParticle.Play();
			}
			else
			{
				fireParticle.Emit(2);
			}
		}
	}

	private void StopFireParticle()
	{
		if (fireParticle != null)
		{
			if (fireParticle.loop)
			{
				fireParticle.Stop();
			}
		}
	}

	private void OnButtonDown(int keyCode)
	{
		switch ((WeaponKeyCode)keyCode)
		{
			case WeaponKeyCode.Fire:
				isFirstShot = true;

				// Pressing fire during a reload asks a per-round reload to stop after its current
				// step.
				if (weaponState == WeaponState.Reloading)
				{
					isReloadInterrupted = true;
				}
				break;
		}
	}

	private void OnButtonHold(int keyCode)
	{
		switch ((WeaponKeyCode)keyCode)
		{
			case WeaponKeyCode.Fire:
				// Hold events only fire from Drawn or Firing, so they are ignored while drawing,
				// holstering or reloading.
				if (weaponState == WeaponState.Drawn || weaponState == WeaponState.Firing)
				{
					DoFireActions();
				}
				break;
		}
	}

	private void OnButtonUp(int keyCode)
	{
		switch ((WeaponKeyCode)keyCode)
		{
			case WeaponKeyCode.Fire:
				// Only melee and rifle weapons leave Firing on release. semiState and burstHold
				// are always cleared, so the next press can fire again.
				if (weaponState == WeaponState.Firing && (weaponType == WeaponType.Melee || weaponType == WeaponType.Rifle))
				{
					ChangeWeaponState(WeaponState.Drawn);
				}
				semiState = false;
				burstHold = false;
				break;
		}
	}

	public void DestroyInactiveUpgrades()
	{
		// Walks children from last to first and destroys each one whose own active flag is off; a
		// parent's active state is not considered.
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			if (!transform.GetChild(i).gameObject.activeSelf)
			{
				Destroy(transform.GetChild(i).gameObject);
			}
		}
	}

	public void UpdateBulletInfo()
	{
	}
}
