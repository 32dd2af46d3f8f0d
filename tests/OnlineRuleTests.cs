/*
 * Tests single rules the online game depends on: team assignment, per-mode time limits, winning by
 * score, flag pickup and capture, hits on a flag carrier, random-join filtering, the menu's era
 * choice, property round trips and friendly fire. Most tests set up a started match with the local
 * player as master through MasterOfAStartedMatch. They then write room properties, prefs or
 * positions directly and run frames with World.Run so GameManager and the flags react. Me, Room
 * and Remote all read through GameManager.instance, so they are only used once a world has been
 * booted.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Mivalix;
using Mivalix.Network;
using UnityEngine;
using Xunit;

/// <summary>The rules that the online jobs rest on.</summary>
public class OnlineRuleTests
{
    /// <summary>
    /// The local player's NetworkPlayer, fetched from the level manager on every read, so it always
    /// belongs to the world the latest World.Boot built.
    /// </summary>
    static NetworkPlayer Me
    {
        get { return GameManager.instance.levelManager.networkPlayer; }
    }

    static RoomView Room
    {
        get { return GameManager.instance.room; }
    }

    /// <summary>
    /// The three steps must run in this order: a booted world, then a room made as master in the
    /// given mode (TeamDeathmatch by default), then the match started in it.
    /// </summary>
    static void MasterOfAStartedMatch(GameMode mode = GameMode.TeamDeathmatch)
    {
        World.Boot();
        World.CreateRoom(mode);
        World.StartMatch();
    }

    static NetworkPlayer Remote(int actor)
    {
        // Looks up a remote player by its Photon actor number in GameManager's player table; the
        // actor must first have been added with World.AddRemotePlayer.
        return GameManager.instance.players[actor].GetComponent<NetworkPlayer>();
    }

    [Fact]
    public void TeamsAreBalancedAndGunBeastHasNone()
    {
        MasterOfAStartedMatch();
        // With red at 3 and blue at 1, AssignTeam puts the player on the smaller blue team and
        // raises that count to 2; red at 1 against blue at 2 then sends the player to red.
        Room.RedTeamCount = 3;
        Room.BlueTeamCount = 1;
        GameManager.instance.AssignTeam();
        Assert.Equal(Team.Blue, Me.Team);
        Assert.Equal(2, Room.BlueTeamCount);

        Room.RedTeamCount = 1;
        GameManager.instance.AssignTeam();
        Assert.Equal(Team.Red, Me.Team);
        Assert.Equal(2, Room.RedTeamCount);

        // In GunBeast the player becomes Gray, and the red count stays at 2, so no team count is
        // raised.
        Prefs.SetInt("GameMode", (int)GameMode.GunBeast);
        GameManager.instance.AssignTeam();
        Assert.Equal(Team.Gray, Me.Team);
        Assert.Equal(2, Room.RedTeamCount);
    }

    [Fact]
    public void TimeLimitsDependOnTheMode()
    {
        MasterOfAStartedMatch();
        // A limit of 0 is expected for modes that have no time limit, Deathmatch and
        // ZombieInfection here; the others expect 1200.
        var limits = new Dictionary<GameMode, float> { { GameMode.CaptureTheFlag, 1200 }, { GameMode.Deathmatch, 0 }, { GameMode.GunBeast, 1200 }, { GameMode.TeamDeathmatch, 1200 }, { GameMode.ZombieInfection, 0 } };
        foreach (KeyValuePair<GameMode, float> limit in limits)
        {
            Room.GameMode = (int)limit.Key;
            Assert.Equal(limit.Value, GameManager.instance.TimeLimit());
        }
        // The last, ZombieInfection, has none: the match goes on.
        World.Run("frames 2");
        // With no time limit the state must still be Started after the frames have run.
        Assert.Equal(GameManager.GameState.Started, GameManager.instance.state);
    }

    [Fact]
    public void ScoreUpdatesMakeTheMasterDeclareTheWinner()
    {
        MasterOfAStartedMatch(GameMode.CaptureTheFlag);
        // One blue point shows as "1/2" on the blue flag text while the match keeps going.
        Room.BlueTeamScore = 1;
        Assert.Equal(GameManager.GameState.Started, GameManager.instance.state);
        Assert.Equal("1/2", GameManager.instance.blueFlagText.text);

        // Both teams reaching the points in one update: red is written last and wins.
        Room.properties.Set((byte)RoomProperty.RedTeamScore, 2);
        Room.BlueTeamScore = 2;
        // The winner and the Finished state are checked right after the property writes, with no
        // frames run in between.
        Assert.Equal(2, Room.Winner);
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
    }

    [Fact]
    public void FlagsArePickedByLivingEnemiesAndCapturedOnlyAtHome()
    {
        MasterOfAStartedMatch(GameMode.CaptureTheFlag);
        FlagManager mine = Me.Team == Team.Red ? GameManager.instance.redFlag : GameManager.instance.blueFlag;
        FlagManager theirs = mine.otherFlag;
        Vector3 home = mine.transform.position;

        // Standing on the home of its own team's flag gives the player nothing; a carrier of -1
        // means nobody holds the flag.
        Me.transform.position = home;
        World.Run("frames 10");
        Assert.Equal(-1, mine.CarrierPlayerID);

        // A hit of 1000 kills the player, and a dead player standing on the enemy flag must not
        // pick it up.
        Me.GetComponent<PlayerHealth>().TakeDamage(1000f, 0f, home, Vector3.forward);
        Me.transform.position = theirs.transform.position;
        World.Run("frames 10");
        Assert.Equal(-1, theirs.CarrierPlayerID);

        // After being revived, the player waits off the flag at another cell and then steps back
        // onto it, and this time the pickup happens.
        Me.GetComponent<PlayerHealth>().Revive(false);
        Me.transform.position = new Vector3(12.5f, 4f, 20.5f);
        World.Run("frames 10");
        Me.transform.position = theirs.transform.position;
        World.Run("frames 10");
        Assert.Equal(Me.ID, theirs.CarrierPlayerID);

        // With its own flag away from home, the carrier scores nothing there.
        mine.transform.position = new Vector3(12.5f, 4f, 8.5f);
        Me.transform.position = home;
        World.Run("frames 10");
        // Both team scores stay at 0, and the carrier keeps the enemy flag.
        Assert.Equal(0, Room.RedTeamScore + Room.BlueTeamScore);
        Assert.Equal(Me.ID, theirs.CarrierPlayerID);
    }

    [Fact]
    public void ShotsPassTheCarriedFlagsZoneToItsCarrier()
    {
        MasterOfAStartedMatch(GameMode.CaptureTheFlag);
        FlagManager mine = Me.Team == Team.Red ? GameManager.instance.redFlag : GameManager.instance.blueFlag;
        // The enemy stands at (12.5, 4, 16.5), and two RPCs sent from its actor make it the
        // carrier of our flag.
        int enemy = World.AddRemotePlayer("Eve", mine.otherFlag.flagTeam, new Vector3(12.5f, 4f, 16.5f));
        World.Run("net rpc " + enemy + " " + mine.viewID + " SyncPropertyRPC b:6 " + enemy, "net rpc " + enemy + " " + mine.viewID + " OnPickup", "frames 5");
        Assert.Equal(enemy, mine.CarrierPlayerID);

        Vector3 point;
        float distance;
        RaycastHit hit;
        // The ray starts at (12.5, 5, 13.5) and runs 10 units forward. The mask ~(1 << 2) leaves
        // out Unity's layer 2 (Ignore Raycast). It must report a hit.
        Assert.True(Damage.Raycast(new Vector3(12.5f, 5f, 13.5f), Vector3.forward, ~(1 << 2), out point, out distance, out hit, 10f));
        // The collider that was hit belongs to the carrier's bone object, so the shot lands on the
        // carrier.
        Assert.Same(Remote(enemy).boneDefiner.gameObject, hit.collider.gameObject);
    }

    [Fact]
    public void RandomJoinTakesOnlyOpenRoomsOfTheModeAndMapWithSpaceLeft()
    {
        RoomInfo room = new RoomInfo("A", true, true, 4, 2, "1,1,2", GameMode.CaptureTheFlag, 0);
        // Only the map string and the mode given to MatchesFilter are varied here; a change to
        // either one makes it fail.
        Assert.True(room.MatchesFilter("1,1,2", GameMode.CaptureTheFlag));
        Assert.False(room.MatchesFilter("1,1,1", GameMode.CaptureTheFlag));
        Assert.False(room.MatchesFilter("1,1,2", GameMode.TeamDeathmatch));

        World.Boot();
        // Two CaptureTheFlag rooms, "Full" and "Free", are seeded on map "1,1,1" with different
        // seed numbers; the random join below must end up in "Free".
        World.Run("click Connect", "frames 5", "net seed CaptureTheFlag Full 1,1,1 1 2 2", "net seed CaptureTheFlag Free 1,1,1 1 1 2", "click CaptureTheFlag", "frames 5");
        Networking.JoinRandomRoom(new Scene("1,1,1", 16), GameMode.CaptureTheFlag);
        World.Run("frames 3");
        Assert.Equal("Free", PhotonNetwork.room.name);
    }

    [Fact]
    public void ANewRoomTakesTheMenusEraForBothTeams()
    {
        // World.Boot takes the argument "CLASH" as written.
        World.Boot("CLASH");
        World.Run("click SpaceAge", "click ConnectClash", "frames 5", "click TeamDeathmatch", "frames 5", "click NewRoom");
        // Choosing SpaceAge in the menu before NewRoom stores 3 in both the RedEra and the BlueEra
        // prefs.
        Assert.Equal(3, Prefs.GetInt("RedEra"));
        Assert.Equal(3, Prefs.GetInt("BlueEra"));
    }

    [Fact]
    public void PropertiesSurviveTheirSerializedForm()
    {
        PropertyBase properties = new PropertyBase(null);
        properties.Set(1, 42);
        properties.Set(2, 1.25f);
        // The string holds ';', ':', '%' and a space, which tests whether such characters survive
        // the serialized text.
        properties.Set(3, "a;b:c%d e");
        properties.Set(4, true);

        PropertyBase copy = new PropertyBase(null);
        copy.Deserialize(properties.Serialize());

        // The values must come back with their types (int, float, string, bool) and in the order
        // they were set.
        Assert.Equal(new object[] { 42, 1.25f, "a;b:c%d e", true }, copy.Select(p => p.Value));
    }

    [Fact]
    public void ShotsHurtEnemiesAndGrayPlayersButNotTeammates()
    {
        MasterOfAStartedMatch();
        // Three remote players stand in a row at x = 8, 10 and 12: a teammate, an enemy and a Gray
        // player.
        int mate = World.AddRemotePlayer("Tom", Me.Team, new Vector3(8f, 4f, 8f));
        int enemy = World.AddRemotePlayer("Eve", Me.Team == Team.Red ? Team.Blue : Team.Red, new Vector3(10f, 4f, 8f));
        int gray = World.AddRemotePlayer("Gus", Team.Gray, new Vector3(12f, 4f, 8f));

        foreach (int actor in new[] { mate, enemy, gray })
        {
            Transform target = Remote(actor).boneDefiner.transform;
            RaycastHit hit;
            // Each ray starts 1 unit above and 3 units behind the target's bone object and runs 10
            // units forward into it; HitObject then deals 30 damage along that hit.
            Physics.Raycast(target.position + new Vector3(0f, 1f, -3f), Vector3.forward, out hit, 10f);
            Damage.HitObject(hit, Vector3.forward, 30f, 1f);
        }

        Assert.True(Remote(mate).GetComponent<PlayerHealth>().isAlive);
        // A remote player's view is actor * 1000 + 1, for example 2001 for actor 2. Damage
        // messages must go to the enemy's and the Gray player's views and never to the teammate's.
        Assert.Contains("GotDamageNetwork on view " + (enemy * 1000 + 1), World.Sent());
        Assert.Contains("GotDamageNetwork on view " + (gray * 1000 + 1), World.Sent());
        Assert.DoesNotContain("GotDamageNetwork on view " + (mate * 1000 + 1), World.Sent());
    }
}
