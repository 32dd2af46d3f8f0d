using System;
using UnityEngine;

/// <summary>
/// The start: boots the game for a bundle identifier (default: the STONE game's) and reads
/// typed commands from standard input, one a line.
/// </summary>
public static class Program
{
    public const string DefaultBundle = "com.example.game.STONE";

    public static int Main(string[] args)
    {
        GameHost.Boot(args.Length > 0 ? args[0] : DefaultBundle);
        Console.WriteLine("Type 'help' for the commands.");

        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }

        if (!Engine.quitRequested)
        {
            Application.Quit();
        }
        return 0;
    }
}
