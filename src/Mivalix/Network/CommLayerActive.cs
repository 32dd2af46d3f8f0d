/*
 * Connects the game's own Networking facade to Photon PUN. Awake attaches one handler per
 * Networking event, and OnDestroy detaches the same set. Each handler passes the request to a
 * PhotonNetwork call, or reads Photon state and returns it. The creator of a room stores timing
 * values in the room's custom properties, and OnSetGameFinishTimeCalled later reads them to work
 * out a shared end time. Connecting is a coroutine: it first fetches the Photon region once, then
 * sets send rates and connects.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ExitGames.Client.Photon;

namespace Mivalix.Network
{
	public class CommLayerActive : Photon.PunBehaviour
	{
#region Private Field
		private CloudRegionCode photonRegion = CloudRegionCode.none;
		private float photonTimeWaitTimer = 0;
#endregion

#region MonoBehaviour
		/// <summary>
		/// Handlers are attached only while this component exists. OnDestroy must detach exactly
		/// the same list so that the static events hold no handler on a destroyed object.
		/// </summary>
		void Awake ()
		{
			Networking.OnSetGameFinishTimeCalled			+= OnSetGameFinishTimeCalled;
			Networking.OnConnectCalled						+= OnCallConnect;
			Networking.OnDisconnectCalled					+= OnCallDisconnect;
			Networking.OnJoinLobbyCalled					+= OnCallJoinLobby;
			Networking.OnLeaveLobbyCalled					+= OnCallLeaveLobby;
			Networking.OnCreateRoomCalled					+= OnCallCreateRoom;
			Networking.OnJoinRoomCalled						+= OnCallJoinRoom;
			Networking.OnJoinRandomRoomCalled				+= OnCallJoinRandomRoom;
			Networking.OnJoinRandomRoomWithPropsCalled		+= OnCallJoinRandomRoomWithProps;
			Networking.OnLeaveRoomCalled					+= OnCallLeaveRoom;
			Networking.OnGetRoomListCalled					+= OnCallGetRoomList;
			Networking.OnSetMessageQueueRunningCalled		+= OnCallSetMessageQueueRunning;
			Networking.OnStartLoadingSceneCalled			+= OnCallStartLoadingScene;
			Networking.OnGetLobby							+= OnGetLobby;
			Networking.OnGetRoom							+= OnGetRoom;
			Networking.OnGetPlayer							+= OnGetPlayer;
			Networking.OnAmIMasterCalled					+= OnCallAmIMaster;
			Networking.OnAmIAloneCalled						+= OnCallAmIAlone;
			Networking.OnInstantiateCalled					+= OnInstantiateCalled;
			Networking.OnInstantiateDefaultCalled			+= OnInstantiateDefaultCalled;
			Networking.OnInstantiateSceneObjectCalled		+= OnInstantiateSceneObjectCalled;
			Networking.OnInstantiateSceneObjectDefaultCalled+= OnInstantiateSceneObjectDefaultCalled;
			Networking.OnGetPlayerListCalled				+= OnGetPlayerListCalled;
			Networking.OnGetPlayerNameCalled				+= OnGetPlayerNameCalled;
			Networking.OnSetPlayerNameCalled				+= OnSetPlayerName;
			Networking.OnGetPlayerIDCalled					+= OnGetPlayerIDCalled;
			Networking.OnDestroyPlayerObjectsCalled			+= OnDestroyPlayerObjectsCalled;
			Networking.OnIsConnectedCalled					+= OnIsConnectedCalled;
			Networking.OnLobbyStatisticsCalled				+= OnLobbyStatisticsCalled;
			Networking.OnGetServerTimeCalled				+= OnGetServerTimeCalled;
		}

		void OnDestroy ()
		{
			Networking.OnSetGameFinishTimeCalled			-= OnSetGameFinishTimeCalled;
			Networking.OnConnectCalled						-= OnCallConnect;
			Networking.OnDisconnectCalled					-= OnCallDisconnect;
			Networking.OnJoinLobbyCalled					-= OnCallJoinLobby;
			Networking.OnLeaveLobbyCalled					-= OnCallLeaveLobby;
			Networking.OnCreateRoomCalled					-= OnCallCreateRoom;
			Networking.OnJoinRoomCalled						-= OnCallJoinRoom;
			Networking.OnJoinRandomRoomCalled				-= OnCallJoinRandomRoom;
			Networking.OnJoinRandomRoomWithPropsCalled		-= OnCallJoinRandomRoomWithProps;
			Networking.OnLeaveRoomCalled					-= OnCallLeaveRoom;
			Networking.OnGetRoomListCalled					-= OnCallGetRoomList;
			Networking.OnSetMessageQueueRunningCalled		-= OnCallSetMessageQueueRunning;
			Networking.OnStartLoadingSceneCalled			-= OnCallStartLoadingScene;
			Networking.OnGetLobby							-= OnGetLobby;
			Networking.OnGetRoom							-= OnGetRoom;
			Networking.OnGetPlayer							-= OnGetPlayer;
			Networking.OnAmIMasterCalled					-= OnCallAmIMaster;
			Networking.OnAmIAloneCalled						-= OnCallAmIAlone;
			Networking.OnInstantiateCalled					-= OnInstantiateCalled;
			Networking.OnInstantiateDefaultCalled			-= OnInstantiateDefaultCalled;
			Networking.OnInstantiateSceneObjectCalled		-= OnInstantiateSceneObjectCalled;
			Networking.OnInstantiateSceneObjectDefaultCalled-= OnInstantiateSceneObjectDefaultCalled;
			Networking.OnGetPlayerListCalled				-= OnGetPlayerListCalled;
			Networking.OnGetPlayerNameCalled				-= OnGetPlayerNameCalled;
			Networking.OnSetPlayerNameCalled				-= OnSetPlayerName;
			Networking.OnGetPlayerIDCalled					-= OnGetPlayerIDCalled;
			Networking.OnDestroyPlayerObjectsCalled			-= OnDestroyPlayerObjectsCalled;
			Networking.OnIsConnectedCalled					-= OnIsConnectedCalled;
			Networking.OnLobbyStatisticsCalled				-= OnLobbyStatisticsCalled;
			Networking.OnGetServerTimeCalled				-= OnGetServerTimeCalled;
		}
#endregion

#region Private Methods
			// =====> ON CALL
		void OnCallConnect(string gameVersion)
		{
			StartCoroutine(ConnectToPhoton(gameVersion));
		}
		void OnCallDisconnect()
		{
			PhotonNetwork.Disconnect();
		}
		void OnCallJoinLobby(string lobbyName)
		{
			PhotonNetwork.JoinLobby(new TypedLobby(lobbyName, LobbyType.Default));
		}
		void OnCallLeaveLobby()
		{
			PhotonNetwork.LeaveLobby();
		}
		double OnGetServerTimeCalled()
		{
			return PhotonNetwork.time;
		}
		/// <summary>
		/// Must run while in a room, because PhotonNetwork.room is read directly. The casts unbox
		/// the exact types that OnCallCreateRoom stored: double for ServerTime and float for
		/// RealTimeTimeCaptured. Any other stored type throws InvalidCastException.
		/// </summary>
		void OnSetGameFinishTimeCalled(float duration)
		{
			ExitGames.Client.Photon.Hashtable roomProperties = PhotonNetwork.room.customProperties;
			double roomStartTime = 0;
			if(roomProperties.ContainsKey("ServerTime"))
			{
				roomStartTime = (double)roomProperties["ServerTime"];
			}
			float roomStartTimeRealtime = 0.0f;
			if(roomProperties.ContainsKey("RealTimeTimeCaptured"))
			{
				roomStartTimeRealtime = (float)roomProperties["RealTimeTimeCaptured"];
			}

			// Both realtime values come from Time.realtimeSinceStartup, which counts from each
			// app's own start. The elapsed time therefore matches the room's age only on the
			// client that captured the value. Example: ServerTime 1000.0, captured realtime 50.0,
			// now 80.0, duration 120 gives GameEnd 1000 + 30 + 120 = 1150.
			double timeDiff = Time.realtimeSinceStartup - roomStartTimeRealtime;

			roomProperties["GameEnd"] = roomStartTime + timeDiff + duration;


			PhotonNetwork.room.SetCustomProperties(roomProperties);
		}
		/// <summary>
		/// Stores Photon server time and the local realtime together at creation, so
		/// OnSetGameFinishTimeCalled can later turn elapsed local time into server time. GameEnd
		/// starts at 0 until a finish time is set.
		/// </summary>
		void OnCallCreateRoom(RoomInfo roomInfo)
		{
			ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable ();
			props.Add ("MapToPlay", roomInfo.Map);
			props.Add ("GameMode", (byte)roomInfo.GameMode);
			props.Add ("GameEnd", 0);
			props.Add ("ServerTime", PhotonNetwork.time);
			props.Add ("RealTimeTimeCaptured", Time.realtimeSinceStartup);


			// Setup Room Options
			RoomOptions roomOptions = new RoomOptions ();
			roomOptions.isVisible = roomInfo.Visible;
			roomOptions.isOpen = roomInfo.Open;
			roomOptions.maxPlayers = roomInfo.MaxPlayers;
			roomOptions.customRoomProperties = props;
			
			// Only these three keys are listed in the lobby's room list. ServerTime and
			// RealTimeTimeCaptured are visible only inside the room.
			string [] roomProp = { "GameMode", "MapToPlay", "GameEnd" };
			roomOptions.customRoomPropertiesForLobby = roomProp;

			//Create Room!
			PhotonNetwork.CreateRoom (roomInfo.Name, roomOptions, TypedLobby.Default);
		}
		void OnCallJoinRoom(string roomName)
		{
			PhotonNetwork.JoinRoom(roomName);
		}
		/// <summary>
		/// Keeps rooms whose map and mode match and that still have a free slot. Random.Range with
		/// int arguments excludes the upper bound: with 3 matches the index is 0, 1 or 2. With no
		/// match it creates a room with a random name, sized from the map's MaxPlayers.
		/// </summary>
		void OnCallJoinRandomRoom(Scene map, GameMode gameMode)
		{
			RoomInfo [] roomList = OnCallGetRoomList();
			List<RoomInfo> filteredRoomList = new List<RoomInfo> ();
			for(int i=0; i<roomList.Length; ++i)
			{
				if(roomList[i].MatchesFilter(map.SceneName, gameMode) && roomList[i].PlayerCount < roomList[i].MaxPlayers)
				{
					filteredRoomList.Add(roomList[i]);
				}
			}
			if(filteredRoomList.Count > 0)
			{
				OnCallJoinRoom(filteredRoomList[UnityEngine.Random.Range(0, filteredRoomList.Count)].Name);
			}
			else
			{
				OnCallCreateRoom(new RoomInfo(RoomInfo.RandomRoomName(), false, false, map.MaxPlayers, 0, map.SceneName, gameMode, PhotonNetwork.time));
			}
		}
		void OnCallJoinRandomWithModeAndMap(Scene map, GameMode gameMode)
		{
		}
		/// <summary>
		/// Copies the dictionary into the Photon Hashtable that JoinRandomRoom expects. An expected
		/// max player count of 0 means rooms of any size are accepted.
		/// </summary>
		void OnCallJoinRandomRoomWithProps(Dictionary<object, object> customProperties)
		{
			ExitGames.Client.Photon.Hashtable expectedProp = new ExitGames.Client.Photon.Hashtable ();
			foreach (var keyValue in customProperties) {
				expectedProp.Add(keyValue.Key, keyValue.Value);
			}
			PhotonNetwork.JoinRandomRoom (expectedProp, 0);
		}

		void OnCallLeaveRoom()
		{
			PhotonNetwork.LeaveRoom();
		}

		RoomInfo[] OnCallGetRoomList()
		{
			// Each Photon room entry is converted through an explicit cast to the project's
			// RoomInfo type. The result has the same length and order as Photon's list.
			return Array.ConvertAll(PhotonNetwork.GetRoomList(), (photonRoomInfo)=>{return (RoomInfo)photonRoomInfo;});
		}

		void OnCallStartLoadingScene(string sceneName)
		{
			PhotonNetwork.LoadLevel(sceneName);
		}
		void OnCallSetMessageQueueRunning(bool isOn)
		{
			PhotonNetwork.isMessageQueueRunning = isOn;
		}

		string OnGetLobby()
		{
			return PhotonNetwork.lobby.Name;
		}
		Room OnGetRoom()
		{
			return PhotonNetwork.room;
		}
		PhotonPlayer OnGetPlayer()
		{
			return PhotonNetwork.player;
		}
		bool OnCallAmIMaster()
		{
			// Outside a room this returns false rather than reading masterClientId from a null
			// room.
			return PhotonNetwork.room != null ? PhotonNetwork.player.ID == PhotonNetwork.room.masterClientId : false;
		}
		bool OnCallAmIAlone()
		{
			// True only when the player list holds exactly one entry, which is this client.
			return PhotonNetwork.playerList.Length == 1 ? true : false;
		}

		GameObject OnInstantiateDefaultCalled(string prefabName, int group)
		{
			return PhotonNetwork.Instantiate(prefabName, Vector3.zero, Quaternion.identity, group);
		}
		GameObject OnInstantiateCalled(string prefabName, Vector3 position, Quaternion rotation, int group)
		{
			return PhotonNetwork.Instantiate(prefabName, position, rotation, group);
		}
		GameObject OnInstantiateSceneObjectDefaultCalled(string prefabName, int group)
		{
			return PhotonNetwork.InstantiateSceneObject(prefabName, Vector3.zero, Quaternion.identity, group, null);
		}
		GameObject OnInstantiateSceneObjectCalled(string prefabName, Vector3 position, Quaternion rotation, int group)
		{
			return PhotonNetwork.InstantiateSceneObject(prefabName, position, rotation, group, null);
		}

		/// <summary>
		/// Rebuilds the list on every call by casting each PhotonPlayer to Player. Callers get a
		/// new list, not Photon's array.
		/// </summary>
		List<Player> OnGetPlayerListCalled()
		{
			List<Player> playerList = new List<Player>();
			for(int i=0; i<PhotonNetwork.playerList.Length; ++i)
			{
				playerList.Add((Player)PhotonNetwork.playerList[i]);
			}
			return playerList;
		}
		string OnGetPlayerNameCalled()
		{
			return PhotonNetwork.playerName;
		}
		void OnSetPlayerName(string name)
		{
			PhotonNetwork.playerName = name;
		}
		int OnGetPlayerIDCalled()
		{
			return PhotonNetwork.player.ID;
		}
		void OnDestroyPlayerObjectsCalled(int playerID)
		{
			PhotonNetwork.DestroyPlayerObjects(playerID);
		}
		bool OnIsConnectedCalled()
		{
			return PhotonNetwork.connected;
		}
		List<TypedLobbyInfo> OnLobbyStatisticsCalled()
		{
			return PhotonNetwork.LobbyStatistics;
		}
			// <===== ON CALL

			// =====> CONNECTION
		IEnumerator ConnectToPhoton(string gameVersion)
		{

			// The region config is downloaded only while photonRegion is still none. After the
			// first parse the field stays set, so later connects skip the download.
			if (photonRegion == CloudRegionCode.none)
			{
				WWW www = new WWW("http://appconfig.configserver.example/Config.xml");
				yield return www;

				// If the download or the XML parse fails, the region saved from an earlier run
				// stays in Prefs. With nothing saved, "us" is used.
				if (www.error == null)
				{
					try
					{
						XmlDocument xmlDocument = new XmlDocument();
						xmlDocument.XmlResolver = null;
						xmlDocument.LoadXml(www.text);
						XmlNode xmlNode = xmlDocument.DocumentElement;
						string region = xmlNode.SelectSingleNode("craftoria").SelectSingleNode("photonregion").InnerText;
						Prefs.SetString("PhotonRegion", region);
					}
					catch(Exception e)
					{
					}
				}
				www.Dispose();
				www=null;
			}

			// Enum.Parse throws if the stored region text names no CloudRegionCode value.
			photonRegion = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), Prefs.GetString("PhotonRegion", "us"));

			// Photon sends 12 packages per second and runs serialization 10 times per second.
			PhotonNetwork.sendRate = 12;
			PhotonNetwork.sendRateOnSerialize = 10;
			PhotonNetwork.PhotonServerSettings.UseCloud("YOUR_PHOTON_APP_ID", photonRegion);
			PhotonNetwork.ConnectUsingSettings(gameVersion);
			yield break;
		}
		/// <summary>
		/// Polls once per second for Photon server time before loading the scene. The count check
		/// comes before the increment, so the checks at counts 0, 1 and 2 each wait one second, and
		/// at count 3 it leaves the room without loading. photonTimeWaitTimer is a field that is
		/// not reset here, so a later run starts from the count left by the one before it.
		/// </summary>
		IEnumerator WaitForTimeUntilJoin(string sceneName)
		{
			bool isTimeoutReached = false;

			while(PhotonNetwork.time == 0.0 && !isTimeoutReached)
			{
				Debug.Log("waiting...");
				PhotonNetwork.FetchServerTimestamp();

				if(photonTimeWaitTimer >= 3)
				{
					isTimeoutReached = true;
					PhotonNetwork.LeaveRoom();
					break;
				}
				++photonTimeWaitTimer;

				yield return new WaitForSeconds(1);
			}

			if(!isTimeoutReached)
			{
				Application.LoadLevel(sceneName);
			}
		}
#endregion
	}
}
