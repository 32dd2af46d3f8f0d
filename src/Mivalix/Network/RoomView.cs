/*
 * Keeps the room-wide match values (game master, start time, mode, winner, team sizes and scores)
 * in the view's properties and turns their changes into events. A setter changes the value here
 * and sends it to the others. Each receiver stores it in SyncPropertyRPC, where the int overload
 * raises the master and score events that the setters raise locally. On start the master seeds
 * GameMode from Prefs and counts as synced. Any other client asks the master, which answers that
 * one client with the whole serialized table in SyncAllPropertiesRPC.
 */
using System;

namespace Mivalix.Network
{
    /// <summary>
    /// The synced properties of the room, on GameManager's object. The master holds them and is
    /// synced at once; other clients ask the master for all of them. Team scores reach
    /// OnScoreUpdate on every client, the master included.
    /// </summary>
    public class RoomView : NetworkView
    {
        public event Action OnPropertiesSynced;
        public event Action OnMasterSwitched;
        public event Action OnChooseNewMaster;
        public event Action<float> OnSyncClock;
        public event Action OnScoreUpdate;

        /// <summary>
        /// The game's own master (a player's ID, -1 until chosen), which GameManager elects.
        /// </summary>
        public int Master
        {
            get { return GetInt(RoomProperty.Master, -1); }
            set
            {
                // Read before the sync, since afterwards the property already holds the new value
                // and MasterChanged would see no change.
                int old = Master;
                properties.Sync((byte)RoomProperty.Master, value);
                MasterChanged(old, value);
            }
        }

        public float StartTime
        {
            // The stored value must be a boxed float, as Sync and Deserialize's "f" entries give,
            // or the cast throws.
            get { return (float)properties.Get((byte)RoomProperty.StartTime, 0f); }
            set { properties.Sync((byte)RoomProperty.StartTime, value); }
        }

        public int GameMode
        {
            get { return GetInt(RoomProperty.GameMode, 0); }
            set { properties.Sync((byte)RoomProperty.GameMode, value); }
        }

        public int Winner
        {
            get { return GetInt(RoomProperty.Winner, 0); }
            set { properties.Sync((byte)RoomProperty.Winner, value); }
        }

        public int RedTeamCount
        {
            get { return GetInt(RoomProperty.RedTeamCount, 0); }
            set { properties.Sync((byte)RoomProperty.RedTeamCount, value); }
        }

        public int BlueTeamCount
        {
            get { return GetInt(RoomProperty.BlueTeamCount, 0); }
            set { properties.Sync((byte)RoomProperty.BlueTeamCount, value); }
        }

        public int RedTeamScore
        {
            get { return GetInt(RoomProperty.RedTeamScore, 0); }
            set
            {
                properties.Sync((byte)RoomProperty.RedTeamScore, value);
                ScoreChanged();
            }
        }

        public int BlueTeamScore
        {
            get { return GetInt(RoomProperty.BlueTeamScore, 0); }
            set
            {
                properties.Sync((byte)RoomProperty.BlueTeamScore, value);
                ScoreChanged();
            }
        }

        private int GetInt(RoomProperty key, int defaultValue)
        {
            // Unboxes with a cast, so the key must hold an int; the default is boxed as an int
            // too, so an absent key gives it back unchanged.
            return (int)properties.Get((byte)key, defaultValue);
        }

        protected override void DSStart()
        {
            if (Networking.AmIMaster())
            {
                // Goes through the setter, so the value is also sent to any client already
                // present.
                GameMode = Prefs.GetInt("GameMode");
                State = SyncState.Synced;
                if (OnPropertiesSynced != null)
                {
                    OnPropertiesSynced();
                }
            }
            else
            {
                // Sends this client's own ID so that the master can answer it alone in
                // SyncAllPropertiesOnMeRPC.
                RPC("SyncAllPropertiesOnMeRPC", NetworkTarget.Master, Networking.ID);
            }
        }

        private void MasterChanged(int oldMaster, int newMaster)
        {
            // Setting the same master again, for example 5 over 5, raises neither event; going
            // from 3 to 5 raises both, the second with (3, 5).
            if (oldMaster != newMaster)
            {
                if (OnMasterSwitched != null)
                {
                    OnMasterSwitched();
                }
                if (OnMasterSwitchedEvent != null)
                {
                    OnMasterSwitchedEvent(oldMaster, newMaster);
                }
            }
        }

        private void ScoreChanged()
        {
            if (OnScoreUpdate != null)
            {
                OnScoreUpdate();
            }
        }

        [NetworkRPC]
        private void SyncClock(float masterLevelTime)
        {
            if (OnSyncClock != null)
            {
                OnSyncClock(masterLevelTime);
            }
        }

        [NetworkRPC]
        private void SelectNewMaster()
        {
            if (OnChooseNewMaster != null)
            {
                OnChooseNewMaster();
            }
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, int value)
        {
            // Read before Set for the same reason as in the Master setter; it is read for every
            // key, not only for Master.
            int oldMaster = Master;
            properties.Set(key, value);
            switch ((RoomProperty)key)
            {
                case RoomProperty.Master:
                    MasterChanged(oldMaster, value);
                    break;
                case RoomProperty.RedTeamScore:
                case RoomProperty.BlueTeamScore:
                    ScoreChanged();
                    break;
            }
            base.SyncPropertyRPC(key, value);
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, float value)
        {
            // Float, string and bool values are only stored and passed on; none of these overloads
            // raises an event here.
            properties.Set(key, value);
            base.SyncPropertyRPC(key, value);
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, string value)
        {
            properties.Set(key, value);
            base.SyncPropertyRPC(key, value);
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, bool value)
        {
            properties.Set(key, value);
            base.SyncPropertyRPC(key, value);
        }

        [NetworkRPC]
        public override void SyncAllPropertiesOnMeRPC(int playerID)
        {
            // The reply goes to the asking player alone and holds every property at once.
            RPC("SyncAllPropertiesRPC", playerID, properties.Serialize());
        }

        [NetworkRPC]
        public override void SyncAllPropertiesRPC(string properties)
        {
            // Deserialize only stores values, so a master or score carried here raises neither
            // MasterChanged nor ScoreChanged.
            this.properties.Deserialize(properties);
            // Only the first full sync changes the state and raises the synced events; a later one
            // just overwrites the values.
            if (State != SyncState.Synced)
            {
                State = SyncState.Synced;
                OnStateSynced();
                if (OnPropertiesSynced != null)
                {
                    OnPropertiesSynced();
                }
            }
        }
    }
}
