/*
 * Registers with Engine a builder for each prefab path the game loads, and each builder makes its
 * GameObject tree in code when asked for. Register covers the menu music, six overlays per Game
 * value, the networked player and both flags, every weapon with its projectile, the siege weapons
 * with their shots, and one crack particle per ParticleType. The builders share Child for placed,
 * tagged children, Particle for effects, and the Art helpers for sprites, clips, materials,
 * animations and mixer-routed AudioSources. Layer 2 and PlayerLayer together decide what shots can
 * hit, because the bullet masks leave out layer 2 only. Weapon loads its projectile through
 * Resources.Load, which relies on the projectile paths Register adds.
 */
using System.Collections.Generic;
using Mivalix;
using Mivalix.Controllers;
using Mivalix.Crosshair;
using Mivalix.Managers;
using Mivalix.Particles;
using UnityEngine;

/// <summary>
/// The prefabs that Resources.Load asks for, built in code with the components and field values
/// the scripts read. Positions are in map cells (the shipped maps are 24 x 16 x 24 with the ground
/// at y = 4 and a pool at x, z 1..3).
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// Model hitboxes use this layer. The player body, flags, siege weapons and the time traveller
    /// sit on layer 2 (Ignore Raycast), which the masks ~(1 &lt;&lt; 2) leave out.
    /// </summary>
    public const int PlayerLayer = 9;

    /// <summary>
    /// Twelve siege weapons, four per era. Each name gives a SiegeWeapons/ prefab and a
    /// Projectiles/&lt;name&gt;Shot prefab.
    /// </summary>
    public static readonly string[] StoneAgeSiegeWeapons = { "Ballista", "Catapult", "HiveSentry", "PoisonSentry" };
    public static readonly string[] SteamPunkSiegeWeapons = { "ElegantCannon", "MinigunTurret", "TheBoiler", "Turret" };
    public static readonly string[] SpaceAgeSiegeWeapons = { "BeamSentry", "LaserSentry", "MissileLauncher", "PlasmaSentry" };

    /// <summary>
    /// These clip names go to each model's third-person Animation; HandClips go to the first-person
    /// hands under the camera.
    /// </summary>
    static readonly string[] CharacterClips = { "idle", "walk", "run", "climb", "jump", "fall", "swim", "die", "reaction", "holster", "draw", "siege_control", "idle_weapon", "fire_weapon", "reload_weapon" };
    static readonly string[] HandClips = { "swim", "siege_weapon_control", "hands_fire", "hands_reload", "hands_draw", "hands_holster" };

    public static void Register()
    {
        // The music source goes through the music mixer; every other AudioSource built here uses
        // the sound mixer.
        Engine.RegisterPrefab("MenuMusic", () => Art.Source(new GameObject("MenuMusic"), Art.music).gameObject);
        // Six overlays per Game value, for example MapOverlays/<game>/map_4, all built with the
        // same MapOverlay layout.
        foreach (Game game in System.Enum.GetValues(typeof(Game)))
        {
            for (int map = 1; map <= 6; map++)
            {
                Engine.RegisterPrefab("MapOverlays/" + game + "/map_" + map, MapOverlay);
            }
        }
        Engine.RegisterPrefab("NetworkPrefabs/Player", Player);
        Engine.RegisterPrefab("NetworkPrefabs/Flag-Red", () => Flag(Team.Red));
        Engine.RegisterPrefab("NetworkPrefabs/Flag-Blue", () => Flag(Team.Blue));

        // Bare hands come last, after the three eras' lists.
        List<Weapons.Data> weapons = new List<Weapons.Data>(Weapons.StoneAge);
        weapons.AddRange(Weapons.SteamPunk);
        weapons.AddRange(Weapons.SpaceAge);
        weapons.Add(Weapons.BareHands);
        foreach (Weapons.Data weapon in weapons)
        {
            // The foreach variable is new on each pass, so each registered builder keeps its own
            // weapon.
            Engine.RegisterPrefab("Weapons/" + weapon.name, () => Weapon(weapon));
            if (weapon.projectile != null)
            {
                // Weapon projectiles take the weapon's damage, with blast radius 3 and speed 15;
                // the siege shots below use damage 60 and speed 10.
                Engine.RegisterPrefab("Projectiles/" + weapon.projectile, () => Projectile(weapon.projectile, weapon.damage, 3f, 15f));
            }
        }

        List<string> siegeWeapons = new List<string>(StoneAgeSiegeWeapons);
        siegeWeapons.AddRange(SteamPunkSiegeWeapons);
        siegeWeapons.AddRange(SpaceAgeSiegeWeapons);
        foreach (string name in siegeWeapons)
        {
            Engine.RegisterPrefab("SiegeWeapons/" + name, () => SiegeWeapon(name));
            Engine.RegisterPrefab("Projectiles/" + name + "Shot", () => Projectile(name + "Shot", 60f, 3f, 10f));
        }

        foreach (ParticleType type in System.Enum.GetValues(typeof(ParticleType)))
        {
            // Crack particles do not loop.
            Engine.RegisterPrefab("CrackParticles/Particle_" + type, () => Particle("Particle_" + type, false));
        }
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        // worldPositionStays false makes the localPosition set on the next line relative to the
        // parent.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Particle(string name, bool loop)
    {
        GameObject go = new GameObject(name);
        ParticleSystem particle = go.AddComponent<ParticleSystem>();
        particle.loop = loop;
        // Each system lasts one second; every caller here passes false for loop.
        particle.duration = 1f;
        // The material is named after the particle, for example Particle_<type> or
        // <projectile>Blast, and an AudioSource on the sound mixer is added.
        go.AddComponent<MeshRenderer>().sharedMaterial = Art.Material(name);
        Art.Source(go, Art.sound);
        return go;
    }

    /// <summary>Spawn points, flag and siege weapon positions and the time capsules of a map.</summary>
    static GameObject MapOverlay()
    {
        GameObject overlay = new GameObject("MapOverlay");
        // Two spawns per team on the ground plane at y = 4; the blue spawns are turned 180 degrees
        // about y.
        Child(overlay, "RedSpawn1", new Vector3(6.5f, 4f, 6.5f), "RedSpawn");
        Child(overlay, "RedSpawn2", new Vector3(8.5f, 4f, 8.5f), "RedSpawn");
        Child(overlay, "BlueSpawn1", new Vector3(16.5f, 4f, 16.5f), "BlueSpawn").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Child(overlay, "BlueSpawn2", new Vector3(18.5f, 4f, 14.5f), "BlueSpawn").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        // The flags sit at x 6.5 and 18.5 on the same row, z 12.5. The capsules stand between
        // them, one cell up at y 5.
        Child(overlay, "RedFlagPosition", new Vector3(6.5f, 4f, 12.5f), "RedFlagPosition");
        Child(overlay, "BlueFlagPosition", new Vector3(18.5f, 4f, 12.5f), "BlueFlagPosition");
        Child(overlay, "RedSiegeWeapon", new Vector3(10.5f, 4f, 4.5f), "RedSiegeWeapon");
        Child(overlay, "BlueSiegeWeapon", new Vector3(14.5f, 4f, 20.5f), "BlueSiegeWeapon");
        TimeCapsule(overlay, "RedCapsule", Team.Red, new Vector3(10.5f, 5f, 12.5f));
        TimeCapsule(overlay, "BlueCapsule", Team.Blue, new Vector3(14.5f, 5f, 12.5f));
        return overlay;
    }

    static void TimeCapsule(GameObject overlay, string name, Team team, Vector3 position)
    {
        GameObject capsule = Child(overlay, name, position, "TimeCapsule");
        capsule.AddComponent<TimeCapsule>().team = team;
        // The trigger sphere has radius 1.5, so a player enters it within 1.5 cells of the
        // capsule's centre.
        SphereCollider zone = capsule.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 1.5f;
        // The material is named after the capsule, for example RedCapsulePortal, and TextureScroll
        // scrolls it.
        capsule.AddComponent<MeshRenderer>().sharedMaterial = Art.Material(name + "Portal");
        capsule.AddComponent<TextureScroll>();
        // The portal camera sits at the capsule's centre and carries TeleportRender.
        GameObject portalCamera = Child(capsule, "PortalCamera", Vector3.zero);
        portalCamera.AddComponent<Camera>();
        portalCamera.AddComponent<TeleportRender>();
    }

    static GameObject Player()
    {
        // The body's collider only meets triggers (capsules, flags, siege weapons, dropped
        // weapons); shots hit the collider of the model, which the local player doesn't keep.
        GameObject player = new GameObject("Player");
        player.tag = "Player";
        // Layer 2 keeps the body out of every weapon and projectile mask set in this file.
        player.layer = 2;
        player.AddComponent<PhotonTransformView>();
        NetworkPlayer networkPlayer = player.AddComponent<NetworkPlayer>();
        // All four auto-sync flags are off; PhotonTransformView is added separately, above.
        networkPlayer.AutoSyncPosition = networkPlayer.AutoSyncRotation = networkPlayer.AutoSyncScale = networkPlayer.AutoSyncAnimation = false;
        networkPlayer.travelSound = Art.Clip("travel");
        networkPlayer.pickupSound = Art.Clip("pickup");
        Art.Source(player, Art.sound);
        player.AddComponent<VoxelCharacterController>();
        player.AddComponent<CharacterMotor>();
        // A centre of 0.9 and a height of 1.8 run the capsule from the feet at 0 to 1.8, the same
        // size as each model's hitbox.
        CapsuleCollider body = player.AddComponent<CapsuleCollider>();
        body.center = new Vector3(0f, 0.9f, 0f);
        body.height = 1.8f;
        body.radius = 0.3f;
        player.AddComponent<PlayerHealth>();
        player.AddComponent<AnimController>();

        CrosshairBehaviour crosshair = player.AddComponent<CrosshairBehaviour>();
        crosshair.crossBlue = Art.Sprite("cross_blue");
        crosshair.crossRed = Art.Sprite("cross_red");
        crosshair.crossGreen = Art.Sprite("cross_green");
        crosshair.background = Art.Sprite("cross_background");
        crosshair.scope = Art.Sprite("scope");
        crosshair.size = 16f;
        crosshair.maxGap = 24f;
        crosshair.minSpread = 8f;
        crosshair.spreadMultiplier = 2f;

        // StepManager rests the camera half a unit above its place: the eye at 1.6.
        GameObject camera = Child(player, "Camera", new Vector3(0f, 1.1f, 0f), "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<MouseLook>();
        Art.Animation(camera, "CameraDrop");

        // The hands sit 0.2 right, 0.2 down and 0.3 ahead of the camera, and as its children they
        // follow the view.
        GameObject hands = Child(camera, "Weapons", new Vector3(0.2f, -0.2f, 0.3f));
        PlayerWeapons weapons = hands.AddComponent<PlayerWeapons>();
        weapons.rightHand = Child(hands, "RightHand", Vector3.zero).transform;
        weapons.fpsHandsAnimation = Art.Animation(hands, HandClips);
        // The curve rises linearly from 1 at 1 to 2 at 20; for example, it gives 1.5 at 10.5.
        weapons.weaponDamageCurve = AnimationCurve.Linear(1f, 1f, 20f, 2f);
        // Each era's names come from the same Weapons lists that Register uses, so each name has a
        // Weapons/ prefab.
        weapons.stoneAgeWeapons = Weapons.Names(Weapons.StoneAge);
        weapons.steamPunkWeapons = Weapons.Names(Weapons.SteamPunk);
        weapons.spaceAgeWeapons = Weapons.Names(Weapons.SpaceAge);

        PlayerCharacterController controller = player.AddComponent<PlayerCharacterController>();
        // The arm renderers hang under the hands object, so they move with the first-person view.
        controller.rightArmRenderer = Child(hands, "RightArm", Vector3.zero).AddComponent<MeshRenderer>();
        controller.leftArmRenderer = Child(hands, "LeftArm", Vector3.zero).AddComponent<MeshRenderer>();
        controller.jumpSoundsMale = Art.Clips("jump_male", 2);
        controller.gotHitSoundsMale = Art.Clips("hit_male", 2);
        controller.dieSoundsMale = Art.Clips("die_male", 2);
        controller.jumpSoundsFemale = Art.Clips("jump_female", 2);
        controller.gotHitSoundsFemale = Art.Clips("hit_female", 2);
        controller.dieSoundsFemale = Art.Clips("die_female", 2);

        StepManager steps = player.AddComponent<StepManager>();
        // GetComponent finds the AudioSource that Art.Source added to the player root above.
        steps.walkAs = player.GetComponent<AudioSource>();
        steps.stepSounds = Art.Clips("step", 3, 0.3f);
        steps.swimSounds = Art.Clips("swim", 2, 0.5f);

        GameObject travel = Child(player, "TimeTravel", new Vector3(0f, 1f, 0f));
        travel.AddComponent<ParticleSystem>().loop = false;
        // The traveller sits at the TimeTravel point one unit up, on layer 2, with a sphere
        // collider of radius 0.3 (the body's radius) and the time_travel clip.
        GameObject traveller = Child(travel, "TimeTraveller", Vector3.zero);
        traveller.layer = 2;
        traveller.AddComponent<TimeTraveller>();
        Art.Source(traveller, Art.sound).clip = Art.Clip("time_travel");
        SphereCollider travellerZone = traveller.AddComponent<SphereCollider>();
        travellerZone.radius = 0.3f;

        // Nine models, Model1 to Model9, each built inactive.
        networkPlayer.models = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            networkPlayer.models[i] = Model(player, i);
        }
        return player;
    }

    /// <summary>One of the nine character models (three per era), with its bones and name label.</summary>
    static GameObject Model(GameObject player, int index)
    {
        // index 0 to 8 becomes the name suffix and material number 1 to 9.
        GameObject model = Child(player, "Model" + (index + 1), Vector3.zero);
        Art.Animation(model, CharacterClips);
        Child(model, "Body", Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMaterial = Art.Material("character_" + (index + 1));
        model.tag = "Player";
        // The Player tag with layer 9: unlike the body, this hitbox sits on a layer the shot masks
        // include.
        model.layer = PlayerLayer;
        // Same capsule as the body: feet at 0, top at 1.8.
        CapsuleCollider hitBox = model.AddComponent<CapsuleCollider>();
        hitBox.center = new Vector3(0f, 0.9f, 0f);
        hitBox.height = 1.8f;
        hitBox.radius = 0.3f;
        BoneDefiner bones = model.AddComponent<BoneDefiner>();
        // The bones chain from the model root: spine at 1, chest at 1.3, head at 1.7. Each hand
        // goes shoulder, arm, hand, so the right hand ends at x 0.2 + 0.1 = 0.3 and y 1.3 + 0.2 -
        // 0.3 - 0.25 = 0.95, with the left mirrored at x -0.3.
        bones.Spine = Child(model, "Spine", new Vector3(0f, 1f, 0f));
        bones.Chest = Child(bones.Spine, "Chest", new Vector3(0f, 0.3f, 0f));
        bones.Head = Child(bones.Chest, "Head", new Vector3(0f, 0.4f, 0f));
        bones.RightHand = Child(Child(Child(bones.Chest, "RightShoulder", new Vector3(0.2f, 0.2f, 0f)), "RightArm", new Vector3(0.1f, -0.3f, 0f)), "RightHand", new Vector3(0f, -0.25f, 0f));
        bones.LeftHand = Child(Child(Child(bones.Chest, "LeftShoulder", new Vector3(-0.2f, 0.2f, 0f)), "LeftArm", new Vector3(-0.1f, -0.3f, 0f)), "LeftHand", new Vector3(0f, -0.25f, 0f));
        // The label floats at 2.1, above the head and the top of the hitbox, and LookAtCamera
        // turns it to the camera.
        GameObject label = Child(model, "NameLabel", new Vector3(0f, 2.1f, 0f));
        bones.PlayerName = label.AddComponent<TextMesh>();
        label.AddComponent<LookAtCamera>();
        model.SetActive(false);
        return model;
    }

    static GameObject Weapon(Weapons.Data data)
    {
        GameObject go = new GameObject(data.name);
        WeaponBehaviour weapon = go.AddComponent<WeaponBehaviour>();
        weapon.weaponName = data.name;
        weapon.weaponPrefab = data.name;
        weapon.weaponType = data.type;
        weapon.fireMode = data.mode;
        weapon.damage = data.damage;
        weapon.blockDamage = data.blockDamage;
        // Force is a tenth of damage: damage 40 gives force 4.
        weapon.force = data.damage / 10f;
        weapon.clipSize = data.clipSize;
        // Each weapon starts with a full clip.
        weapon.initialBulletCount = data.clipSize;
        weapon.fireRate = data.fireRate;
        weapon.bulletReloadCount = data.reloadCount;
        // Every layer bit except layer 2, so shots pass bodies and trigger zones on Ignore Raycast
        // and reach model hitboxes.
        weapon.bulletMask = ~(1 << 2);
        weapon.distance = data.distance;
        weapon.reloadTime = data.reloadTime;
        weapon.drawTimeout = 0.3f;
        weapon.holsterTimeout = 0.3f;
        weapon.waitForFireDelay = 0.2f;
        // All spread values derive from data.spread. With spread 2, recoil and the minimum are 2,
        // the maximum is 6, each increase 0.5 and each decrease 0.25.
        weapon.recoil = data.spread;
        weapon.spreadMin = data.spread;
        weapon.spreadMax = data.spread * 3f;
        weapon.spreadIncrease = data.spread / 4f;
        weapon.spreadDecrease = data.spread / 8f;
        // This is a reference comparison: only the BareHands data object itself counts as no
        // weapon.
        weapon.noWeapon = data == Weapons.BareHands;
        weapon.icon = Art.Sprite(data.name + "_icon");
        // The icon and sound names are built from the weapon name, as <name>_icon, <name>_fire,
        // <name>_dry and <name>_reload.
        weapon.fireClip = Art.Clip(data.name + "_fire", 0.3f);
        weapon.dryFireClip = Art.Clip(data.name + "_dry", 0.2f);
        weapon.reloadClip = Art.Clip(data.name + "_reload", 0.5f);
        // The hand animation names are in HandClips on the player's hands, and the player
        // animation names are in CharacterClips on the models.
        weapon.handFireAnimation = "hands_fire";
        weapon.handReloadAnimation = "hands_reload";
        weapon.handDrawAnimation = "hands_draw";
        weapon.handHolsterAnimation = "hands_holster";
        weapon.playerIdleAnimation = "idle_weapon";
        weapon.playerFireAnimation = "fire_weapon";
        weapon.playerReloadAnimation = "reload_weapon";
        Art.Source(go, Art.sound);
        Art.Animation(go, "fire", "reload", "draw", "holster");
        Child(go, "RightHand", new Vector3(0f, -0.05f, -0.1f));
        Child(go, "RightHandRemote", new Vector3(0f, -0.05f, -0.1f));
        // Melee weapons get no muzzle flash, and the flash loops only for automatic fire.
        if (data.type != WeaponType.Melee)
        {
            weapon.fireParticle = Child(go, "MuzzleFlash", new Vector3(0f, 0f, 0.6f)).AddComponent<ParticleSystem>();
            weapon.fireParticle.loop = data.mode == FireMode.Auto;
        }
        if (data.projectile != null)
        {
            // This resolves through the Projectiles/ builder that Register adds for the same name,
            // so a projectile prefab is built with each weapon.
            weapon.projectilePrefab = Resources.Load<GameObject>("Projectiles/" + data.projectile);
            // Projectiles leave from 1.5 ahead of the weapon, after a 0.1 delay.
            weapon.projectileMuzzle = Child(go, "ProjectileMuzzle", new Vector3(0f, 0f, 1.5f)).transform;
            weapon.projectileInitializeDelay = 0.1f;
        }
        return go;
    }

    static GameObject Projectile(string name, float damage, float blastRadius, float speed)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<ProjectileAmmo>();
        ProjectileAmmoManager manager = go.AddComponent<ProjectileAmmoManager>();
        // prefabName is the projectile's own name, the same one as in its Projectiles/ path.
        manager.prefabName = name;
        manager.thirdPersonOffset = new Vector3(0f, 0f, 0.5f);
        // Each projectile build makes its own blast template, a Particle named <name>Blast.
        manager.blastPrefab = Engine.BuildAsset(() => Particle(name + "Blast", false));
        manager.bulletMask = ~(1 << 2);
        manager.damage = damage;
        manager.force = damage / 10f;
        // ProjectileAmmo aims distance ahead, flies that span muzzleVelocity times a second and blasts
        // within distance.
        manager.muzzleVelocity = speed / blastRadius;
        // With this ratio the flight speed comes out as muzzleVelocity × distance = speed. A
        // weapon shot with speed 15 and radius 3 gets 5 and covers 15 units a second; a siege shot
        // gets 10 / 3 ≈ 3.33.
        manager.distance = blastRadius;
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        // The projectile itself is a trigger sphere of radius 0.1.
        collider.radius = 0.1f;
        return go;
    }

    static GameObject Flag(Team team)
    {
        GameObject go = new GameObject("Flag-" + team);
        // The tag is RedFlag or BlueFlag, by team.
        go.tag = team == Team.Red ? "RedFlag" : "BlueFlag";
        FlagManager flag = go.AddComponent<FlagManager>();
        flag.AutoSyncPosition = flag.AutoSyncRotation = flag.AutoSyncScale = flag.AutoSyncAnimation = false;
        flag.flagTeam = team;
        flag.isCarriable = true;
        flag.returnTimeout = 20f;
        flag.pickupSound = Art.Clip("flag_pickup");
        flag.captureSound = Art.Clip("flag_capture");
        // The decorative and carried forms are separate children, each with its own shake
        // animation.
        flag.decorativeFlag = Child(go, "DecorativeFlag", Vector3.zero);
        Art.Animation(flag.decorativeFlag, "shake");
        flag.carriedFlag = Child(go, "CarriedFlag", Vector3.zero);
        Art.Animation(flag.carriedFlag, "shake");
        // The zone meets triggers only: on Ignore Raycast, shots pass it to the carrier.
        go.layer = 2;
        SphereCollider zone = go.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 1f;
        return go;
    }

    static GameObject SiegeWeapon(string name)
    {
        GameObject go = new GameObject(name);
        // Only scale and animation sync are turned off, leaving position and rotation sync as the
        // component sets them.
        go.tag = "Controllable";
        SiegeWeapon weapon = go.AddComponent<SiegeWeapon>();
        weapon.AutoSyncScale = weapon.AutoSyncAnimation = false;
        // This matches the Projectiles/<name>Shot path that Register adds with this weapon.
        weapon.projectileName = name + "Shot";
        // The seat is 1.5 behind the centre, inside the 2.5 mount zone.
        weapon.attachPosition = Child(go, "Seat", new Vector3(0f, 0f, -1.5f)).transform;
        GameObject barrel = Child(go, "Barrel", new Vector3(0f, 1.2f, 0f));
        weapon.mouseLook = barrel.AddComponent<MouseLook>();
        // The barrel's MouseLook limits pitch to 30 below and 45 above.
        weapon.mouseLook.minimumY = -30f;
        weapon.mouseLook.maximumY = 45f;
        // The muzzle is outside the mount zone, which a projectile would otherwise meet at once.
        weapon.muzzle = Child(barrel, "Muzzle", new Vector3(0f, 0f, 3f)).transform;
        // The siege camera sits 0.6 above and 2.5 behind the barrel and is tagged MainCamera, like
        // the player's camera.
        GameObject view = Child(barrel, "SiegeCamera", new Vector3(0f, 0.6f, -2.5f), "MainCamera");
        view.AddComponent<Camera>();
        weapon.cameraTransform = view.transform;
        go.layer = 2;
        SphereCollider zone = go.AddComponent<SphereCollider>();
        zone.isTrigger = true;
        // The muzzle is sqrt(1.2² + 3²) ≈ 3.23 from the centre, beyond this 2.5 radius.
        zone.radius = 2.5f;
        return go;
    }
}
