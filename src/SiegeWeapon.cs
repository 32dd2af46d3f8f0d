/*
 * Carries a mountable weapon that turns in place and fires projectiles through the mounting
 * player's NetworkPlayer. Mount records the local player as controller, takes ownership of the
 * view and moves the player's character onto the attach point. Dismount only clears the controller
 * and leaves ownership as it was. The controlling player is kept in the view's properties: the
 * master seeds it as -1, and other clients fetch it from the master on start.
 */
using Mivalix.Controllers;
using Mivalix.Network;
using UnityEngine;

/// <summary>
/// A siege weapon that a player mounts, steers and fires. Its one synced property is the
/// controlling player; the controller owns the view while mounted, so that its steering streams
/// to the others.
/// </summary>
public class SiegeWeapon : Mivalix.Network.NetworkView, IControllable
{
    public Transform cameraTransform;
    public Transform attachPosition;
    public Transform muzzle;
    public MouseLook mouseLook;

    /// <summary>
    /// The projectile under Resources/Projectiles that it fires.
    /// </summary>
    public string projectileName;

    /// <summary>
    /// Shots per minute.
    /// </summary>
    public float fireRate = 60f;

    /// <summary>
    /// Degrees per second at full steer.
    /// </summary>
    public float turnSpeed = 60f;

    /// <summary>
    /// Set far in the past so that the first shot is never held back by the cooldown.
    /// </summary>
    private float lastFire = -1000f;

    public Transform controllableCameraTransform
    {
        get { return cameraTransform; }
    }

    public Transform transformReference
    {
        get { return transform; }
    }

    public bool IsDisabled { get; set; }

    public bool IsControlled
    {
        // -1 stands for no controller, the value that DSStart and Dismount set.
        get { return ControllingPlayer != -1; }
    }

    public PlayerCharacterController Controller { get; set; }

    public Transform AttachPosition
    {
        get { return attachPosition; }
        set { attachPosition = value; }
    }

    public Transform MuzzleTransform
    {
        get { return muzzle; }
        set { muzzle = value; }
    }

    public MouseLook mouseLookRef
    {
        get { return mouseLook; }
    }

    public int ControllingPlayer
    {
        get { return (int)properties.Get((byte)SiegeWeaponProperty.ControllingPlayer, -1); }
        set { properties.Sync((byte)SiegeWeaponProperty.ControllingPlayer, value); }
    }

    public void Build(int itemID = -1)
    {
        IsDisabled = false;
        cameraTransform.gameObject.SetActive(false);
    }

    protected override void DSStart()
    {
        // Runs before the sync branch, so every client starts with the weapon enabled and its
        // camera hidden.
        Build();

        if (Networking.AmIMaster())
        {
            ControllingPlayer = -1;
            State = SyncState.Synced;
        }
        else
        {
            RPC("SyncAllPropertiesOnMeRPC", NetworkTarget.Master, Networking.ID);
        }
    }

    public void Mount()
    {
        // Set here and sent to the others. Controller must already be assigned, since its
        // transform is moved next.
        ControllingPlayer = Networking.ID;
        TransferOwnership(Networking.ID);
        Controller.transform.position = attachPosition.position;
        Controller.transform.rotation = attachPosition.rotation;
    }

    public void Dismount()
    {
        ControllingPlayer = -1;
    }

    public void MoveInput(Vector2 move)
    {
        // A siege weapon stays where it stands: only steering and looking turn it.
    }

    public void SteerInput(Vector2 steer)
    {
        // Yaw turns the whole weapon about world up, while pitch turns only the look. With
        // turnSpeed 60 and a 0.02 s frame, full steer turns 1.2 degrees.
        transform.Rotate(Vector3.up, steer.x * turnSpeed * Time.deltaTime, Space.World);
        mouseLook.ChangeLook(new Vector2(0f, steer.y * turnSpeed * Time.deltaTime));
    }

    public void LookInput(Vector2 look)
    {
        mouseLook.ChangeLook(look);
    }

    public void TriggerDown(int action)
    {
        if (action == (int)TriggerCode.Fire)
        {
            Fire();
        }
    }

    public void TriggerHold(int action)
    {
        if (action == (int)TriggerCode.Fire)
        {
            // Called on each held frame, so only the cooldown in Fire sets the rate of shots.
            Fire();
        }
    }

    public void TriggerUp(int action)
    {
        // Firing happens on press and hold; releasing the trigger only stops the holds.
    }

    private void Fire()
    {
        // The gap between shots is 60 / fireRate seconds. At 60, a shot at 10.0 s lets the next go
        // at 11.0 s. A fireRate of 0 makes the gap infinite, so nothing fires.
        if (Controller == null || Time.time < lastFire + 60f / fireRate)
        {
            return;
        }

        lastFire = Time.time;
        Controller.GetComponent<NetworkPlayer>().FireSiegeWeapon(projectileName, muzzle.position, muzzle.rotation, muzzle.forward, true, Vector3.zero);
    }

    [NetworkRPC]
    public override void SyncPropertyRPC(byte key, int value)
    {
        // Only stores the value and passes it on; unlike RoomView, no property change raises an
        // event here.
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
        RPC("SyncAllPropertiesRPC", playerID, properties.Serialize());
    }

    [NetworkRPC]
    public override void SyncAllPropertiesRPC(string properties)
    {
        this.properties.Deserialize(properties);
        // Set on every full sync, not only the first, so OnStateSynced runs each time an answer
        // arrives.
        State = SyncState.Synced;
        OnStateSynced();
    }
}
