// Stand-in for Photon PUN's PhotonPlayer (the Photon SDK is not available here): a player of the current room,
// or the local client (ID -1 outside a room).
using System.Linq;

public class PhotonPlayer
{
    public readonly bool isLocal;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name ?? string.Empty;
    }

    public int ID { get; internal set; }

    public string name { get; set; }

    public bool isMasterClient
    {
        get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID; }
    }

    /// <summary>The player of the current room with this actor number (the local one too), or null.</summary>
    public static PhotonPlayer Find(int ID)
    {
        return PhotonNetwork.room == null ? null : PhotonNetwork.room.data.players.FirstOrDefault(p => p.ID == ID);
    }

    public override string ToString()
    {
        return "player " + ID + " \"" + name + "\"" + (isMasterClient ? ", master" : string.Empty);
    }
}
