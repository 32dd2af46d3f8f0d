// Stand-in for the other devices of a Photon game (there is no Photon SDK or server here): what other clients would
// do, for the start's commands and the tests, and the list of what this client sent to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public static class PhotonRemote
{
    public enum SentKind
    {
        Rpc,
        Stream,
        Instantiate,
        Destroy,
        Ownership
    }

    /// <summary>One message this client sent to the other clients.</summary>
    public sealed class SentMessage
    {
        public readonly SentKind kind;
        /// <summary>The view: the RPC's or stream's, the first of an instantiated object's, the transferred one.</summary>
        public readonly int viewId;
        /// <summary>The RPC's method or the instantiated prefab's path.</summary>
        public readonly string name;
        /// <summary>Who gets it: a PhotonTargets name, or "player N" for an RPC to one player.</summary>
        public readonly string target;
        /// <summary>The RPC's target player, the owner of an instantiation or ownership transfer, or the player whose objects are destroyed.</summary>
        public readonly int player;
        /// <summary>The RPC's arguments, the stream's values, or an instantiation's position, rotation, group, view ids and data.</summary>
        public readonly object[] args;

        public SentMessage(SentKind kind, int viewId, string name, string target, int player, object[] args)
        {
            this.kind = kind;
            this.viewId = viewId;
            this.name = name;
            this.target = target;
            this.player = player;
            this.args = args ?? new object[0];
        }

        public override string ToString()
        {
            switch (kind)
            {
                case SentKind.Rpc:
                    return "RPC " + name + " on view " + viewId + " to " + target + " (" + string.Join(", ", args.Select(a => Format(a)).ToArray()) + ")";
                case SentKind.Stream:
                    return "Stream of view " + viewId + " " + Format(args);
                case SentKind.Instantiate:
                    return "Instantiate " + name + " for player " + player + " as views " + Format(args[3]) + " at " + Format(args[0]) + " " + Format(args[1]) + " group " + args[2];
                case SentKind.Destroy:
                    return "Destroy the objects of player " + player;
                default:
                    return "Ownership of view " + viewId + " to player " + player;
            }
        }
    }

    /// <summary>How many of the latest sent messages are kept.</summary>
    public const int SentLimit = 300;

    static readonly List<SentMessage> sent = new List<SentMessage>();

    static PhotonRemote()
    {
        PhotonCloud.Hook();
    }

    /// <summary>What this client sent to the others (RPCs, streams, instantiations, ...), oldest first.</summary>
    public static SentMessage[] Sent
    {
        get
        {
            lock (sent)
            {
                return sent.ToArray();
            }
        }
    }

    /// <summary>Forgets the sent messages.</summary>
    public static void ClearSent()
    {
        lock (sent)
        {
            sent.Clear();
        }
    }

    internal static void Record(SentMessage message)
    {
        lock (sent)
        {
            sent.Add(message);
            if (sent.Count > SentLimit)
            {
                sent.RemoveRange(0, sent.Count - SentLimit);
            }
        }
    }

    /// <summary>Makes a room in a lobby (of LobbyType.Default) as if others had: its properties, the keys listed in the lobby, and players remote players with actor numbers from 1 (the first is master).</summary>
    public static bool SeedRoom(string lobbyName, string roomName, Hashtable properties, string[] lobbyKeys, byte maxPlayers, int players, bool open = true, bool visible = true)
    {
        if (string.IsNullOrEmpty(roomName) || PhotonCloud.FindRoom(roomName) != null)
        {
            Debug.LogWarning("PhotonRemote.SeedRoom: the room name '" + roomName + "' is empty or taken");
            return false;
        }
        PhotonCloud.CloudRoom r = new PhotonCloud.CloudRoom
        {
            name = roomName,
            lobby = new TypedLobby(lobbyName, LobbyType.Default),
            properties = PhotonCloud.Copy(properties),
            lobbyKeys = lobbyKeys == null ? new string[0] : lobbyKeys.ToArray(),
            maxPlayers = maxPlayers,
            open = open,
            visible = visible
        };
        for (int i = 0; i < players; i++)
        {
            r.players.Add(new PhotonPlayer(false, r.nextActor, "Remote " + r.nextActor++));
        }
        r.masterId = players > 0 ? 1 : 0;
        PhotonCloud.rooms.Add(r);
        PhotonCloud.LobbyChanged(r.lobby);
        return true;
    }

    /// <summary>Removes a room that the local client is not in, as if its players had left it.</summary>
    public static bool RemoveRoom(string roomName)
    {
        PhotonCloud.CloudRoom r = PhotonCloud.FindRoom(roomName);
        if (r == null || PhotonCloud.InRoom(r))
        {
            Debug.LogWarning("PhotonRemote.RemoveRoom: no room '" + roomName + "' that the client is not in");
            return false;
        }
        PhotonCloud.rooms.Remove(r);
        PhotonCloud.LobbyChanged(r.lobby);
        return true;
    }

    /// <summary>One line per room of the cloud: lobby, name, players, master, flags, properties and lobby keys.</summary>
    public static string[] DescribeRooms()
    {
        return PhotonCloud.rooms.Select(r => string.Format("[{0}] '{1}' {2}/{3} players, master {4}, {5}, {6}{7} {8} listed: {9}",
            r.lobby.Name, r.name, r.players.Count, r.maxPlayers, r.masterId, r.open ? "open" : "closed", r.visible ? "visible" : "hidden",
            PhotonCloud.InRoom(r) ? " (joined)" : string.Empty, r.properties, string.Join(",", r.lobbyKeys))).ToArray();
    }

    /// <summary>Adds a remote player to the current room (OnPhotonPlayerConnected); its actor number, or 0 when not in a room or the room is closed or full.</summary>
    public static int AddPlayer(string name = null)
    {
        PhotonCloud.CloudRoom r = PhotonNetwork.room == null ? null : PhotonNetwork.room.data;
        if (r == null || !r.open || r.IsFull)
        {
            Debug.LogWarning("PhotonRemote.AddPlayer: the client is not in an open room with space left");
            return 0;
        }
        PhotonPlayer p = new PhotonPlayer(false, r.nextActor++, name);
        if (string.IsNullOrEmpty(p.name))
        {
            p.name = "Remote " + p.ID;
        }
        r.players.Add(p);
        PhotonCloud.Post(() =>
        {
            if (PhotonCloud.InRoom(r) && r.players.Contains(p))
            {
                PhotonCloud.Call("OnPhotonPlayerConnected", p);
            }
        });
        PhotonCloud.LobbyChanged(r.lobby);
        return p.ID;
    }

    /// <summary>Removes a remote player from the current room: its objects are destroyed, OnPhotonPlayerDisconnected, then OnMasterClientSwitched when it was master (the lowest actor number left takes over).</summary>
    public static bool RemovePlayer(int actor)
    {
        PhotonPlayer p = RemotePlayer(actor, "RemovePlayer");
        if (p == null)
        {
            return false;
        }
        PhotonCloud.CloudRoom r = PhotonNetwork.room.data;
        r.players.Remove(p);
        bool wasMaster = r.masterId == actor;
        if (wasMaster)
        {
            r.masterId = r.players.Min(x => x.ID);
        }
        PhotonCloud.Post(() =>
        {
            if (PhotonCloud.InRoom(r))
            {
                PhotonCloud.DestroyObjectsOf(actor);
                PhotonCloud.Call("OnPhotonPlayerDisconnected", p);
            }
        });
        if (wasMaster)
        {
            PhotonCloud.Post(() =>
            {
                if (PhotonCloud.InRoom(r))
                {
                    PhotonCloud.Call("OnMasterClientSwitched", PhotonPlayer.Find(r.masterId));
                }
            });
        }
        PhotonCloud.LobbyChanged(r.lobby);
        return true;
    }

    /// <summary>Delivers an RPC from a remote player of the current room to the view with this id.</summary>
    public static bool SendRpc(int sender, int viewId, string method, params object[] args)
    {
        PhotonPlayer p = RemotePlayer(sender, "SendRpc");
        if (p == null)
        {
            return false;
        }
        PhotonCloud.CloudRoom r = PhotonNetwork.room.data;
        object[] values = args ?? new object[0];
        PhotonCloud.Post(() =>
        {
            PhotonView view = PhotonCloud.InRoom(r) ? TargetView(viewId, "RPC \"" + method + "\"") : null;
            if (view != null)
            {
                PhotonCloud.Execute(view, method, values, new PhotonMessageInfo());
            }
        });
        return true;
    }

    /// <summary>Delivers an OnPhotonSerializeView stream (the values its owner wrote) from a remote player to the view with this id.</summary>
    public static bool SendStream(int sender, int viewId, object[] data)
    {
        PhotonPlayer p = RemotePlayer(sender, "SendStream");
        if (p == null)
        {
            return false;
        }
        PhotonCloud.CloudRoom r = PhotonNetwork.room.data;
        PhotonCloud.Post(() =>
        {
            PhotonView view = PhotonCloud.InRoom(r) ? TargetView(viewId, "stream") : null;
            if (view != null)
            {
                PhotonCloud.ReadStream(view, data);
            }
        });
        return true;
    }

    /// <summary>A remote player takes a view of the current room, as its TransferOwnership would: this client's copy of the view gets it as owner.</summary>
    public static bool TransferOwnership(int newOwner, int viewId)
    {
        PhotonPlayer p = RemotePlayer(newOwner, "TransferOwnership");
        if (p == null)
        {
            return false;
        }
        PhotonCloud.CloudRoom r = PhotonNetwork.room.data;
        PhotonCloud.Post(() =>
        {
            PhotonView view = PhotonCloud.InRoom(r) ? TargetView(viewId, "ownership") : null;
            if (view != null)
            {
                view.ownerId = newOwner;
            }
        });
        return true;
    }

    /// <summary>Instantiates a prefab that a remote player owns, as its PhotonNetwork.Instantiate would; the id of the object's first view, or 0.</summary>
    public static int Spawn(int owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        PhotonPlayer p = RemotePlayer(owner, "Spawn");
        GameObject prefab = p == null ? null : PhotonCloud.LoadPrefab(prefabName);
        if (prefab == null)
        {
            return 0;
        }
        PhotonCloud.CloudRoom r = PhotonNetwork.room.data;
        int[] ids = PhotonCloud.AllocateIds(r, owner, prefab.GetComponentsInChildren<PhotonView>(true).Length);
        PhotonCloud.Post(() =>
        {
            if (PhotonCloud.InRoom(r) && r.players.Contains(p))
            {
                PhotonCloud.Spawn(prefab, position, rotation, ids, owner, owner);
            }
        });
        return ids[0];
    }

    /// <summary>Drops the client's connection: it leaves any room, OnConnectionFail(DisconnectByServerTimeout), then OnDisconnectedFromPhoton.</summary>
    public static bool DropConnection()
    {
        if (!PhotonNetwork.connected)
        {
            Debug.LogWarning("PhotonRemote.DropConnection: the client is not connected");
            return false;
        }
        bool dropped = false;
        PhotonCloud.Post(() =>
        {
            if (PhotonNetwork.connected)
            {
                PhotonCloud.Drop();
                dropped = true;
                PhotonCloud.Call("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
            }
        });
        PhotonCloud.Post(() =>
        {
            if (dropped)
            {
                PhotonCloud.Call("OnDisconnectedFromPhoton");
            }
        });
        return true;
    }

    static PhotonPlayer RemotePlayer(int actor, string operation)
    {
        PhotonPlayer p = PhotonPlayer.Find(actor);
        if (p == null || p.isLocal)
        {
            Debug.LogWarning("PhotonRemote." + operation + ": no remote player " + actor + " in the current room");
            return null;
        }
        return p;
    }

    static PhotonView TargetView(int viewId, string what)
    {
        PhotonView view = PhotonCloud.FindView(viewId);
        if (view == null)
        {
            Debug.LogWarning("PhotonRemote: no view " + viewId + " here to take the " + what);
        }
        return view;
    }

    static string Format(object value)
    {
        if (value == null)
        {
            return "null";
        }
        if (value is string)
        {
            return "\"" + value + "\"";
        }
        if (value is Hashtable)
        {
            return value.ToString();
        }
        IEnumerable list = value as IEnumerable;
        if (list != null)
        {
            List<string> items = new List<string>();
            int count = 0;
            foreach (object item in list)
            {
                if (count++ < 8)
                {
                    items.Add(Format(item));
                }
            }
            if (count > 8)
            {
                items.Add("... " + count + " in all");
            }
            return "[" + string.Join(", ", items.ToArray()) + "]";
        }
        IFormattable formattable = value as IFormattable;
        return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
    }
}
