// Stand-in for Photon PUN's PhotonView (the Photon SDK is not available here): a networked object's view id and
// owner; its RPCs run here and/or go to the remote side through the cloud stand-in.
using UnityEngine;

/// <summary>
/// Holds a networked object's view id and owner, registers with PhotonCloud from Awake until
/// destroyed, passes RPCs to PhotonCloud, and logs ownership transfers in PhotonRemote's sent list
/// while in a room.
/// </summary>
public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField]
    int viewIdField;

    public int ownerId;

    public int viewID
    {
        get { return viewIdField; }
        set { viewIdField = value; }
    }

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    protected void Awake()
    {
        PhotonCloud.Register(this);
    }

    protected void OnDestroy()
    {
        PhotonCloud.Unregister(this);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
        if (PhotonNetwork.room != null)
        {
            PhotonRemote.Record(new PhotonRemote.SentMessage(PhotonRemote.SentKind.Ownership, viewID, null, "Others", newOwnerId, null));
        }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonCloud.Rpc(this, methodName, target, null, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (targetPlayer == null)
        {
            Debug.LogError("RPC \"" + methodName + "\" of view " + viewID + " has no target player");
            return;
        }
        PhotonCloud.Rpc(this, methodName, PhotonTargets.All, targetPlayer, parameters);
    }

    public override string ToString()
    {
        return string.Format("View ({0}) {1} (owner {2})", viewID, this != null ? gameObject.name : "destroyed", ownerId);
    }
}
