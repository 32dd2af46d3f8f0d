/*
 * Contract for objects serialized through a PhotonStream; implementers get the stream and the
 * message info.
 */
using System.Diagnostics.CodeAnalysis;

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
