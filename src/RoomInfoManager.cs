using System;
using Mivalix.Network;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the menu's room list: the room's name, map and eras, players and time left, and a
/// join button.
/// </summary>
public class RoomInfoManager : MonoBehaviour
{
    public Text roomName;
    public Text mapName;
    public Text players;
    public Text timeLeft;
    public Button joinButton;

    public void Initialize(MenuManager menu, GameMode mode, RoomInfo roomInfo, Action<string, string> onJoin, double serverTime)
    {
        roomName.text = roomInfo.Name;
        players.text = roomInfo.PlayerCount + "/" + roomInfo.MaxPlayers;

        // Map is "map,redEra,blueEra"; a mode with one era for everyone shows the red era only.
        string[] map = (roomInfo.Map ?? "1,1,1").Split(',');
        int mapId = int.Parse(map[0]);
        mapName.text = menu.GetMapName(mapId, int.Parse(map[1]));
        if (mode != GameMode.GunBeast && map[1] != map[2])
        {
            mapName.text += " / " + menu.GetMapName(mapId, int.Parse(map[2]));
        }

        // GameEnd stays 0 until the room's master starts the match.
        int seconds = roomInfo.GameEnd > 0 ? Mathf.Max(0, (int)(roomInfo.GameEnd - serverTime)) : 0;
        timeLeft.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");

        joinButton.onClick.AddListener(() => onJoin(roomInfo.Name, roomInfo.Map));
    }
}
