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
    ExceptionOnConnect,
    DisconnectByServerTimeout
}

// Marks a method that PhotonView.RPC may call; not sealed, as the game derives its NetworkRPC from it.
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
}

public class ServerSettings
{
    public CloudRegionCode PreferredRegion = CloudRegionCode.none;

    // There is no cloud account here: the app id is not used.
    public void UseCloud(string appId, CloudRegionCode region)
    {
        PreferredRegion = region;
    }
}
