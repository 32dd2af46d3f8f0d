/*
 * Runs the online game end to end: connecting, lobby listings, creating, joining and quick-playing
 * rooms, syncing a joiner with its master, the match's timing and ending, shooting, deaths and
 * respawns, Capture the Flag, Team Deathmatch and GunBeast rules, handing over the master, siege
 * weapons, app pause and quit, leaving, and era zones. Each test boots a fresh world and drives it
 * with World.Run commands: clicks, keys, frames and waits, plus "net" commands that act for remote
 * players and the room. Results are read from PhotonNetwork, GameManager, scene objects and the
 * message log that World.Sent() returns. Tests run "net clear" just before an action whose
 * messages they check, so those checks see only what followed it.
 */
using System.Linq;
using ExitGames.Client.Photon;
using Mivalix;
using Mivalix.Ads;
using Mivalix.Controllers;
using Mivalix.Maps;
using Mivalix.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The online jobs, driven through the start's scenes and the Photon stand-in's remote side.</summary>
public class OnlineTests
{
    /// <summary>
    /// Read again on every call, so it always gives the player of the world the latest World.Boot
    /// built.
    /// </summary>
    static NetworkPlayer Me
    {
        get { return GameManager.instance.levelManager.networkPlayer; }
    }

    static RoomView Room
    {
        get { return GameManager.instance.room; }
    }

    [Fact]
    public void ConnectFallsBackToRegionUsAndNeedsTheInternet()
    {
        // The region config's host is unmapped: no config, so region "us".
        World.Boot();
        // Five frames are enough for "click Connect" to finish connecting.
        World.Run("click Connect", "frames 5");
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(CloudRegionCode.us, PhotonNetwork.PhotonServerSettings.PreferredRegion);
        // Once connected, the "GettingInformation" object must be gone.
        Assert.Null(World.Object("GettingInformation"));

        World.Boot();
        // With the internet off, the connect attempt fails and the output shows that the menu
        // scene was loaded.
        string output = World.Run("internet off", "click Connect", "frames 2");
        Assert.False(PhotonNetwork.connected);
        Assert.Contains("[Scene] menu loaded", output);
    }

    [Fact]
    public void LobbiesCountTheirRoomsAndListThem()
    {
        World.Boot();
        // Alpha and Beta are TeamDeathmatch rooms and Gamma is a CaptureTheFlag room. Beta is
        // seeded "closed" but still counts among the TeamDeathmatch rooms and shows in the list.
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Alpha 2,1,1 8 3", "net seed TeamDeathmatch Beta 4,2,3 8 1 16 closed", "net seed CaptureTheFlag Gamma 1,1,1 1 2", "frames 3");
        Assert.Equal("2", World.Find<Text>("TeamDeathmatchRooms").text);
        Assert.Equal("4", World.Find<Text>("TeamDeathmatchPlayers").text);
        Assert.Equal("1", World.Find<Text>("CaptureTheFlagRooms").text);

        // "show" returns the shown room rows as text, and Gamma, from the other mode, must not
        // appear among the TeamDeathmatch rows.
        string rows = World.Run("click TeamDeathmatch", "frames 5", "show");
        Assert.Contains("RoomName: Alpha", rows);
        Assert.Contains("MapName: Flint Clif.", rows);
        Assert.Contains("Players: 3/16", rows);
        Assert.Contains("RoomName: Beta", rows);
        Assert.DoesNotContain("Gamma", rows);
    }

    [Fact]
    public void CreatedRoomOpensWhenItsMasterIsReady()
    {
        World.Boot();
        // The era names given to CreateRoom lead to the map string "1,1,3" in the room properties.
        // The room stays hidden until the match starts.
        World.CreateRoom(GameMode.TeamDeathmatch, "RedStoneAge", "BlueSpaceAge");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal("1,1,3", PhotonNetwork.room.customProperties["MapToPlay"]);
        Assert.Equal((byte)GameMode.TeamDeathmatch, PhotonNetwork.room.customProperties["GameMode"]);
        Assert.False(PhotonNetwork.room.visible);

        World.StartMatch();
        Assert.True(PhotonNetwork.room.visible);
        Assert.True(PhotonNetwork.room.open);
        // GameEnd is PhotonNetwork.time plus 20 * 60 = 1200 s, the same limit TimeLimit gives for
        // TeamDeathmatch; the 0 allows no difference.
        Assert.Equal(PhotonNetwork.time + 20 * 60, (double)PhotonNetwork.room.customProperties["GameEnd"], 0);
        Assert.Equal((int)GameMode.TeamDeathmatch, Room.GameMode);
        World.NoErrors();
    }

    [Fact]
    public void JoiningASeededRoomSyncsWithItsMaster()
    {
        World.Boot();
        // After joining, the client asks the master for room properties with an RPC on view 1 and
        // takes the Map pref from the seeded room.
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Alpha 2,1,1 8 2", "click TeamDeathmatch", "frames 5", "click Join", "frames 10");
        Assert.Contains("RPC SyncAllPropertiesOnMeRPC on view 1 to MasterClient", World.Sent());
        Assert.Equal(2, Prefs.GetInt("Map"));

        // As a room delivers them: the master's player, then the answers in the order asked.
        World.Run("net spawn 1 NetworkPrefabs/Player 6 4 6", "frames 2");
        // View 1 carries the room's properties; view 1001 (actor 1 * 1000 + 1) carries the master
        // player's own properties.
        World.Run("net rpc 1 1 SyncAllPropertiesRPC \"0:i:1;1:f:100.5;2:i:2;3:i:1;8:i:8\"", "frames 2");
        World.Run("net rpc 1 1001 SyncAllPropertiesRPC \"2:i:1;3:s:Host;7:i:2;8:i:1;9:i:1;14:b:True\"", "frames 2");

        // The joiner lands on blue, and the blue count it reads becomes 2.
        Assert.Equal(Team.Blue, Me.Team);
        Assert.Equal(2, Room.BlueTeamCount);
        // The map is requested from player 1 on view 2.
        Assert.Contains("RPC SynchronizeRequestedNetwork on view 2 to player 1", World.Sent());
        // The master comes from the room: a joiner announces none.
        Assert.DoesNotContain("on view 1 to Others (0,", World.Sent());
        // The master's level time, 300 s after the room's start.
        World.Run("net rpc 1 1 SyncClock f:400.5", "frames 60");
        // The clock must read within 0.1 s of 301 after the 60 frames.
        Assert.InRange(GameManager.instance.Clock(), 300.9f, 301.1f);
        // The map sync carries one position, (10, 3, 10), with a single zero in each of the three
        // arrays. Afterwards the block there is empty, the map counts as Synchronized and the sync
        // prompt is gone.
        World.Run("net rpc 1 2 SynchronizeMapNetwork v[]:10,3,10 b[]:0 b[]:0 b[]:0", "frames 3");
        Assert.True(Map.instance.GetBlock(new Vector3i(10, 3, 10)).IsEmpty());
        Assert.Equal(MapState.Synchronized, MapManager.instance.MapState);
        Assert.Null(World.Object("SyncRoomPrompt"));
        World.NoErrors();
    }

    [Fact]
    public void JoinsFailForUnknownFullAndClosedRooms()
    {
        World.Boot();
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Full 1,1,1 8 2 2", "net seed TeamDeathmatch Closed 1,1,1 8 1 16 closed", "click TeamDeathmatch", "frames 5");

        // Join clicks the first listed row and Join#2 the second. Neither the full room nor the
        // closed room may be entered, and the info object must not stay on screen.
        foreach (string join in new[] { "click Join", "click Join#2" })
        {
            World.Run(join, "frames 5");
            Assert.Null(PhotonNetwork.room);
            Assert.Null(World.Object("GettingInformation"));
        }
        // Once the room is removed from the server, a join by its name fails and the client stays
        // in the menu scene.
        PhotonRemote.RemoveRoom("Full");
        Networking.JoinRoom("Full");
        World.Run("frames 3");
        Assert.Null(PhotonNetwork.room);
        Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void QuickPlayJoinsAMatchingRoomOrCreatesOne()
    {
        World.Boot();
        // Only the map strings differ between "Other" and "Match", and QuickPlay must choose
        // "Match".
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Other 2,1,1 8 2", "net seed TeamDeathmatch Match 1,1,1 8 2", "click TeamDeathmatch", "frames 5");
        World.Run("click QuickPlay", "frames 5");
        Assert.Equal("Match", PhotonNetwork.room.name);

        World.Boot();
        // With only "Other" listed, QuickPlay creates a room named "Room …" as master. The room
        // stays hidden until StartMatch, which also places two siege weapons.
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Other 2,1,1 8 2", "click TeamDeathmatch", "frames 5", "click QuickPlay", "frames 5");
        Assert.StartsWith("Room ", PhotonNetwork.room.name);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.False(PhotonNetwork.room.visible);
        World.Run("frames 10");
        World.StartMatch();
        Assert.True(PhotonNetwork.room.visible);
        Assert.Equal(2, Object.FindObjectsOfType<SiegeWeapon>().Length);
    }

    /// <summary>Moves the local player to a cell's centre, looking along yaw and down by pitch.</summary>
    static void Stand(float x, float z, float yaw = 0f, float pitch = 0f)
    {
        // Puts the player at height 4 and turns it to the yaw. The pitch goes into ChangeLook
        // negated, so a positive pitch looks down. The 30 frames let movement and any zone
        // triggers settle.
        PlayerCharacterController controller = Me.GetComponent<PlayerCharacterController>();
        Me.transform.position = new Vector3(x, 4f, z);
        controller.SetLook(Quaternion.Euler(0f, yaw, 0f) * Vector3.forward, yaw);
        controller.mouseLook.ChangeLook(new Vector2(0f, -pitch));
        World.Run("frames 30");
    }

    static Team Enemy
    {
        // Any team that is not Red, Gray included, gives Red.
        get { return Me.Team == Team.Red ? Team.Blue : Team.Red; }
    }

    [Fact]
    public void MasterSetsUpTheMatchAndEndsItAtTheTimeLimit()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();

        // The local player is master and the only one counted on a team. Its player was
        // instantiated over the network, and the clock starts at 19:59 under the 20-minute limit.
        Assert.Equal(Me.ownerId, Room.Master);
        Assert.Equal(2, Object.FindObjectsOfType<SiegeWeapon>().Length);
        Assert.Equal(1, Room.RedTeamCount + Room.BlueTeamCount);
        Assert.Contains("Instantiate NetworkPrefabs/Player", World.Sent());
        Assert.Equal("19:59", World.Find<Text>("Clock").text);

        // With one-second frames, "wait 1200" runs the whole time limit. The master then finishes
        // the match, closes and hides the room, sends EndGameRPC to the others and shows the
        // online pause menu.
        Engine.frameLength = 1f;
        World.Run("wait 1200");
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
        Assert.False(PhotonNetwork.room.open);
        Assert.False(PhotonNetwork.room.visible);
        Assert.Contains("RPC EndGameRPC on view 1 to Others", World.Sent());
        Assert.NotNull(World.Object("OnlinePauseMenu"));
    }

    [Fact]
    public void ARemotePlayerIsRegisteredClockedAndGivenTheMap()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        // One block at (10, 3, 10) is damaged before Bob joins, so the map sent to Bob carries
        // exactly that change.
        MapManager.instance.ApplyDamage(new Vector3i(10, 3, 10), 1, 100f, false);

        int bob = World.AddRemotePlayer("Bob", Team.Blue, new Vector3(8f, 4f, 8f));
        Assert.True(GameManager.instance.players.ContainsKey(bob));
        // A newly registered player is sent SyncClock on view 1.
        Assert.Contains("RPC SyncClock on view 1 to player " + bob, World.Sent());

        // Bob asks for the map on view 2, and the answer goes only to him.
        World.Run("net rpc " + bob + " 2 SynchronizeRequestedNetwork " + bob);
        Assert.Contains("RPC SynchronizeMapNetwork on view 2 to player " + bob + " ([(10.0, 3.0, 10.0)], [0], [0], [0])", World.Sent());
    }

    [Fact]
    public void ARemotePlayersPropertiesShowOnItsNetworkPlayer()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(8f, 4f, 8f));
        int mate = World.AddRemotePlayer("Tom", Me.Team, new Vector3(9f, 4f, 9f));
        // Both property RPCs go to Eve's view, enemy * 1000 + 1. Afterwards a "Bow(Clone)" sits in
        // her right hand and her walk animation plays.
        World.Run("net rpc " + enemy + " " + (enemy * 1000 + 1) + " SyncPropertyRPC b:11 Bow", "net rpc " + enemy + " " + (enemy * 1000 + 1) + " SyncPropertyRPC b:10 2", "frames 2");

        NetworkPlayer eve = GameManager.instance.players[enemy].GetComponent<NetworkPlayer>();
        Assert.NotNull(eve.boneDefiner.RightHand.transform.Find("Bow(Clone)"));
        Assert.True(eve.boneDefiner.GetComponent<Animation>().IsPlaying("walk"));
        Assert.Equal("Eve", eve.boneDefiner.PlayerName.text);
        // Name labels are red for an enemy and green for a teammate.
        Assert.Equal(Color.red, eve.boneDefiner.PlayerName.color);
        Assert.Equal(Color.green, GameManager.instance.players[mate].GetComponent<NetworkPlayer>().boneDefiner.PlayerName.color);
    }

    [Fact]
    public void ShootingARemotePlayerSendsTheDamageToItsOwner()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(12.5f, 4f, 12.5f));
        // Standing 4 units south of Eve and looking 15° down, the crosshair image named
        // "cross_blue" must show the sprite "cross_red".
        Stand(12.5f, 8.5f, 0f, 15f);
        Assert.Equal("cross_red", World.Find<Canvas>("GameCanvas").GetComponentsInChildren<Image>().First(i => i.name == "cross_blue").sprite.name);

        // Level 20 doubles the Bow's 40, also with no block behind the player.
        Prefs.SetInt("Experience", 9500, true);
        // The player stands again at the same cell, now level.
        Stand(12.5f, 8.5f);
        // Tapping f fires once, and the damage goes to Eve's owner as 80.
        World.Run("net clear", "key f tap", "frames 2");
        Assert.Contains("RPC GotDamageNetwork on view " + (enemy * 1000 + 1) + " to player " + enemy + " (80,", World.Sent());
    }

    [Fact]
    public void ShotDeadTheDeathIsCountedAndTheRespawnFollowsAnAd()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(8f, 4f, 8f));

        // 100 damage from the enemy kills the player. The death is counted once, and the kill is
        // confirmed to the enemy.
        World.Run("net rpc " + enemy + " " + Me.viewID + " GotDamageNetwork f:100 f:10 v:8,5,8 v:0,0,1 " + enemy, "frames 2");
        Assert.Equal(CharacterState.Die, Me.PlayerState);
        Assert.Equal(1, Me.Death);
        Assert.Contains("RPC ConfirmKillRPC on view " + Me.viewID + " to player " + enemy, World.Sent());

        // The interstitial loaded at death waits for the respawn and covers it for 2 s.
        World.Run("wait 3.6");
        // At 3.6 s no ad is showing yet and Respawn cannot be clicked. At 7.2 s the click opens
        // the ad.
        Assert.False(AdManager.isAdShown);
        Assert.False(World.Find<Button>("Respawn").interactable);
        World.Run("wait 3.6", "net clear", "click Respawn");
        Assert.True(AdManager.isAdShown);
        World.Run("wait 1");
        // The player is still dead at 1 s into the respawn and alive by 2.1 s, and the revive is
        // announced to the others.
        Assert.False(Me.IsAlive);
        World.Run("wait 1.1");
        Assert.True(Me.IsAlive);
        Assert.Contains("RPC ReviveRPC on view " + Me.viewID + " to Others", World.Sent());
    }

    [Fact]
    public void AKillGivesExperienceKillsScoreAndTheTeamsPoint()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(8f, 4f, 8f));

        // A kill confirmation from the enemy gives 50 experience, one kill, a score of 50 and one
        // point to the local player's team.
        World.Run("net rpc " + enemy + " " + Me.viewID + " ConfirmKillRPC", "frames 2");

        Assert.Equal(50, Prefs.GetInt("Experience"));
        Assert.Equal(1, Me.Kill);
        Assert.Equal(50, Me.Score);
        Assert.Equal(1, Me.Team == Team.Red ? Room.RedTeamScore : Room.BlueTeamScore);
    }

    /// <summary>
    /// Builds a "net rpc" command that calls a method on a view as if the given actor had sent it.
    /// </summary>
    static string Rpc(int actor, int view, string call)
    {
        return "net rpc " + actor + " " + view + " " + call;
    }

    [Fact]
    public void CaptureTheFlagPickUpCaptureDropReturnAndWinAtTwo()
    {
        World.Boot();
        World.CreateRoom(GameMode.CaptureTheFlag);
        World.StartMatch();
        // The enemy waits at (12, 4, 20), so it can later shoot the player.
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(12f, 4f, 20f));
        Assert.Equal("0/2", World.Find<Text>("RedFlags").text);
        FlagManager mine = Me.Team == Team.Red ? GameManager.instance.redFlag : GameManager.instance.blueFlag;
        FlagManager theirs = mine.otherFlag;
        Vector3 theirBase = theirs.transform.position, myBase = mine.transform.position;

        // Stepping onto the enemy base picks up their flag. Stepping onto our own base scores a
        // point, sends the flag home, clears the carrier and raises the player's score to 250.
        Stand(theirBase.x, theirBase.z);
        Assert.Equal(Me.ID, theirs.CarrierPlayerID);
        Stand(myBase.x, myBase.z);
        Assert.Equal(1, Me.Team == Team.Red ? Room.RedTeamScore : Room.BlueTeamScore);
        Assert.Equal(-1, theirs.CarrierPlayerID);
        Assert.Equal(theirBase, theirs.transform.position);
        Assert.Equal(250, Me.Score);

        Stand(theirBase.x, theirBase.z);
        Stand(12.5f, 12.5f);
        // Killed at (12.5, 12.5) while carrying, the player drops the flag at its feet, (12.5, 4,
        // 12.5).
        World.Run(Rpc(enemy, Me.viewID, "GotDamageNetwork f:100 f:1 v:12,5,12 v:0,0,1 " + enemy), "frames 3");
        Assert.Equal(-1, theirs.CarrierPlayerID);
        Assert.Equal(new Vector3(12.5f, 4f, 12.5f), theirs.transform.position);
        // Left lying there, the flag is back at its base by 20.5 s.
        World.Run("wait 20.5");
        Assert.Equal(theirBase, theirs.transform.position);

        // Waiting 7.5 s lets Respawn be clicked, and 2.1 s later the player is alive again. The
        // flag is then taken and dropped at the same cell a second time.
        World.Run("wait 7.5", "click Respawn", "wait 2.1");
        Stand(theirBase.x, theirBase.z);
        Stand(12.5f, 12.5f);
        World.Run(Rpc(enemy, Me.viewID, "GotDamageNetwork f:100 f:1 v:12,5,12 v:0,0,1 " + enemy), "frames 3", "wait 7.5", "click Respawn", "wait 2.1");
        // Picked up again before its return time: it stays with the carrier past that time.
        Stand(12.5f, 12.5f);
        // Twelve seconds on, the player still carries the flag.
        World.Run("wait 12");
        Assert.Equal(Me.ID, theirs.CarrierPlayerID);
        Stand(myBase.x, myBase.z);
        // The second capture shows "2/2", and Winner is 2 for a red player or 3 for a blue one.
        Assert.Equal("2/2", (Me.Team == Team.Red ? GameManager.instance.redFlagText : GameManager.instance.blueFlagText).text);
        Assert.Equal(Me.Team == Team.Red ? 2 : 3, Room.Winner);
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
    }

    [Fact]
    public void TeamDeathmatchScoreboardOrdersThePlayersAndTenKillsWin()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        int mate = World.AddRemotePlayer("Tom", Me.Team, new Vector3(8f, 4f, 8f));
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(16f, 4f, 16f));
        // The properties set here make the scoreboard list Tom above the local player and set the
        // team score texts to 3 and 2.
        World.Run(Rpc(mate, mate * 1000 + 1, "SyncPropertyRPC b:4 3"), Rpc(mate, mate * 1000 + 1, "SyncPropertyRPC b:13 300"), Rpc(enemy, enemy * 1000 + 1, "SyncPropertyRPC b:4 2"));

        World.Run("click Pause");
        Transform myBoard = GameObject.Find(Me.Team == Team.Red ? "RedBoardPlayers" : "BlueBoardPlayers").transform;
        Assert.Equal(new[] { "Tom", Me.Name }, Enumerable.Range(0, myBoard.childCount).Select(i => myBoard.GetChild(i).GetComponent<PlayerInfo>().playerName.text));
        Assert.Equal("3", World.Find<Text>(Me.Team == Team.Red ? "RedScore" : "BlueScore").text);
        Assert.Equal("2", World.Find<Text>(Me.Team == Team.Red ? "BlueScore" : "RedScore").text);
        World.Run("click Resume");

        // Each confirmed kill adds one team point. From 3, six kills leave the score at 9 and the
        // match running; the seventh reaches ten and ends it.
        for (int kill = 0; kill < 6; kill++)
        {
            World.Run(Rpc(enemy, Me.viewID, "ConfirmKillRPC"));
        }
        Assert.Equal(GameManager.GameState.Started, GameManager.instance.state);
        World.Run(Rpc(enemy, Me.viewID, "ConfirmKillRPC"), "frames 2");
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
        Assert.Equal(Me.Team == Team.Red ? 2 : 3, Room.Winner);
    }

    [Fact]
    public void GunBeastAdvancesThroughTheErasWeaponsByKillsAndEnds()
    {
        World.Boot();
        World.CreateRoom(GameMode.GunBeast);
        // GunBeast starts with a character choice and 40 frames. The player is Gray, holds the
        // Slingshot, and the weapon switch button takes no touches.
        World.Run("click Character1", "frames 40");
        int enemy = World.AddRemotePlayer("Eve", Team.Gray, new Vector3(8f, 4f, 8f));
        PlayerWeapons loadout = Me.GetComponentInChildren<PlayerWeapons>();
        Assert.Equal(Team.Gray, Me.Team);
        Assert.Equal("Slingshot", loadout.currentWeapon.weaponName);
        Assert.Contains("takes no touches", World.Run("press WeaponSwitchButton"));

        // Each kill gets 40 frames so the weapon can change. The eighth kill leads to the Blowgun
        // and the 35th to the StoneAxe.
        for (int kill = 1; kill <= 35; kill++)
        {
            World.Run(Rpc(enemy, Me.viewID, "ConfirmKillRPC"), "frames 40");
            if (kill == 8)
            {
                Assert.Equal("Blowgun", loadout.currentWeapon.weaponName);
            }
        }
        Assert.Equal("StoneAxe", loadout.currentWeapon.weaponName);
        World.Run(Rpc(enemy, Me.viewID, "ConfirmKillRPC"), "frames 2");
        // One more kill ends the match, with the winner being the player's own owner id and not a
        // team.
        Assert.Equal(Me.ownerId, Room.Winner);
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
        World.NoErrors();
    }

    [Fact]
    public void ABusyOrLeavingMasterIsReplacedByTheLowestPing()
    {
        World.Boot();
        // The test joins Alpha as a client with Host as actor 1 and Ann as actor 2, syncs the room
        // and map, then starts the match.
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Alpha 1,1,1 8 2", "click TeamDeathmatch", "frames 5", "click Join", "frames 10");
        World.SpawnRemotePlayer(1, "Host", Team.Red, new Vector3(6f, 4f, 6f));
        World.SpawnRemotePlayer(2, "Ann", Team.Blue, new Vector3(7f, 4f, 7f));
        World.Run("net rpc 1 1 SyncAllPropertiesRPC \"0:i:1;2:i:1;3:i:1;8:i:8\"", "frames 3", "net rpc 1 2 SynchronizeMapNetwork v[]:10,3,10 b[]:0 b[]:0 b[]:0");
        World.StartMatch();
        World.Run(Rpc(2, 2001, "SyncPropertyRPC b:6 f:40"), Rpc(1, 1001, "SyncPropertyRPC b:1 true"));
        // Ping 60 for the local player is what Ann's value is weighed against when a new master is
        // chosen.
        Me.Ping = 60f;

        // After Host asks for a new master, Ann, actor 2, is chosen over the local player.
        World.Run(Rpc(1, 1, "SelectNewMaster"));
        Assert.Equal(2, Room.Master);

        // After Ann's property change and her leaving, the master falls to the local player.
        World.Run(Rpc(2, 2001, "SyncPropertyRPC b:6 f:80"), "net leave 2", "frames 3");
        Assert.Equal(Me.ownerId, Room.Master);
    }

    [Fact]
    public void ASiegeWeaponIsMountedSteeredAndFired()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        SiegeWeapon siege = Object.FindObjectsOfType<SiegeWeapon>()[0];
        // The player stands 1.5 units east of the siege weapon, looking west with yaw -90, and the
        // mount button appears.
        Stand(siege.transform.position.x + 1.5f, siege.transform.position.z, -90f);
        Assert.NotNull(World.Object("MountButton"));

        // Tapping e mounts the weapon. The player is in the ControlDevice state, controls and owns
        // the weapon, and the main camera becomes the weapon's camera.
        World.Run("key e tap");
        Assert.Equal(CharacterState.ControlDevice, Me.PlayerState);
        Assert.Equal(Me.ID, siege.ControllingPlayer);
        Assert.True(siege.isMine);
        Assert.Same(siege.controllableCameraTransform, Camera.main.transform);

        // Thirty frames of full Horizontal input turn the weapon between 20° and 40°.
        World.Run("axis Horizontal 1", "frames 30", "axis Horizontal 0", "frames 30");
        Assert.InRange(siege.transform.eulerAngles.y, 20f, 40f);

        // The enemy stands 4 units ahead of the muzzle and the teammate 1.5 units to its right.
        // After the shot and one second, only the enemy is sent damage.
        Vector3 ahead = siege.muzzle.position + siege.muzzle.forward * 4f;
        int enemy = World.AddRemotePlayer("Eve", Enemy, new Vector3(ahead.x, 4f, ahead.z));
        Vector3 aside = ahead + siege.muzzle.right * 1.5f;
        int mate = World.AddRemotePlayer("Tom", Me.Team, new Vector3(aside.x, 4f, aside.z));
        World.Run("net clear", "key f tap");
        Assert.NotNull(World.Object(siege.projectileName + "(Clone)"));
        Assert.Contains("RPC FireSiegeWeaponNetwork on view " + Me.viewID + " to Others", World.Sent());
        World.Run("wait 1");
        Assert.Contains("RPC GotDamageNetwork on view " + (enemy * 1000 + 1) + " to player " + enemy, World.Sent());
        Assert.DoesNotContain("GotDamageNetwork on view " + (mate * 1000 + 1), World.Sent());

        // Tapping e again dismounts the weapon: nobody controls it, and the player is Idle.
        World.Run("key e tap");
        Assert.Equal(-1, siege.ControllingPlayer);
        Assert.Equal(CharacterState.Idle, Me.PlayerState);

        // Shot dead while mounted: the camera drops once, and its place is kept for the respawn.
        PlayerCharacterController controller = Me.GetComponent<PlayerCharacterController>();
        // The player mounts again, and the eye's local position is recorded before the fatal hit.
        World.Run("key e tap");
        Vector3 eye = controller.mouseLook.transform.localPosition;
        World.Run(Rpc(enemy, Me.viewID, "GotDamageNetwork f:100 f:10 v:8,5,8 v:0,0,1 " + enemy), "frames 2");
        Assert.Equal(CharacterState.Die, Me.PlayerState);
        Assert.Equal(-1, siege.ControllingPlayer);
        // The camera sits 1.4 lower, to three decimals, and the private mouseLookOriginal still
        // holds the recorded place.
        Assert.Equal(eye.y - 1.4f, controller.mouseLook.transform.localPosition.y, 3);
        Assert.Equal(eye, World.Get<Vector3>(controller, "mouseLookOriginal"));

        // Eve takes the weapon over from her device, turns it, and this copy follows her stream.
        Vector3 place = siege.transform.position;
        // The enemy takes ownership of the weapon's view, claims control with a property RPC, and
        // streams a position and a 90° turn.
        World.Run("net own " + enemy + " " + siege.viewID, Rpc(enemy, siege.viewID, "SyncPropertyRPC b:0 " + enemy), "net stream " + enemy + " " + siege.viewID + " v:" + place.x + "," + place.y + "," + place.z + " q:0,90,0", "frames 30", "net clear", "frames 12");
        Assert.Equal(enemy, siege.ownerId);
        // This client sends no stream of its own for that view, and its copy's yaw follows to
        // within 1° of 90.
        Assert.DoesNotContain("Stream of view " + siege.viewID + " ", World.Sent());
        Assert.InRange(siege.transform.eulerAngles.y, 89f, 91f);
        World.NoErrors();
    }

    [Fact]
    public void PausingTheAppDisconnectsUnlessAnAdShowsAndQuittingDisconnects()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        // LoadInterstitial(true) shows the ad within three frames.
        AdManager.LoadInterstitial(true);
        World.Run("frames 3");
        Assert.True(AdManager.isAdShown);

        // Pausing during the ad keeps the connection. The player is marked Busy, the message queue
        // stops, and the others are asked to choose a new master; resuming undoes both.
        World.Run("net clear", "pause");
        Assert.True(Me.Busy);
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Assert.Contains("RPC SelectNewMaster on view 1 to Others", World.Sent());
        World.Run("resume");
        Assert.True(PhotonNetwork.isMessageQueueRunning);
        Assert.False(Me.Busy);

        // A pause four seconds later goes back to the menu and disconnects.
        World.Run("wait 4");
        Assert.Contains("[Scene] menu loaded", World.Run("pause", "frames 5"));
        Assert.False(PhotonNetwork.connected);

        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        // "quit" is run with zero frames. Clearing quitRequested lets the next frames run, and by
        // then the client has disconnected.
        World.Run("quit", "frames 0");
        Engine.quitRequested = false;
        World.Run("frames 3");
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void LeavingTheRoomOrLosingTheConnectionGoesBackToTheMenu()
    {
        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        // Leaving from the pause menu loads the menu and drops the room.
        Assert.Contains("[Scene] menu loaded", World.Run("click Pause", "click LeaveMatch", "frames 5"));
        Assert.Null(PhotonNetwork.room);
        // The game's level manager no longer hands out the weapons of the players.
        Assert.Null(typeof(NetworkPlayer).GetField("AssignWeapon", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        // A few frames later the client has disconnected.
        World.Run("frames 3");
        Assert.False(PhotonNetwork.connected);

        World.Boot();
        World.CreateRoom(GameMode.TeamDeathmatch);
        World.StartMatch();
        // A dropped connection ("net drop") also loads the menu and leaves the client
        // disconnected.
        Assert.Contains("[Scene] menu loaded", World.Run("net drop", "frames 5"));
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void EraZonesSwitchWhenCrossingTheOtherTeamsCapsule()
    {
        // The world boots with "CLASH", and the room pairs StoneAge red with SpaceAge blue, so
        // each team has its own sky.
        World.Boot("CLASH");
        World.CreateRoom(GameMode.TeamDeathmatch, "RedStoneAge", "BlueSpaceAge");
        World.StartMatch();
        bool red = Me.Team == Team.Red;
        string mySky = red ? "sky_stone" : "sky_space", theirSky = red ? "sky_space" : "sky_stone";
        Assert.Equal(mySky, RenderSettings.skybox.name);
        GameObject myCapsule = World.Object(red ? "RedCapsule" : "BlueCapsule"), theirCapsule = World.Object(red ? "BlueCapsule" : "RedCapsule");
        // The player's own capsule has its sphere collider off and counts as its zone.
        Assert.False(myCapsule.GetComponent<SphereCollider>().enabled);
        Assert.True(myCapsule.GetComponent<TextureScroll>().isMyZone);

        World.Run("net clear");
        // Standing in the other team's capsule switches to their sky and sends
        // PlayTravelSoundNetwork. Standing at (12.5, 4.5) brings back the team's own sky.
        Stand(theirCapsule.transform.position.x, theirCapsule.transform.position.z);
        Assert.Equal(theirSky, RenderSettings.skybox.name);
        Assert.Contains("RPC PlayTravelSoundNetwork", World.Sent());
        Stand(12.5f, 4.5f);
        Assert.Equal(mySky, RenderSettings.skybox.name);
        World.NoErrors();
    }
}
