// Stand-in for Photon PUN's PhotonTransformView (the Photon SDK is not available here): the owner writes its
// transform's position and rotation, the others apply what they receive (no interpolation).
using UnityEngine;

public class PhotonTransformView : MonoBehaviour, IPunObservable
{
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            transform.position = (Vector3)stream.ReceiveNext();
            transform.rotation = (Quaternion)stream.ReceiveNext();
        }
    }
}
