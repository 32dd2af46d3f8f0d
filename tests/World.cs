using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mivalix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: the start booted for a bundle, its settings in an empty folder,
/// and the typed commands a player would give, with what they print.
/// </summary>
public static class World
{
    public static void Boot(string game = "STONE")
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-game-tests");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        UnityEngine.Random.InitState(7);
        Engine.frameLength = 1f / 60f;
        // A new process would start the ads' timers afresh.
        foreach (string field in new[] { "lastInterstitialShown", "lastRewardAdShown" })
        {
            typeof(Mivalix.Ads.AdManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1000f);
        }
        Mivalix.Ads.AdManager.isAdShown = false;
        GameHost.Boot("com.example.game." + game);
    }

    /// <summary>Runs typed commands, one a line, and gives what they printed.</summary>
    public static string Run(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    public static T Find<T>(string name) where T : Component
    {
        return Commands.Find<T>(name);
    }

    public static GameObject Object(string name)
    {
        return GameObject.Find(name);
    }

    /// <summary>Menu (if there) → offline game → character 1 and the given weapons → started, one second in.</summary>
    public static void StartOffline(string primary = "Bow", string secondary = "Slingshot", string melee = "Club")
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "menu")
        {
            Run(Object("PlayOfflineClash") != null ? "click PlayOfflineClash" : "click PlayOffline", "frames 5");
        }
        if (Object("CharacterSelection") != null)
        {
            Run("click Character1");
        }
        Run("click " + primary, "click " + secondary, "click " + melee, "click StartMatch", "frames 60");
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
    }

    public static void NoErrors()
    {
        Assert.Empty(Engine.errors.Select(e => e.ToString()));
    }

    /// <summary>Menu → connect → a lobby → a new room with the eras → the game scene, as its master.</summary>
    public static void CreateRoom(GameMode mode, string redEra = "RedStoneAge", string blueEra = "BlueSteamPunk")
    {
        Run(Object("ConnectClash") != null ? "click ConnectClash" : "click Connect", "frames 5", "click " + mode, "frames 5", "click NewRoom", "click " + redEra, "click " + blueEra, "click Create", "frames 10");
    }

    /// <summary>Character 1 and a loadout chosen, the player ready and the match on.</summary>
    public static void StartMatch(string primary = "Bow", string secondary = "Slingshot", string melee = "Club")
    {
        Run("click Character1", "click " + primary, "click " + secondary, "click " + melee, "click StartMatch", "frames 30");
    }

    /// <summary>A remote player joins the room and shows its player (see SpawnRemotePlayer); gives its actor number.</summary>
    public static int AddRemotePlayer(string name, Team team, Vector3 position)
    {
        int actor = PhotonRemote.AddPlayer(name);
        SpawnRemotePlayer(actor, name, team, position);
        return actor;
    }

    /// <summary>
    /// Remote player ACTOR instantiates its player and answers the sync request with its
    /// properties (ID, name, team, era, model, ready); its view is actor × 1000 + 1.
    /// </summary>
    public static void SpawnRemotePlayer(int actor, string name, Team team, Vector3 position)
    {
        string view = " " + actor + " " + (actor * 1000 + 1) + " ";
        Run("frames 2", "net spawn " + actor + " NetworkPrefabs/Player " + position.x + " " + position.y + " " + position.z, "frames 2");
        Run("net rpc" + view + "SyncAllPropertiesRPC \"2:i:" + actor + ";3:s:" + name + ";7:i:" + (int)team + ";8:i:1;9:i:1;14:b:True\"", "frames 2");
    }

    /// <summary>The remote side's sent list, one line a message.</summary>
    public static string Sent()
    {
        return string.Join("\n", PhotonRemote.Sent.Select(m => m.ToString()).ToArray());
    }
}
