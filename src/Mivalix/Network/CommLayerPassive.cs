/*
 * Receives Photon PUN callbacks and forwards each one, unchanged or lightly converted, to a single
 * INetworkObserver found on the same GameObject. Awake must find that observer before any callback
 * arrives. PhotonPlayer arguments are cast to the project's Player type. Object arrays, hashtables
 * and responses are passed through as they are.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using ExitGames.Client.Photon;


namespace Mivalix.Network
{
	public class CommLayerPassive : Photon.PunBehaviour
	{
#region Private Field
		INetworkObserver observer;
#endregion

#region MonoBehaviour
		/// <summary>
		/// GetComponent looks only on this GameObject. If no INetworkObserver is attached there,
		/// observer stays null and every forwarded callback throws a NullReferenceException.
		/// </summary>
		void Awake()
		{
			observer = this.GetComponent<INetworkObserver> ();
		}
#endregion

		public override void OnConnectedToMaster() 
		{
			observer.OnDSConnectedToMaster ();
		}

		public override void OnConnectedToPhoton() 
		{
			observer.OnDSConnected ();
		}

		public override void OnConnectionFail(DisconnectCause cause) 
		{
			observer.OnDSConnectionFail (cause);
		}

		public override void OnCreatedRoom() 
		{
			observer.OnDSCreatedRoom ();
		}

		public override void OnCustomAuthenticationFailed(string debugMessage) 
		{
			observer.OnDSCustomAuthenticationFailed (debugMessage);
		}

		public override void OnDisconnectedFromPhoton() 
		{
			observer.OnDSDisconnected ();
		}

		public override void OnFailedToConnectToPhoton(DisconnectCause cause) 
		{
			observer.OnDSFailedToConnect (cause);
		}

		public override void OnJoinedLobby() 
		{
			observer.OnDSJoinedLobby ();
		}

		public override void OnJoinedRoom() 
		{
			observer.OnDSJoinedRoom ();
		}

		public override void OnLeftLobby() 
		{
			observer.OnDSLeftLobby ();
		}

		public override void OnLeftRoom() 
		{
			observer.OnDSLeftRoom ();
		}

		public override void OnLobbyStatisticsUpdate() 
		{
			observer.OnDSLobbyStatisticsUpdate ();
		}

		public override void OnMasterClientSwitched(PhotonPlayer newMasterClient) 
		{
			// Photon's player is cast to the project's Player type here, as in the connect and
			// disconnect callbacks, so the observer never handles PhotonPlayer directly.
			observer.OnDSMasterSwitched ((Player)newMasterClient);
		}

		public override void OnOwnershipRequest(object[] viewAndPlayer) 
		{
			// The array Photon supplies is passed through without unpacking. The observer must
			// read its elements itself.
			observer.OnDSOwnershipRequest (viewAndPlayer);
		}

		public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			// The code and message array from Photon reaches the observer unchanged. The same
			// holds for the join and random-join failure callbacks.
			observer.OnDSCreateRoomFailed (codeAndMsg);
		}

		public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) 
		{
			observer.OnDSCustomRoomPropertiesChanged (propertiesThatChanged);
		}

		public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) 
		{
			observer.OnDSJoinRoomFailed (codeAndMsg);
		}

		public override void OnPhotonInstantiate(PhotonMessageInfo info) 
		{
			observer.OnDSInstantiate (info);
		}

		public override void OnPhotonMaxCccuReached() 
		{
			observer.OnDSMaxCccuReached ();
		}

		public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) 
		{
			observer.OnDSPlayerConnected ((Player)newPlayer);
		}

		public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) 
		{
			observer.OnDSPlayerDisconnected ((Player)otherPlayer);
		}

		public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) 
		{
			observer.OnDSPlayerPropertiesChanged (playerAndUpdatedProps);
		}

		public override void OnPhotonRandomJoinFailed(object[] codeAndMsg) 
		{
			observer.OnDSRandomJoinFailed (codeAndMsg);
		}

		public override void OnReceivedRoomListUpdate() 
		{
			observer.OnDSReceivedRoomListUpdate ();
		}

		public override void OnUpdatedFriendList() 
		{
			observer.OnDSUpdatedFriendList ();
		}

		public override void OnWebRpcResponse(OperationResponse response) 
		{
			// The raw OperationResponse is forwarded as it is, so reading its contents is left to
			// the observer.
			observer.OnDSWebRpcResponse (response);
		}
	}
}
