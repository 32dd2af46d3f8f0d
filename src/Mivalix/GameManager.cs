/*
 * Runs one match scene: it loads the map overlay and its tagged marker objects, hooks RoomView and
 * PlayerView events when online, and moves the match from NotStarted through Started to Finished.
 * Online, DSStart resumes the message queue and waits for RoomView to raise OnPropertiesSynced,
 * which assigns the local team and spawn. Each PlayerView connection registers its player; on the
 * local player's own join into a hidden room, the Photon master opens and times the room and
 * spawns siege weapons and flags. Offline, DSStart runs that sync path itself. Update and the
 * score handler end the match by time or score, and pause handling keeps a connection alive during
 * an ad for up to DisconnectTimeout seconds.
 */
using UnityEngine;
using Mivalix;
using Mivalix.Ads;
using System.Threading;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Mivalix.Network;
using ExitGames.Client.Photon;

namespace Mivalix
{
    public class GameManager : NetworkBehaviour
    {
        /// <summary>
        /// Points at the GameManager that last ran Awake; OnDestroy resets it to null, so readers
        /// must allow for null between scenes.
        /// </summary>
        public static GameManager instance;

        public PlayerView player;
        /// <summary>
        /// When true, Update reruns ChooseNewMaster every bestMasterCheckFrequency seconds.
        /// </summary>
        public bool autoCheckForBestMaster = false;
        /// <summary>
        /// Cached from the IsOnline pref in Awake and again in DSStart; the branches in this class
        /// read this field, while IsOnline() rereads the pref on each call.
        /// </summary>
        public bool isOnline = false;

        public Text clockDisplay;
        public FlagManager blueFlag;
        public FlagManager redFlag;

        [HideInInspector]
        public RoomView room;

        public GameObject flagsUI;
        public Text redFlagText;
        public Text blueFlagText;

        /// <summary>
        /// Time.time of the last automatic election run by Update.
        /// </summary>
        private float lastMasterCheck;

        /// <summary>
        /// Background thread that disconnects after DisconnectTimeout seconds while an ad keeps the
        /// app paused; null when none is running.
        /// </summary>
        private Thread watchDogThread;

        public float bestMasterCheckFrequency = 60f;
        /// <summary>
        /// Seconds the watchdog waits; WatchDogLoop multiplies by 1000 for Thread.Sleep, so 60
        /// gives 60000 ms.
        /// </summary>
        public int DisconnectTimeout = 60;
        public LevelManager levelManager;
        public GameState state = GameState.NotStarted;

        /// <summary>
        /// Score a team needs to win Capture the Flag; it is also the denominator shown on both
        /// flag score labels.
        /// </summary>
        private const int CAPTURE_THE_FLAG_POINTS = 2;
        /// <summary>
        /// Score a team needs to win Team Deathmatch.
        /// </summary>
        private const int TEAM_DEATHMATCH_POINTS = 10;

        [HideInInspector]
        public Dictionary<int, PlayerView> players = new Dictionary<int, PlayerView>();

        private GameObject redFlagPosition;
        private GameObject blueFlagPosition;

        /// <summary>
        /// Spawn markers found by tag in InstantiateMapOverlay; GetRandomSpawnPosition indexes into
        /// them, so each array must be non-empty for the team that uses it.
        /// </summary>
        [HideInInspector]
        public GameObject[] redPlayerPositions;
        [HideInInspector]
        public GameObject[] bluePlayerPositions;

        /// <summary>
        /// Siege weapon markers from the same tag search; InstantiateSiegeWeapons spawns one weapon
        /// per marker.
        /// </summary>
        private GameObject[] redSiegeWeaponPositions;
        private GameObject[] blueSiegeWeaponPositions;

        /// <summary>
        /// Four prefab names per era, loaded from the SiegeWeapons resource folder;
        /// InstantiateSiegeWeapons walks each list cyclically from a random offset.
        /// </summary>
        private string[] stoneAgeSiegeWeaponNames = { "Ballista", "Catapult", "HiveSentry", "PoisonSentry" };
        private string[] steampunkSiegeWeaponNames = { "ElegantCannon", "MinigunTurret", "TheBoiler", "Turret" };
        private string[] spaceAgeSiegeWeaponNames = { "BeamSentry", "LaserSentry", "MissileLauncher", "PlasmaSentry" };

        public enum GameState
        {
            NotStarted,
            Started,
            Finished
        }

        /// <summary>
        /// Runs before Start, so the overlay markers and event subscriptions exist before DSStart
        /// and before the room can report a sync.
        /// </summary>
        protected void Awake()
        {
            instance = this;
            players = new Dictionary<int, PlayerView>();
            
            // The pref defaults to true, so a missing key means online play.
            isOnline = Prefs.GetBool("IsOnline", true);

            InstantiateMapOverlay();

            if (isOnline)
            {
                // RoomView events drive the online match: property sync starts it, SyncClock
                // aligns the clock and OnScoreUpdate checks for a winner.
                room = GetComponent<RoomView>();
                room.OnPropertiesSynced += OnPropertiesSynced;
                room.OnMasterSwitched += OnMasterSwitched;
                room.OnChooseNewMaster += ChooseNewMaster;
                room.OnSyncClock += SyncClock;
                room.OnScoreUpdate += (OnScoreUpdate);

                // These are static events on PlayerView, so OnDestroy must remove the same three
                // handlers or they would keep calling a destroyed manager.
                PlayerView.OnPlayerConnected += PlayerView_OnPlayerConnected;
                PlayerView.OnMasterBusy += NotifyOthersToChooseNewMaster;
                PlayerView.GetRoomMaster += GetRoomMaster;
            }
            else
            {
                // Offline there is no room to sync, so the RoomView is removed and room is not
                // assigned here; Clock and TimeLimit return before touching it.
                Destroy(GetComponent<RoomView>());
            }
        }

        protected void OnDestroy()
        {
            if (isOnline)
            {
                PlayerView.OnPlayerConnected -= PlayerView_OnPlayerConnected;
                PlayerView.OnMasterBusy -= NotifyOthersToChooseNewMaster;
                PlayerView.GetRoomMaster -= GetRoomMaster;
            }

            instance = null;
        }

        /// <summary>
        /// Called from NetworkBehaviour.Start, after Awake has set isOnline and loaded the overlay.
        /// </summary>
        public override void DSStart()
        {
            isOnline = Prefs.GetBool("IsOnline", true);

            if (isOnline)
            {
                // Online, match setup waits for RoomView to raise OnPropertiesSynced.
                Networking.SetMessageQueueRunning(true);
            }
            else
            {
                // Offline no RoomView event will come, so the sync handler runs directly; its
                // isOnline check skips team assignment and map manager setup.
                OnPropertiesSynced();
                levelManager.MapSyncDone();
            }
            // Refreshes the clock label every second, starting at once.
            InvokeRepeating("UpdateOnceInSecond", 0, 1);
        }

        public bool IsOnline()
        {
            return Prefs.GetBool("IsOnline", true);
        }

        /// <summary>
        /// Called by InvokeRepeating once per second.
        /// </summary>
        private void UpdateOnceInSecond()
        {
            if (clockDisplay != null)
            {
                // Online, Clock reads player.DeltaTime, so the label waits until the local player
                // exists.
                if (!isOnline || (isOnline && player != null))
                {
                    clockDisplay.text = ClockToString();
                }
            }
        }

        private void Update()
        {
            // lastMasterCheck starts at 0, so the first election can run once the game has run
            // past bestMasterCheckFrequency seconds.
            if (autoCheckForBestMaster && Time.time - lastMasterCheck > bestMasterCheckFrequency)
            {
                ChooseNewMaster();
                lastMasterCheck = Time.time;
            }

            // Every client checks the limit itself; EndGame's state guard keeps the first ending
            // and ignores repeats, including a later EndGameRPC.
            if (isOnline)
            {
                // Modes whose TimeLimit is 0 (Deathmatch, ZombieInfection, unknown) have no time
                // limit.
                if (room.State == SyncState.Synced && TimeLimit() > 0 && Clock() > TimeLimit())
                {
                    EndGame();
                }
            }
            else
            {
                // 2400 seconds equals the offline TimeLimit of 40 * 60.
                if (Clock() > 2400)
                {
                    EndGame();
                }
            }

        }

        /// <summary>
        /// Runs its body once per match: setting Finished turns every later call into a no-op.
        /// </summary>
        private void EndGame()
        {
            if (state != GameState.Finished)
            {
                state = GameState.Finished;
                levelManager.EndGame();

                if (isOnline)
                {
                    // Hiding and closing the room keeps new players from finding or joining a
                    // finished match.
                    Networking.Room.visible = false;
                    Networking.Room.open = false;
                    // Other clients finish through EndGameRPC, which does not broadcast again.
                    room.RPC("EndGameRPC", NetworkTarget.Others);
                }
            }
        }

        /// <summary>
        /// Called only on the Photon master during its own join, while the room is still hidden.
        /// Recording StartTime here makes Clock count the match from this moment.
        /// </summary>
        public void InitializeRoom()
        {
            room.StartTime = Time.timeSinceLevelLoad;

            Networking.Room.visible = true;
            Networking.Room.open = true;

            // The mode comes from the master's prefs; later TimeLimit and mode checks read
            // room.GameMode.
            room.GameMode = Prefs.GetInt("GameMode");

            // Passes the limit in seconds; modes with no limit pass 0.
            Networking.SetGameFinishTime(TimeLimit());
        }

        /// <summary>
        /// Dictionary.Add throws if the same ownerId registers twice.
        /// </summary>
        public void RegisterPlayer(PlayerView playerView)
        {
            players.Add(playerView.ownerId, playerView);
            // The master skips itself, since its own clock is the reference.
            if (Networking.AmIMaster() && playerView.ownerId != player.ownerId)
            {
                // Sends the master's level time (clock plus start) only to the new player. The
                // receiver stores how far its own level time is ahead as its DeltaTime.
                room.RPC("SyncClock", playerView.ownerId, Clock() + room.StartTime);
            }
        }

        /// <summary>
        /// Offline the clock is plain level time. Online, for example, level time 130 with
        /// DeltaTime 20 and StartTime 10 gives a match clock of 100.
        /// </summary>
        public float Clock()
        {
            if (!isOnline)
                return Time.timeSinceLevelLoad;

            return Time.timeSinceLevelLoad - player.DeltaTime - room.StartTime;
        }

        /// <summary>
        /// Shows time remaining, not elapsed. Example: TimeLimit 1200 and Clock 75.4 give t =
        /// 1124.6; the cast runs before the division, so 1124 / 60 = 18 and 1124 % 60 = 44, giving
        /// 18:44.
        /// </summary>
        public string ClockToString()
        {
            float t = TimeLimit() - Clock();
            int minutes = (int)t / 60;
            int seconds = (int)t % 60;
            return minutes.ToString("00") + ":" + seconds.ToString("00");
        }

        /// <summary>
        /// Offline matches last 40 minutes; online the limit depends on room.GameMode.
        /// </summary>
        public float TimeLimit()
        {
            if (!isOnline)
                return 40 * 60;

            // Values are in seconds. A return of 0 means no time limit for that mode.
            switch ((GameMode)room.GameMode)
            {
                case GameMode.CaptureTheFlag:
                    return 20 * 60;
                case GameMode.Deathmatch:
                    return 0;
                case GameMode.GunBeast:
                    return 20 * 60;
                case GameMode.TeamDeathmatch:
                    return 20 * 60;
                case GameMode.ZombieInfection:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Starts from the current room.Master and picks the player with the lowest Ping whose Busy
        /// flag is clear. The comparison is strict, so on a tie the player met first in enumeration
        /// wins; if every player is busy or players is empty, the master stays as it is. Example:
        /// pings 80, 40 (busy) and 55 elect the player with 55.
        /// </summary>
        public void ChooseNewMaster()
        {
            int newMasterPlayerID = room.Master;
            float lowestPingFound = float.MaxValue;

            foreach (KeyValuePair<int, PlayerView> e in players)
            {
                if (e.Value.Ping < lowestPingFound && !e.Value.Busy)
                {
                    lowestPingFound = e.Value.Ping;
                    newMasterPlayerID = e.Value.ID;
                }
            }

            // Writes only on a change, so an unchanged election leaves room.Master untouched.
            if (newMasterPlayerID != room.Master)
            {
                room.Master = newMasterPlayerID;
            }
        }

        /// <summary>
        /// Online only, from OnPropertiesSynced. Team modes put the local player on the smaller
        /// team and add one to that team's count; for example Red 3 and Blue 2 sends the player to
        /// Blue. GunBeast players are Gray and are not counted.
        /// </summary>
        public void AssignTeam()
        {
            if ((GameMode)Prefs.GetInt("GameMode") != GameMode.GunBeast)
            {
                if (room.RedTeamCount > room.BlueTeamCount)
                {
                    player.Team = Team.Blue;
                    room.BlueTeamCount = room.BlueTeamCount + 1;
                }
                else if (room.RedTeamCount < room.BlueTeamCount)
                {
                    player.Team = Team.Red;
                    room.RedTeamCount = room.RedTeamCount + 1;
                }
                else
                {
                    // Range(0, 100) yields 0 to 99, so 51 to 99 (49 values) pick Blue and 0 to 50
                    // (51 values) pick Red.
                    if (UnityEngine.Random.Range(0, 100) > 50)
                    {
                        player.Team = Team.Blue;
                        room.BlueTeamCount = room.BlueTeamCount + 1;
                    }
                    else
                    {
                        player.Team = Team.Red;
                        room.RedTeamCount = room.RedTeamCount + 1;
                    }
                }
            }
            else
            {
                player.Team = Team.Gray;
            }

            // GetRandomSpawnPosition needs the team set above; the chosen marker is stored on
            // levelManager.
            levelManager.spawnPosition = GetRandomSpawnPosition(player.Team); 

            // Places the player one unit above the marker.
            player.transform.position = levelManager.spawnPosition.position + Vector3.up;
            player.transform.rotation = levelManager.spawnPosition.rotation;

            // GunBeast uses one shared era for everyone; team modes read the era pref for the
            // player's team.
            if (room.GameMode == (int)GameMode.GunBeast)
            {
                player.Era = Prefs.GetInt("Era");
            }
            else
            {
                player.Era = player.Team == Team.Red ? Prefs.GetInt("RedEra") : Prefs.GetInt("BlueEra");
            }
        }

        /// <summary>
        /// Raised through PlayerView.OnMasterBusy; asks every other client to run SelectNewMaster.
        /// </summary>
        public void NotifyOthersToChooseNewMaster()
        {
            room.RPC("SelectNewMaster", NetworkTarget.Others);
        }

        /// <summary>
        /// Keeps team counts in step by decrementing only Red or Blue, so Gray players change
        /// nothing. A new election runs if the leaver's view reported itself master or the room
        /// recorded it as master.
        /// </summary>
        public override void OnDSPlayerDisconnected(Player otherPlayer)
        {
            bool selectNewMaster = false;
            if (players.ContainsKey(otherPlayer.ID))
            {
                if (players[otherPlayer.ID].Team == Team.Blue)
                {
                    room.BlueTeamCount--;
                }
                else if (players[otherPlayer.ID].Team == Team.Red)
                {
                    room.RedTeamCount--;
                }
                   
                if (players[otherPlayer.ID].IsMaster)
                {
                    selectNewMaster = true;
                }

                if (players.ContainsKey(otherPlayer.ID))
                {
                    players.Remove(otherPlayer.ID);
                }
            }

            if (room.Master == otherPlayer.ID)
            {
                selectNewMaster = true;
            }

            if (selectNewMaster)
            {
                ChooseNewMaster();
            }
        }

        /// <summary>
        /// Online and connected, pausing without an ad disconnects. Pausing for an ad marks the
        /// player Busy so ChooseNewMaster passes over it, holds incoming messages and starts the
        /// watchdog; resuming from the ad releases the queue and stops the watchdog. If the
        /// connection is already gone, it disconnects and also leaves the room.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (isOnline)
            {
                if (Networking.Connected)
                {
                    if (pause)
                    {
                        if (!AdManager.isAdShown)
                        {
                            Networking.Disconnect();
                        }
                        else
                        {
                            player.Busy = true;
                            Networking.SetMessageQueueRunning(false);
                            StartWatchDogThread();
                        }
                    }
                    else
                    {
                        if (AdManager.isAdShown)
                        {
                            Networking.SetMessageQueueRunning(true);
                            AbortWatchDogThread();
                        }
                    }
                }
                else
                {
                    Networking.Disconnect();
                    Networking.LeaveRoom();
                }
            }

            // Any resume, online or not, clears Busy.
            if (!pause)
            {
                player.Busy = false;
            }
        }

        /// <summary>
        /// While an ad is showing, the connection is left open.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (!AdManager.isAdShown && Networking.Connected)
            {
                Networking.Disconnect();
            }
        }

        /// <summary>
        /// Stops any watchdog already running first, so at most one is tracked.
        /// </summary>
        protected void StartWatchDogThread()
        {
            if (watchDogThread != null)
            {
                AbortWatchDogThread();
            }

            watchDogThread = new Thread(WatchDogLoop);
            watchDogThread.IsBackground = true;
            watchDogThread.Start();
        }

        protected void AbortWatchDogThread()
        {
            if (watchDogThread != null)
            {
                watchDogThread.Abort();
                watchDogThread = null;
            }
        }

        /// <summary>
        /// Runs off the main thread. If AbortWatchDogThread interrupts the sleep, the catch ends
        /// the thread before the queue is resumed or the connection dropped.
        /// </summary>
        protected void WatchDogLoop()
        {
            try
            {
                Thread.Sleep(DisconnectTimeout * 1000);
                Networking.SetMessageQueueRunning(true);
                Networking.Disconnect();
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Order matters: the level is told the room is synced, then AssignTeam reads room team
        /// counts and spawn markers, the map manager initializes, OnRoomSynced subscribers run, and
        /// only then is the match Started.
        /// </summary>
        private void OnPropertiesSynced()
        {
            levelManager.RoomSyncDone();

            if (isOnline)
            {
                AssignTeam();
                levelManager.mapManager.InitializeManager();
            }

            if (OnRoomSynced != null)
                OnRoomSynced();

            state = GameState.Started;
        }

        /// <summary>
        /// Raised near the end of OnPropertiesSynced, just before state becomes Started.
        /// </summary>
        public event System.Action OnRoomSynced;

        private void OnMasterSwitched()
        {
            
        }

        /// <summary>
        /// Refreshes both score labels on every client; only the master then checks the mode's
        /// target and sets room.Winner.
        /// </summary>
        private void OnScoreUpdate()
        {
            redFlagText.text = room.RedTeamScore + "/" + CAPTURE_THE_FLAG_POINTS;
            blueFlagText.text = room.BlueTeamScore + "/" + CAPTURE_THE_FLAG_POINTS;

            if (Networking.AmIMaster())
            {
                switch ((GameMode)room.GameMode)
                {
                    case GameMode.CaptureTheFlag:
                        if (room.BlueTeamScore >= CAPTURE_THE_FLAG_POINTS)
                        {
                            room.Winner = (int)Team.Blue;
                            EndGame();
                        }

                        // Both teams are checked; if both pass in one update, Red is written last
                        // and kept as Winner, and the second EndGame does nothing.
                        if (room.RedTeamScore >= CAPTURE_THE_FLAG_POINTS)
                        {
                            room.Winner = (int)Team.Red;
                            EndGame();
                        }
                        break;
                    case GameMode.TeamDeathmatch:
                        if(room.BlueTeamScore >= TEAM_DEATHMATCH_POINTS)
                        {
                            room.Winner = (int)Team.Blue;
                            EndGame();
                        }

                        if(room.RedTeamScore >= TEAM_DEATHMATCH_POINTS)
                        {
                            room.Winner = (int)Team.Red;
                            EndGame();
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Stores how far local level time runs ahead of the master's. Example: local level time 50
        /// and a received 105 give DeltaTime -55, and Clock adds those 55 seconds back.
        /// </summary>
        private void SyncClock(float masterLevelTime)
        {
            player.DeltaTime = Time.timeSinceLevelLoad - masterLevelTime;
        }

        /// <summary>
        /// Every PlayerView that connects is registered, including the local one.
        /// </summary>
        private void PlayerView_OnPlayerConnected(PlayerView newPlayer)
        {
            RegisterPlayer(newPlayer);

            // On the Photon master, a recorded master that is not registered here gives way to the
            // newest player; other clients take the master from the room's properties.
            if (Networking.AmIMaster() && !players.ContainsKey(room.Master))
            {
                room.Master = newPlayer.ownerId;
            }

            // Only the local player's own connection runs room setup or flag lookup.
            if (newPlayer.ownerId == Networking.Player.ID)
            {
                // A hidden room is taken as not yet initialized; InitializeRoom makes it visible.
                if (Networking.AmIMaster() && !Networking.Room.visible)
                {
                    InitializeRoom();
                    InstantiateSiegeWeapons();

                    if (room.GameMode == (int)GameMode.CaptureTheFlag)
                    {
                        InstantiateFlags();
                    }
                } 
                else if(room.GameMode == (int) GameMode.CaptureTheFlag)
                {
                    GetFlags();
                }
            }
        }

        private int GetRoomMaster()
        {
            return room.Master;
        }

        /// <summary>
        /// Spawns both flags at the overlay's flag markers as network scene objects, then links
        /// them.
        /// </summary>
        private void InstantiateFlags()
        {
            blueFlag = Networking.InstantiateSceneObject("NetworkPrefabs/Flag-Blue", blueFlagPosition.transform.position, blueFlagPosition.transform.rotation, 0).GetComponent<FlagManager>();

            redFlag = Networking.InstantiateSceneObject("NetworkPrefabs/Flag-Red", redFlagPosition.transform.position, redFlagPosition.transform.rotation, 0).GetComponent<FlagManager>();

            ProcessFlags();
        }

        /// <summary>
        /// Finds flags by tag; if either tag finds nothing, FindGameObjectWithTag returns null,
        /// GetComponent throws and the client leaves the room.
        /// </summary>
        private void GetFlags()
        {
            try
            {
                blueFlag = GameObject.FindGameObjectWithTag("BlueFlag").GetComponent<FlagManager>();
                redFlag = GameObject.FindGameObjectWithTag("RedFlag").GetComponent<FlagManager>();

                ProcessFlags();
            } catch {
                Networking.LeaveRoom();
            }
        }

        /// <summary>
        /// Each flag is told about the other; a capture on the blue flag adds to BlueTeamScore and
        /// one on the red flag to RedTeamScore. In Capture the Flag the score panel is shown with
        /// the current room scores.
        /// </summary>
        private void ProcessFlags()
        {
            blueFlag.otherFlag = redFlag;
            redFlag.otherFlag = blueFlag;
            blueFlag.OnFlagCapture += (OnCaptureBlueFlag);
            redFlag.OnFlagCapture += (OnCaptureRedFlag);

            if (room.GameMode == (int)GameMode.CaptureTheFlag)
            {
                flagsUI.SetActive(true);
                redFlagText.text = room.RedTeamScore + "/" + CAPTURE_THE_FLAG_POINTS;
                blueFlagText.text = room.BlueTeamScore + "/" + CAPTURE_THE_FLAG_POINTS;
            }
        }

        private void OnCaptureBlueFlag()
        {
            room.BlueTeamScore++;
        }

        private void OnCaptureRedFlag()
        {
            room.RedTeamScore++;
        }

        /// <summary>
        /// In GunBeast the winner is a player ID, the local ownerId, rather than a team.
        /// </summary>
        public void OnGunBeastEnd()
        {
            room.Winner = player.ownerId;
            EndGame();
        }

        /// <summary>
        /// Master only. GunBeast uses the shared Era pref for both sides; team modes use each
        /// team's era.
        /// </summary>
        private void InstantiateSiegeWeapons()
        {
            int eraRed = room.GameMode == (int)GameMode.GunBeast ? Prefs.GetInt("Era") : Prefs.GetInt("RedEra");
            int eraBlue = room.GameMode == (int)GameMode.GunBeast ? Prefs.GetInt("Era") : Prefs.GetInt("BlueEra");

            // Integer Range excludes the maximum, so the offset is 0 to 98. Example: offset 6 with
            // four names picks indices 2, 3, 0 and 1 for markers 0 to 3.
            int offSet = UnityEngine.Random.Range(0, 99);

            for (int i = 0; i < redSiegeWeaponPositions.Length; i++)
            {
                string weaponName = string.Empty;

                switch (eraRed)
                {
                    case (int)TimeZone.StoneAge:
                        weaponName = stoneAgeSiegeWeaponNames[(i + offSet) % stoneAgeSiegeWeaponNames.Length];
                        break;
                    case (int)TimeZone.SteamPunk:
                        weaponName = steampunkSiegeWeaponNames[(i + offSet) % steampunkSiegeWeaponNames.Length];
                        break;
                    case (int)TimeZone.SpaceZone:
                        weaponName = spaceAgeSiegeWeaponNames[(i + offSet) % spaceAgeSiegeWeaponNames.Length];
                        break;
                    default:
                        break;
                }

                Networking.InstantiateSceneObject("SiegeWeapons/" + weaponName, redSiegeWeaponPositions[i].transform.position, redSiegeWeaponPositions[i].transform.rotation, 0);
            }

            // Blue gets its own offset, so the two sides start the cycle independently.
            offSet = UnityEngine.Random.Range(0, 99);

            for (int i = 0; i < blueSiegeWeaponPositions.Length; i++)
            {
                string weaponName = string.Empty;

                switch (eraBlue)
                {
                    case (int)TimeZone.StoneAge:
                        weaponName = stoneAgeSiegeWeaponNames[(i + offSet) % stoneAgeSiegeWeaponNames.Length];
                        break;
                    case (int)TimeZone.SteamPunk:
                        weaponName = steampunkSiegeWeaponNames[(i + offSet) % steampunkSiegeWeaponNames.Length];
                        break;
                    case (int)TimeZone.SpaceZone:
                        weaponName = spaceAgeSiegeWeaponNames[(i + offSet) % spaceAgeSiegeWeaponNames.Length];
                        break;
                    default:
                        break;
                }

                Networking.InstantiateSceneObject("SiegeWeapons/" + weaponName, blueSiegeWeaponPositions[i].transform.position, blueSiegeWeaponPositions[i].transform.rotation, 0);
            }
        }

        /// <summary>
        /// Loads the overlay prefab from MapOverlays/&lt;Constants.game&gt;/map_&lt;Map pref&gt;,
        /// for example map_3 when the pref is 3, then collects its markers by tag.
        /// </summary>
        private void InstantiateMapOverlay()
        {
            Instantiate(Resources.Load<GameObject>("MapOverlays/" + Constants.game.ToString() + "/map_" + Prefs.GetInt("Map")));
            redFlagPosition = GameObject.FindGameObjectWithTag("RedFlagPosition");
            blueFlagPosition = GameObject.FindGameObjectWithTag("BlueFlagPosition");
            redPlayerPositions = GameObject.FindGameObjectsWithTag("RedSpawn");
            bluePlayerPositions = GameObject.FindGameObjectsWithTag("BlueSpawn");
            redSiegeWeaponPositions = GameObject.FindGameObjectsWithTag("RedSiegeWeapon");
            blueSiegeWeaponPositions = GameObject.FindGameObjectsWithTag("BlueSiegeWeapon");
        }

        /// <summary>
        /// Red and Blue pick a random marker on their own side. Any other team, such as Gray, picks
        /// a side first (51 to 99 on Range(0, 100) chooses Red, 0 to 50 chooses Blue), then a
        /// random marker there.
        /// </summary>
        public Transform GetRandomSpawnPosition (Team team)
        {
            if(team == Team.Red)
            {
                return redPlayerPositions[UnityEngine.Random.Range(0, redPlayerPositions.Length)].transform;
            } 
            else if (team == Team.Blue)
            {
                return bluePlayerPositions[UnityEngine.Random.Range(0, bluePlayerPositions.Length)].transform;
            }
            else
            {
                if (UnityEngine.Random.Range(0, 100) > 50)
                {
                    return redPlayerPositions[UnityEngine.Random.Range(0, redPlayerPositions.Length)].transform;
                }
                else
                {
                    return bluePlayerPositions[UnityEngine.Random.Range(0, bluePlayerPositions.Length)].transform;
                }
            }
        }

        /// <summary>
        /// Losing the connection and leaving the room both enable the watch camera and load the
        /// menu scene.
        /// </summary>
        public override void OnDSDisconnected()
        {
            levelManager.watchCam.SetActive(true);
            SceneManager.LoadScene("menu");
        }

        public override void OnDSLeftRoom()
        {
            levelManager.watchCam.SetActive(true);
            SceneManager.LoadScene("menu");
        }

        /// <summary>
        /// Sent by EndGame on the client that ended the match; same guard as EndGame, but without
        /// closing the room or sending again.
        /// </summary>
        [NetworkRPC]
        private void EndGameRPC()
        {
            if (state != GameState.Finished)
            {
                state = GameState.Finished;
                levelManager.EndGame();
            }
        }

        /// <summary>
        /// Remote entry point that reruns OnScoreUpdate on the receiving client.
        /// </summary>
        [NetworkRPC]
        private void OnScoreUpdateRPC()
        {
            OnScoreUpdate();
        }
    }
}
