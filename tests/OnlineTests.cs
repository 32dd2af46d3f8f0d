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
    static NetworkPlayer Me
    {
        get { return GameManager.instance.levelManager.networkPlayer; }
    }

    static RoomView Room
    {
        get { return GameManager.instance.room; }
    }

    [Fact]
    public void ConnectTakesTheRegionFromTheConfigOrUsAndNeedsTheInternet()
    {
        using (LocalServer server = new LocalServer("appconfig.configserver.example"))
        {
            server.Serve("Config.xml", "<config><craftoria><photonregion>eu</photonregion></craftoria></config>");
            World.Boot();
            World.Run("click Connect", "frames 5");
            Assert.True(PhotonNetwork.connected);
            Assert.Equal("eu", Prefs.GetString("PhotonRegion"));
            Assert.Null(World.Object("GettingInformation"));
        }

        World.Boot();
        World.Run("click Connect", "frames 5");
        Assert.True(PhotonNetwork.connected);
        Assert.Equal("us", Prefs.GetString("PhotonRegion", "us"));

        World.Boot();
        string output = World.Run("internet off", "click Connect", "frames 2");
        Assert.False(PhotonNetwork.connected);
        Assert.Contains("[Scene] menu loaded", output);
    }

    [Fact]
    public void LobbiesCountTheirRoomsAndListThem()
    {
        World.Boot();
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Alpha 2,1,1 8 3", "net seed TeamDeathmatch Beta 4,2,3 8 1 16 closed", "net seed CaptureTheFlag Gamma 1,1,1 1 2", "frames 3");
        Assert.Equal("2", World.Find<Text>("TeamDeathmatchRooms").text);
        Assert.Equal("4", World.Find<Text>("TeamDeathmatchPlayers").text);
        Assert.Equal("1", World.Find<Text>("CaptureTheFlagRooms").text);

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
        World.CreateRoom(GameMode.TeamDeathmatch, "RedStoneAge", "BlueSpaceAge");
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal("1,1,3", PhotonNetwork.room.customProperties["MapToPlay"]);
        Assert.Equal((byte)GameMode.TeamDeathmatch, PhotonNetwork.room.customProperties["GameMode"]);
        Assert.False(PhotonNetwork.room.visible);

        World.StartMatch();
        Assert.True(PhotonNetwork.room.visible);
        Assert.True(PhotonNetwork.room.open);
        Assert.Equal(PhotonNetwork.time + 20 * 60, (double)PhotonNetwork.room.customProperties["GameEnd"], 0);
        Assert.Equal((int)GameMode.TeamDeathmatch, Room.GameMode);
        World.NoErrors();
    }

    [Fact]
    public void JoiningASeededRoomSyncsWithItsMaster()
    {
        World.Boot();
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Alpha 2,1,1 8 2", "click TeamDeathmatch", "frames 5", "click Join", "frames 10");
        Assert.Contains("RPC SyncAllPropertiesOnMeRPC on view 1 to MasterClient", World.Sent());
        Assert.Equal(2, Prefs.GetInt("Map"));

        World.SpawnRemotePlayer(1, "Host", Team.Red, new Vector3(6f, 4f, 6f));
        World.Run("net rpc 1 1 SyncAllPropertiesRPC \"0:i:1;2:i:2;3:i:1;8:i:8\"", "frames 3");

        Assert.Equal(Team.Blue, Me.Team);
        Assert.Equal(2, Room.BlueTeamCount);
        Assert.Contains("RPC SynchronizeRequestedNetwork on view 2 to player 1", World.Sent());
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

        foreach (string join in new[] { "click Join", "click Join#2" })
        {
            World.Run(join, "frames 5");
            Assert.Null(PhotonNetwork.room);
            Assert.Null(World.Object("GettingInformation"));
        }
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
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Other 2,1,1 8 2", "net seed TeamDeathmatch Match 1,1,1 8 2", "click TeamDeathmatch", "frames 5");
        World.Run("click QuickPlay", "frames 5");
        Assert.Equal("Match", PhotonNetwork.room.name);

        World.Boot();
        World.Run("click Connect", "frames 5", "net seed TeamDeathmatch Other 2,1,1 8 2", "click TeamDeathmatch", "frames 5", "click QuickPlay", "frames 5");
        Assert.StartsWith("Room ", PhotonNetwork.room.name);
        Assert.True(PhotonNetwork.isMasterClient);
    }
}
