/*
 * Base MonoBehaviour for network-aware scripts: Unity's Start and OnDestroy are forwarded to
 * DSStart and DSOnDestroy, and every callback declared for INetworkObserver has an empty virtual
 * body, so a subclass overrides only the events it handles.
 */
using UnityEngine;
using ExitGames.Client.Photon;

namespace Mivalix.Network
{
    public class NetworkBehaviour : MonoBehaviour, INetworkObserver
    {
        /// <summary>
        /// Subclasses hook startup through DSStart rather than Start; GameManager uses it to resume
        /// networking or run offline setup.
        /// </summary>
        void Start()
        {
            DSStart();
        }

        /// <summary>
        /// DSOnDestroy plays the same role for teardown.
        /// </summary>
        void OnDestroy()
        {
            DSOnDestroy();
        }

        public virtual void DSStart() { }
        public virtual void DSOnDestroy() { }

        /// <summary>
        /// Each empty body makes the callback a no-op until overridden; GameManager, for example,
        /// overrides OnDSDisconnected, OnDSLeftRoom and OnDSPlayerDisconnected.
        /// </summary>
        public virtual void OnDSConnected() { }
        public virtual void OnDSFailedToConnect(DisconnectCause cause) { }
        public virtual void OnDSConnectionFail(DisconnectCause cause) { }
        public virtual void OnDSDisconnected() { }
        public virtual void OnDSJoinedLobby() { }
        public virtual void OnDSLeftLobby() { }
        public virtual void OnDSLobbyStatisticsUpdate() { }
        public virtual void OnDSConnectedToMaster() { }
        public virtual void OnDSJoinedRoom() { }
        public virtual void OnDSCreatedRoom() { }
        public virtual void OnDSJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnDSCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnDSRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnDSLeftRoom() { }
        public virtual void OnDSReceivedRoomListUpdate() { }
        public virtual void OnDSInstantiate(PhotonMessageInfo info) { }
        public virtual void OnDSMasterSwitched(Player newMasterClient) { }

        public virtual void OnDSCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }

        public virtual void OnDSPlayerConnected(Player newPlayer) { }
        public virtual void OnDSPlayerDisconnected(Player otherPlayer) { }
        public virtual void OnDSPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }

        public virtual void OnDSUpdatedFriendList() { }
        public virtual void OnDSMaxCccuReached() { }

        public virtual void OnDSCustomAuthenticationFailed(string debugMessage) { }

        public virtual void OnDSWebRpcResponse(OperationResponse response) { }

        public virtual void OnDSOwnershipRequest(object[] viewAndPlayer) { }
    }
}
