/*
 * Builds a player's weapon set from Resources prefabs, attaches it to the first-person hand and
 * switches weapons through a holster-then-draw cycle. A switch records whether to redraw and which
 * index to use, then holsters the current weapon. OnWeaponHolstered then either draws
 * weapons[currentIndex] or, with no redraw, shows the swim or device-control hand animation.
 * Weapon state changes are relayed through WeaponStateChanged, and the drawn weapon through
 * WeaponChanged, which receives null when nothing is redrawn. In GunBeast mode, kills move the
 * player along the era's weapon list until the game ends.
 */
using Mivalix;
using Mivalix.Controllers;
using Mivalix.Crosshair;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerWeapons : MonoBehaviour {
	public event Action<WeaponState> WeaponStateChanged;
	public event Action<WeaponBehaviour> WeaponChanged;
	
	private List<WeaponBehaviour> weapons = new List<WeaponBehaviour>();
	public Text ammoInfo;
	public Image weaponIcon;
	public AnimationCurve weaponDamageCurve;
	public WeaponDisplay weaponDisplay;
	private CrosshairBehaviour crosshair;
	public WeaponBehaviour currentWeapon;
	private WeaponBehaviour previousWeapon;
	[HideInInspector]
	public PlayerCharacterController characterController;
	private Dictionary<string, int> weaponKillCount = new Dictionary<string, int>();
	private int currentIndex;
	private int previousIndex;
	private int FpsWeaponsCameraLayer = 8;
	float fpsCameraScale = 0.4f;
	public GameObject aimButton;
	private int gunBeastCurrentIndex;
	private int numberOfKills;
	public string[] stoneAgeWeapons;
	public string[] steamPunkWeapons;
	public string[] spaceAgeWeapons;
	private string[] currentWeaponArray;

	private bool isWeaponDrawn;

	public Animation fpsHandsAnimation;
	private bool draw;
	public Transform rightHand;
	
	public Transform RightShoulder, RightArm, RightHand;
	public Transform LeftShoulder, LeftArm, LeftHand;
	
	void Start() {
		crosshair = GetComponentInParent<CrosshairBehaviour>();
		characterController = GetComponentInParent<PlayerCharacterController>();

		// GunBeast loads the whole weapon array of the chosen era, in order. Other modes load four
		// fixed slots: primary, secondary, melee, bare hands.
		if (GameManager.instance.IsOnline() && GameManager.instance.room.GameMode == (int)GameMode.GunBeast) {
			weapons = new List<WeaponBehaviour>();
			switch (Prefs.GetInt("Era")) {
			case (int)TimeZone.StoneAge:
				currentWeaponArray = stoneAgeWeapons;
				break;
			case (int)TimeZone.SteamPunk:
				currentWeaponArray = steamPunkWeapons;
				break;
			case (int)TimeZone.SpaceZone:
				currentWeaponArray = spaceAgeWeapons;
				break;
			}
			for (int i = 0; i < currentWeaponArray.Length; i++) {
				InstantiateWeapon(currentWeaponArray[i], i);
			}
		}
		else {
			weapons = new List<WeaponBehaviour>();

			InstantiateWeapon(Prefs.GetString("Primary"), 0);
			InstantiateWeapon(Prefs.GetString("Secondary"), 1);
			InstantiateWeapon(Prefs.GetString("Melee"), 2);
			InstantiateWeapon("BareHands", 3);
		}


		// Both branches fill weapons in slot order, so slot 0 is the starting weapon and the only
		// one InstantiateWeapon leaves active.
		currentWeapon = weapons[0];
		previousWeapon = weapons[0];
		
		if (weaponDisplay != null) {
			weaponDisplay.SetData(currentWeapon.weaponName, currentWeapon.icon);
			DrawWeapon();
		}
	}
	#region Unity methods
	protected void Update() {
		// The swim clip plays at the absolute forward input, but never slower than half speed:
		// input -0.8 gives 0.8, and input 0.2 gives 0.5.
		fpsHandsAnimation["swim"].speed = Mathf.Max(0.5f, Mathf.Abs(characterController.moveInput.y));
	}
	#endregion
	private void HandleAllWeaponEvents(WeaponState newState) {
		if (WeaponStateChanged != null) {
			WeaponStateChanged(newState);
		}
	}

	public void OnWeaponHolstered(WeaponBehaviour weapon) {
		// draw is set by HolsterWeapon. When it is true, the holstered weapon is hidden and
		// weapons[currentIndex] is drawn, so the index must already name the next weapon.
		if (draw) {
			weapon.gameObject.SetActive(false);
			weapon.weaponState = WeaponState.Holstered;
			DrawWeapon();
		}
		else {
			// With no redraw, the hands change only for device control or water; in any other
			// state the weapon is left as it is.
			if (characterController.State == CharacterState.ControlDevice) {
				currentWeapon.gameObject.SetActive(false);
				currentWeapon.weaponState = WeaponState.Holstered;
				fpsHandsAnimation.CrossFade("siege_weapon_control", 0.5f);
			}
			else if (characterController.IsInWater()) {
				currentWeapon.gameObject.SetActive(false);
				currentWeapon.weaponState = WeaponState.Holstered;
				fpsHandsAnimation.CrossFade("swim", 0.5f);
				characterController.State = CharacterState.Swim;
			}
		}
	}

	public void OnWeaponDrawn() {
		isWeaponDrawn = true;
	}

	public void OnSelectNextWeapon() {
		// No new switch starts while the current or previous weapon is still holstering. The
		// holster is requested before the index moves, and the draw that follows uses the index as
		// it stands when OnWeaponHolstered runs.
		if (currentWeapon.weaponState != WeaponState.Holstering && previousWeapon.weaponState != WeaponState.Holstering) {
			HolsterWeapon(true);
			BrowseNext();
		}
	}

	public void OnSelectPreviousWeapon() {
		if (currentWeapon.weaponState != WeaponState.Holstering && previousWeapon.weaponState != WeaponState.Holstering) {
			HolsterWeapon(true);
			BrowsePrevious();
		}
	}

	public void SwitchToWeapon() {
		// Compares against currentIndex as the caller left it. A drawn weapon is holstered first,
		// and the draw then follows from OnWeaponHolstered.
		if (currentWeapon != weapons[currentIndex]) {
			if (isWeaponDrawn) {
				HolsterWeapon(true);
			}
			else {
				DrawWeapon();
			}
		}
	}

	public void BrowseNext() {
		previousIndex = currentIndex;

		// Browsing wraps around: with four weapons, next from index 3 gives 0, and previous from 0
		// gives 3.
		if (currentIndex == weapons.Count - 1) {
			currentIndex = 0;
		}
		else {
			currentIndex++;
		}
	}

	public void BrowsePrevious() {
		previousIndex = currentIndex;

		if (currentIndex == 0) {
			currentIndex = weapons.Count - 1;
		}
		else {
			currentIndex--;
		}
	}
	
	public void HolsterWeapon(bool shouldDraw, bool insta = false) {
		crosshair.ToggleCrosshair(false);
		characterController.levelManager.ToggleFireButtons(false);
		isWeaponDrawn = false;
		draw = shouldDraw;

		if (aimButton != null) {
			aimButton.SetActive(false);
		}

		// A noWeapon weapon that is not being replaced, or any insta call, finishes holstering at
		// once instead of going through Holster().
		if ((!draw && currentWeapon.noWeapon) || insta) {
			OnWeaponHolstered(currentWeapon);
		}
		else {
			currentWeapon.Holster();
		}
		
		if (!draw && WeaponChanged != null) {
			WeaponChanged(null);
		}
	}

	public void DrawWeapon() {
		previousWeapon = currentWeapon;
		currentWeapon = weapons[currentIndex];
		currentWeapon.gameObject.SetActive(true);
		currentWeapon.Draw();
		// The crosshair shows for every weapon type except melee.
		crosshair.ToggleCrosshair(currentWeapon.weaponType != WeaponType.Melee);
		characterController.levelManager.ToggleFireButtons(true);
		weaponDisplay.SetData(currentWeapon.weaponName, currentWeapon.icon);

		if (weaponIcon != null) {
			weaponIcon.sprite = currentWeapon.icon;
		}
		if (WeaponChanged != null) {
			WeaponChanged(currentWeapon);
		}
	}

	public void InstantiateWeapon(string weaponName, int index) {
		GameObject go = null;

		go = Instantiate(Resources.Load<GameObject>("Weapons/" + weaponName));

		go.transform.SetParent(rightHand);
		go.transform.localScale *= fpsCameraScale;
		// The weapon is offset by the negated position of its RightHand child, scaled by the same
		// factor, so that child lands near the rightHand anchor. For example, a child at (0.1, 0,
		// 0) puts the weapon at (-0.04, 0, 0).
		go.transform.localPosition = -go.transform.FindChild("RightHand").localPosition * fpsCameraScale;
		go.transform.localRotation = go.transform.FindChild("RightHand").localRotation;

		WeaponBehaviour weapon = go.GetComponent<WeaponBehaviour>();

		weapon.Build(this, characterController);
		// The weapon's state is forwarded to whoever subscribes to PlayerWeapons, now or later.
		weapon.WeaponStateChanged += HandleAllWeaponEvents;
		weapon.fpsHandAnimation = fpsHandsAnimation;
		weapons.Add(weapon);
		go.SetActive(index == 0);

		Transform[] children = go.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++) {
			children[i].gameObject.layer = FpsWeaponsCameraLayer;
		}
	}
	
	public void DropPickedupWeapons() {
		if (GameManager.instance.room.GameMode != (int)GameMode.GunBeast) {
			HolsterWeapon(false);
			// Slots 0 to 3 hold the fixed loadout, so only later, picked-up weapons are destroyed.
			// Walking down from the end keeps RemoveAt from shifting entries not yet visited.
			for (int i = weapons.Count - 1; i > 3; i--) {
				Destroy(weapons[i].gameObject);
				Destroy(weapons[i]);
				weapons.RemoveAt(i);
			}

			currentIndex = 0;
			currentWeapon = weapons[0];
			previousWeapon = weapons[0];

			weaponDisplay.SetData(currentWeapon.weaponName, currentWeapon.icon);
		}
	}

	public void CheckMoveToNextWeapon() {
		numberOfKills++;
		
		if (gunBeastCurrentIndex < 7) {
			// The kills needed drop by one per step: 8 at index 0 and 2 at index 6, or 35 in total
			// to reach index 7. After that, the next call ends the GunBeast game.
			if (numberOfKills >= 8 - gunBeastCurrentIndex) {
				numberOfKills = 0;
				gunBeastCurrentIndex++;
				OnSelectNextWeapon();
			}
		}
		else {
			GameManager.instance.OnGunBeastEnd();
		}
	}

	public bool HasWeapon(string prefabName) {
		for (int i = 0; i < weapons.Count; i++) {
			if (weapons[i].weaponPrefab == prefabName) {
				return true;
			}
		}
		return false;
	}
}
