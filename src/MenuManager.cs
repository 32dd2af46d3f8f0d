/*
 * Runs the main menu. On Awake it works out the game variant from the bundle identifier, restores
 * the player name, and sets backgrounds, logo, music and map previews to match that variant. Menu
 * choices are written through Prefs under keys such as Era, RedEra, BlueEra, Map, GameMode and
 * CreateOrJoin, and later steps read them back, so StartOnlineGame, CreateRoom and JoinRoom depend
 * on those keys being set first. Network callbacks inherited from NetworkBehaviour update lobby
 * counts and the room list, hide the waiting overlay, load the loading scene once a room is
 * joined, and reload the menu on failures. Map previews are refreshed through
 * ChangeMap_ChangeMapEvent, which also handles the ChangeMap event and wraps a shared currentMap
 * index.
 */
using Mivalix;
using Mivalix.Ads;
using Mivalix.Network;
using ExitGames.Client.Photon;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class MenuManager : NetworkBehaviour
{
    #region Variables ________________________________________________________

    // PREFABS
    public GameObject roomDataPrefab;
    public GameObject roomListParent;

    public GameObject gettingInformation;

    public Animator onlineRoomSelectAnimator;
    public Animator onlineCharSelectAnimator;

    GameObject menuMusic;

    public InputField playerNameText;

    public Text tdmRoomCount;
    public Text tdmPlayerCount;

    public Text ctfRoomCount;
    public Text ctfPlayerCount;

    public Text gbRoomCount;
    public Text gbPlayerCount;

    private List<TypedLobbyInfo> lobbyStatistics;
    /// <summary>
    /// Holds the latest GetRoomList result and is replaced on every UpdateRoomList.
    /// </summary>
    private RoomInfo[] rooms = null;

    /// <summary>
    /// Zero-based index of the selected map; it is saved as currentMap + 1 under "Map" and read
    /// back by subtracting 1.
    /// </summary>
    private int currentMap = 0;
    /// <summary>
    /// Modulus for wrapping currentMap; the map sprite and name arrays are indexed by currentMap,
    /// so each needs at least this many entries.
    /// </summary>
    private int mapCount = 6;

    public Sprite[] stoneMaps;
    public Sprite[] steamMaps;
    public Sprite[] spaceMaps;

    public Sprite[] backgrounds;
    public Image [] backgroundImages;

    public Sprite[] logos;

    public AudioClip[] musics;

    public MapDefinition[] mapDefinitions;

    public Slider experienceSlider;
    public Text experienceNumberText;

    public string[] stoneMapNames;
    public string[] steamMapNames;
    public string[] spaceMapNames;

    /// <summary>
    /// Set to (int)Constants.game in CustomizeMenuByAge; it indexes backgrounds, logos and musics,
    /// and mode + 1 is passed as the era value.
    /// </summary>
    private int mode = 0;

    public Image logo;

    /// <summary>
    /// Starts true and is false only from Connect until Disconnect; while it is true ResetMenu does
    /// nothing.
    /// </summary>
    bool noReset = true;

    #endregion


    // - PRIVATE ----------------------------------------

    void Awake()
    {
        // Removes music kept alive from an earlier visit, so PlayMusic later builds a fresh object
        // because the menuMusic field starts null.
        GameObject _menuMusic = GameObject.Find("MenuMusic");

        if (_menuMusic != null)
        {
            Destroy(_menuMusic);
        }

        // The last dot-separated segment, upper-cased, must match a Game member name, e.g.
        // "a.b.clash" gives CLASH; Enum.Parse throws if none matches.
        string[] separatedName = Application.bundleIdentifier.Split('.');
        Constants.game = (Game)Enum.Parse(typeof(Game), separatedName[separatedName.Length - 1].ToUpperInvariant());

        Time.timeScale = 1f;
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        

        // A first-run name is "PLAYER " plus four digits, 1000 to 9998, because the integer
        // Random.Range excludes its upper bound.
        if (Prefs.GetString("PlayerName", string.Empty) == string.Empty)
        {
            Prefs.SetString("PlayerName", "PLAYER " + UnityEngine.Random.Range(1000, 9999));
        }

        playerNameText.text = Prefs.GetString("PlayerName");

        if (Map.instance != null)
        {
            Destroy(Map.instance.gameObject);
        }

        // Removed again in OnDestroy, so after a scene reload the static event does not keep
        // calling a destroyed menu.
        ChangeMap.ChangeMapEvent += ChangeMap_ChangeMapEvent;
        PopulateExperience();
        CustomizeMenuByAge();
        CreateNotificationManager();
    }

    void CreateNotificationManager()
    {
        // It persists across scene loads, so later menu loads find it and skip creating another.
        if (FindObjectOfType<NotificationManager>() == null)
            DontDestroyOnLoad(new GameObject("NotificationManager", typeof(NotificationManager)));
    }

    /// <summary>
    /// The era setters first run with the initial mode 0 (era 1); mode is then taken from the
    /// variant, and for variants other than CLASH the setters run again with that variant's era.
    /// </summary>
    private void CustomizeMenuByAge()
    {
        SetEra(mode + 1);
        SetBlueEra(mode + 1);
        SetRedEra(mode + 1);


        if (Constants.game == Game.CLASH)
        {
            offlineButtons[0].SetActive(false);
            offlineButtons[1].SetActive(true);

            onlineButtons[0].SetActive(false);
            onlineButtons[1].SetActive(true);
        }
        else
        {
            offlineButtons[0].SetActive(true);
            offlineButtons[1].SetActive(false);

            onlineButtons[0].SetActive(true);
            onlineButtons[1].SetActive(false);
        }

        

        mode = (int)Constants.game;

        if (Constants.game != Game.CLASH)
        {
            SetEra(mode + 1);
            SetRedEra(mode + 1);
            SetBlueEra(mode + 1);
        }

        foreach(Image image in backgroundImages)
        {
            image.sprite = backgrounds[mode];
        }

        logo.sprite = logos[mode];

        PlayMusic();
    }

    /// <summary>
    /// Runs only when the music option is on and no music object exists. It builds the object from
    /// the MenuMusic resource, keeps it across scene loads and destroys it after one clip length,
    /// so the track plays once. With the option off it removes any existing object.
    /// </summary>
    public void PlayMusic()
    {
        if (Prefs.GetBool(Options.MusicOn, true))
        {
            if (menuMusic == null)
            {
                menuMusic = Instantiate(Resources.Load<GameObject>("MenuMusic"));
                menuMusic.name = "MenuMusic";

                menuMusic.GetComponent<AudioSource>().clip = musics[mode];
                menuMusic.GetComponent<AudioSource>().Play();

                DontDestroyOnLoad(menuMusic);
                // Once the delayed destroy fires, Unity's overloaded == makes menuMusic compare
                // equal to null, so a later call creates a new object.
                Destroy(menuMusic, menuMusic.GetComponent<AudioSource>().clip.length);
            }
        }
        else if (menuMusic != null)
        {
            Destroy(menuMusic);
            menuMusic = null;
        }
    }

    void OnDestroy()
    {
        ChangeMap.ChangeMapEvent -= ChangeMap_ChangeMapEvent;
    }

    void PopulateExperience()
    {
        var exp = Prefs.GetInt("Experience", 0);
        experienceNumberText.text = Experience.XPToLevel(exp).ToString();
        experienceSlider.minValue = 0;
        experienceSlider.maxValue = 1;
        // The slider is fixed to 0–1 because the value is the progress ratio toward the next
        // level, not raw XP.
        experienceSlider.value = Experience.CurrentXPLevelUpRatio(exp);
    }

    /// <summary>
    /// placement is 1-based, so placement 1 uses mapDefinitions[0]; direction 0 leaves currentMap
    /// unchanged and only refreshes sprites and name.
    /// </summary>
    public void PopulateMapImages(int placement)
    {
        ChangeMap_ChangeMapEvent(mapDefinitions[placement - 1].gameObject, 0);
    }

    public void QuitApp()
    {
        Application.Quit();
    }

    void ChangeMap_ChangeMapEvent(GameObject go, int direction)
    {
        // Adding mapCount keeps the sum non-negative because C# % keeps the dividend's sign. With
        // 6 maps, 0 - 1 + 6 = 5 wraps to the last map, and 5 + 1 + 6 = 12 gives 0. This holds for
        // any direction down to -mapCount.
        currentMap = (currentMap + direction + mapCount) % mapCount;


        MapDefinition md = go.GetComponentInChildren<MapDefinition>();
        md.id = currentMap;

        // Placements 1, 3 and 4 show one map on both halves from "Era" and hide the splitter.
        // Placement 2 takes red and blue from their own eras and shows the splitter. An era
        // matching no case leaves sprites and text unchanged.
        switch (md.placement)
        {
            case 1:
            case 4:

                switch (Prefs.GetInt("Era"))
                {
                    case (int)TimeZone.StoneAge:
                        md.mapRed.sprite = stoneMaps[currentMap];
                        md.mapBlue.sprite = stoneMaps[currentMap];
                        md.info.text = stoneMapNames[currentMap];
                        break;
                    case (int)TimeZone.SteamPunk:
                        md.mapRed.sprite = steamMaps[currentMap];
                        md.mapBlue.sprite = steamMaps[currentMap];
                        md.info.text = steamMapNames[currentMap];
                        break;
                    case (int)TimeZone.SpaceZone:
                        md.mapRed.sprite = spaceMaps[currentMap];
                        md.mapBlue.sprite = spaceMaps[currentMap];
                        md.info.text = spaceMapNames[currentMap];
                        break;
                }

                md.splitter.enabled = false;
                break;
            case 2:

                switch (Prefs.GetInt("RedEra"))
                {
                    case (int)TimeZone.StoneAge:
                        md.mapRed.sprite = stoneMaps[currentMap];
                        md.info.text = stoneMapNames[currentMap];
                        break;
                    case (int)TimeZone.SteamPunk:
                        md.mapRed.sprite = steamMaps[currentMap];
                        md.info.text = steamMapNames[currentMap];
                        break;
                    case (int)TimeZone.SpaceZone:
                        md.mapRed.sprite = spaceMaps[currentMap];
                        md.info.text = spaceMapNames[currentMap];
                        break;
                }

                // Runs after the red switch, so the shown name comes from the blue era whenever
                // that era matches a case.
                switch (Prefs.GetInt("BlueEra"))
                {
                    case (int)TimeZone.StoneAge:
                        md.mapBlue.sprite = stoneMaps[currentMap];
                        md.info.text = stoneMapNames[currentMap];
                        break;
                    case (int)TimeZone.SteamPunk:
                        md.mapBlue.sprite = steamMaps[currentMap];
                        md.info.text = steamMapNames[currentMap];
                        break;
                    case (int)TimeZone.SpaceZone:
                        md.mapBlue.sprite = spaceMaps[currentMap];
                        md.info.text = spaceMapNames[currentMap];
                        break;
                }

                md.splitter.enabled = true;
                break;
            case 3:

                switch (Prefs.GetInt("Era"))
                {
                    case (int)TimeZone.StoneAge:
                        md.mapRed.sprite = stoneMaps[currentMap];
                        md.mapBlue.sprite = stoneMaps[currentMap];
                        md.info.text = stoneMapNames[currentMap];
                        break;
                    case (int)TimeZone.SteamPunk:
                        md.mapRed.sprite = steamMaps[currentMap];
                        md.mapBlue.sprite = steamMaps[currentMap];
                        md.info.text = steamMapNames[currentMap];
                        break;
                    case (int)TimeZone.SpaceZone:
                        md.mapRed.sprite = spaceMaps[currentMap];
                        md.mapBlue.sprite = spaceMaps[currentMap];
                        md.info.text = spaceMapNames[currentMap];
                        break;
                }

                md.splitter.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Drops a leftover session when the menu opens; noReset is still true, so the resulting
    /// disconnect callback does not reload the scene.
    /// </summary>
    void Start ()
    {
        AdManager.Start();

        if (Networking.Connected)
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Gives all three era keys one value and refreshes the single-era placements 1, 3 and 4.
    /// </summary>
    public void SetEra(int era)
    {
        Prefs.SetInt("Era", era);
        Prefs.SetInt("RedEra", era);
        Prefs.SetInt("BlueEra", era);

        PopulateMapImages(1);
        PopulateMapImages(3);
        PopulateMapImages(4);
    }

    public void SetBlueEra(int era)
    {
        Prefs.SetInt("BlueEra", era);

        // Only placement 2 shows the blue era on its own half.
        PopulateMapImages(2);
    }

    public void SetRedEra(int era)
    {
        Prefs.SetInt("RedEra", era);

        PopulateMapImages(2);
        PopulateMapImages(3);
    }

    public void SetName()
    {
        // Accepts names of at least four characters after trimming; a shorter entry is discarded
        // and the stored name is put back in the field.
        if (playerNameText.text.Trim().Length > 3)
        {
            Prefs.SetString("PlayerName", playerNameText.text.Trim());
        }
        else
        {
            playerNameText.text = Prefs.GetString("PlayerName");
        }
    }

    public void SetCharacter(int character)
    {
        Prefs.SetInt("Character", character);
    }

	public void StartGame()
    {
        // Saved 1-based, so currentMap 0 is stored as Map 1.
        Prefs.SetInt("Map", currentMap + 1);

        SceneManager.LoadScene("loading");
    }

    public void StartOnlineGame()
    {
        Prefs.SetInt("Map", currentMap + 1);

        gettingInformation.SetActive(true);

        // SetDefaultRoomCreate sets 0 (create) and SelectJoinRoom sets 1 (join the room saved
        // under "Room").
        if (Prefs.GetInt("CreateOrJoin") == 0)
        {
            CreateRoom();
        }
        else
        {
            JoinRoom();
        }
    }

    public void SetOnlineMode(bool online)
    {
        Prefs.SetBool("IsOnline", online);
    }

    #region Networking

    public void Connect()
    {
        // Cleared before the reachability check, so a device with no connection reloads the menu
        // at once.
        noReset = false;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ResetMenu();
            return;
        }

        // The argument is "v2." followed by the Game name, e.g. "v2.CLASH".
        Networking.Connect("v2." + Constants.game.ToString());
    }

    public void Disconnect()
    {
        // Set before disconnecting so the disconnect callback does not reload the scene.
        noReset = true;
        Networking.Disconnect();
    }

    public void JoinLobby(int lobby)
    {
        // The number is cast to GameMode and the member name becomes the lobby name; the number is
        // kept under "GameMode" for CreateRoom and the room list.
        Networking.JoinLobby(((GameMode)lobby).ToString());
        Prefs.SetInt("GameMode", lobby);
    }

    public void LeaveLobby()
    {
        Networking.LeaveLobby();
    }

    public void UpdateLobbyStatistics()
    {
        lobbyStatistics = Networking.LobbyStatistics;

        // Only lobbies named TeamDeathmatch, CaptureTheFlag and GunBeast update labels; others are
        // ignored, and labels for absent lobbies keep their old text.
        for (int i = 0; i < lobbyStatistics.Count; i++)
        {
            switch (lobbyStatistics[i].Name)
            {
                case "TeamDeathmatch":
                    tdmRoomCount.text = lobbyStatistics[i].RoomCount.ToString();
                    tdmPlayerCount.text = lobbyStatistics[i].PlayerCount.ToString();
                    break;

                case "CaptureTheFlag":
                    ctfRoomCount.text = lobbyStatistics[i].RoomCount.ToString();
                    ctfPlayerCount.text = lobbyStatistics[i].PlayerCount.ToString();
                    break;

                case "GunBeast":
                    gbRoomCount.text = lobbyStatistics[i].RoomCount.ToString();
                    gbPlayerCount.text = lobbyStatistics[i].PlayerCount.ToString();
                    break;
            }
        }
    }

    /// <summary>
    /// mapId is 1-based and the result is always 11 characters. A 15-letter name becomes its first
    /// 10 letters plus "."; a 4-letter name gains 7 trailing spaces; an unmatched era gives 11
    /// spaces.
    /// </summary>
    public string GetMapName(int mapId, int era)
    {
        string name = string.Empty;

        switch (era)
        {
            case (int)TimeZone.StoneAge:
                name = stoneMapNames[mapId - 1];
                break;
            case (int)TimeZone.SteamPunk:
                name = steamMapNames[mapId - 1];
                break;
            case (int)TimeZone.SpaceZone:
                name = spaceMapNames[mapId - 1];
                break;
        }

        if (name.Length > 10)
        {
            name = name.Substring(0, 10) + ".";
        }

        name = name + "           ";

        return name.Substring(0, 11);
    }

    public void SetDefaultRoomCreate()
    {
        SetBlueEra(Prefs.GetInt("Era"));
        SetRedEra(Prefs.GetInt("Era"));
        // Makes the next StartOnlineGame create a room using the shared era for both teams.
        Prefs.SetInt("CreateOrJoin", 0);
    }

    public void UpdateRoomList()
    {
        // Clears the entries from the previous update before rebuilding from GetRoomList.
        for (int i = roomListParent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(roomListParent.transform.GetChild(i).gameObject);
        }

        rooms = Networking.GetRoomList();

        GameObject currentGo = null;

        RoomInfoManager newRoomInfoManager = null;
        RoomInfo currentRoomInfo = null;

        // Read once, so every entry is initialized with the same server time.
        double time = Networking.GetServerTime();

        for (int i = 0; i < rooms.Length; i++)
        {
            currentRoomInfo = rooms[i];

            currentGo = Instantiate(roomDataPrefab);

            // Passing false keeps the prefab's local layout rather than its world position under
            // the list.
            currentGo.transform.SetParent(roomListParent.transform, false);

            newRoomInfoManager = currentGo.GetComponent<RoomInfoManager>();

            newRoomInfoManager.Initialize(this, (GameMode)Prefs.GetInt("GameMode"), currentRoomInfo, delegate (string roomName, string map)
            {
                SelectJoinRoom(roomName, map);
            },
            time);
        }
    }

    #endregion

    public void SelectJoinRoom(string roomName, string map)
    {
        Prefs.SetString("Room", roomName);

        // map has the form "Map,RedEra,BlueEra" written by CreateRoom. "3,1,2" sets currentMap 2,
        // Era and RedEra 1, and BlueEra 2; StartOnlineGame then saves Map 3 and joins. int.Parse
        // throws on a malformed field.
        string[] levelProps = map.Split(',');
        currentMap = int.Parse(levelProps[0]) - 1;

        Prefs.SetInt("Era", int.Parse(levelProps[1]));
        Prefs.SetInt("RedEra", int.Parse(levelProps[1]));
        Prefs.SetInt("BlueEra", int.Parse(levelProps[2]));

        Prefs.SetInt("CreateOrJoin", 1);

        StartOnlineGame();
    }

    public void JoinRoom()
    {
        gettingInformation.SetActive(true);
        Prefs.SetBool("IsNewRoom", false);
        Networking.JoinRoom(Prefs.GetString("Room"));
    }

    public void CreateRoom()
    {
        Prefs.SetBool("IsNewRoom", true);
         // The room name is "Name " plus six digits from 100000 to 999998; the property string
         // packs Map, RedEra and BlueEra in the order SelectJoinRoom parses.
         Networking.CreateRoom("Name " + UnityEngine.Random.Range(100000, 999999), false, false, 16, Prefs.GetInt("Map") + "," + Prefs.GetInt("RedEra") + "," + Prefs.GetInt("BlueEra"), (GameMode)Prefs.GetInt("GameMode"));
    }


    #region Events ________________________________________________________

    public override void OnDSConnected()
    {
        // Sent on each connection, so a name changed through SetName applies from the next
        // connect.
        Networking.PlayerName = Prefs.GetString("PlayerName");

        gettingInformation.SetActive(false);
        UpdateLobbyStatistics();
    }

    public override void OnDSDisconnected()
    {
        ResetMenu();
    }

    public override void OnDSCreateRoomFailed(object[] codeAndMsg)
    {
        ResetMenu();
    }

    /// <summary>
    /// Join failures only hide the overlay and keep the menu, whereas a failed create resets it.
    /// </summary>
    public override void OnDSJoinRoomFailed(object[] codeAndMsg)
    {
        gettingInformation.SetActive(false);
    }

    public override void OnDSRandomJoinFailed(object[] codeAndMsg)
    {
        gettingInformation.SetActive(false);
    }

    public override void OnDSConnectionFail(DisconnectCause cause)
    {
        ResetMenu();
    }

    public override void OnDSJoinedLobby()
    {
        gettingInformation.SetActive(false);
    }

    public override void OnDSLobbyStatisticsUpdate()
    {
        UpdateLobbyStatistics();
    }

    public override void OnDSReceivedRoomListUpdate()
    {
        UpdateRoomList();
    }

    public override void OnDSJoinedRoom()
    {
        SceneManager.LoadScene("loading");
        // Paused right after requesting the loading scene; nothing in this class resumes it.
        Networking.SetMessageQueueRunning(false);
    }

    #endregion

    /// <summary>
    /// Reloads the active scene only when Connect has cleared noReset; music is destroyed first
    /// because it survives scene loads.
    /// </summary>
    void ResetMenu()
    {
        if (!noReset)
        {
            if (menuMusic != null)
            {
                Destroy(menuMusic);
            }

            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Opens the platform's store page on Android or iPhone; other platforms do nothing.
    /// </summary>
    public void InfoClick()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("market://search?q=pub:Mivalix");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("https://itunes.apple.com/ie/artist/mivalix/id000000000");
        }
    }

    /// <summary>
    /// Index 0 is shown for variants other than CLASH and index 1 for CLASH, so each array needs at
    /// least two entries.
    /// </summary>
    public GameObject[] offlineButtons;
    public GameObject[] onlineButtons;

    static Dictionary<string, int> bg;
}
