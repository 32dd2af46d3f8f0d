/*
 * Exposes a player's synced fields as typed properties over the inherited properties store, keyed
 * by PlayerProperty bytes. Getters supply a default until a value arrives, and setters go through
 * properties.Sync. At start, a non-owner sends SyncAllPropertiesOnMeRPC to the owner with its own
 * id. The owner replies with SyncAllPropertiesRPC, addressed to that id and carrying the
 * serialized store. The receiver loads it, then marks itself Synced and calls OnStateSynced. Kill
 * changes, whether set locally or received by RPC, pass through KillsChanged so the master can
 * keep team scores.
 */
using System;

namespace Mivalix.Network
{
    /// <summary>
    /// The synced properties of a player. The owner sets them and is synced at once; the other
    /// clients ask the owner for all of them. The view announces itself through
    /// OnPlayerConnected at its start, as players are known by their owner's id from then on.
    /// </summary>
    public class PlayerView : NetworkView
    {
        public static event Action<PlayerView> OnPlayerConnected;

        public static event Action OnMasterBusy;

        /// <summary>
        /// Supplies the room master's owner id. With several subscribers only the last answer
        /// counts, and with none no view counts as master.
        /// </summary>
        public static event Func<int> GetRoomMaster;

        public int ID
        {
            // Until an ID is stored, the view reports its ownerId.
            get { return (int)properties.Get((byte)PlayerProperty.ID, ownerId); }
            set { properties.Sync((byte)PlayerProperty.ID, value); }
        }

        public string Name
        {
            get { return (string)properties.Get((byte)PlayerProperty.Name, string.Empty); }
            set { properties.Sync((byte)PlayerProperty.Name, value); }
        }

        public Team Team
        {
            // Team is stored as an int, so it is read back through int before the enum cast, with
            // Team.None as the default.
            get { return (Team)(int)properties.Get((byte)PlayerProperty.Team, (int)Team.None); }
            set { properties.Sync((byte)PlayerProperty.Team, (int)value); }
        }

        public int Era
        {
            get { return (int)properties.Get((byte)PlayerProperty.Era, 0); }
            set { properties.Sync((byte)PlayerProperty.Era, value); }
        }

        public int Kill
        {
            get { return (int)properties.Get((byte)PlayerProperty.Kill, 0); }
            set
            {
                // The old count is read before the sync so that the difference reaches
                // KillsChanged: going from 3 to 5 adds 2 to the team score.
                int old = Kill;
                properties.Sync((byte)PlayerProperty.Kill, value);
                KillsChanged(old, value);
            }
        }

        public int Death
        {
            get { return (int)properties.Get((byte)PlayerProperty.Death, 0); }
            set { properties.Sync((byte)PlayerProperty.Death, value); }
        }

        public int Score
        {
            get { return (int)properties.Get((byte)PlayerProperty.Score, 0); }
            set { properties.Sync((byte)PlayerProperty.Score, value); }
        }

        public float Ping
        {
            get { return (float)properties.Get((byte)PlayerProperty.Ping, 0f); }
            set { properties.Sync((byte)PlayerProperty.Ping, value); }
        }

        public float DeltaTime
        {
            get { return (float)properties.Get((byte)PlayerProperty.DeltaTime, 0f); }
            set { properties.Sync((byte)PlayerProperty.DeltaTime, value); }
        }

        /// <summary>
        /// A busy player (showing an ad) is passed over as master; a master that becomes busy asks
        /// for a new one through OnMasterBusy.
        /// </summary>
        public bool Busy
        {
            get { return (bool)properties.Get((byte)PlayerProperty.Busy, false); }
            set
            {
                properties.Sync((byte)PlayerProperty.Busy, value);
                // Only becoming busy raises the event. Clearing Busy raises nothing, and so does a
                // busy view whose owner is not the master.
                if (value && IsMaster && OnMasterBusy != null)
                {
                    OnMasterBusy();
                }
            }
        }

        public bool IsMaster
        {
            get { return GetRoomMaster != null && GetRoomMaster() == ownerId; }
        }

        protected override void DSStart()
        {
            if (isMine)
            {
                // The owner stores its own id and the name from the network layer, then marks
                // itself Synced without asking anyone.
                ID = ownerId;
                Name = Networking.PlayerName;
                State = SyncState.Synced;
            }
            else
            {
                RPC("SyncAllPropertiesOnMeRPC", ownerId, Networking.ID);
            }
            if (OnPlayerConnected != null)
            {
                OnPlayerConnected(this);
            }
        }

        /// <summary>
        /// In Team Deathmatch the master adds each kill to the killer's team score, which decides
        /// the match.
        /// </summary>
        private void KillsChanged(int oldKills, int kills)
        {
            RoomView room = GameManager.instance != null ? GameManager.instance.room : null;
            // Nothing is added when kills stay level or drop, when there is no room, outside Team
            // Deathmatch, on a non-master client, or for a player whose team is Team.None.
            if (kills > oldKills && room != null && Networking.AmIMaster() && room.GameMode == (int)GameMode.TeamDeathmatch)
            {
                if (Team == Team.Red)
                {
                    room.RedTeamScore += kills - oldKills;
                }
                else if (Team == Team.Blue)
                {
                    room.BlueTeamScore += kills - oldKills;
                }
            }
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, int value)
        {
            // The old Kill is read before Set, so a received Kill value produces the same
            // difference as the local setter. For any other key the value is ignored.
            int oldKills = Kill;
            properties.Set(key, value);
            if (key == (byte)PlayerProperty.Kill)
            {
                KillsChanged(oldKills, value);
            }
            base.SyncPropertyRPC(key, value);
        }

        [NetworkRPC]
        public override void SyncPropertyRPC(byte key, float value)
        {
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
            // The reply goes only to the player id that asked, not to the whole room.
            RPC("SyncAllPropertiesRPC", playerID, properties.Serialize());
        }

        [NetworkRPC]
        public override void SyncAllPropertiesRPC(string properties)
        {
            // The parameter shadows the field, so this.properties is needed to reach the store.
            this.properties.Deserialize(properties);
            State = SyncState.Synced;
            OnStateSynced();
        }
    }
}
