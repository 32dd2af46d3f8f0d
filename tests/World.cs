using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "blockeras-tests");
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
        GameHost.Boot("com.example.blockeras." + game);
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
        Run("click Character1", "click " + primary, "click " + secondary, "click " + melee, "click StartMatch", "frames 60");
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
    }

    public static void NoErrors()
    {
        Assert.Empty(Engine.errors.Select(e => e.ToString()));
    }
}
