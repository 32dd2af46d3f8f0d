// Stand-in for Photon PUN's RoomInfo, Room, RoomOptions, TypedLobby and TypedLobbyInfo (the Photon SDK is not
// available here): views of the cloud stand-in's rooms.
using ExitGames.Client.Photon;

namespace Photon
{
    // PUN keeps RoomInfo in the global namespace, where it would hide the game's Mivalix.Network.RoomInfo from
    // MenuManager (a global-namespace file that imports Mivalix.Network): it lives here instead.
    public class RoomInfo
    {
        internal readonly PhotonCloud.CloudRoom data;

        internal RoomInfo(PhotonCloud.CloudRoom data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data.name; }
        }

        public int playerCount
        {
            get { return data.players.Count; }
        }

        public byte maxPlayers
        {
            get { return data.maxPlayers; }
        }

        public bool open
        {
            get { return data.open; }
        }

        public bool visible
        {
            get { return data.visible; }
        }

        public Hashtable customProperties
        {
            get { return data.properties; }
        }
    }
}

public class Room : Photon.RoomInfo
{
    internal Room(PhotonCloud.CloudRoom data) : base(data)
    {
    }

    public new bool open
    {
        get { return data.open; }
        set
        {
            data.open = value;
            PhotonCloud.LobbyChanged(data.lobby);
        }
    }

    public new bool visible
    {
        get { return data.visible; }
        set
        {
            data.visible = value;
            PhotonCloud.LobbyChanged(data.lobby);
        }
    }

    public int masterClientId
    {
        get { return data.masterId; }
    }

    // Merges the properties into the room at once (a null value removes its key); every client in the room then
    // gets OnPhotonCustomRoomPropertiesChanged with the properties set.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = PhotonCloud.Copy(propertiesToSet);
        PhotonCloud.Merge(data, changed);
        PhotonCloud.Post(() =>
        {
            if (PhotonNetwork.room != null && PhotonNetwork.room.data == data)
            {
                PhotonCloud.Call("OnPhotonCustomRoomPropertiesChanged", changed);
            }
        });
    }
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();

    public string Name;
    public LobbyType Type;

    public TypedLobby()
    {
        Name = string.Empty;
        Type = LobbyType.Default;
    }

    public TypedLobby(string name, LobbyType type)
    {
        Name = name ?? string.Empty;
        Type = type;
    }

    public bool IsDefault
    {
        get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; }
    }
}

public class TypedLobbyInfo : TypedLobby
{
    public int PlayerCount;
    public int RoomCount;
}
