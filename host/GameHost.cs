using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Does Unity's part for the game: a fresh world, the three scenes and the prefabs that
/// Resources.Load asks for, and the first scene.
/// </summary>
public static class GameHost
{
    static bool printing;

    public static void Boot(string bundleIdentifier)
    {
        Engine.Reset();
        Application.bundleIdentifier = bundleIdentifier;
        if (!printing)
        {
            printing = true;
            Engine.SceneLoaded += name => Console.WriteLine("[Scene] " + name + " loaded");
        }

        Engine.RegisterScene("menu", MenuScene.Build);
        Engine.RegisterScene("loading", LoadingScene.Build);
        Engine.RegisterScene("game", GameScene.Build);
        Art.Mixer();
        Prefabs.Register();

        SceneManager.LoadScene("menu");
        Engine.Step();
    }
}
