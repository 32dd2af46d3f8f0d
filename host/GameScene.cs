/*
 * Builds the game scene in code and wires its objects together by assigning their fields: a watch
 * camera, the game and level managers, the map with its particles and builder, then one canvas
 * with the HUD, selection panels, screens and scoreboard. Each helper takes the canvas transform
 * and LevelManager and stores the UI pieces it creates in LevelManager fields. TouchButton also
 * registers each touch button by name in HostInput.touchButtons, which Commands' press and release
 * go through. Art and Ui supply the assets and UI objects.
 */
using System;
using System.Collections.Generic;
using Mivalix;
using Mivalix.Controllers;
using Mivalix.Maps;
using Mivalix.Network;
using Mivalix.Particles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The "game" scene: GameManager with its RoomView, LevelManager with InputControl, the map's
/// managers, the HUD and its touch buttons, character and weapon selection, pause, die and rest
/// screens, the scoreboard and the crosshair canvas.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // Scene views have fixed ids on every client, as Unity scenes give them.
        const int RoomViewID = 1, MapViewID = 2;

        // The MainCamera tag is what Camera.main looks for.
        GameObject watchCam = new GameObject("WatchCamera");
        watchCam.tag = "MainCamera";
        watchCam.AddComponent<Camera>();
        watchCam.transform.position = new Vector3(12f, 12f, -2f);
        watchCam.transform.rotation = Quaternion.Euler(35f, 0f, 0f);

        new GameObject("MapInformation").AddComponent<MapInformation>().waterLevel = 4;

        GameObject managers = new GameObject("GameManager");
        GameManager game = managers.AddComponent<GameManager>();
        RoomView room = managers.AddComponent<RoomView>();
        room.viewID = RoomViewID;
        // The RoomView syncs no position, rotation, scale or animation on its own.
        room.AutoSyncPosition = room.AutoSyncRotation = room.AutoSyncScale = room.AutoSyncAnimation = false;
        managers.AddComponent<CommLayerPassive>();

        GameObject levelObject = new GameObject("LevelManager");
        LevelManager level = levelObject.AddComponent<LevelManager>();
        InputControl input = levelObject.AddComponent<InputControl>();
        game.levelManager = level;
        level.watchCam = watchCam;
        level.gameOverAudioClip = Art.Source(levelObject, Art.sound);
        level.gameOverAudioClip.clip = Art.Clip("game_over", 3f);
        // Nine materials are made, named character_1 to character_9.
        level.characterMaterials = new Material[9];
        for (int i = 0; i < 9; i++)
        {
            level.characterMaterials[i] = Art.Material("character_" + (i + 1));
        }

        GameObject mapObject = new GameObject("MapManager");
        Art.Source(mapObject, Art.music);
        Mivalix.Network.NetworkView mapView = mapObject.AddComponent<Mivalix.Network.NetworkView>();
        mapView.viewID = MapViewID;
        mapView.AutoSyncPosition = mapView.AutoSyncRotation = mapView.AutoSyncScale = mapView.AutoSyncAnimation = false;
        MapManager map = mapObject.AddComponent<MapManager>();
        mapObject.AddComponent<CommLayerPassive>();
        level.mapManager = map;
        map.allVoxelMaterials = new[] { Art.Material("voxels") };
        // The zone arrays are parallel, in stone, steam and space order, so entry i of each
        // belongs to the same zone.
        map.skyBoxes = new[] { Art.Material("sky_stone"), Art.Material("sky_steam"), Art.Material("sky_space") };
        map.zoneTextures = new Texture[] { Art.Texture("blocks_stone"), Art.Texture("blocks_steam"), Art.Texture("blocks_space") };
        map.zoneWaterColors = new[] { new Color(0.2f, 0.4f, 0.6f), new Color(0.3f, 0.35f, 0.3f), new Color(0.2f, 0.2f, 0.5f) };
        map.zoneHorizonColors = new[] { new Color(0.8f, 0.7f, 0.5f), new Color(0.5f, 0.5f, 0.45f), new Color(0.1f, 0.1f, 0.2f) };
        map.zoneMusic = Art.Clips("zone_music", 3, 120f);

        ParticleManager particles = new GameObject("ParticleManager").AddComponent<ParticleManager>();
        particles.mapObjectMaterial = Art.Material("map_particles");
        map.particleManager = particles;

        RuntimeBuilder builder = new GameObject("RuntimeBuilder").AddComponent<RuntimeBuilder>();
        // The builder starts disabled and is shared by the level and the map.
        builder.enabled = false;
        level.runtimeBuilder = builder;
        map.runtimeBuilder = builder;

        Canvas canvas = Ui.Canvas("GameCanvas");
        level.canvas = canvas;
        Transform ui = canvas.transform;
        BuildHud(ui, level, input, game, builder);
        BuildSelection(ui, level);
        BuildScreens(ui, level);
        BuildScoreboard(ui, level);
    }

    static void BuildHud(Transform ui, LevelManager level, InputControl input, GameManager game, RuntimeBuilder builder)
    {
        GameObject hud = Ui.Object(ui, "GameUI");
        level.gameUI = hud;
        Transform h = hud.transform;

        level.healthBar = Ui.Object(h, "HealthBar").AddComponent<DisplayBar>();
        level.healthBar.fill = Ui.Image(level.healthBar.transform, "Fill");
        level.healthBar.text = Ui.Text(level.healthBar.transform, "Health", "100");
        level.weaponDisplay = Ui.Object(h, "WeaponDisplay").AddComponent<WeaponDisplay>();
        level.weaponDisplay.weaponName = Ui.Text(level.weaponDisplay.transform, "WeaponName");
        level.weaponDisplay.weaponIcon = Ui.Image(level.weaponDisplay.transform, "WeaponIcon");
        level.bloodSplatterAnimation = Art.Animation(Ui.Object(h, "BloodSplatter"), "BloodSplatter");
        level.experienceSlider = Ui.Slider(h, "Experience", 0f, 1f);
        level.experienceNumberText = Ui.Text(h, "Level");
        game.clockDisplay = Ui.Text(h, "Clock");

        game.flagsUI = Ui.Object(h, "Flags", false);
        game.redFlagText = Ui.Text(game.flagsUI.transform, "RedFlags");
        game.blueFlagText = Ui.Text(game.flagsUI.transform, "BlueFlags");

        // Touch buttons: their EventTriggers send pointer down and up to InputControl.
        input.inputMethod = InputMethod.Automatic;
        // Both fire buttons send the same Fire trigger.
        input.rightFireButton = TouchButton(h, "FireButton", input, TriggerCode.Fire);
        input.leftFireButton = TouchButton(h, "SecondaryFireButton", input, TriggerCode.Fire);
        input.jumpButton = TouchButton(h, "JumpButton", input, TriggerCode.Jump);
        input.reloadButton = TouchButton(h, "ReloadButton", input, TriggerCode.Reload);
        input.weaponSwitchButton = TouchButton(h, "WeaponSwitchButton", input, TriggerCode.NextWeapon);
        input.mountDismountButton = TouchButton(h, "MountButton", input, TriggerCode.Mount);
        // The mount button starts hidden.
        input.mountDismountButton.gameObject.SetActive(false);
        level.fireButton = input.rightFireButton.gameObject;
        level.secondaryFireButton = input.leftFireButton.gameObject;
        // This is the EventTrigger that TouchButton added to the weapon switch button.
        level.eventTrigger = input.weaponSwitchButton.GetComponent<EventTrigger>();

        // Keys of the keyboard mode, by trigger code: Mount, Fire, Reload, Jump, NextWeapon,
        // PreviousWeapon, Pause, Restart.
        foreach (string key in new[] { "e", "f", "r", "space", "x", "z", "p", "" })
        {
            // Entries are appended in order, and that order is what ties each key to its trigger
            // code.
            input.triggerData.Add(new TriggerData { keyCode = key });
        }

        Ui.Button(h, "Pause", "II", level.PauseGame);
        Ui.Button(h, "BuildBlock", "BUILD", builder.Build);
    }

    static Button TouchButton(Transform parent, string name, InputControl input, TriggerCode code)
    {
        // The label is the name without "Button", upper-cased: "SecondaryFireButton" gives
        // "SECONDARYFIRE".
        Button button = Ui.Button(parent, name, name.Replace("Button", "").ToUpperInvariant());
        button.gameObject.AddComponent<EventTrigger>();
        // The handler is keyed by name. A later button of the same name replaces the earlier
        // entry, so a rebuilt scene's buttons take over.
        HostInput.touchButtons[name] = down =>
        {
            if (down)
            {
                input.TriggerDown((int)code);
            }
            else
            {
                input.TriggerUp((int)code);
            }
        };
        return button;
    }

    static void BuildSelection(Transform ui, LevelManager level)
    {
        GameObject characters = Ui.SlidingPanel(ui, "CharacterSelection", out level.charSelectAnimator);
        level.characterSelectionUI = characters;
        for (int i = 1; i <= 3; i++)
        {
            // Each closure gets its own copy. Capturing i directly would give every button the
            // loop's final value.
            int character = i;
            Ui.Button(characters.transform, "Character" + i, "CHARACTER " + i, () => level.SetCharacterModel(character));
        }

        GameObject weapons = Ui.SlidingPanel(ui, "WeaponSelection", out level.weaponSelectAnimator);
        level.weaponSelectionUI = weapons;
        List<Weapons.Data> offered = new List<Weapons.Data>();
        // The CLASH game offers all three eras. Any other game offers the one era numbered its
        // enum value plus one.
        if (Constants.game == Game.CLASH)
        {
            offered.AddRange(Weapons.StoneAge);
            offered.AddRange(Weapons.SteamPunk);
            offered.AddRange(Weapons.SpaceAge);
        }
        else
        {
            offered.AddRange(Weapons.OfEra((int)Constants.game + 1));
        }
        foreach (Weapons.Data data in offered)
        {
            // Each tile holds a button named after the weapon. Show marks that button "(reward
            // video)" while the tile's WeaponStartManager is locked.
            GameObject tile = Ui.Object(weapons.transform, data.name + "Tile");
            WeaponStartManager start = tile.AddComponent<WeaponStartManager>();
            start.weaponName = data.name;
            start.slot = data.slot;
            start.locked = data.locked;
            start.levelManager = level;
            start.lockIcon = Ui.Image(tile.transform, "Lock").gameObject;
            Ui.Button(tile.transform, data.name, data.name.ToUpperInvariant(), start.OnClick);
        }
        Ui.Button(weapons.transform, "StartMatch", "START", level.StartPlayer);

        // The reward video panel is nested inside the weapon selection panel.
        GameObject reward = Ui.SlidingPanel(weapons.transform, "RewardVideo", out level.rewardVideoAnimator);
        level.rewardVideoButton = Ui.Button(reward.transform, "RewardVideoButton", "GET IT FREE", level.StartWatchingRewardVideo);
        Ui.Image(level.rewardVideoButton.transform, "Image");
    }

    static void BuildScreens(Transform ui, LevelManager level)
    {
        level.syncRoomPrompt = Ui.Object(ui, "SyncRoomPrompt");
        Ui.Text(level.syncRoomPrompt.transform, "SyncMessage", "SYNCHRONIZING ROOM...");
        // The cancel button starts hidden.
        level.SyncCancelButton = Ui.Button(level.syncRoomPrompt.transform, "CancelSync", "CANCEL", level.QuitGame);
        level.SyncCancelButton.gameObject.SetActive(false);

        level.dieUI = Ui.Object(ui, "DieScreen", false);
        level.reSpawnButton = Ui.Button(level.dieUI.transform, "Respawn", "RESPAWN", level.ReSpawnPlayer);

        level.restUI = Ui.Object(ui, "RestScreen", false);
        Ui.Text(level.restUI.transform, "RestMessage", "TAKE A REST");
        level.restButton = Ui.Button(level.restUI.transform, "TakeRest", "OK", level.ShowInterstitial);

        level.offlinePauseMenu = Ui.Object(ui, "PauseMenu", false);
        Transform pause = level.offlinePauseMenu.transform;
        // Resume both resumes the game and hides this menu.
        Ui.Button(pause, "Resume", "RESUME", level.ResumeGame, () => level.offlinePauseMenu.SetActive(false));
        Ui.Button(pause, "Restart", "RESTART", level.RestartGame);
        Ui.Button(pause, "QuitMatch", "QUIT", level.QuitGame);
    }

    static void BuildScoreboard(Transform ui, LevelManager level)
    {
        level.onlinePauseMenu = Ui.Object(ui, "OnlinePauseMenu", false);
        Transform pause = level.onlinePauseMenu.transform;
        Ui.Button(pause, "Resume", "RESUME", level.ResumeGame, () => level.onlinePauseMenu.SetActive(false));
        Ui.Button(pause, "LeaveMatch", "QUIT", level.QuitGame);
        level.redScoreUI = Ui.Text(pause, "RedScore");
        level.blueScoreUI = Ui.Text(pause, "BlueScore");
        level.redPlayersParent = Board(pause, "RedBoard");
        level.bluePlayersParent = Board(pause, "BlueBoard");
        level.grayPlayersParent = Board(pause, "GrayBoard");
        // The player row prefab is built as an asset, not placed in the scene, for the level to
        // copy.
        level.playerInfoPrefab = Engine.BuildAsset(PlayerRow);
    }

    /// <summary>A scoreboard: Board/Viewport/Content/Players, whose rows go under Players.</summary>
    static RectTransform Board(Transform parent, string name)
    {
        // Board, Viewport and Content are nested in that order. The returned Players object is the
        // one rows are added under, and its transform is cast to RectTransform.
        Transform content = Ui.Object(Ui.Object(Ui.Object(parent, name).transform, "Viewport").transform, "Content").transform;
        return (RectTransform)Ui.Object(content, name + "Players").transform;
    }

    static GameObject PlayerRow()
    {
        GameObject row = Ui.Object(null, "PlayerInfo");
        PlayerInfo info = row.AddComponent<PlayerInfo>();
        info.background = row.AddComponent<Image>();
        info.playerName = Ui.Text(row.transform, "PlayerName");
        info.kills = Ui.Text(row.transform, "Kills");
        info.deaths = Ui.Text(row.transform, "Deaths");
        info.score = Ui.Text(row.transform, "Score");
        return row;
    }
}

/// <summary>
/// The touch buttons' pointer down and up, as their EventTriggers send them; a button whose
/// EventTrigger was removed no longer sends them.
/// </summary>
public static class HostInput
{
    /// <summary>
    /// Maps a button name to the handler that TouchButton registered for it.
    /// </summary>
    public static readonly Dictionary<string, Action<bool>> touchButtons = new Dictionary<string, Action<bool>>();

    public static void Touch(Button button, bool down)
    {
        Action<bool> send;
        // A touch goes through only if the button still has its EventTrigger and has a handler
        // registered under its name.
        if (button.GetComponent<EventTrigger>() == null || !touchButtons.TryGetValue(button.name, out send))
        {
            throw new InvalidOperationException(button.name + " takes no touches");
        }
        send(down);
    }
}
