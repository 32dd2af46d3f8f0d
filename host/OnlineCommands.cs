/*
 * Handles the console's online commands. "internet" switches Application.internetReachability, and
 * the "net" subcommands drive PhotonRemote to seed rooms, add and remove remote players, and send
 * spawns, RPCs, streams and ownership changes as those players. Execute splits the raw line again
 * with Split so quoted text stays one word, and Parse turns each argument into a typed value.
 * Lines it does not handle return false, so the caller can offer them elsewhere. Every recognised
 * subcommand is followed by Engine.Step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The commands of the Photon stand-in's remote side, which stands in for the other players'
/// devices, and the switch for the device's internet.
/// </summary>
public static class OnlineCommands
{
    /// <summary>
    /// The ARGS notation is what Parse reads; Parse also accepts i: for an int and s: for a string.
    /// </summary>
    public const string Help = @"Online:
  internet on|off                     whether the device reaches the internet
  net rooms                           the rooms of the cloud
  net seed LOBBY ROOM MAP MODE N [MAX] [closed] [hidden]
                                      a room made by others in a lobby (TeamDeathmatch, CaptureTheFlag,
                                      GunBeast), MAP as ""map,redEra,blueEra"", MODE a GameMode number, N players
  net join [NAME]                     a remote player joins the current room (prints its actor number)
  net leave ID                        remote player ID leaves the room
  net spawn ID PREFAB [X Y Z]         remote player ID instantiates a prefab (prints its view id)
  net rpc ID VIEW METHOD [ARGS]       remote player ID calls an RPC on a view
  net stream ID VIEW [ARGS]           remote player ID sends a serialization stream to a view
  net own ID VIEW                     remote player ID takes the ownership of a view
  net views                           the networked views here: id, owner, object
  net sent | net clear                what was sent to others, or forget it
  net drop                            the connection is lost
  ARGS: 5 (int), 1.5 (float), true, text or ""some text"" (string), b:3 (byte), f:2 (float),
        v:1,2,3 (Vector3), q:0,90,0 (rotation), and arrays v[]:1,2,3;4,5,6  b[]:1,2  s[]:a;b";

    /// <summary>
    /// command is the first word and args the rest already split; line is the raw text, which the
    /// net branch splits again itself.
    /// </summary>
    public static bool Execute(string command, string[] args, string line)
    {
        if (command == "internet")
        {
            // On maps to reachable over the local network and off to not reachable; Commands.OnOff
            // decides which words count as on.
            Application.internetReachability = Commands.OnOff(args[0]) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            return true;
        }
        // Any command other than net, and a bare net, is left to other handlers.
        if (command != "net" || args.Length == 0)
        {
            return false;
        }

        // Rest(line, 1) leaves words[0] as the subcommand, and splitting the raw line rather than
        // args keeps quoted text whole.
        List<string> words = Split(Commands.Rest(line, 1));
        switch (words[0])
        {
            case "rooms":
                foreach (string room in PhotonRemote.DescribeRooms())
                {
                    Console.WriteLine(room);
                }
                break;
            case "seed":
                // Word positions follow the help line: 1 lobby, 2 room, 3 map, 4 mode, 5 players,
                // 6 optional maximum. For "net seed GunBeast Arena 2,3,1 2 5", room Arena gets
                // MapToPlay "2,3,1", GameMode 2 as a byte, GameEnd 0, five players and the default
                // maximum of 16.
                Hashtable properties = new Hashtable { { "MapToPlay", words[3] }, { "GameMode", byte.Parse(words[4]) }, { "GameEnd", 0 } };
                byte max = words.Count > 6 ? byte.Parse(words[6]) : (byte)16;
                // closed and hidden are found anywhere among the words and clear the open and
                // visible flags.
                Report(PhotonRemote.SeedRoom(words[1], words[2], properties, new[] { "GameMode", "MapToPlay", "GameEnd" }, max, int.Parse(words[5]), !words.Contains("closed"), !words.Contains("hidden")), "room " + words[2] + " seeded");
                break;
            case "join":
                // A result above 0 is the new actor number; anything else is reported as no room.
                // NAME is optional.
                int actor = PhotonRemote.AddPlayer(words.Count > 1 ? words[1] : null);
                Console.WriteLine(actor > 0 ? "remote player " + actor + " joined" : "! no room to join");
                break;
            case "leave":
                Report(PhotonRemote.RemovePlayer(int.Parse(words[1])), "remote player " + words[1] + " left");
                break;
            case "spawn":
                // The position is used only when X, Y and Z are all present; otherwise the prefab
                // spawns at the origin. It is never rotated.
                Vector3 position = words.Count > 5 ? new Vector3(Commands.Float(words[3]), Commands.Float(words[4]), Commands.Float(words[5])) : Vector3.zero;
                int viewId = PhotonRemote.Spawn(int.Parse(words[1]), words[2], position, Quaternion.identity);
                Console.WriteLine(viewId > 0 ? "view " + viewId : "! refused");
                break;
            case "rpc":
                // Every word after the method name goes through Parse, so "net rpc 2 7 Hit 5
                // v:1,2,3" sends the int 5 and the Vector3 (1,2,3) to view 7 as player 2.
                Report(PhotonRemote.SendRpc(int.Parse(words[1]), int.Parse(words[2]), words[3], words.Skip(4).Select(Parse).ToArray()), "sent");
                break;
            case "stream":
                Report(PhotonRemote.SendStream(int.Parse(words[1]), int.Parse(words[2]), words.Skip(3).Select(Parse).ToArray()), "sent");
                break;
            case "own":
                Report(PhotonRemote.TransferOwnership(int.Parse(words[1]), int.Parse(words[2])), "view " + words[2] + " owned by player " + words[1]);
                break;
            case "views":
                // Views with id 0 are skipped, and views that share an id are printed once, from
                // the first one found.
                foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.viewID != 0).GroupBy(v => v.viewID).Select(g => g.First()))
                {
                    Console.WriteLine("view " + view.viewID + " owner " + view.ownerId + (view.isMine ? " (mine)" : "") + " " + view.name);
                }
                break;
            case "sent":
                foreach (PhotonRemote.SentMessage sent in PhotonRemote.Sent)
                {
                    Console.WriteLine(sent);
                }
                break;
            case "clear":
                PhotonRemote.ClearSent();
                break;
            case "drop":
                Report(PhotonRemote.DropConnection(), "connection dropped");
                break;
            // An unknown subcommand still returns true, so no other handler reports it, and the
            // engine is not stepped.
            default:
                Console.WriteLine("Unknown command 'net " + words[0] + "'; type 'help'.");
                return true;
        }
        // Listing subcommands step the engine too.
        Engine.Step();
        return true;
    }

    static void Report(bool done, string message)
    {
        Console.WriteLine(done ? message : "! refused");
    }

    /// <summary>Words split at spaces, a "quoted text" kept whole.</summary>
    static List<string> Split(string text)
    {
        List<string> words = new List<string>();
        // Splitting on quote marks alternates outside and inside pieces, and inside pieces (odd
        // indexes) get a leading quote as a marker for Parse. `say "hi there" 3` gives say, "hi
        // there and 3; an empty pair of quotes gives a lone marker, which Parse turns into an
        // empty string.
        foreach (string part in text.Split('"').Select((p, i) => i % 2 == 1 ? "\"" + p : p))
        {
            if (part.StartsWith("\""))
            {
                words.Add(part);
            }
            else
            {
                words.AddRange(part.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        return words;
    }

    static object Parse(string word)
    {
        // A marked word is text as it stands: the marker is removed and no type is guessed.
        if (word.StartsWith("\""))
        {
            return word.Substring(1);
        }
        int colon = word.IndexOf(':');
        // A prefix needs at least one character before the colon; a leading colon leaves the whole
        // word as the value.
        string type = colon > 0 ? word.Substring(0, colon) : null;
        string value = colon > 0 ? word.Substring(colon + 1) : word;
        if (type != null && type.EndsWith("[]"))
        {
            string element = type.Substring(0, type.Length - 2);
            // Byte arrays split on commas and the others on semicolons, because each vector has
            // commas inside: v[]:1,2,3;4,5,6 gives two Vector3s.
            string[] items = value.Split(element == "b" ? ',' : ';');
            switch (element)
            {
                case "b":
                    return items.Select(byte.Parse).ToArray();
                case "v":
                    return items.Select(ParseVector).ToArray();
                // Any other element type, such as s, yields the items as strings.
                default:
                    return items;
            }
        }
        switch (type)
        {
            case "b":
                return byte.Parse(value);
            case "f":
                return Commands.Float(value);
            case "i":
                return int.Parse(value);
            case "s":
                return value;
            case "v":
                return ParseVector(value);
            case "q":
                // q reads the three numbers as Euler angles in degrees.
                return Quaternion.Euler(ParseVector(value));
        }
        // With no prefix, or an unlisted one, the value is tried as an int, then a float, then a
        // bool, and is otherwise kept as text: 5 is an int, 1.5 a float and true a bool. An
        // unlisted prefix is dropped, so x:5 also yields the int 5.
        int i;
        float f;
        bool b;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
        {
            return i;
        }
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
        {
            return f;
        }
        if (bool.TryParse(value, out b))
        {
            return b;
        }
        return value;
    }

    static Vector3 ParseVector(string text)
    {
        // The first three numbers are used. Any more are ignored, and fewer throw
        // IndexOutOfRangeException.
        float[] v = text.Split(',').Select(Commands.Float).ToArray();
        return new Vector3(v[0], v[1], v[2]);
    }
}
