using System;
using UnityEngine;

namespace Mivalix.Network
{
    /// <summary>
    /// A room as the game lists and creates it. Map is the "map,redEra,blueEra" string of the
    /// room's MapToPlay property; GameEnd is the server time at which its match ends (0 until the
    /// master sets it; for a room being created, the time it is made).
    /// </summary>
    public class RoomInfo
    {
        public string Name { get; private set; }
        public bool Visible { get; private set; }
        public bool Open { get; private set; }
        public byte MaxPlayers { get; private set; }
        public int PlayerCount { get; private set; }
        public string Map { get; private set; }
        public GameMode GameMode { get; private set; }
        public double GameEnd { get; private set; }

        public RoomInfo(string name, bool visible, bool open, byte maxPlayers, int playerCount, string map, GameMode gameMode, double time)
        {
            Name = name;
            Visible = visible;
            Open = open;
            MaxPlayers = maxPlayers;
            PlayerCount = playerCount;
            Map = map;
            GameMode = gameMode;
            GameEnd = time;
        }

        /// <summary>
        /// True for a room of that game mode playing that map, in the same "map,redEra,blueEra"
        /// form.
        /// </summary>
        public bool MatchesFilter(string map, GameMode gameMode)
        {
            return GameMode == gameMode && Map == map;
        }

        public static string RandomRoomName()
        {
            return "Room " + UnityEngine.Random.Range(100000, 1000000);
        }

        public static explicit operator RoomInfo(Photon.RoomInfo room)
        {
            ExitGames.Client.Photon.Hashtable properties = room.customProperties;
            object mode = properties["GameMode"];
            object gameEnd = properties["GameEnd"];
            return new RoomInfo(room.name, room.visible, room.open, room.maxPlayers, room.playerCount, properties["MapToPlay"] as string,
                mode is byte ? (GameMode)(byte)mode : 0, gameEnd == null ? 0.0 : Convert.ToDouble(gameEnd));
        }
    }
}
