/*
 * Routes every network request and query through static events, so game code calls plain methods
 * and whichever component subscribes supplies the behaviour. Requests check their event for null
 * and raise it with the arguments unchanged. CreateRoom is the exception: it first packs its
 * arguments into a RoomInfo stamped with the current server time. Queries go through Ask, which
 * returns the handler's answer or a fixed fallback. Nothing here keeps state of its own: the
 * events are the only shared data, and the answers change as handlers subscribe or unsubscribe.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mivalix.Network
{
    /// <summary>
    /// The static facade between the game and the network layer. Every request raises its event,
    /// which CommLayerActive answers; with no CommLayerActive subscribed, queries answer as "not
    /// connected" (false, null or empty) and requests do nothing. Events of requests that the game
    /// never makes stay for CommLayerActive's handlers, with nothing raising them.
    /// </summary>
    public static class Networking
    {
        public static event Action<float> OnSetGameFinishTimeCalled;
        public static event Action<string> OnConnectCalled;
        public static event Action OnDisconnectCalled;
        public static event Action<string> OnJoinLobbyCalled;
        public static event Action OnLeaveLobbyCalled;
        public static event Action<RoomInfo> OnCreateRoomCalled;
        public static event Action<string> OnJoinRoomCalled;
        public static event Action<Scene, GameMode> OnJoinRandomRoomCalled;
        public static event Action<Dictionary<object, object>> OnJoinRandomRoomWithPropsCalled;
        public static event Action OnLeaveRoomCalled;
        /// <summary>
        /// The Func events act as query hooks. With several subscribers, raising one returns only
        /// the last subscriber's result, as with any multicast delegate.
        /// </summary>
        public static event Func<RoomInfo[]> OnGetRoomListCalled;
        public static event Action<bool> OnSetMessageQueueRunningCalled;
        public static event Action<string> OnStartLoadingSceneCalled;
        public static event Func<string> OnGetLobby;
        public static event Func<Room> OnGetRoom;
        public static event Func<PhotonPlayer> OnGetPlayer;
        public static event Func<bool> OnAmIMasterCalled;
        public static event Func<bool> OnAmIAloneCalled;
        public static event Func<string, Vector3, Quaternion, int, GameObject> OnInstantiateCalled;
        public static event Func<string, int, GameObject> OnInstantiateDefaultCalled;
        public static event Func<string, Vector3, Quaternion, int, GameObject> OnInstantiateSceneObjectCalled;
        public static event Func<string, int, GameObject> OnInstantiateSceneObjectDefaultCalled;
        public static event Func<List<Player>> OnGetPlayerListCalled;
        public static event Func<string> OnGetPlayerNameCalled;
        public static event Action<string> OnSetPlayerNameCalled;
        public static event Func<int> OnGetPlayerIDCalled;
        public static event Action<int> OnDestroyPlayerObjectsCalled;
        public static event Func<bool> OnIsConnectedCalled;
        public static event Func<List<TypedLobbyInfo>> OnLobbyStatisticsCalled;
        public static event Func<double> OnGetServerTimeCalled;

        /// <summary>
        /// The fallback argument is evaluated before the call. Callers that pass a new array or
        /// list therefore allocate one on every call, even when a handler answers. The handler is
        /// read at call time, so a handler subscribed later takes effect on the next query.
        /// </summary>
        private static T Ask<T>(Func<T> handler, T notConnected)
        {
            return handler != null ? handler() : notConnected;
        }

        public static void Connect(string gameVersion)
        {
            if (OnConnectCalled != null)
            {
                OnConnectCalled(gameVersion);
            }
        }

        public static void Disconnect()
        {
            if (OnDisconnectCalled != null)
            {
                OnDisconnectCalled();
            }
        }

        public static void JoinLobby(string lobbyName)
        {
            if (OnJoinLobbyCalled != null)
            {
                OnJoinLobbyCalled(lobbyName);
            }
        }

        public static void LeaveLobby()
        {
            if (OnLeaveLobbyCalled != null)
            {
                OnLeaveLobbyCalled();
            }
        }

        public static void CreateRoom(string name, bool visible, bool open, int maxPlayers, string map, GameMode gameMode)
        {
            if (OnCreateRoomCalled != null)
            {
                // maxPlayers is narrowed to byte, which wraps in the default unchecked context, so
                // 300 becomes 44. The server time is fetched only when a room handler exists, and
                // it is 0.0 when no time handler answers.
                OnCreateRoomCalled(new RoomInfo(name, visible, open, (byte)maxPlayers, 0, map, gameMode, GetServerTime()));
            }
        }

        public static void JoinRoom(string roomName)
        {
            if (OnJoinRoomCalled != null)
            {
                OnJoinRoomCalled(roomName);
            }
        }

        public static void JoinRandomRoom(Scene map, GameMode gameMode)
        {
            if (OnJoinRandomRoomCalled != null)
            {
                OnJoinRandomRoomCalled(map, gameMode);
            }
        }

        public static void LeaveRoom()
        {
            if (OnLeaveRoomCalled != null)
            {
                OnLeaveRoomCalled();
            }
        }

        public static RoomInfo[] GetRoomList()
        {
            return Ask(OnGetRoomListCalled, new RoomInfo[0]);
        }

        public static void SetMessageQueueRunning(bool isOn)
        {
            if (OnSetMessageQueueRunningCalled != null)
            {
                OnSetMessageQueueRunningCalled(isOn);
            }
        }

        public static void SetGameFinishTime(float duration)
        {
            if (OnSetGameFinishTimeCalled != null)
            {
                OnSetGameFinishTimeCalled(duration);
            }
        }

        /// <summary>
        /// Room and Player read as null while no handler is subscribed, so each read needs a null
        /// check before use.
        /// </summary>
        public static Room Room
        {
            get { return Ask(OnGetRoom, null); }
        }

        public static PhotonPlayer Player
        {
            get { return Ask(OnGetPlayer, null); }
        }

        public static int ID
        {
            get { return Ask(OnGetPlayerIDCalled, -1); }
        }

        public static string PlayerName
        {
            get { return Ask(OnGetPlayerNameCalled, string.Empty); }
            // With no handler the new name is dropped, and the getter keeps returning an empty
            // string.
            set
            {
                if (OnSetPlayerNameCalled != null)
                {
                    OnSetPlayerNameCalled(value);
                }
            }
        }

        public static bool Connected
        {
            get { return Ask(OnIsConnectedCalled, false); }
        }

        public static List<TypedLobbyInfo> LobbyStatistics
        {
            // Each read without a handler returns a fresh empty list, so anything added to it is
            // lost.
            get { return Ask(OnLobbyStatisticsCalled, new List<TypedLobbyInfo>()); }
        }

        public static bool AmIMaster()
        {
            return Ask(OnAmIMasterCalled, false);
        }

        /// <summary>
        /// CreateRoom stamps new rooms with this value, so a stamp of 0.0 means no time handler
        /// answered.
        /// </summary>
        public static double GetServerTime()
        {
            return Ask(OnGetServerTimeCalled, 0.0);
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
        {
            // Without a handler this returns null, meaning no object was created, and callers get
            // nothing to position or use.
            if (OnInstantiateCalled != null)
            {
                return OnInstantiateCalled(prefabName, position, rotation, group);
            }
            return null;
        }

        /// <summary>
        /// Same contract as Instantiate, but raised on its own event. Null again means no handler
        /// created anything.
        /// </summary>
        public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group)
        {
            if (OnInstantiateSceneObjectCalled != null)
            {
                return OnInstantiateSceneObjectCalled(prefabName, position, rotation, group);
            }
            return null;
        }
    }
}
