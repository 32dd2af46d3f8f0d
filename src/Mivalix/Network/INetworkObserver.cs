/*
 * Callback contract for network events: connecting and failing to connect, lobbies, room joins and
 * failures, players arriving and leaving, property changes, master switches, ownership requests
 * and web RPC responses. Implementers receive each event through its own method.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

namespace Mivalix.Network
{
    public interface INetworkObserver
    {
        void OnDSConnected();

        void OnDSFailedToConnect(DisconnectCause cause);

        void OnDSConnectionFail(DisconnectCause cause);

        void OnDSDisconnected();

        void OnDSJoinedLobby();

        void OnDSLeftLobby();

        void OnDSLobbyStatisticsUpdate();

        void OnDSConnectedToMaster();

        void OnDSJoinedRoom();

        void OnDSCreatedRoom();

        /// <summary>
        /// Failure callbacks pass their code and message packed together in one object array.
        /// </summary>
        void OnDSJoinRoomFailed(object[] codeAndMsg);

        void OnDSCreateRoomFailed(object[] codeAndMsg);

        void OnDSRandomJoinFailed(object[] codeAndMsg);

        void OnDSLeftRoom();

        void OnDSReceivedRoomListUpdate();

        void OnDSInstantiate(PhotonMessageInfo info);

        void OnDSMasterSwitched(Player newMasterClient);

        void OnDSCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged);

        void OnDSPlayerConnected(Player newPlayer);

        void OnDSPlayerDisconnected(Player otherPlayer);

        /// <summary>
        /// The player and its updated properties arrive together in one object array, not as
        /// separate parameters.
        /// </summary>
        void OnDSPlayerPropertiesChanged(object[] playerAndUpdatedProps);

        void OnDSUpdatedFriendList();

        void OnDSMaxCccuReached();

        void OnDSCustomAuthenticationFailed(string debugMessage);

        void OnDSWebRpcResponse(OperationResponse response);

        void OnDSOwnershipRequest(object[] viewAndPlayer);
    }
}
