/*
 * Builds the menu scene in code and hands MenuManager every reference it reads: the background and
 * logo images with four sprites each, music clips, six map sprites and names per era, the name
 * input and experience display, the offline and online button groups, an options panel, and the
 * online lobby, room-list and create-room panels. An OptionsManager and a CommLayerPassive share
 * the manager's object, and an AdNetAds object is added beside it. Buttons take several actions
 * that run in the order given, so mode and panel state are set before the call that acts on them.
 * The four map carousels fill mapDefinitions across Build and BuildOnline.
 */
using Mivalix;
using Mivalix.Network;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The "menu" scene: player name, experience, era and map choice, options, offline play, and
/// the online lobbies and rooms.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Six names per era, the same count as the six map sprites per era that Build loads for that
    /// era.
    /// </summary>
    public static readonly string[] StoneMapNames = { "Mammoth Valley", "Flint Cliffs", "Lagoon", "Cave Hollow", "Tar Pits", "Boulder Ridge" };
    public static readonly string[] SteamMapNames = { "Cog Harbour", "Brass Foundry", "Airship Docks", "Rail Yard", "Boiler Works", "Smog Alley" };
    public static readonly string[] SpaceMapNames = { "Orbital Station", "Crater", "Dome", "Launch Pad", "Asteroid Belt", "Moon Base" };

    public static void Build()
    {
        // Runs on every menu build but creates the persistent layer only the first time, so
        // returning to the menu reuses the existing one.
        EnsureCommLayer();

        GameObject menuObject = new GameObject("MenuManager");
        MenuManager menu = menuObject.AddComponent<MenuManager>();
        menuObject.AddComponent<CommLayerPassive>();
        // Wakes with the menu, so the saved sound and music options reach the mixer at startup.
        OptionsManager manager = menuObject.AddComponent<OptionsManager>();
        // These are the Art mixers that Prefabs also routes its AudioSources through.
        manager.musicMixer = Art.music;
        manager.soundMixer = Art.sound;

        AdNetAds ads = new GameObject("AdNetAds").AddComponent<AdNetAds>();
        ads.appName = "game";
        ads.adPosition = AdNetAds.AdPositions.BOTTOM;

        Transform canvas = Ui.Canvas("MenuCanvas").transform;
        menu.backgroundImages = new[] { Ui.Image(canvas, "Background") };
        menu.backgrounds = Art.Sprites("background", 4);
        menu.logo = Ui.Image(canvas, "Logo");
        menu.logos = Art.Sprites("logo", 4);
        menu.musics = Art.Clips("menu_music", 4, 90f);
        menu.stoneMaps = Art.Sprites("stone_map", 6);
        menu.steamMaps = Art.Sprites("steam_map", 6);
        menu.spaceMaps = Art.Sprites("space_map", 6);
        menu.stoneMapNames = StoneMapNames;
        menu.steamMapNames = SteamMapNames;
        menu.spaceMapNames = SpaceMapNames;

        // The handler ignores the text it is passed and calls SetName without arguments.
        menu.playerNameText = Ui.Input(canvas, "PlayerName", text => menu.SetName());
        // The slider's range is 0 to 1; the level number goes to the separate Level text.
        menu.experienceSlider = Ui.Slider(canvas, "Experience", 0f, 1f);
        menu.experienceNumberText = Ui.Text(canvas, "Level");

        // Offline: the game's own era, or (CLASH) a choice of the three.
        GameObject offline = Ui.Object(canvas, "Offline");
        GameObject offlineClash = Ui.Object(canvas, "OfflineClash");
        // SetOnlineMode(false) is listed before StartGame, so the game starts with offline mode
        // already set. The clash group's PLAY does the same after one of its era buttons has
        // called SetEra with 1, 2 or 3 for stone, steam or space.
        Ui.Button(offline.transform, "PlayOffline", "PLAY", () => menu.SetOnlineMode(false), menu.StartGame);
        Ui.Button(offlineClash.transform, "StoneAge", "STONE AGE", () => menu.SetEra(1));
        Ui.Button(offlineClash.transform, "SteamPunk", "STEAM PUNK", () => menu.SetEra(2));
        Ui.Button(offlineClash.transform, "SpaceAge", "SPACE AGE", () => menu.SetEra(3));
        Ui.Button(offlineClash.transform, "PlayOfflineClash", "PLAY", () => menu.SetOnlineMode(false), menu.StartGame);
        menu.offlineButtons = new[] { offline, offlineClash };

        // Four carousel slots, each panel's placement one more than its slot: 0 offline (1), 1
        // create (2), 2 join (3) and 3 quick (4). Only slot 0 is filled here; BuildOnline fills
        // the rest, so it must run before the array is used.
        menu.mapDefinitions = new MapDefinition[4];
        menu.mapDefinitions[0] = MapPanel(canvas, "MapOffline", 1);

        // The options panel gets the OptionsManager, so its controls call it directly.
        BuildOptions(canvas, menu, manager);
        Ui.Button(canvas, "Info", "INFO", menu.InfoClick);
        Ui.Button(canvas, "Quit", "QUIT", menu.QuitApp);

        BuildOnline(canvas, menu);
    }

    static void EnsureCommLayer()
    {
        // One CommLayerActive for the whole run: a second one would answer every request twice.
        if (Object.FindObjectOfType<CommLayerActive>() == null)
        {
            GameObject commLayer = new GameObject("CommLayer");
            commLayer.AddComponent<CommLayerActive>();
            Object.DontDestroyOnLoad(commLayer);
        }
    }

    /// <summary>A map carousel: its Animator's next and previous states run ChangeMap.</summary>
    static MapDefinition MapPanel(Transform parent, string name, int placement)
    {
        GameObject panel = Ui.Object(parent, name);
        MapDefinition definition = panel.AddComponent<MapDefinition>();
        definition.placement = placement;
        definition.mapRed = Ui.Image(panel.transform, "MapRed");
        definition.mapBlue = Ui.Image(panel.transform, "MapBlue");
        definition.splitter = Ui.Image(panel.transform, "Splitter");
        definition.info = Ui.Text(panel.transform, "Info");

        // Each carousel owns an Animator on its own panel and two new ChangeMap instances, so
        // paging one map never moves another. Button names are prefixed with the panel's name to
        // keep them apart.
        Animator animator = Ui.Animator(panel);
        // The next state pages by +1 and previous by -1; the buttons only set Animator triggers,
        // and the behaviour attached to each state does the paging.
        ChangeMap next = ScriptableObject.CreateInstance<ChangeMap>();
        next.direction = 1;
        ChangeMap previous = ScriptableObject.CreateInstance<ChangeMap>();
        previous.direction = -1;
        animator.AddStateBehaviour("next", next);
        animator.AddStateBehaviour("previous", previous);
        Ui.Button(panel.transform, name + "Next", ">", () => animator.SetTrigger("next"));
        Ui.Button(panel.transform, name + "Previous", "<", () => animator.SetTrigger("previous"));
        return definition;
    }

    static void BuildOptions(Transform canvas, MenuManager menu, OptionsManager manager)
    {
        // The panel is made with false as its third argument and is shown and hidden only through
        // SetActive, by the OPTIONS and BACK buttons.
        GameObject options = Ui.Object(canvas, "Options", false);

        // Each control gets an OptionChecker holding its option key and whether it is a toggle or
        // a slider.
        Checked(Ui.Toggle(options.transform, "Sound", manager.OnSoundToggleChanged).gameObject, OptionType.Toggle, Options.SoundOn);
        // The music toggle has two handlers: OptionsManager's runs first, then PlayMusic, so
        // playback follows the setting that was just changed.
        Checked(Ui.Toggle(options.transform, "Music", manager.OnMusicToggleChanged, on => menu.PlayMusic()).gameObject, OptionType.Toggle, Options.MusicOn);
        Checked(Ui.Toggle(options.transform, "Joystick", manager.OnJoystickToggleChanged).gameObject, OptionType.Toggle, Options.JoystickOn);
        // Sensitivity ranges from 0.2 to 3.
        Checked(Ui.Slider(options.transform, "Sensitivity", 0.2f, 3f, manager.OnSensitivityChanged).gameObject, OptionType.Slider, Options.Sensitivity);
        Ui.Button(options.transform, "CloseOptions", "BACK", () => options.SetActive(false));
        Ui.Button(canvas, "OptionsButton", "OPTIONS", () => options.SetActive(true));
    }

    static void Checked(GameObject control, OptionType type, string option)
    {
        OptionChecker checker = control.AddComponent<OptionChecker>();
        checker.optionType = type;
        checker.option = option;
    }

    /// <summary>
    /// Connect, then a lobby per game mode with its counts, the lobby's rooms (join one, join at
    /// random, or create one with its eras): each panel opened by the buttons that lead to it and
    /// holding its own map carousel.
    /// </summary>
    static void BuildOnline(Transform canvas, MenuManager menu)
    {
        // Lobbies is a GameObject switched with SetActive, while rooms and create are Canvas
        // panels switched through enabled, so each button uses the mechanism of the panel it
        // touches.
        GameObject lobbies = Ui.Object(canvas, "Lobbies", false);
        Canvas rooms = Ui.Panel(canvas, "Rooms");
        Canvas create = Ui.Panel(canvas, "CreateRoom");
        // The spinner, turned by RotateUI at speed 4, is shown by each action that waits on the
        // network: connecting, joining a lobby and quick play.
        menu.gettingInformation = Ui.Object(canvas, "GettingInformation", false);
        Ui.Image(menu.gettingInformation.transform, "Spinner").gameObject.AddComponent<RotateUI>().speed = 4f;

        GameObject online = Ui.Object(canvas, "Online");
        GameObject onlineClash = Ui.Object(canvas, "OnlineClash");
        // One action list serves both online buttons. It sets online mode first, then shows the
        // spinner, sends the connection request and opens the lobby panel.
        UnityAction[] connect = { () => menu.SetOnlineMode(true), () => menu.gettingInformation.SetActive(true), menu.Connect, () => lobbies.SetActive(true) };
        Ui.Button(online.transform, "Connect", "PLAY ONLINE", connect);
        Ui.Button(onlineClash.transform, "ConnectClash", "PLAY ONLINE", connect);
        menu.onlineButtons = new[] { online, onlineClash };

        // Each lobby writes its room and player count Texts straight into MenuManager's fields
        // through out parameters.
        Lobby(lobbies, rooms, menu, "TeamDeathmatch", GameMode.TeamDeathmatch, out menu.tdmRoomCount, out menu.tdmPlayerCount);
        Lobby(lobbies, rooms, menu, "CaptureTheFlag", GameMode.CaptureTheFlag, out menu.ctfRoomCount, out menu.ctfPlayerCount);
        Lobby(lobbies, rooms, menu, "GunBeast", GameMode.GunBeast, out menu.gbRoomCount, out menu.gbPlayerCount);
        // The join carousel sits in slot 2 on the rooms panel, next to quick play's carousel in
        // slot 3.
        menu.mapDefinitions[2] = MapPanel(rooms.transform, "MapJoin", 3);
        Ui.Button(lobbies.transform, "Disconnect", "DISCONNECT", menu.Disconnect, () => lobbies.SetActive(false));

        menu.onlineRoomSelectAnimator = Ui.Animator(rooms.gameObject);
        menu.roomListParent = Ui.Object(rooms.transform, "RoomList");
        // BuildAsset turns RoomRow into the template stored as roomDataPrefab.
        menu.roomDataPrefab = Engine.BuildAsset(RoomRow);
        // quick is captured by the QuickPlay action, so its map id is read when the button is
        // pressed, not when the menu is built.
        MapDefinition quick = MapPanel(rooms.transform, "MapQuick", 4);
        menu.mapDefinitions[3] = quick;
        Ui.Button(rooms.transform, "QuickPlay", "QUICK PLAY", () => menu.gettingInformation.SetActive(true), () => JoinRandomRoom(quick));
        // SetDefaultRoomCreate runs before the rooms canvas is swapped for the create canvas.
        Ui.Button(rooms.transform, "NewRoom", "CREATE ROOM", menu.SetDefaultRoomCreate, () => rooms.enabled = false, () => create.enabled = true);
        Ui.Button(rooms.transform, "LeaveLobby", "BACK", menu.LeaveLobby, () => rooms.enabled = false, () => lobbies.SetActive(true));

        menu.onlineCharSelectAnimator = Ui.Animator(create.gameObject);
        menu.mapDefinitions[1] = MapPanel(create.transform, "MapCreate", 2);
        // Era numbers match the offline buttons: 1 stone age, 2 steam punk, 3 space age, set
        // separately for each team.
        Ui.Button(create.transform, "RedStoneAge", "RED: STONE AGE", () => menu.SetRedEra(1));
        Ui.Button(create.transform, "RedSteamPunk", "RED: STEAM PUNK", () => menu.SetRedEra(2));
        Ui.Button(create.transform, "RedSpaceAge", "RED: SPACE AGE", () => menu.SetRedEra(3));
        Ui.Button(create.transform, "BlueStoneAge", "BLUE: STONE AGE", () => menu.SetBlueEra(1));
        Ui.Button(create.transform, "BlueSteamPunk", "BLUE: STEAM PUNK", () => menu.SetBlueEra(2));
        Ui.Button(create.transform, "BlueSpaceAge", "BLUE: SPACE AGE", () => menu.SetBlueEra(3));
        Ui.Button(create.transform, "Create", "CREATE", menu.StartOnlineGame);
        // BACK only swaps the canvases; it does not reset the eras or map chosen on the create
        // panel.
        Ui.Button(create.transform, "CancelCreate", "BACK", () => create.enabled = false, () => rooms.enabled = true);
    }

    static void Lobby(GameObject lobbies, Canvas rooms, MenuManager menu, string name, GameMode mode, out Text roomCount, out Text playerCount)
    {
        // The label is the mode name in upper case, for example TEAMDEATHMATCH. The click shows
        // the spinner, joins the lobby by the GameMode's int value, hides the lobby list and
        // enables the rooms canvas, in that order.
        Ui.Button(lobbies.transform, name, name.ToUpperInvariant(), () => menu.gettingInformation.SetActive(true), () => menu.JoinLobby((int)mode), () => lobbies.SetActive(false), () => rooms.enabled = true);
        // Both counts read "0" until MenuManager writes them.
        roomCount = Ui.Text(lobbies.transform, name + "Rooms", "0");
        playerCount = Ui.Text(lobbies.transform, name + "Players", "0");
    }

    /// <summary>Joins a room of the lobby's mode playing the quick panel's map and the chosen eras, or creates one.</summary>
    static void JoinRandomRoom(MapDefinition quick)
    {
        // The carousel id is zero-based and the Map pref one-based, so id 2 stores 3. That value
        // is read back with the era prefs to form "map,redEra,blueEra", for example "3,1,2" with
        // red era 1 and blue era 2. The game mode comes from the GameMode pref.
        Prefs.SetInt("Map", quick.id + 1);
        Networking.JoinRandomRoom(new Scene(Prefs.GetInt("Map") + "," + Prefs.GetInt("RedEra") + "," + Prefs.GetInt("BlueEra"), 16), (GameMode)Prefs.GetInt("GameMode"));
    }

    /// <summary>The room list's row template (MenuManager's roomDataPrefab).</summary>
    static GameObject RoomRow()
    {
        // The row is built with no parent as a free-standing template, and its Join button gets no
        // action here.
        GameObject row = Ui.Object(null, "RoomData");
        RoomInfoManager info = row.AddComponent<RoomInfoManager>();
        info.roomName = Ui.Text(row.transform, "RoomName");
        info.mapName = Ui.Text(row.transform, "MapName");
        info.players = Ui.Text(row.transform, "Players");
        info.timeLeft = Ui.Text(row.transform, "TimeLeft");
        info.joinButton = Ui.Button(row.transform, "Join", "JOIN");
        return row;
    }
}
