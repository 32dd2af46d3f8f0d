/*
 * Coordinates the voxel map during play. It tracks a synchronization state and pushes pending map
 * modifications every frame once the map is synchronized. Block placement and damage are mirrored
 * to other clients through RPCs, whose handlers apply each change with rebroadcasting off. A
 * joining client calls SynchronizeMap, the room master answers SynchronizeRequestedNetwork with
 * serialized modification arrays, and SynchronizeMapNetwork applies them, reports to the level
 * manager and marks the map synchronized. It also swaps fog, music, textures and skybox when the
 * time zone changes.
 */
using System;
using System.Collections;
using UnityEngine;
using Mivalix.Network;
using Mivalix.Particles;

namespace Mivalix.Maps
{
    public class MapManager : NetworkBehaviour
    {
        /// <summary>
        /// Set in Awake; the most recent instance to wake replaces any earlier one.
        /// </summary>
        public static MapManager instance;

        /// <summary>
        /// Shared materials whose main texture DoChangeZone replaces, so the change shows on every
        /// renderer using them.
        /// </summary>
        public Material[] allVoxelMaterials;

        /// <summary>
        /// This and the other zone arrays are indexed by the zone's integer value minus one. Zone
        /// value 1 maps to element 0, so each array needs an entry for every zone used.
        /// </summary>
        public Material[] skyBoxes;

        public Texture[] zoneTextures;

        public Color[] zoneWaterColors;

        public Color[] zoneHorizonColors;

        public AudioClip[] zoneMusic;

        /// <summary>
        /// Invoked on every MapState assignment, even when the value does not change.
        /// </summary>
        public Action<MapState> MapStateChanged;

        public ParticleManager particleManager;

        public RuntimeBuilder runtimeBuilder;

        public Map map;

        public TimeZone teamRedsZone = TimeZone.SteamPunk;

        public TimeZone teamBluesZone = TimeZone.StoneAge;

        private Mivalix.Network.NetworkView view;

        private MapState state;

        /// <summary>
        /// Passed to every particle spawn.
        /// </summary>
        private TimeZone currentTimeZone = TimeZone.StoneAge;

        public MapState MapState
        {
            get { return state; }

            set
            {
                state = value;

                if (MapStateChanged != null)
                {
                    MapStateChanged(state);
                }
            }
        }

        protected void Awake()
        {
            instance = this;
            map = Map.instance;
            view = GetComponent<Mivalix.Network.NetworkView>();

            // Offline play starts synchronized; online play waits for InitializeManager or
            // SynchronizeMap.
            if (Prefs.GetBool("IsOnline"))
            {
                MapState = MapState.UnSynchronized;
            }
            else
            {
                MapState = MapState.Synchronized;
            }

            StartCoroutine(PushPeriodically());
            map.PushLightScattering();
            // Writes the origin block back unchanged through MapBuilder.SetBlockAndRebuild, which
            // runs its rebuild path once at startup.
            MapBuilder.SetBlockAndRebuild(map, new Vector3i(0, 0, 0), map.GetBlock(0, 0, 0));
        }

        protected void Update()
        {
        }

        private IEnumerator PushPeriodically()
        {
            // Checks once per frame for the component's lifetime. Edits made before
            // synchronization stay pending until it completes.
            while (true)
            {
                if (map != null && MapState == MapState.Synchronized)
                {
                    map.PushModifications();
                }

                yield return null;
            }
        }

        public void InitializeManager()
        {
            // Does nothing once synchronized. The master's map is the reference, so the master
            // marks itself synchronized, while other clients request the master's modifications.
            if (MapState != MapState.Synchronized)
            {
                if (Networking.AmIMaster())
                {
                    MapState = MapState.Synchronized;
                    GameManager.instance.levelManager.MapSyncDone();
                }
                else
                {
                    MapState = MapState.UnSynchronized;
                    SynchronizeMap();
                }
            }
        }

        public void PlaceBlock(Vector3i pos, DataBlock block, bool synchronize = true)
        {
            map.PlaceBlock(pos, block);
            particleManager.InstantiateOne(map, ParticleType.SMALL, pos, block, currentTimeZone);

            // Networking
            if (synchronize && GameManager.instance.IsOnline())
            {
                // The synchronize flag is false in the RPC handlers, so edits received from others
                // are not sent on again.
                view.RPC("PlaceBlockNetwork", NetworkTarget.Others, pos.x, pos.y, pos.z, block.blockID, block.direction);
            }
        }

        public void SynchronizeMap()
        {
            MapState = MapState.Synchronizing;

            // With no master, or a master not among the known players, there is nobody to ask, so
            // the local map is accepted as synchronized.
            if (GameManager.instance.room.Master == -1 || !GameManager.instance.players.ContainsKey(GameManager.instance.room.Master))
            {
                MapState = MapState.Synchronized;
            }
            else
            {
                view.RPC("SynchronizeRequestedNetwork", GameManager.instance.room.Master, Networking.ID);
            }
        }

        public bool ApplyDamage(Vector3i pos, int radius, float damage, bool synchronize = true)
        {
            Vector3i current;
            bool dammaged = false;
            // Captured before any damage so the particles use the block that was hit.
            DataBlock originalBlock = map.GetBlock(pos);

            // Dammage
            for (int i = pos.x - radius; i <= pos.x + radius; i++)
            {
                for (int j = pos.y - radius; j <= pos.y + radius; j++)
                {
                    for (int k = pos.z - radius; k <= pos.z + radius; k++)
                    {
                        current = new Vector3i(i, j, k);
                        if (map.GetBlock(current).blockID != 0 && current.InRange(pos, radius))
                        {
                            // Damage falls off with squared distance: the centre block takes the
                            // full damage and blocks at squared distance radius² take none. Only
                            // non-empty blocks within InRange of pos are hit, and dammaged records
                            // whether any DamageBlock call reported damage.
                            dammaged |= map.DamageBlock(current, (byte)(damage * (1 - Vector3i.SqrDistance(current, pos) / (radius * radius))));
                        }
                    }
                }
            }

            // Particles
            particleManager.InstantiateOne(map, dammaged ? ParticleType.MEDIUM : ParticleType.SMALL, new Vector3i(pos.x, pos.y, pos.z), originalBlock, currentTimeZone);

            // Networking
            if (synchronize && GameManager.instance.IsOnline())
            {
                view.RPC("ApplyDamageNetwork", NetworkTarget.Others, pos.x, pos.y, pos.z, radius, damage);
            }

            return dammaged;
        }

        private Material GetMaterialByName(Vector3i position, string material)
        {
            // Looks up the chunk containing position and returns its first shared material whose
            // name matches exactly, or null if none does.
            Material[] materials = Map.instance.grid.Get(WorldPosition.ToChunkPosition(position)).GetChunkRenderer().GetComponent<Renderer>().sharedMaterials;

            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i].name.Equals(material))
                {
                    return materials[i];
                }
            }

            return null;
        }

        private IEnumerator ChangeMaterials(Renderer renderr)
        {
            if (renderr != null && renderr.materials != null)
            {
                Material[] materials = renderr.materials;

                // Apply changes
                if (renderr != null && renderr.materials != null)
                {
                    renderr.materials = materials;
                }

                yield return null;
            }
        }

        public void ChangeZone(TimeZone zone, float delay = 0.35f)
        {
            StartCoroutine(DoChangeZone(zone, delay));
        }

        public IEnumerator DoChangeZone(TimeZone zone, float delay)
        {
            // Fog, music and the particle zone change at once; textures and skybox follow after
            // the delay, which defaults to 0.35 seconds.
            RenderSettings.fogColor = zoneHorizonColors[(int)zone - 1];
            GetComponent<AudioSource>().clip = zoneMusic[(int)zone - 1];
            GetComponent<AudioSource>().Play();
            currentTimeZone = zone;

            yield return new WaitForSeconds(delay);

            for (int i = 0; i < allVoxelMaterials.Length; i++)
            {
                allVoxelMaterials[i].mainTexture = zoneTextures[(int)zone - 1];
            }

            RenderSettings.skybox = skyBoxes[(int)zone - 1];
        }

        [NetworkRPC]
        private void PlaceBlockNetwork(int x, int y, int z, byte blockID, byte blockDirection)
        {
            // Rebuilds the block from its network fields and applies it without rebroadcasting.
            DataBlock block = new DataBlock(blockID, (BlockDirection)blockDirection);
            PlaceBlock(new Vector3i(x, y, z), block, false);
        }

        // Called by others...
        [NetworkRPC]
        private void ApplyDamageNetwork(int x, int y, int z, int radius, float damage)
        {
            Vector3i pos = new Vector3i(x, y, z);
            ApplyDamage(pos, radius, damage, false);
        }

        // Called as a response of SynchronizeRequestedNetwork
        [NetworkRPC]
        private void SynchronizeMapNetwork(Vector3[] pos, byte[] blockID, byte[] direction, byte[] energy)
        {
            // Duplicate replies are ignored once the map is synchronized. The arrays arrive as
            // position, ID, direction, energy, but DeserializeModifications takes energy before
            // direction.
            if (MapState != MapState.Synchronized)
            {
                map.DeserializeModifications(pos, blockID, energy, direction);
                GameManager.instance.levelManager.MapSyncDone();
                MapState = MapState.Synchronized;
            }
        }

        // Called by others when they connect...
        [NetworkRPC]
        private void SynchronizeRequestedNetwork(int remotePlayerId)
        {
            // Only a synchronized client answers, and it answers only the requester.
            if (MapState == MapState.Synchronized)
            {
                view.RPC("SynchronizeMapNetwork", remotePlayerId, map.SerializeModificationsIndex(), map.SerializeModificationsID(), map.SerializeModificationsDirection(), map.SerializeModificationsEnergy());
            }
        }

        public override void OnDSMasterSwitched(Player newMasterClient)
        {
            // If the master changes before this client is synchronized, the request is sent again
            // to the new master.
            if (MapState != MapState.Synchronized && MapState != MapState.Synchronized)
            {
                SynchronizeMap();
            }
        }
    }
}
