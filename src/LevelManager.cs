/*
 * Runs one match scene: it spawns the local player online or offline, leads them through character
 * and weapon selection, starts play, and handles pause, death, respawn, end of game and the
 * scoreboard. AdManager callbacks fill shared fields (loadedInterstitial, requestedInterstitial,
 * loadedRewarded). The rest timer in Update, the death flow and the reward button all read and
 * clear these fields. Setup runs as SpawnPlayer (reached through RoomSyncDone), then
 * SetCharacterModel, then StartPlayer, which sets isGameStarted and applies the map zones. Mode,
 * era, character and weapon choices are kept in Prefs under string keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mivalix;
using Mivalix.Ads;
using Mivalix.Controllers;
using Mivalix.Crosshair;
using Mivalix.Maps;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using Mivalix.Network;
using PlayerPrefs = Prefs;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// References to the pieces of a weapon instance that ChangePlayerWeapon builds under a hand
    /// bone. A component is left null when the weapon has no matching component.
    /// </summary>
    public struct WeaponInfo
    {
        public GameObject go;
        public Animation animation;
        public ParticleSystem particle;
        public AudioSource audio;
        public WeaponBehaviour weaponBehaviour;
    }
    public RuntimeBuilder runtimeBuilder;

    public Canvas canvas;
   
    public DisplayBar healthBar;

    public WeaponDisplay weaponDisplay;

    public Animation bloodSplatterAnimation;

    public event System.Action OnGamePaused = null;

    public event System.Action OnGameResumed = null;

    public event System.Action OnGameEnd = null;

    public MapManager mapManager;

    public GameObject gameUI,
        characterSelectionUI,
        weaponSelectionUI,
        dieUI;

    public Button reSpawnButton, SyncCancelButton;

    /// <summary>
    /// Seconds of offline play between rest-break interstitial requests, measured from
    /// lastRestTime.
    /// </summary>
    private float restDurationSeconds = 300;
    public GameObject restUI;
    public Button restButton;

    public GameObject onlinePauseMenu, offlinePauseMenu;

    public GameObject playerInfoPrefab;

    public Text redScoreUI;

    public Text blueScoreUI;

    public RectTransform redPlayersParent;
    public RectTransform bluePlayersParent;
    public RectTransform grayPlayersParent;

    /// <summary>
    /// Per-team player lists sorted by descending score. PopulateScoreboard rebuilds them on every
    /// call.
    /// </summary>
    private List<PlayerView> redPlayersOrdered;
    private List<PlayerView> bluePlayersOrdered;
    private List<PlayerView> grayPlayersOrdered;

    public UnityEngine.EventSystems.EventTrigger eventTrigger;

    public Animator weaponSelectAnimator;

    public Animator charSelectAnimator;

    public Animator rewardVideoAnimator;

    public Button rewardVideoButton;

    /// <summary>
    /// Weapon name saved by RequestRewardedWeapon. OnRewardAdComplete uses it to unlock the
    /// matching selector after the reward ad finishes.
    /// </summary>
    private string requestedRewardWeapon;

    /// <summary>
    /// Sums of player kills, added up by PopulateSingleTeam. UpdateScore shows them as the Team
    /// Deathmatch score.
    /// </summary>
    private int redScore;
    private int blueScore;

    public GameObject syncRoomPrompt;
    public GameObject watchCam;

    public Slider experienceSlider;
    public Text experienceNumberText;

    /// <summary>
    /// Scratch reference to the scoreboard row that PopulateSingleTeam is filling.
    /// </summary>
    private PlayerInfo tempPlayerInfo;

    [HideInInspector]
    public InputControl inputControl;

    private GameObject player;

    [HideInInspector]
    public NetworkPlayer networkPlayer;

    [HideInInspector]
    public Transform spawnPosition;

    public GameObject fireButton, secondaryFireButton;

    public Material[] characterMaterials;

    /// <summary>
    /// Index combining era and character, computed in SetCharacterModel.
    /// </summary>
    [HideInInspector]
    public int model;

    public AudioSource gameOverAudioClip;
    /// <summary>
    /// Id of an interstitial that has loaded but not yet been shown. ShowInterstitial and
    /// ReSpawnPlayer show it once, then set this back to null.
    /// </summary>
    private string loadedInterstitial;
    private string loadedRewarded;

    /// <summary>
    /// Time the rest timer last restarted. Start, Update and ShowInterstitial set it.
    /// </summary>
    private float lastRestTime;
    /// <summary>
    /// Non-null while a rest-break interstitial asked for by Update is pending.
    /// OnInterstitialLoaded shows the rest UI only in that case.
    /// </summary>
    private string requestedInterstitial;

    /// <summary>
    /// Becomes true in StartPlayer. Until then Update never requests rest-break ads.
    /// </summary>
    private bool isGameStarted;

    protected void Awake()
    {
        // These are static events, so OnDestroy must remove every handler added here. Otherwise
        // AdManager would keep calling a destroyed component.
        AdManager.OnInterstitialLoaded += OnInterstitialLoaded;
        AdManager.OnInterstitialFailedToLoad += OnInterstitialFailedToLoad;
        AdManager.OnRewardAdFecthed += OnRewardAdFecthed;
        AdManager.OnRewardAdFailedToFetch += OnRewardAdFailedToFetch;
        AdManager.OnRewardAdComplete += OnRewardAdComplete;
        AdManager.OnRewardAdInComplete += OnRewardAdInComplete;
        // The cancel button on the sync prompt only appears after 10 seconds of waiting.
        Invoke("ActivateCancelSyncButton", 10f);
    }

    protected void OnDestroy()
    {
        AdManager.OnInterstitialLoaded -= OnInterstitialLoaded;
        AdManager.OnInterstitialFailedToLoad -= OnInterstitialFailedToLoad;
        AdManager.OnRewardAdFecthed -= OnRewardAdFecthed;
        AdManager.OnRewardAdFailedToFetch -= OnRewardAdFailedToFetch;
        AdManager.OnRewardAdComplete -= OnRewardAdComplete;
        AdManager.OnRewardAdInComplete -= OnRewardAdInComplete;
        NetworkPlayer.AssignWeapon -= ChangePlayerWeapon;
        StopMenuMusic();
    }

    private void ActivateCancelSyncButton()
    {
        SyncCancelButton.gameObject.SetActive(true);
    }

    protected void Start()
    {
        Application.targetFrameRate = 60;
        // Starts the rest-break countdown from scene start, so the first request comes after
        // restDurationSeconds.
        lastRestTime = Time.time;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PopulateExperience();
    }

    protected void Update()
    {
        // Turns the skybox steadily as game time passes.
        RenderSettings.skybox.SetFloat("_Rotation", Time.time);

        if (isGameStarted && !GameManager.instance.isOnline)
        {
            // With no pending request, a rest ad is requested after 300 s. With one still pending,
            // it retries every 60 s. Example: lastRestTime 100 and no request gives a request once
            // Time.time passes 400. If the request stays unanswered, the next try comes after 460.
            if ((requestedInterstitial == null && Time.time > lastRestTime + restDurationSeconds) || (requestedInterstitial != null && Time.time > lastRestTime + 60))
            {
                lastRestTime = Time.time;
                requestedInterstitial = AdManager.LoadInterstitial();
            }
        }
    }

    private void PopulateExperience()
    {
        // Stored total XP is turned into a level number and into the 0 to 1 progress toward the
        // next level.
        int xpAmount = PlayerPrefs.GetInt("Experience", 0);
        experienceNumberText.text = Experience.XPToLevel(xpAmount).ToString();

        experienceSlider.minValue = 0f;
        experienceSlider.maxValue = 1f;
        experienceSlider.value = Experience.CurrentXPLevelUpRatio(xpAmount);
    }

    /// <summary>
    /// Plays a clip fully in 3D (spatialBlend 1) on a temporary object. The object is destroyed
    /// once the clip's length has passed.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
    {
        GameObject go = new GameObject("SoundFX");
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.spatialBlend = 1;
        Destroy(go, clip.length);
        source.Play();
    }

    public void SpawnPlayer()
    {
        if (GameManager.instance.IsOnline())
        {
            // Online, each team has its own era. Offline, both zones use the single "Era" key.
            mapManager.teamRedsZone = (TimeZone)PlayerPrefs.GetInt("RedEra");
            mapManager.teamBluesZone = (TimeZone)PlayerPrefs.GetInt("BlueEra");



            // Spawned through Networking at the watch camera. Spawn points are not used here.
            player = Networking.Instantiate("NetworkPrefabs/Player", watchCam.transform.position, Quaternion.identity, 0);

            networkPlayer = player.GetComponent<NetworkPlayer>();

            Mivalix.GameManager.instance.player = networkPlayer;
            // Lets NetworkPlayer build weapon models through ChangePlayerWeapon. OnDestroy removes
            // this handler.
            NetworkPlayer.AssignWeapon += ChangePlayerWeapon;

            if (PlayerPrefs.GetInt("GameMode") == (int)GameMode.GunBeast)//GunBeast
            {
                Destroy(eventTrigger);
            }
        }
        else
        {
            syncRoomPrompt.SetActive(false);

            mapManager.teamRedsZone = (TimeZone)PlayerPrefs.GetInt("Era");
            mapManager.teamBluesZone = (TimeZone)PlayerPrefs.GetInt("Era");

            Transform t = watchCam.transform;


            // Range(0, 2) returns 0 or 1 because the integer upper bound is exclusive. This gives
            // an even pick between a random red and a random blue spawn point.
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    t = GameManager.instance.redPlayerPositions[UnityEngine.Random.Range(0, GameManager.instance.redPlayerPositions.Length)].transform;
                    break;
                case 1:
                    t = GameManager.instance.bluePlayerPositions[UnityEngine.Random.Range(0, GameManager.instance.bluePlayerPositions.Length)].transform;
                    break;
            }

            // Raised one unit above the spawn point. The networking components are then removed,
            // since offline play has no remote copies.
            player = Instantiate(Resources.Load<GameObject>("NetworkPrefabs/Player"), t.position + Vector3.up, t.rotation);

            Destroy(player.GetComponent<PhotonTransformView>());
            Destroy(player.GetComponent<NetworkPlayer>());


            charSelectAnimator.SetTrigger("slideInFromDown");
        }

        // Connects the player to this scene's UI and input. The player is then kept inactive until
        // StartPlayer shows it.
        if (player != null)
        {
            inputControl = GetComponent<InputControl>();
            inputControl.SetControllingCharacter(player.GetComponent<PlayerCharacterController>());

            player.GetComponent<CrosshairBehaviour>().parentCanvas = canvas;
            player.GetComponent<PlayerHealth>().healthBar = healthBar;
            player.GetComponentInChildren<PlayerWeapons>().weaponDisplay = weaponDisplay;
            player.GetComponent<PlayerCharacterController>().levelManager = this;
            Destroy(player.GetComponent<AnimController>());

            player.SetActive(false);
        }
    }

    /// <summary>
    /// Sets up time capsules and the starting zone. Online, it reads
    /// GameManager.instance.player.Team, so it only works after SpawnPlayer has assigned that
    /// player.
    /// </summary>
    public void AdjustMapZones()
    {
        if (GameManager.instance.IsOnline())//Online
        {
            if (PlayerPrefs.GetInt("GameMode") == (int)GameMode.GunBeast)//GunBeast
            {
                foreach (TimeCapsule capsule in FindObjectsOfType<TimeCapsule>())
                {
                    capsule.gameObject.SetActive(false);
                }
            }
            else//Other Modes
            {
                foreach (TimeCapsule capsule in FindObjectsOfType<TimeCapsule>())
                {
                    if(mapManager.teamRedsZone == mapManager.teamBluesZone)
                    { 
                        capsule.gameObject.SetActive(false); // disable time capsule if zones are equal
                    }
                    else
                    {
                        if (capsule.team == Team.Red)
                        {
                            capsule.inZone = mapManager.teamRedsZone;
                            capsule.outZone = mapManager.teamBluesZone;
                        }

                        if (capsule.team == Team.Blue)
                        {
                            capsule.inZone = mapManager.teamBluesZone;
                            capsule.outZone = mapManager.teamRedsZone;
                        }

                        // The player's own team capsule gets its trigger collider turned off and
                        // is marked as the home zone.
                        if (capsule.team == GameManager.instance.player.Team)
                        {
                            capsule.GetComponent<SphereCollider>().enabled = false;
                            capsule.GetComponent<TextureScroll>().SetItAsMyZone();
                        }
                    }

                }
            }

            // Any team other than Red, including Gray or None, starts in the blue zone.
            switch (GameManager.instance.player.Team)
            {
                case Team.Red:
                    mapManager.ChangeZone(mapManager.teamRedsZone, 0f);
                    break;

                default:
                    mapManager.ChangeZone(mapManager.teamBluesZone, 0f);
                    break;
            }
        }
        else //Offline
        {


            // Offline, both zones come from the same era, so capsules serve no purpose and the red
            // zone is used.
            foreach (TimeCapsule capsule in FindObjectsOfType<TimeCapsule>())
            {
                capsule.gameObject.SetActive(false);
            }
            mapManager.ChangeZone(mapManager.teamRedsZone, 0f);
        }


    }

    public void RoomSyncDone()
    {
        SpawnPlayer();
    }

    public void MapSyncDone()
    {
        // Online clients other than the master compute the sun lighting for the synced map
        // locally.
        if (GameManager.instance.IsOnline() && !Networking.AmIMaster())
        {
            MapLightComputer.ComputeSunLight(null, SunLightmap.instance, mapManager.map);
        }

        syncRoomPrompt.SetActive(false);
        charSelectAnimator.SetTrigger("slideInFromDown");
        runtimeBuilder.enabled = true;
    }

    public void ToggleDieUI(bool isOn)
    {
		gameUI.SetActive(!isOn);
		dieUI.SetActive(isOn);
    }

    /// <summary>
    /// If an interstitial is ready, it is shown and the respawn waits 2 seconds. The id is cleared
    /// so the same ad is not shown twice.
    /// </summary>
    public void ReSpawnPlayer()
    {
        ToggleDieUI(false);
        if (loadedInterstitial != null)
        {
            AdManager.ShowInterstitial(loadedInterstitial);
            loadedInterstitial = null;
            Invoke("SpawnLate", 2f);
        }
        else
        {
            SpawnLate();
        }
    }

    private void SpawnLate()
    {
		// The game may have ended during the delay, so the respawn only happens while the state is
		// still Started.
		if (GameManager.instance.state == GameManager.GameState.Started)
		{
			networkPlayer.ReSpawn();
			networkPlayer.GetComponent<CrosshairBehaviour>().ToggleCrosshair(true);
		}
    }

    /// <summary>
    /// Ends selection and shows the player. It also turns on the offline rest timer through
    /// isGameStarted and applies map zones now that the team is known.
    /// </summary>
    public void StartPlayer()
    {
        isGameStarted = true;

        player.SetActive(true);
        watchCam.SetActive(false);
        characterSelectionUI.SetActive(false);
        weaponSelectionUI.SetActive(false);

        if (networkPlayer != null)
        {
            networkPlayer.Ready = true;
        }

        AdjustMapZones();

        StartCoroutine(StopMenuMusic());
        
    }

    /// <summary>
    /// Fades the menu music linearly to silence over 2 seconds, then destroys it. Example: 0.5 s
    /// into the fade, the multiplier is 1 - 0.5/2 = 0.75.
    /// </summary>
    private IEnumerator StopMenuMusic()
    {
        GameObject go = GameObject.Find("MenuMusic");
        if (go != null)
        {
            AudioSource audioS = go.GetComponent<AudioSource>();
            float initVolume = audioS.volume;
            float time = Time.time;
            float duration = 2f;
            while (Time.time < time + duration)
            {
                var multiplier = 1 - ((Time.time - time) / duration);
                // The audio object can be destroyed elsewhere during the fade, so each step checks
                // it again.
                if (audioS != null)
                {
                    audioS.volume = initVolume * multiplier;
                }
                yield return null;
            }

            if (go != null)
                Destroy(go);
        }
    }

    /// <summary>
    /// Replaces whatever hangs from the bone with the named weapon prefab from Resources/Weapons.
    /// An empty name only clears the bone and returns null.
    /// </summary>
    public WeaponInfo? ChangePlayerWeapon(GameObject bone, string weapon)
    {
        // Destroy takes effect at the end of the frame, so childCount stays the same while this
        // loop runs and every child is removed.
        for (int c = 0; c < bone.transform.childCount; c++)
        {
            Destroy(bone.transform.GetChild(c).gameObject);
        }

        if (weapon != string.Empty)
        {
            GameObject weaponObject = Instantiate(Resources.Load<GameObject>("Weapons/" + weapon));
            weaponObject.transform.parent = bone.transform;
            // The weapon is offset by the negated local position of its RightHandRemote child and
            // takes that child's rotation. This lines the grip up with the bone.
            weaponObject.transform.localPosition = -weaponObject.transform.FindChild("RightHandRemote").localPosition;
            weaponObject.transform.localRotation = weaponObject.transform.FindChild("RightHandRemote").localRotation;

            WeaponInfo wi;
            wi.go = weaponObject;
            wi.animation = weaponObject.GetComponentInChildren<Animation>();
            wi.particle = weaponObject.GetComponentInChildren<ParticleSystem>();
            wi.audio = weaponObject.GetComponentInChildren<AudioSource>();
            wi.weaponBehaviour = weaponObject.GetComponent<WeaponBehaviour>();

            return wi;
        }

        return null;
    }

    /// <summary>
    /// Every loaded ad is stored. The rest screen only appears when the load came from Update's
    /// rest timer.
    /// </summary>
    private void OnInterstitialLoaded(string adId)
    {
        loadedInterstitial = adId;
        if (requestedInterstitial != null)
        {
            restUI.SetActive(true);
            player.GetComponent<CrosshairBehaviour>().ToggleCrosshair(false);
            gameUI.SetActive(false);
        }
    }

    /// <summary>
    /// Closing the rest screen clears the request and restarts the 300-second timer. Game UI and
    /// crosshair come back only if the match is still running.
    /// </summary>
    public void ShowInterstitial()
    {
        requestedInterstitial = null;
        restUI.SetActive(false);
		if(GameManager.instance.state == GameManager.GameState.Started)
		{
			gameUI.SetActive(true);
			player.GetComponent<CrosshairBehaviour>().ToggleCrosshair(true);
		}
        lastRestTime = Time.time;
        if (loadedInterstitial != null)
        {
            AdManager.ShowInterstitial(loadedInterstitial);
            loadedInterstitial = null;
        }
    }

    /// <summary>
    /// Clearing the request puts Update back on the 300-second wait, counted from the last request,
    /// instead of the 60-second retry.
    /// </summary>
    private void OnInterstitialFailedToLoad(string adId)
    {
        requestedInterstitial = null;
        loadedInterstitial = null;
    }

    /// <summary>
    /// Locks the reward button in a grey loading state until OnRewardAdFecthed or
    /// OnRewardAdFailedToFetch updates it.
    /// </summary>
    public void RequestRewardedWeapon(string weapon)
    {
        requestedRewardWeapon = weapon;
        rewardVideoButton.interactable = false;
		Text buttonText = rewardVideoButton.transform.FindChild("Text").GetComponent<Text>();
		rewardVideoButton.transform.FindChild("Image").GetComponent<Image>().color = Color.gray;
        buttonText.text = "LOADING\nREWARD\nVIDEO...";
		buttonText.color = Color.green;
		rewardVideoAnimator.SetTrigger("slideInFromDown");
		string adName = AdManager.LoadRewardAd();
		// An empty name from LoadRewardAd goes straight to the failure handler, because no fetch
		// callback will follow.
		if (adName.Equals(string.Empty))//Handle failed to load
		{
			OnRewardAdFailedToFetch(string.Empty);
		}
    }

    public void OnRewardAdFecthed(string adId)
    {
        loadedRewarded = adId;
        rewardVideoButton.interactable = true;
        Text buttonText = rewardVideoButton.transform.FindChild("Text").GetComponent<Text>();
        rewardVideoButton.transform.FindChild("Image").GetComponent<Image>().color = Color.white;
        buttonText.text = "GET IT\nFREE FOR\nTHIS TIME";
        buttonText.color = Color.white;
    }

    public void OnRewardAdFailedToFetch(string adId)
    {
        loadedRewarded = null;
        rewardVideoButton.interactable = false;
        Text buttonText = rewardVideoButton.transform.FindChild("Text").GetComponent<Text>();
        rewardVideoButton.transform.FindChild("Image").GetComponent<Image>().color = Color.gray;
        buttonText.text = "REWARD\nNOT\nAVAILABLE";
        buttonText.color = Color.red;
    }

    /// <summary>
    /// The id is cleared before the ad ends, so a second press cannot show the same ad again.
    /// </summary>
    public void StartWatchingRewardVideo()
    {
        if (loadedRewarded != null)
        {
            AdManager.ShowRewarded(loadedRewarded);
            loadedRewarded = null;
        }
    }

    /// <summary>
    /// Unlocks and selects every weapon selector under the weapon-select panel whose name matches
    /// the requested reward weapon.
    /// </summary>
    public void OnRewardAdComplete(string adId)
    {
        WeaponStartManager[] wsms = weaponSelectAnimator.GetComponentsInChildren<WeaponStartManager>();
        foreach (WeaponStartManager wsm in wsms)
        {
            if (wsm.weaponName == requestedRewardWeapon)
            {
                wsm.Activate();
                wsm.Select();
            }
        }
    }

    private void OnRewardAdInComplete(string adId)
    {

    }

    public void SelectPrimaryWeapon(string weapon)
    {
        PlayerPrefs.SetString("Primary", weapon);
    }

    public void SelectSecondaryWeapon(string weapon)
    {
        PlayerPrefs.SetString("Secondary", weapon);
    }

    public void SelectMeleeWeapon(string weapon)
    {
        PlayerPrefs.SetString("Melee", weapon);
    }

    /// <summary>
    /// Online, time keeps running and only the scoreboard menu opens. Offline, timeScale 0 freezes
    /// play.
    /// </summary>
    public void PauseGame()
    {
        if (GameManager.instance.isOnline)
        {
            onlinePauseMenu.SetActive(true);
            PopulateScoreboard();
        }
        else
        {
            offlinePauseMenu.SetActive(true);
            Time.timeScale = 0;
        }

        if (OnGamePaused != null)
        {
            OnGamePaused();
        }
    }

    public void ResumeGame()
    {
        // Time scale returns to 1 in both modes. Listeners of OnGameResumed react to the resume.
        Time.timeScale = 1;


        if (OnGameResumed != null)
        {
            OnGameResumed();
        }
    }


    public void RestartGame()
    {
        if (Map.instance != null)
        {
            Destroy(Map.instance.gameObject);
        }

        // Loads an interstitial before leaving the scene.
        AdManager.LoadInterstitial(true);

        SceneManager.LoadScene("loading");
    }

    public void QuitGame()
    {
        if (Map.instance != null)
        {
            Destroy(Map.instance.gameObject);
        }
        StartCoroutine(StopMenuMusic());

        AdManager.LoadInterstitial(true);

        // Online, the room is left and no scene is loaded here. Offline, or without a room, the
        // menu scene loads directly.
        if (GameManager.instance.isOnline && Networking.Room != null)
        {
            Networking.LeaveRoom();
        }
        else
        {
            SceneManager.LoadScene("menu");
        }
    }

    /// <summary>
    /// Death starts an interstitial load. An empty return shows the death UI after 1 s, otherwise
    /// after 3.5 s. Respawn is locked for another 3.5 s, so the earliest respawn comes 4.5 s or 7 s
    /// after death.
    /// </summary>
    public void Die()
    {
        gameUI.SetActive(false);

        networkPlayer.GetComponent<CrosshairBehaviour>().ToggleCrosshair(false);

        // Forgets any earlier ad, so ReSpawnPlayer only shows one loaded after this death.
        loadedInterstitial = null;
        if (AdManager.LoadInterstitial().Equals(string.Empty))
        {
            Invoke("ToggleDieUIOn", 1f);
        }
        else
        {
            Invoke("ToggleDieUIOn", 3.5f);
        }
    }

    private void ToggleDieUIOn()
    {
		// Skipped if the match ended during the delay, so the death screen never covers the end
		// screen.
		if (GameManager.instance.state == GameManager.GameState.Started)
		{
			reSpawnButton.interactable = false;
			ToggleDieUI(true);
			Invoke("ToggleReSpawnButtonOn", 3.5f);
		}
	}

    private void ToggleReSpawnButtonOn()
    {
        reSpawnButton.interactable = true;
    }

    /// <summary>
    /// Goes back to the watch camera and shows the pause menu with Resume hidden, so the match
    /// cannot continue. Online, that menu also shows the final scoreboard.
    /// </summary>
    public void EndGame()
    {
        watchCam.SetActive(true);
        characterSelectionUI.SetActive(false);
        weaponSelectionUI.SetActive(false);
        ToggleDieUI(false);
        gameUI.SetActive(false);

        if (GameManager.instance.isOnline)
        {
            onlinePauseMenu.SetActive(true);
            onlinePauseMenu.transform.FindChild("Resume").gameObject.SetActive(false);
            networkPlayer.gameObject.SetActive(false);
            PopulateScoreboard();
        }
        else
        {
            player.SetActive(false);
            offlinePauseMenu.SetActive(true);
            offlinePauseMenu.transform.FindChild("Resume").gameObject.SetActive(false);
        }

        if(OnGameEnd != null)
        {
            OnGameEnd();
        }

        gameOverAudioClip.Play();
    }

    public void ToggleFireButtons(bool visible)
    {
        fireButton.SetActive(visible);
		secondaryFireButton.SetActive(visible);
    }

    /// <summary>
    /// Offline and in GunBeast there is one shared era. Otherwise the era comes from the key for
    /// the player's team. The starting value 1 is replaced on both paths.
    /// </summary>
    public int GetPlayerEra()
    {
        int era = 1;
        if (!GameManager.instance.IsOnline() || GameManager.instance.room.GameMode == (int)GameMode.GunBeast)//Offline or GunBeast
        {
            era = PlayerPrefs.GetInt("Era");
        }
        else
        {
            era = networkPlayer.Team == Team.Red ? PlayerPrefs.GetInt("RedEra") : (PlayerPrefs.GetInt("BlueEra"));
        }

        return era;
    }

    public void SetCharacterModel(int characterModel)
    {
        PlayerPrefs.SetInt("Character", characterModel);

        int era = GetPlayerEra();
        // Each era has three character slots. Example: era 2, character 3 gives (2-1)*3 + (3-1) =
        // 5.
        model = ((era - 1) * 3) + (characterModel - 1);

        if (GameManager.instance.isOnline)
        {
            networkPlayer.Model = model;

            charSelectAnimator.SetTrigger("slideOutToUp");

            // Online GunBeast skips weapon selection and starts play straight away. Every other
            // case opens the weapon selection panel next.
            if (PlayerPrefs.GetInt("GameMode") == (int)GameMode.GunBeast)
            {
                gameUI.SetActive(true);
                StartPlayer();
            }
            else
            {
                weaponSelectAnimator.SetTrigger("slideInFromDown");
            }
        }
        else
        {
            charSelectAnimator.SetTrigger("slideOutToUp");
            weaponSelectAnimator.SetTrigger("slideInFromDown");
        }


    }

    /// <summary>
    /// Scores and lists are reset first so that repeated calls do not pile up kills. GunBeast shows
    /// only the gray list. Other modes show the red and blue lists.
    /// </summary>
    public void PopulateScoreboard()
    {
        blueScore = 0;
        redScore = 0;
        bluePlayersOrdered = new List<PlayerView>();
        redPlayersOrdered = new List<PlayerView>();
        grayPlayersOrdered = new List<PlayerView>();

        SeparatePlayerList();

        if (GameManager.instance.room.GameMode != (int)GameMode.GunBeast)//Other Modes
        {
            // The panel that is switched on or off sits three levels above each list's content
            // parent.
            redPlayersParent.parent.parent.parent.gameObject.SetActive(true);
            bluePlayersParent.parent.parent.parent.gameObject.SetActive(true);
            grayPlayersParent.parent.parent.parent.gameObject.SetActive(false);

            // Destroying old rows is deferred to the end of the frame, so they briefly exist
            // alongside the new rows.
            ClearScoreboard(redPlayersParent);
            ClearScoreboard(bluePlayersParent);
            PopulateSingleTeam(redPlayersOrdered, redPlayersParent);
            PopulateSingleTeam(bluePlayersOrdered, bluePlayersParent);
        }
        else //GunBeast
        {
            redPlayersParent.parent.parent.parent.gameObject.SetActive(false);
            bluePlayersParent.parent.parent.parent.gameObject.SetActive(false);
            grayPlayersParent.parent.parent.parent.gameObject.SetActive(true);

            ClearScoreboard(grayPlayersParent);
            PopulateSingleTeam(grayPlayersOrdered, grayPlayersParent);
        }

        UpdateScore();
    }

    private void PopulateSingleTeam(List<PlayerView> orderedPlayers, RectTransform parent)
    {
        for (int i = 0; i < orderedPlayers.Count; i++)
        {
            tempPlayerInfo = Instantiate(playerInfoPrefab).GetComponent<PlayerInfo>();
            tempPlayerInfo.transform.SetParent(parent, false);
            tempPlayerInfo.SetInfo(orderedPlayers[i].Name, orderedPlayers[i].Kill.ToString(), orderedPlayers[i].Death.ToString(), orderedPlayers[i].Score.ToString());


            // Only red and blue kills count toward the team totals. Gray and None add nothing.
            switch (orderedPlayers[i].Team)
            {
                case Team.None:
                    break;
                case Team.Red:
                    redScore += orderedPlayers[i].Kill;
                    break;
                case Team.Blue:
                    blueScore += orderedPlayers[i].Kill;
                    break;
                case Team.Gray:
                    break;
                default:
                    break;
            }

            // The local player's own row is highlighted.
            if (orderedPlayers[i].ID == Networking.ID)
            {
                tempPlayerInfo.SetMine();
            }
        }
    }

    /// <summary>
    /// Players with Team.None appear in no list.
    /// </summary>
    private void SeparatePlayerList()
    {
        foreach (var kvPair in GameManager.instance.players)
        {
            switch (kvPair.Value.Team)
            {
                case Team.None:
                    break;
                case Team.Red:
                    PutInListOrdered(kvPair.Value, redPlayersOrdered);
                    break;
                case Team.Blue:
                    PutInListOrdered(kvPair.Value, bluePlayersOrdered);
                    break;
                case Team.Gray:
                    PutInListOrdered(kvPair.Value, grayPlayersOrdered);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Inserts before the first entry with a strictly lower score, which keeps the list in
    /// descending order with ties in arrival order. Example: with scores [50, 30], a new 40 goes to
    /// index 1, while a new 30 goes after the existing 30.
    /// </summary>
    private void PutInListOrdered(PlayerView tempPlayerView,List<PlayerView> orderedPlayerList)
    {
        if(orderedPlayerList.Count == 0)
        {
            orderedPlayerList.Add(tempPlayerView);
        }
        else
        {
            for (int j = 0; j < orderedPlayerList.Count; j++)
            {
                if (tempPlayerView.Score > orderedPlayerList[j].Score)
                {
                    orderedPlayerList.Insert(j, tempPlayerView);
                    return;
                }
            }
            orderedPlayerList.Add(tempPlayerView);
        }
    }

    private void ClearScoreboard(RectTransform parent)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    private void UpdateScore()
    {
        // The mode is read from Prefs here, not from the room. Capture the Flag uses the room's
        // team scores, Team Deathmatch uses the summed kills, GunBeast clears both labels, and any
        // other mode leaves them unchanged.
        switch ((GameMode)PlayerPrefs.GetInt("GameMode"))
        {
            case GameMode.CaptureTheFlag:
                redScoreUI.text = GameManager.instance.room.RedTeamScore.ToString();
                blueScoreUI.text = GameManager.instance.room.BlueTeamScore.ToString();
                break;
            case GameMode.GunBeast:
                redScoreUI.text = string.Empty;
                blueScoreUI.text = string.Empty;
                break;
            case GameMode.TeamDeathmatch:
                redScoreUI.text = redScore.ToString();
                blueScoreUI.text = blueScore.ToString();
                break;
            default:
                break;
        }

    }
}
