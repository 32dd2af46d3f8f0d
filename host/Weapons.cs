/*
 * Holds fixed stat tables for each era's weapons plus one bare-hands fallback, each row a Data
 * record built from positional constructor arguments. OfEra picks an era's table and Names turns
 * any table into a parallel array of names, so index i of the names matches index i of the table.
 * Every era table keeps the same layout: two Secondary weapons at indices 0 and 1, four Primary at
 * 2 to 5 with the locked launcher at 5, and two Melee at 6 and 7. The arrays are readonly only as
 * references, so their rows and fields can still be changed in place.
 */
using UnityEngine;

/// <summary>
/// The weapons of the three eras as prefab data: each era has eight (Gun Beast goes through them
/// in this order), plus BareHands.
/// </summary>
public static class Weapons
{
    /// <summary>
    /// A mutable stat record. The constructor fills every field except locked and projectile. The
    /// tables set those two by object initializer, and only on the launchers, so every other row
    /// keeps false and null.
    /// </summary>
    public class Data
    {
        public string name;
        public WeaponType type;
        public FireMode mode;
        public WeaponSlot slot;
        public float damage;
        public float blockDamage;
        public int clipSize;
        public int fireRate;
        public int reloadCount;
        public float distance;
        public float reloadTime;
        public float spread;
        public bool locked;
        public string projectile;

        /// <summary>
        /// Arguments follow the field order. The Bow's row, for example, reads damage 40,
        /// blockDamage 30, clipSize 1, fireRate 60, reloadCount 1, distance 60, reloadTime 0.8 and
        /// spread 0.5.
        /// </summary>
        public Data(string name, WeaponType type, FireMode mode, WeaponSlot slot, float damage, float blockDamage, int clipSize, int fireRate, int reloadCount, float distance, float reloadTime, float spread)
        {
            this.name = name;
            this.type = type;
            this.mode = mode;
            this.slot = slot;
            this.damage = damage;
            this.blockDamage = blockDamage;
            this.clipSize = clipSize;
            this.fireRate = fireRate;
            this.reloadCount = reloadCount;
            this.distance = distance;
            this.reloadTime = reloadTime;
            this.spread = spread;
        }
    }

    public static readonly Data[] StoneAge =
    {
        new Data("Slingshot", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Secondary, 20, 20, 6, 120, 1, 30, 0.6f, 1f),
        new Data("Blowgun", WeaponType.Rifle, FireMode.Auto, WeaponSlot.Secondary, 10, 10, 20, 300, 20, 25, 1.5f, 2f),
        new Data("Bow", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Primary, 40, 30, 1, 60, 1, 60, 0.8f, 0.5f),
        new Data("SpearThrower", WeaponType.Rifle, FireMode.BurstDouble, WeaponSlot.Primary, 30, 40, 4, 150, 4, 40, 1.2f, 1f),
        new Data("StoneCrossbow", WeaponType.Rifle, FireMode.BurstTriple, WeaponSlot.Primary, 25, 25, 9, 240, 9, 50, 1.5f, 1f),
        new Data("BoulderLauncher", WeaponType.Launcher, FireMode.SemiAuto, WeaponSlot.Primary, 80, 120, 1, 30, 1, 40, 2f, 0f) { locked = true, projectile = "Boulder" },
        new Data("Club", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 35, 60, 1, 90, 1, 2, 0f, 0f),
        new Data("StoneAxe", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 50, 90, 1, 60, 1, 2, 0f, 0f)
    };

    public static readonly Data[] SteamPunk =
    {
        new Data("Revolver", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Secondary, 30, 25, 6, 180, 1, 40, 0.5f, 1f),
        new Data("SteamPistol", WeaponType.Rifle, FireMode.BurstDouble, WeaponSlot.Secondary, 20, 20, 10, 300, 10, 35, 1.2f, 1.5f),
        new Data("Blunderbuss", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Primary, 60, 60, 2, 60, 1, 20, 0.8f, 4f),
        new Data("SteamRifle", WeaponType.Rifle, FireMode.BurstTriple, WeaponSlot.Primary, 25, 30, 24, 420, 24, 60, 1.8f, 1f),
        new Data("GatlingGun", WeaponType.Rifle, FireMode.Auto, WeaponSlot.Primary, 15, 20, 60, 600, 60, 45, 2.5f, 2f),
        new Data("RocketLauncher", WeaponType.Launcher, FireMode.SemiAuto, WeaponSlot.Primary, 100, 150, 1, 30, 1, 50, 2f, 0f) { locked = true, projectile = "Rocket" },
        new Data("Sabre", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 45, 50, 1, 90, 1, 2, 0f, 0f),
        new Data("Wrench", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 40, 100, 1, 60, 1, 2, 0f, 0f)
    };

    public static readonly Data[] SpaceAge =
    {
        new Data("LaserPistol", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Secondary, 30, 30, 12, 240, 12, 50, 1f, 0.5f),
        new Data("BlasterSMG", WeaponType.Rifle, FireMode.BurstDouble, WeaponSlot.Secondary, 18, 20, 30, 600, 30, 35, 1.5f, 1.5f),
        new Data("PulseRifle", WeaponType.Rifle, FireMode.BurstTriple, WeaponSlot.Primary, 25, 30, 30, 480, 30, 70, 1.8f, 1f),
        new Data("PlasmaRifle", WeaponType.Rifle, FireMode.Auto, WeaponSlot.Primary, 20, 35, 40, 600, 40, 60, 2f, 1.5f),
        new Data("RailGun", WeaponType.Rifle, FireMode.SemiAuto, WeaponSlot.Primary, 90, 80, 4, 45, 1, 100, 1f, 0f),
        new Data("IonLauncher", WeaponType.Launcher, FireMode.SemiAuto, WeaponSlot.Primary, 100, 150, 1, 30, 1, 60, 2f, 0f) { locked = true, projectile = "IonBolt" },
        new Data("ShockBaton", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 40, 50, 1, 90, 1, 2, 0f, 0f),
        new Data("EnergySword", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 60, 80, 1, 60, 1, 2, 0f, 0f)
    };

    /// <summary>
    /// Every era's melee rows use clipSize 1, reloadTime 0, spread 0 and distance 2. This fallback
    /// keeps that shape but reaches only 1.5 and deals 10 damage.
    /// </summary>
    public static readonly Data BareHands = new Data("BareHands", WeaponType.Melee, FireMode.SemiAuto, WeaponSlot.Melee, 10, 10, 1, 90, 1, 1.5f, 0f, 0f);

    /// <summary>The weapons of an era, 1 to 3.</summary>
    public static Data[] OfEra(int era)
    {
        // Any value other than 2 or 3 falls back to the Stone Age table, including 0, negatives
        // and numbers above 3. The shared array itself is returned, not a copy, so a change made
        // through the result is seen by every caller.
        return era == 2 ? SteamPunk : era == 3 ? SpaceAge : StoneAge;
    }

    public static string[] Names(Data[] weapons)
    {
        // A null table throws here, and an empty one gives an empty array.
        string[] names = new string[weapons.Length];
        for (int i = 0; i < weapons.Length; i++)
        {
            names[i] = weapons[i].name;
        }
        return names;
    }
}
