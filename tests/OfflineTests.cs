/*
 * Drives the menu and offline matches end to end with World's script commands, such as clicks,
 * frame counts, key, axis, mouse and touch input, and waits in seconds. It then checks prefs, UI
 * text, map cells and the player's state. Tests start with World.Boot, some passing a name that
 * changes the menu's content, and most reach a running match through World.StartOffline,
 * optionally with named weapons. Player, Controller and Loadout look up the spawned player on
 * every read, so they keep working across restarts and reboots. Stand puts the player at a known
 * cell before any input is given.
 */
using System.Linq;
using Mivalix;
using Mivalix.Controllers;
using Mivalix.Crosshair;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu's and offline play's jobs, driven through the start's scenes.</summary>
public class OfflineTests
{
    /// <summary>
    /// GameObject.Find sees only active objects, so this is null while the spawned player is still
    /// inactive during match setup.
    /// </summary>
    static GameObject Player
    {
        get { return GameObject.Find("Player(Clone)"); }
    }

    static PlayerCharacterController Controller
    {
        get { return Player.GetComponent<PlayerCharacterController>(); }
    }

    static PlayerWeapons Loadout
    {
        // The weapons component sits on a child of the player, not on its root.
        get { return Player.GetComponentInChildren<PlayerWeapons>(); }
    }

    /// <summary>Stands the player at a cell's centre, looking at a pitch (90 is straight down).</summary>
    static void Stand(float x, float z, float pitch = 0f, float yaw = 0f)
    {
        // y 4 is the top of the grass layer in cell y 3, so the player starts on the ground.
        Player.transform.position = new Vector3(x, 4f, z);
        // Sets the facing and the yaw together; yaw 0 faces +z, the direction the movement tests
        // check.
        Controller.SetLook(Quaternion.Euler(0f, yaw, 0f) * Vector3.forward, yaw);
        // The pitch is passed in negated as a mouse y change, so a pitch of 90 looks straight
        // down.
        Controller.mouseLook.ChangeLook(new Vector2(0f, -pitch));
        // Thirty frames let the controller settle and the look take effect before a test acts.
        World.Run("frames 30");
    }

    [Fact]
    public void MenuOpensForTheBundlesGame()
    {
        // With this name the menu shows era 2's art and offline map, and there is no OfflineClash
        // button.
        World.Boot("STEAM");
        // The menu reads experience when it starts, so the scene is loaded again after the pref is
        // set; 1200 shows as level 3 with the bar at 0.4.
        Prefs.SetInt("Experience", 1200, true);
        UnityEngine.SceneManagement.SceneManager.LoadScene("menu");
        World.Run("frames 2");

        Assert.StartsWith("PLAYER ", World.Find<InputField>("PlayerName").text);
        Assert.Equal("3", World.Find<Text>("Level").text);
        Assert.Equal(0.4f, World.Find<Slider>("Experience").value, 3);
        Assert.Equal("background_2", World.Find<Image>("Background").sprite.name);
        Assert.Equal("logo_2", World.Find<Image>("Logo").sprite.name);
        Assert.Equal("Cog Harbour", World.Find<MapDefinition>("MapOffline").info.text);
        Assert.True(World.Object("Offline").activeSelf);
        Assert.Null(World.Object("OfflineClash"));
        Assert.Equal(2, Prefs.GetInt("Era"));
        World.NoErrors();
    }

    [Fact]
    public void PlayerNameKeepsOnlyNamesLongerThanThree()
    {
        World.Boot();
        string initial = World.Find<InputField>("PlayerName").text;

        // The typed texts are " abc " and " abcd ". The saved name is trimmed, and a three-letter
        // name is refused, so the field goes back to the old name.
        World.Run("type PlayerName  abc ");
        Assert.Equal(initial, World.Find<InputField>("PlayerName").text);

        World.Run("type PlayerName  abcd ");
        Assert.Equal("abcd", Prefs.GetString("PlayerName"));
    }

    [Fact]
    public void EraButtonsAndCarouselChooseTheMap()
    {
        World.Boot("CLASH");
        MapDefinition offline = World.Find<MapDefinition>("MapOffline");

        // The era button saves Era 3 and fills the offline map card with that era's name and
        // picture.
        World.Run("click SpaceAge");
        Assert.Equal(3, Prefs.GetInt("Era"));
        Assert.Equal("Orbital Station", offline.info.text);
        Assert.Equal("space_map_1", offline.mapRed.sprite.name);

        World.Run("click MapOfflinePrevious");
        Assert.Equal("Moon Base", offline.info.text);
        // The carousel's position is saved as the Map pref when play is pressed.
        World.Run("click MapOfflineNext", "click MapOfflineNext", "click PlayOfflineClash");
        Assert.Equal(2, Prefs.GetInt("Map"));
    }

    [Fact]
    public void OptionsAreSavedAndApplied()
    {
        World.Boot();
        // The menu scene is loaded again so that it starts with music off already saved.
        Prefs.SetBool("Music", false, true);
        UnityEngine.SceneManagement.SceneManager.LoadScene("menu");
        World.Run("frames 2");
        // The saved "music off" reaches the mixer at the menu's start, the panel still closed.
        OptionsManager options = World.Find<OptionsManager>("MenuManager");
        float volume;
        options.musicMixer.audioMixer.GetFloat("MusicVolume", out volume);
        // -80 is the mixer value used for off.
        Assert.Equal(-80f, volume);

        World.Run("click OptionsButton");
        Assert.True(World.Find<Toggle>("Sound").isOn);
        // Each change is saved and applied at once: the sound mixer goes to -80, and all three
        // prefs hold the new values.
        World.Run("toggle Sound off", "toggle Joystick off", "slide Sensitivity 2.5");

        options.soundMixer.audioMixer.GetFloat("SoundVolume", out volume);
        Assert.Equal(-80f, volume);
        Assert.False(Prefs.GetBool("Sound", true));
        Assert.False(Prefs.GetBool("Joystick", true));
        Assert.Equal(2.5f, Prefs.GetFloat("Sensitivity"));
    }

    [Fact]
    public void MenuMusicPlaysUntilTheMatchStarts()
    {
        World.Boot();
        World.Run("frames 2");
        AudioSource music = World.Object("MenuMusic").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        // Turning music off removes the MenuMusic object, and turning it on creates it again.
        World.Run("click OptionsButton", "toggle Music off");
        Assert.Null(World.Object("MenuMusic"));
        World.Run("toggle Music on");
        Assert.NotNull(World.Object("MenuMusic"));

        // The music object survives the load into the game scene and ends only once the match has
        // started.
        World.Run("click PlayOffline", "frames 5");
        Assert.NotNull(World.Object("MenuMusic"));
        World.StartOffline();
        World.Run("wait 2.5");
        Assert.Null(World.Object("MenuMusic"));
    }

    [Fact]
    public void OfflineGameLoadsTheMapAndItsLight()
    {
        World.Boot();
        // Run returns the log, which shows the loading scene loaded and then the game scene.
        string output = World.Run("click PlayOffline", "frames 5");

        Assert.Contains("[Scene] loading loaded", output);
        Assert.Contains("[Scene] game loaded", output);
        Assert.Equal(4, Map.instance.waterLevel);
        Assert.Equal("Grass", Map.instance.GetBlock(new Vector3i(10, 3, 10)).ToString());
        // The empty cell above the grass gets MAX_LIGHT, the sunlight of a column open to the sky.
        Assert.Equal(LightComputerUtils.MAX_LIGHT, LightComputerUtils.ComputeLight(new Vector3i(10, 4, 10), SunLightmap.instance, Map.instance));
        World.NoErrors();
    }

    [Fact]
    public void MatchSetUpSpawnsChoosesAndStartsTheClock()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5");
        // Read from the level manager's private field, because Player cannot find a player that is
        // still inactive.
        GameObject player = World.Get<GameObject>(GameManager.instance.levelManager, "player");
        Assert.False(player.activeSelf);
        // The player spawns one unit above the ground at y 4, checked to one decimal.
        Assert.Equal(4f + 1f, player.transform.position.y, 1);

        // Character2 gives model 1, and the weapons come in the order chosen, with BareHands added
        // last.
        World.Run("click Character2", "click Bow", "click Slingshot", "click Club", "click StartMatch", "frames 60");

        Assert.True(Player.activeSelf);
        Assert.Equal(1, GameManager.instance.levelManager.model);
        Assert.Equal(new[] { "Bow", "Slingshot", "Club", "BareHands" }, Loadout.GetComponentsInChildren<WeaponBehaviour>(true).Select(w => w.weaponName));
        Assert.Equal(GameManager.GameState.Started, GameManager.instance.state);
        Assert.Equal("39:58", World.Find<Text>("Clock").text);
        Assert.Equal("Bow", World.Find<Text>("WeaponName").text);
        World.NoErrors();
    }

    [Fact]
    public void KeyboardMouseAndTouchMoveAndTurnThePlayer()
    {
        World.Boot();
        World.StartOffline();
        Stand(12.5f, 12.5f);

        // Forward input for 30 frames takes the player from z 12.5 past z 14; ten idle frames
        // after release bring the state back to Idle.
        World.Run("axis Vertical 1", "frames 30", "axis Vertical 0", "frames 10");
        Assert.True(Player.transform.position.z > 14f);
        Assert.Equal(CharacterState.Idle, Controller.State);

        // Dragging the mouse 100 pixels up and 200 pixels left pitches the view by more than 10
        // degrees and turns the body left, so its yaw wraps past 180.
        World.Run("mouse 900 300", "mouse down", "mouse 900 200", "mouse 700 200", "mouse up", "frames 30");
        Assert.True(Controller.mouseLook.angles.x > 10f);
        Assert.True(Player.transform.eulerAngles.y > 180f);

        // Reboots with a touchscreen; a touch dragged 200 pixels up moves the player forward past
        // z 13.
        World.Boot();
        World.Run("touchscreen on");
        World.StartOffline();
        Stand(12.5f, 12.5f);
        World.Run("touch 0 Began 100 300", "touch 0 Moved 100 500", "frames 20");
        Assert.True(Player.transform.position.z > 13f);
        World.NoErrors();
    }

    [Fact]
    public void PlayerSwimsInThePoolAndHolstersItsWeapon()
    {
        World.Boot();
        World.StartOffline();
        // The pool's water at this cell lets the player sink below y 4, and swimming holsters the
        // weapon.
        Stand(2.5f, 2.5f);

        Assert.Equal(CharacterState.Swim, Controller.State);
        Assert.False(Loadout.currentWeapon.gameObject.activeSelf);
        Assert.True(Player.transform.position.y < 4f);

        // Space is held, then the player is moved onto dry ground, where it goes back to Idle and
        // draws its weapon again.
        World.Run("key space down", "frames 60", "key space up");
        Player.transform.position = new Vector3(8.5f, 4f, 8.5f);
        World.Run("frames 30");
        Assert.Equal(CharacterState.Idle, Controller.State);
        Assert.True(Loadout.currentWeapon.gameObject.activeSelf);

        // Into the water while the weapon is still being holstered for the next one, then out:
        // the next switch is taken.
        World.Run("key x tap");
        Stand(2.5f, 2.5f);
        Player.transform.position = new Vector3(8.5f, 4f, 8.5f);
        World.Run("frames 30");
        WeaponBehaviour drawn = Loadout.currentWeapon;
        World.Run("key x tap", "frames 60");
        Assert.NotSame(drawn, Loadout.currentWeapon);
    }

    [Fact]
    public void WeaponsSwitchDrawFireAndReload()
    {
        World.Boot();
        // The first named weapon starts out drawn.
        World.StartOffline("SpearThrower", "Blowgun", "StoneAxe");
        WeaponBehaviour spear = Loadout.currentWeapon;
        Assert.Equal(WeaponState.Drawn, spear.weaponState);

        // Two frames after x the weapon is holstering; 40 frames later the next one is drawn and
        // its name is shown.
        World.Run("key x tap", "frames 2");
        Assert.Equal(WeaponState.Holstering, spear.weaponState);
        World.Run("frames 40");
        Assert.Equal("Blowgun", Loadout.currentWeapon.weaponName);
        Assert.Equal(WeaponState.Drawn, Loadout.currentWeapon.weaponState);
        Assert.Equal("Blowgun", World.Find<Text>("WeaponName").text);

        float pitch = Controller.mouseLook.angles.x;
        // Thirty frames of fire kick the pitch, take the clip below 20 and widen the spread past
        // its minimum.
        World.Run("key f down", "frames 30", "key f up");
        Assert.NotEqual(pitch, Controller.mouseLook.angles.x);
        Assert.InRange(World.Get<int>(Loadout.currentWeapon, "bulletsLeftInClip"), 10, 19);
        Assert.True(World.Get<float>(Loadout.currentWeapon, "currentSpread") > Loadout.currentWeapon.spreadMin);

        // Holding fire for 4 seconds empties the clip and starts the reload by itself; 2 seconds
        // later the clip is full again at 20.
        World.Run("key f down", "wait 4", "key f up", "frames 2");
        Assert.Equal(WeaponState.Reloading, Loadout.currentWeapon.weaponState);
        World.Run("wait 2");
        Assert.Equal(20, World.Get<int>(Loadout.currentWeapon, "bulletsLeftInClip"));
        World.NoErrors();
    }

    [Fact]
    public void ShotsBreakBlocksWithParticles()
    {
        World.Boot();
        World.StartOffline();
        // Looking straight down from (10.5, 10.5) aims at the grass cell (10, 3, 10) under the
        // player.
        Stand(10.5f, 10.5f, 90f);

        World.Run("key f down", "frames 3", "key f up", "frames 5");

        Assert.True(Map.instance.GetBlock(new Vector3i(10, 3, 10)).IsEmpty());
        // The next cell along z is left in place, with energy 30.
        Assert.Equal(30, Map.instance.GetBlock(new Vector3i(10, 3, 11)).energy);
        Assert.NotNull(World.Object("Particle_MEDIUM(Clone)"));

        // The pooled effect plays again with the material copy it was given the first time.
        Renderer effect = World.Object("Particle_MEDIUM(Clone)").GetComponent<Renderer>();
        Material copy = effect.sharedMaterial;
        // A second shot, 2 seconds later and at the next cell, moves the same effect to that
        // cell's centre.
        Stand(10.5f, 11.5f, 90f);
        World.Run("wait 2", "key f down", "frames 3", "key f up", "frames 5");
        Assert.True(Map.instance.GetBlock(new Vector3i(10, 3, 11)).IsEmpty());
        Assert.Equal(new Vector3(10.5f, 3.5f, 11.5f), effect.transform.position);
        Assert.Same(copy, effect.sharedMaterial);
    }

    [Fact]
    public void BuildButtonPlacesABlockBeforeTheOneLookedAt()
    {
        World.Boot();
        World.StartOffline();
        // At a 60 degree pitch the look ray hits the ground ahead, and the block goes into the
        // empty cell before the hit, the cell that Raycast gives as prevPos.
        Stand(10.5f, 10.5f, 60f);

        World.Run("click BuildBlock");

        Assert.Equal("Dirt", Map.instance.GetBlock(new Vector3i(10, 4, 11)).ToString());
    }

    [Fact]
    public void LauncherFiresAProjectileThatBreaksTheBlockItMeets()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5", "click Character1");
        // Activating the tile unlocks the launcher so that it can be chosen.
        World.Find<WeaponStartManager>("BoulderLauncherTile").Activate();
        World.StartOffline("BoulderLauncher");
        // Waits out the start of the match, as the menu music test does.
        World.Run("wait 2.5");
        Stand(10.5f, 8.5f, 30f);

        // After 8 frames the projectile is in flight. Forty frames later it is gone, its blast
        // remains, cell (10, 3, 10) is empty and the clip holds nothing.
        World.Run("key f tap", "frames 8");
        Assert.NotNull(World.Object("Boulder(Clone)"));
        World.Run("frames 40");

        Assert.Null(World.Object("Boulder(Clone)"));
        Assert.NotNull(World.Object("BoulderBlast(Clone)"));
        Assert.Equal(0, Map.instance.GetBlock(new Vector3i(10, 3, 10)).blockID);
        Assert.Equal(0, World.Get<int>(Loadout.currentWeapon, "bulletsLeftInClip"));
    }

    [Fact]
    public void CrosshairShowsForGunsAndHidesForMeleeAndPause()
    {
        World.Boot();
        World.StartOffline();
        // The search passes true, so inactive arms are found as well.
        Image[] arms = World.Find<Canvas>("GameCanvas").GetComponentsInChildren<Image>(true).Where(i => i.name.StartsWith("cross_blue")).ToArray();
        Assert.Equal(4, arms.Length);
        Assert.All(arms, a => Assert.True(a.gameObject.activeSelf));

        // Two switches reach Club, the third weapon, and this melee weapon hides the crosshair.
        World.Run("key x tap", "frames 40", "key x tap", "frames 40");
        Assert.Equal("Club", Loadout.currentWeapon.weaponName);
        Assert.All(arms, a => Assert.False(a.gameObject.activeSelf));

        // z switches back to a gun over 60 frames; the pause menu still hides the arms, and
        // resuming shows them.
        World.Run("key z tap", "frames 60", "click Pause");
        Assert.All(arms, a => Assert.False(a.gameObject.activeSelf));
        World.Run("click Resume");
        Assert.All(arms, a => Assert.True(a.gameObject.activeSelf));
    }

    [Fact]
    public void PauseResumeRestartAndQuit()
    {
        World.Boot();
        World.StartOffline();

        World.Run("click Pause");
        // With the time scale at 0, thirty frames of input leave the player where it was.
        Assert.Equal(0f, Time.timeScale);
        Vector3 position = Player.transform.position;
        World.Run("axis Horizontal 1", "frames 30", "axis Horizontal 0");
        Assert.Equal(position, Player.transform.position);

        World.Run("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(World.Object("PauseMenu"));

        // Restart reloads the game scene, so StartOffline runs again before quitting.
        Assert.Contains("[Scene] game loaded", World.Run("click Pause", "click Restart", "frames 5"));
        World.StartOffline();
        Assert.Contains("[Scene] menu loaded", World.Run("click Pause", "click QuitMatch", "frames 2"));
        // Quitting to the menu leaves no Map instance.
        Assert.Null(Map.instance);
    }

    [Fact]
    public void RestInterstitialAndRewardedWeapon()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5", "click Character1", "click BoulderLauncher", "frames 3");
        Assert.Equal("GET IT\nFREE FOR\nTHIS TIME", World.Find<Button>("RewardVideoButton").GetComponentInChildren<Text>().text);

        // With this flag the reward video ends unfinished, so after 4 seconds the launcher tile is
        // still locked.
        Heyzap.HeyzapStandIn.incompleteRewardedVideo = true;
        World.Run("click RewardVideoButton", "wait 4");
        Assert.True(World.Find<WeaponStartManager>("BoulderLauncherTile").locked);

        Heyzap.HeyzapStandIn.incompleteRewardedVideo = false;
        // After a finished video the tile unlocks, and the launcher is saved as the primary
        // weapon.
        World.Run("wait 30", "click BoulderLauncher", "frames 3", "click RewardVideoButton", "wait 4");
        Assert.False(World.Find<WeaponStartManager>("BoulderLauncherTile").locked);
        Assert.Equal("BoulderLauncher", Prefs.GetString("Primary"));

        World.StartOffline("BoulderLauncher");
        // 301 one-second frames run about five minutes of play, enough to bring up the rest
        // screen; three frames at the normal length then settle the UI.
        Engine.frameLength = 1f;
        World.Run("frames 301");
        Engine.frameLength = 1f / 60f;
        World.Run("frames 3");
        Assert.NotNull(World.Object("RestScreen"));
        Assert.Null(World.Object("GameUI"));

        // Taking the rest closes the rest screen and brings back the game UI.
        World.Run("click TakeRest");
        Assert.Null(World.Object("RestScreen"));
        Assert.NotNull(World.Object("GameUI"));
    }

    [Fact]
    public void EraZonesOfflineTakeTheChosenEraAndHideTheCapsules()
    {
        World.Boot("CLASH");
        World.Run("click SpaceAge");
        // Era 3 was chosen before starting, so the match takes that era's skybox and zone music
        // and removes the capsules.
        World.StartOffline("PulseRifle", "LaserPistol", "ShockBaton");
        World.Run("frames 30");

        Assert.Null(World.Object("RedCapsule"));
        Assert.Equal("sky_space", RenderSettings.skybox.name);
        Assert.Equal("zone_music_3", World.Object("MapManager").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void CrossPromotionBannerComesFromTheServerAndOpensItsUrl()
    {
        // The server must exist before Boot, so that the game reads its host setting. Each Serve
        // answers the requests whose URL contains the given text.
        using (LocalServer server = new LocalServer("crosspromo.example"))
        {
            // The ad's XML gives the id 7, the URL to open and the banner's address on the served
            // host.
            server.Serve("method=getad", "<ad><adid>7</adid><url>https://example.org/app</url><asset>http://crosspromo.example/banner.png</asset></ad>");
            // A PNG header for 1024 by 256 is enough for the banner texture to load.
            server.Serve("banner.png", LocalServer.Png(1024, 256));
            server.Serve("method=log", "ok");
            World.Boot();
            // Ten frames fetch the ad and its banner and draw the banner with texture coordinates.
            World.Run("frames 10");

            Assert.Contains(Engine.guiDraws, d => d.StartsWith("DrawTextureWithTexCoords"));
            // The banner fills the bottom of the screen's middle: click its centre.
            string output = World.Run("mouse 640 106", "mouse down", "mouse up", "frames 2");
            Assert.Contains("[OpenURL] https://example.org/app", output);
            // The click is reported back to the server with the ad id taken from the XML.
            Assert.Contains(server.requests, r => r.Contains("method=log&adid=7"));
        }
    }
}
