/*
 * Runs one networked capture-the-flag flag. Its position, home position and carrier ID live in the
 * base class's synced property store under FlagProperty keys. The master seeds these values at
 * start, and other clients request the whole store before acting. Once synced, each frame handles
 * a lost or dead carrier, makes the flag follow its carrier and counts down the auto-return timer.
 * Trigger contact is handled only on the touching player's own client: an enemy picks the flag up,
 * a teammate returns it, and a teammate carrying otherFlag who reaches this flag at base captures
 * otherFlag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mivalix;
using Mivalix.Network;

public class FlagManager : Mivalix.Network.NetworkView
{
    /// <summary>
    /// Players of this team return or capture at this flag; players of any other team pick it up.
    /// </summary>
    public Team flagTeam;

    /// <summary>
    /// When false, CanBePickedUpBy refuses everyone, so touching the flag does nothing at all,
    /// including returns and captures.
    /// </summary>
    public bool isCarriable;

    /// <summary>
    /// Seconds a dropped flag waits before going home by itself; OnDrop copies this value into
    /// returnTimer.
    /// </summary>
    public float returnTimeout;

    /// <summary>
    /// Model shown while someone carries the flag, except on the carrier's own client.
    /// </summary>
    public GameObject carriedFlag;

    /// <summary>
    /// Model shown whenever the flag is not carried.
    /// </summary>
    public GameObject decorativeFlag;

    public AudioClip pickupSound;

    public AudioClip captureSound;

    /// <summary>
    /// Local reference resolved from CarrierPlayerID by OnPickup; null means nobody carries the
    /// flag on this client.
    /// </summary>
    public NetworkPlayer carryingPlayer;

    /// <summary>
    /// The opposing flag. OnTriggerEnter checks whether the toucher carries it, and when this flag
    /// is captured, otherFlag's OnFlagCapture event is raised.
    /// </summary>
    public FlagManager otherFlag;

    /// <summary>
    /// Raised on the master only, on the flag of the team that scored.
    /// </summary>
    public event Action OnFlagCapture;

    private Vector3 originalPosition;

    /// <summary>
    /// Seconds left before the auto-return; any negative value means no countdown is running.
    /// </summary>
    private float returnTimer = -1f;

    /// <summary>
    /// True within 0.1 units of HomePosition, so a flag 0.05 units away still counts as at base.
    /// </summary>
    public bool isAtBase => Vector3.Distance(transform.position, HomePosition) < 0.1f;

    // syncvar
    public Vector3 Position
    {
        // Each axis is a separate float entry. A missing entry reads as 0, so a flag with no
        // synced entries reports the origin.
        get
        {
            var x = (float)properties.Get((byte)FlagProperty.PositionX, 0f);
            var y = (float)properties.Get((byte)FlagProperty.PositionY, 0f);
            var z = (float)properties.Get((byte)FlagProperty.PositionZ, 0f);
            return new Vector3(x, y, z);
        }

        // Issues three separate syncs, one per axis.
        set
        {
            properties.Sync((byte)FlagProperty.PositionX, value.x);
            properties.Sync((byte)FlagProperty.PositionY, value.y);
            properties.Sync((byte)FlagProperty.PositionZ, value.z);
        }
    }

    // syncvar
    public Vector3 HomePosition
    {
        // Written by the master in DSStart; capture and return move the flag here.
        get
        {
            var x = (float)properties.Get((byte)FlagProperty.HomePositionX, 0f);
            var y = (float)properties.Get((byte)FlagProperty.HomePositionY, 0f);
            var z = (float)properties.Get((byte)FlagProperty.HomePositionZ, 0f);
            return new Vector3(x, y, z);
        }

        set
        {
            properties.Sync((byte)FlagProperty.HomePositionX, value.x);
            properties.Sync((byte)FlagProperty.HomePositionY, value.y);
            properties.Sync((byte)FlagProperty.HomePositionZ, value.z);
        }
    }

    // syncvar
    public int CarrierPlayerID
    {
        // -1 means no carrier, and it is also the value returned when the key is absent.
        get { return (int)properties.Get((byte)FlagProperty.CarrierPlayerID, -1); }
        set { properties.Sync((byte)FlagProperty.CarrierPlayerID, value); }
    }

    protected void Awake()
    {
        // Shake speeds are drawn separately for each model in the range 0.4 to 0.6, so the flags
        // do not wave in step.
        carriedFlag.gameObject.SetActive(false);
        decorativeFlag.GetComponent<Animation>()["shake"].speed = UnityEngine.Random.Range(0.4f, 0.6f);
        carriedFlag.GetComponent<Animation>()["shake"].speed = UnityEngine.Random.Range(0.4f, 0.6f);
        base.Awake();
    }

    protected override void DSStart()
    {
        // The master is the authority: it seeds position and home from the scene placement and
        // counts as synced at once. Other clients stay unsynced, and so do nothing in LateUpdate,
        // until SyncAllPropertiesRPC answers their request.
        if (Networking.AmIMaster())
        {
            originalPosition = transform.position;
            Position = transform.position;
            HomePosition = transform.position;
            State = SyncState.Synced;
        }
        else
        {
            RPC("SyncAllPropertiesOnMeRPC", NetworkTarget.Master, Networking.ID);
        }
    }

    private void LateUpdate()
    {
        // LateUpdate runs after Update, so a carried flag follows the carrier's position for this
        // frame.
        if (State == SyncState.Synced)
        {
            // A carrier ID with no resolved player, such as one OnPickup could not find in
            // GameManager's players, is handled as a local drop.
            if (carryingPlayer == null && CarrierPlayerID != -1)
            {
                OnDrop();
            }

            // The drop check comes first. Dropping clears carryingPlayer, so UpdatePosition leaves
            // the flag where OnDrop placed it, and the freshly started timer begins counting this
            // same frame.
            HandleFlagDrop();
            UpdatePosition();
            UpdateReturnTimer();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (carryingPlayer == null)
        {
            var pickupPlayer = collider.GetComponentInParent<NetworkPlayer>();
            // Only the toucher's own client reacts, so each contact produces one set of network
            // messages.
            if (pickupPlayer != null && pickupPlayer.isMine && CanBePickedUpBy(pickupPlayer))
            {
                if (pickupPlayer.Team == flagTeam)
                {
                    // This is a capture: the flag is at home and this player carries the enemy
                    // flag, so CaptureFlag runs on that enemy flag.
                    if (isAtBase && otherFlag.carryingPlayer != null && otherFlag.carryingPlayer.ID == pickupPlayer.ID)
                    {
                        otherFlag.CaptureFlag();
                    }
                    else
                    {
                        // A teammate who touches the flag anywhere else, or at base without the
                        // enemy flag, sends it home.
                        ReturnFlag();
                    }
                }
                else if (pickupPlayer.Team != flagTeam)
                {
                    PickupFlag(pickupPlayer.ID);
                }
            }
        }
    }

    private void HandleFlagDrop()
    {
        if (CarrierPlayerID == -1)
        {
            return;
        }

        // Only the dead carrier's own client drops the flag, so a single client writes the cleared
        // carrier ID.
        if (carryingPlayer.isMine && !carryingPlayer.IsAlive)
        {
            DropFlag();
        }
    }

    private void UpdatePosition()
    {
        if (carryingPlayer == null)
        {
            return;
        }

        // Holds the flag one unit along its own up axis above the carrier and copies the carrier's
        // rotation.
        transform.position = carryingPlayer.transform.position + transform.up;
        transform.rotation = carryingPlayer.transform.rotation;
    }

    private void UpdateReturnTimer()
    {
        if (returnTimer < 0)
        {
            return;
        }

        returnTimer -= Time.deltaTime;

        // The timer is disarmed before ReturnFlag, so the return fires once per client. For
        // example, a returnTimeout of 30 sends the flag home 30 seconds after the drop.
        if (returnTimer <= 0)
        {
            returnTimer = -1;
            ReturnFlag();
        }
    }

    private void ReturnFlag()
    {
        // Every client, this one included, resets the flag in OnReturn.
        RPC("OnReturn", NetworkTarget.All);
    }

    private void DropFlag()
    {
        // Syncing -1 lets other clients drop the flag through PropertyChanged; the OnDrop call
        // applies the drop here.
        CarrierPlayerID = -1;
        OnDrop();
    }

    private void CaptureFlag()
    {
        // Runs on the captured flag: the carrier gets 250 points, then every client plays out the
        // capture in OnCapture.
        carryingPlayer.Score += 250;
        RPC("OnCapture", NetworkTarget.All);
    }

    protected override void PropertyChanged(byte key)
    {
        // Only carrier changes get a reaction here; position entries are applied only by
        // OnStateSynced.
        switch ((FlagProperty)key)
        {
            case FlagProperty.CarrierPlayerID:
                if (CarrierPlayerID == -1)
                {
                    OnDrop();
                }
                else
                {
                    OnPickup(CarrierPlayerID);
                }
                break;
        }
    }

    protected void ResetCarrierPlayerLocally()
    {
        if (CarrierPlayerID != -1)
        {
            // Writes the store directly rather than through the CarrierPlayerID setter, so that
            // setter's Sync call is not made.
            properties[(byte)FlagProperty.CarrierPlayerID] = -1;
        }

        carryingPlayer = null;
        decorativeFlag.SetActive(true);
        carriedFlag.SetActive(false);
    }

    private void PickupFlag(int playerID)
    {
        // Sets the synced ID, applies the pickup here at once, and has every client play the sound
        // through the parameterless OnPickup RPC.
        CarrierPlayerID = playerID;
        OnPickup(playerID);
        RPC("OnPickup", NetworkTarget.All);
    }

    private void OnPickup(int playerID)
    {
        // An unknown ID leaves carryingPlayer unset, which LateUpdate then treats as a drop.
        if (GameManager.instance.players.ContainsKey(playerID))
        {
            NetworkPlayer player = GameManager.instance.players[playerID].GetComponent<NetworkPlayer>();
            carryingPlayer = player;
            // Picking the flag up cancels any pending auto-return.
            returnTimer = -1;
            decorativeFlag.SetActive(false);
            // The carried model is hidden on the carrier's own client.
            carriedFlag.SetActive(player.ID != Networking.ID);
        }
    }

    private void OnDrop()
    {
        ResetCarrierPlayerLocally();
        Ray ray = new Ray(transform.position, Vector3.down);
        // Drops the flag to the surface below, searching at most 10 units. A flag at height 12
        // over ground at 5 lands at 5; with no hit within 10 units it stays where it is.
        float dist = 10;
        if (MapRayIntersection.Raycast(Map.instance, ray, ref dist))
        {
            transform.position = ray.origin + dist * Vector3.down;
        }
        // Starts the auto-return countdown.
        returnTimer = returnTimeout;
        decorativeFlag.SetActive(true);
        carriedFlag.SetActive(false);
    }

    private bool CanBePickedUpBy(NetworkPlayer player)
    {
        // Pickup is refused when the flag is not carriable, is already carried, or the toucher is
        // dead.
        if (!isCarriable)
        {
            return false;
        }

        if (carryingPlayer != null)
        {
            return false;
        }

        if (!player.IsAlive)
        {
            return false;
        }

        return true;
    }

    [NetworkRPC]
    private void OnPickup()
    {
        // Only plays the sound; carrier state travels through the CarrierPlayerID sync.
        LevelManager.PlayClipAtPoint(pickupSound, transform.position);
    }

    [NetworkRPC]
    private void OnCapture()
    {
        LevelManager.PlayClipAtPoint(captureSound, transform.position);
        transform.position = HomePosition;
        ResetCarrierPlayerLocally();
        decorativeFlag.SetActive(true);
        carriedFlag.SetActive(false);

        // Every client resets locally, but only the master writes Position and raises the event,
        // so each happens once.
        if (Networking.AmIMaster())
        {
            Position = HomePosition;

            if (otherFlag.OnFlagCapture != null)
            {
                otherFlag.OnFlagCapture();
            }
        }
    }

    [NetworkRPC]
    private void OnReturn()
    {
        ResetCarrierPlayerLocally();
        transform.position = HomePosition;
        decorativeFlag.SetActive(true);
        carriedFlag.SetActive(false);

        // Only the master writes the synced position, so it is written once.
        if (Networking.AmIMaster())
        {
            Position = HomePosition;
        }
    }

    protected override void OnStateSynced()
    {
        // Snaps the transform to the synced position after a full property load.
        transform.position = Position;
    }

    [NetworkRPC]
    public override void SyncPropertyRPC(byte key, int value)
    {
        // Each overload stores the received value locally before the base handling runs.
        properties.Set(key, value);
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
        // Runs on the master: it replays PropertyChanged here for every stored key, then sends the
        // serialized store to the requester.
        foreach (KeyValuePair<byte, object> property in properties)
        {
            PropertyChanged(property.Key);
        }

        RPC("SyncAllPropertiesRPC", playerID, properties.Serialize());
    }

    [NetworkRPC]
    public override void SyncAllPropertiesRPC(string properties)
    {
        // Runs on the requester: it replaces the whole store, becomes synced and moves to the
        // synced position.
        this.properties.Deserialize(properties);
        State = SyncState.Synced;
        OnStateSynced();
    }
}
