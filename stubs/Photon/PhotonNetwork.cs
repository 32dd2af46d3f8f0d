// Stand-in for Photon PUN's PhotonNetwork (the Photon SDK is not available here): the one client of the in-process
// cloud stand-in (PhotonCloud); operations answer through callbacks delivered on the following frames.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    /// <summary>
    /// A plain new ServerSettings here, whereas PUN loads this from the PhotonServerSettings asset
    /// in a Resources folder.
    /// </summary>
    public static readonly ServerSettings PhotonServerSettings = new ServerSettings();

    static volatile bool messageQueueRunning = true;
    static bool connecting;

    static PhotonNetwork()
    {
        ResetClient();
        PhotonCloud.Hook();
    }

    internal static void ResetClient()
    {
        messageQueueRunning = true;
        connecting = false;
        connected = false;
        insideLobby = false;
        lobby = TypedLobby.Default;
        room = null;
        player = new PhotonPlayer(true, -1, string.Empty);
        sendRate = 20;
        sendRateOnSerialize = 10;
    }

    public static bool connected { get; internal set; }

    /// <summary>Whether the client is in a lobby (and gets its room list).</summary>
    public static bool insideLobby { get; internal set; }

    public static TypedLobby lobby { get; set; }

    public static Room room { get; internal set; }

    public static PhotonPlayer player { get; private set; }

    public static string playerName
    {
        get { return player.name; }
        set { player.name = value ?? string.Empty; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.data.players.OrderBy(p => p.ID).ToArray(); }
    }

    public static bool isMasterClient
    {
        get { return room != null && room.masterClientId == player.ID; }
    }

    public static bool isMessageQueueRunning
    {
        get { return messageQueueRunning; }
        set { messageQueueRunning = value; }
    }

    public static int sendRate { get; set; }

    /// <summary>How many times per second (of Time.realtimeSinceStartup) the owned views are serialized.</summary>
    public static int sendRateOnSerialize { get; set; }

    /// <summary>Server time in seconds: a fixed base plus the simulated clock; 0 when not connected.</summary>
    public static double time
    {
        get { return connected ? PhotonCloud.ServerTimeBase + Time.realtimeSinceStartup : 0.0; }
    }

    /// <summary>
    /// Filled for each lobby that has rooms, whenever the client is connected, while PUN fills it
    /// only when EnableLobbyStatistics is set.
    /// </summary>
    public static List<TypedLobbyInfo> LobbyStatistics
    {
        get
        {
            if (!connected)
            {
                return new List<TypedLobbyInfo>();
            }
            return PhotonCloud.rooms.GroupBy(r => r.lobby.Type + ":" + r.lobby.Name).Select(g => new TypedLobbyInfo
            {
                Name = g.First().lobby.Name,
                Type = g.First().lobby.Type,
                RoomCount = g.Count(),
                PlayerCount = g.Sum(r => r.players.Count)
            }).ToList();
        }
    }

    /// <summary>
    /// The game version is ignored here, whereas PUN uses it to keep clients of different versions
    /// apart; this stub also never joins a lobby by itself and calls OnConnectedToMaster, unlike
    /// PUN, whose autoJoinLobby (true by default) joins a lobby and calls OnJoinedLobby instead.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting)
        {
            Debug.LogWarning("PhotonNetwork.ConnectUsingSettings: the client is already connected or connecting");
            return false;
        }
        connecting = true;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PhotonCloud.Post(() =>
            {
                connecting = false;
                PhotonCloud.Call("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            });
            PhotonCloud.Post(() => PhotonCloud.Call("OnDisconnectedFromPhoton"));
            return true;
        }
        PhotonCloud.Post(() =>
        {
            connecting = false;
            connected = true;
            PhotonCloud.Call("OnConnectedToPhoton");
        });
        PhotonCloud.Post(() =>
        {
            if (connected && room == null)
            {
                PhotonCloud.Call("OnConnectedToMaster");
            }
        });
        PhotonCloud.Post(() =>
        {
            if (connected && room == null)
            {
                PhotonCloud.Call("OnLobbyStatisticsUpdate");
            }
        });
        return true;
    }

    public static void Disconnect()
    {
        if (!connected && !connecting)
        {
            Debug.LogWarning("PhotonNetwork.Disconnect: the client is not connected");
            return;
        }
        PhotonCloud.Post(() =>
        {
            if (connected)
            {
                PhotonCloud.Drop();
                PhotonCloud.Call("OnDisconnectedFromPhoton");
            }
        });
    }

    static bool OnMasterServer(string operation)
    {
        if (connected && room == null)
        {
            return true;
        }
        Debug.LogError(operation + " failed: the client is " + (connected ? "in a room" : "not connected") + ".");
        return false;
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!OnMasterServer("JoinLobby"))
        {
            return false;
        }
        TypedLobby target = typedLobby ?? TypedLobby.Default;
        lobby = target;
        PhotonCloud.Post(() =>
        {
            if (connected && room == null)
            {
                lobby = target;
                insideLobby = true;
                PhotonCloud.Call("OnJoinedLobby");
            }
        });
        PhotonCloud.Post(() =>
        {
            if (insideLobby && room == null && lobby == target)
            {
                PhotonCloud.Call("OnReceivedRoomListUpdate");
            }
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (!insideLobby)
        {
            return false;
        }
        PhotonCloud.Post(() =>
        {
            if (insideLobby)
            {
                insideLobby = false;
                PhotonCloud.Call("OnLeftLobby");
            }
        });
        return true;
    }

    // A lobby that is null or the default one means the lobby the client is in (as Photon's server does).
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!OnMasterServer("CreateRoom"))
        {
            return false;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        PhotonCloud.CloudRoom created = new PhotonCloud.CloudRoom
        {
            name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName,
            lobby = typedLobby == null || typedLobby.IsDefault ? PhotonCloud.CurrentLobby() : typedLobby,
            properties = PhotonCloud.Copy(options.customRoomProperties),
            lobbyKeys = (options.customRoomPropertiesForLobby ?? new string[0]).ToArray(),
            maxPlayers = options.maxPlayers,
            open = options.isOpen,
            visible = options.isVisible
        };
        bool joined = false;
        PhotonCloud.Post(() =>
        {
            if (!connected || room != null)
            {
                return;
            }
            if (PhotonCloud.FindRoom(created.name) != null)
            {
                PhotonCloud.Fail("OnPhotonCreateRoomFailed", PhotonCloud.GameIdAlreadyExists, "A game with the specified id already exists.");
                return;
            }
            PhotonCloud.rooms.Add(created);
            PhotonCloud.Enter(created);
            joined = true;
            PhotonCloud.Call("OnCreatedRoom");
        });
        PhotonCloud.Post(() =>
        {
            if (joined && PhotonCloud.InRoom(created))
            {
                PhotonCloud.Call("OnJoinedRoom");
            }
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!OnMasterServer("JoinRoom"))
        {
            return false;
        }
        PhotonCloud.Post(() =>
        {
            if (!connected || room != null)
            {
                return;
            }
            PhotonCloud.CloudRoom r = PhotonCloud.FindRoom(roomName);
            if (r == null)
            {
                PhotonCloud.Fail("OnPhotonJoinRoomFailed", PhotonCloud.GameDoesNotExist, "Game does not exist");
            }
            else if (!r.open)
            {
                PhotonCloud.Fail("OnPhotonJoinRoomFailed", PhotonCloud.GameClosed, "Game closed");
            }
            else if (r.IsFull)
            {
                PhotonCloud.Fail("OnPhotonJoinRoomFailed", PhotonCloud.GameFull, "Game full");
            }
            else
            {
                PhotonCloud.Enter(r);
                PhotonCloud.Call("OnJoinedRoom");
            }
        });
        return true;
    }

    // Joins the first open, visible, not full room of the lobby whose lobby-listed properties hold every expected
    // key and value (a maxPlayers of 0 takes any size).
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!OnMasterServer("JoinRandomRoom"))
        {
            return false;
        }
        TypedLobby target = PhotonCloud.CurrentLobby();
        Hashtable expected = PhotonCloud.Copy(expectedCustomRoomProperties);
        PhotonCloud.Post(() =>
        {
            if (!connected || room != null)
            {
                return;
            }
            PhotonCloud.CloudRoom r = PhotonCloud.rooms.FirstOrDefault(x => PhotonCloud.SameLobby(x.lobby, target) && x.open && x.visible && !x.IsFull
                && (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers) && PhotonCloud.Matches(x, expected));
            if (r == null)
            {
                PhotonCloud.Fail("OnPhotonRandomJoinFailed", PhotonCloud.NoRandomMatchFound, "No match found");
            }
            else
            {
                PhotonCloud.Enter(r);
                PhotonCloud.Call("OnJoinedRoom");
            }
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. Not in a room.");
            return false;
        }
        bool left = false;
        PhotonCloud.Post(() =>
        {
            if (room != null)
            {
                PhotonCloud.LeaveRoom();
                left = true;
                PhotonCloud.Call("OnLeftRoom");
            }
        });
        PhotonCloud.Post(() =>
        {
            if (left && connected && room == null)
            {
                PhotonCloud.Call("OnConnectedToMaster");
            }
        });
        return true;
    }

    /// <summary>The visible rooms of the lobby the client is in, with only their lobby-listed properties.</summary>
    public static Photon.RoomInfo[] GetRoomList()
    {
        if (!connected || !insideLobby || room != null)
        {
            return new Photon.RoomInfo[0];
        }
        return PhotonCloud.rooms.Where(r => r.visible && PhotonCloud.SameLobby(r.lobby, lobby)).Select(r => new Photon.RoomInfo(r.ListedCopy())).ToArray();
    }

    /// <summary>
    /// Only loads the scene here, whereas PUN's LoadLevel also pauses the message queue until the
    /// level has loaded.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    public static void FetchServerTimestamp()
    {
        // The stand-in's server time is known as soon as the client is connected.
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(\"" + prefabName + "\"): the client is not in a room");
            return null;
        }
        return PhotonCloud.Instantiate(prefabName, position, rotation, group, null, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (room == null || !isMasterClient)
        {
            Debug.LogError("PhotonNetwork.InstantiateSceneObject(\"" + prefabName + "\"): only the master of a room makes scene objects");
            return null;
        }
        return PhotonCloud.Instantiate(prefabName, position, rotation, group, data, 0);
    }

    public static void DestroyPlayerObjects(int playerId)
    {
        if (room == null || (!isMasterClient && playerId != player.ID))
        {
            Debug.LogError("DestroyPlayerObjects() failed: only the master client destroys other players' objects, and only in a room.");
            return;
        }
        PhotonRemote.Record(new PhotonRemote.SentMessage(PhotonRemote.SentKind.Destroy, 0, null, "Others", playerId, null));
        PhotonCloud.DestroyObjectsOf(playerId);
    }
}
