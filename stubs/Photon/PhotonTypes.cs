// Stand-in for Photon PUN's small types (the Photon SDK is not available here): PhotonTargets, PunRPC,
// PhotonMessageInfo, DisconnectCause and ServerSettings.
using System;

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit,
    ExceptionOnConnect,
    DisconnectByServerTimeout,
    DisconnectByServerLogic,
    Exception,
    InvalidAuthentication,
    MaxCcuReached,
    InvalidRegion,
    SecurityExceptionOnConnect,
    DisconnectByClientTimeout,
    InternalReceiveException,
    AuthenticationTicketExpired
}

// Marks a method that PhotonView.RPC may call; not sealed, as the game derives its NetworkRPC from it.
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    readonly double time;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return time; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{0}' Senttime={1}]", sender, time);
    }
}

public class ServerSettings
{
    public string AppID;
    public CloudRegionCode PreferredRegion = CloudRegionCode.none;

    public void UseCloud(string cloudAppid, CloudRegionCode code)
    {
        AppID = cloudAppid;
        PreferredRegion = code;
    }
}
