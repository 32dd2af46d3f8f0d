/*
 * Checks game rules by booting a fresh world per test, driving it with typed player commands
 * through World.Run, and asserting on scene objects and on fields read by reflection. Every test
 * starts with World.Boot, and most then enter an offline match with a chosen loadout. Loadout and
 * Clip read state from the spawned player's weapons, and timings rest on the engine's frame
 * length, which Boot sets to one sixtieth of a second.
 */
using Mivalix;
using Mivalix.Maps;
using UnityEngine;
using Xunit;

/// <summary>The rules that the menu's and offline play's jobs rest on.</summary>
public class RuleTests
{
    static PlayerWeapons Loadout
    {
        // Looks the player up by its spawned clone name on every read, so each test sees the
        // player its own boot created.
        get { return GameObject.Find("Player(Clone)").GetComponentInChildren<PlayerWeapons>(); }
    }

    static int Clip(WeaponBehaviour weapon)
    {
        // Reads the round count by field name through World.Get, so renaming that field breaks
        // these tests at run time rather than at compile time.
        return World.Get<int>(weapon, "bulletsLeftInClip");
    }

    [Fact]
    public void MapNamesAreCutOrPaddedToElevenCharacters()
    {
        World.Boot();
        MenuManager menu = World.Find<MenuManager>("MenuManager");

        // "Mammoth Va." is cut to eleven characters, while "Lagoon" gets five spaces to reach
        // eleven.
        Assert.Equal("Mammoth Va.", menu.GetMapName(1, 1));
        Assert.Equal("Lagoon     ", menu.GetMapName(3, 1));
        Assert.Equal("Moon Base  ", menu.GetMapName(6, 3));
    }

    [Fact]
    public void ReloadsOneRoundAtATimeUntilFireInterruptsIt()
    {
        World.Boot();
        World.StartOffline("Bow", "Slingshot");
        World.Run("key x tap", "frames 40");
        WeaponBehaviour slingshot = Loadout.currentWeapon;

        // Six shots, half a second apart, empty the slingshot's six-round clip.
        for (int shot = 0; shot < 6; shot++)
        {
            World.Run("key f tap", "wait 0.5");
        }
        // After the 0.2 s fire delay a round goes in every 0.6 s; pressing fire ends the reload
        // once the round in progress is in.
        World.Run("wait 0.4");
        // The last shot was 0.9 s ago, and 0.2 s of delay plus one 0.6 s round gives exactly one
        // round.
        Assert.Equal(WeaponState.Reloading, slingshot.weaponState);
        Assert.Equal(1, Clip(slingshot));
        // The round in progress still goes in, making two, and then the weapon returns to Drawn
        // instead of loading more.
        World.Run("key f down", "frames 2", "key f up", "wait 2");
        Assert.Equal(2, Clip(slingshot));
        Assert.Equal(WeaponState.Drawn, slingshot.weaponState);
    }

    [Fact]
    public void SemiAutoFiresOncePerPressBurstFiresItsRoundsAndAnEmptyClipDryFires()
    {
        World.Boot();
        World.StartOffline("StoneCrossbow", "Slingshot");
        WeaponBehaviour crossbow = Loadout.currentWeapon;
        World.Run("key f down", "wait 1", "key f up");
        // Holding fire for a second spends one burst of three from the nine-round clip and starts
        // no second burst.
        Assert.Equal(9 - 3, Clip(crossbow));

        World.Run("key x tap", "frames 40");
        WeaponBehaviour slingshot = Loadout.currentWeapon;
        World.Run("key f down", "wait 1", "key f up");
        // The semi-automatic slingshot fires one round per press, however long fire is held.
        Assert.Equal(6 - 1, Clip(slingshot));

        // A drawn weapon whose clip is empty only clicks.
        typeof(WeaponBehaviour).GetField("bulletsLeftInClip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(slingshot, 0);
        World.Run("wait 1", "key f down", "frames 3", "key f up");
        Assert.Equal(0, Clip(slingshot));
        // A dry fire only sets the time of the click sound.
        Assert.True(World.Get<float>(slingshot, "lastDryClipSound") > 0f);
        Assert.NotEqual(WeaponState.Firing, slingshot.weaponState);
    }

    [Fact]
    public void BrowsingWrapsAroundTheLoadout()
    {
        World.Boot();
        World.StartOffline();

        // Browsing back from Bow wraps to the last slot, and browsing forward from there wraps to
        // Bow.
        World.Run("key z tap", "frames 40");
        Assert.Equal("BareHands", Loadout.currentWeapon.weaponName);
        World.Run("key x tap", "frames 40");
        Assert.Equal("Bow", Loadout.currentWeapon.weaponName);
    }

    [Fact]
    public void DamageFallsOffWithinTheRadiusAndBreaksMakeBiggerParticles()
    {
        World.Boot();
        World.Run("click PlayOffline", "frames 5");
        MapManager map = MapManager.instance;

        // Damage falls off with the squared distance: 30 at the centre, 22 one cell away, none
        // at the radius.
        Assert.False(map.ApplyDamage(new Vector3i(10, 1, 10), 2, 30f, false));
        Assert.Equal(90 - 30, Map.instance.GetBlock(new Vector3i(10, 1, 10)).energy);
        Assert.Equal(90 - 22, Map.instance.GetBlock(new Vector3i(11, 1, 10)).energy);
        // The block above is also one cell away, but it started with 30 energy, so it keeps 8.
        Assert.Equal(30 - 22, Map.instance.GetBlock(new Vector3i(10, 2, 10)).energy);
        Assert.Equal(90, Map.instance.GetBlock(new Vector3i(12, 1, 10)).energy);
        Assert.NotNull(GameObject.Find("Particle_SMALL(Clone)"));
        Assert.Null(GameObject.Find("Particle_MEDIUM(Clone)"));

        // ApplyDamage returns true once a block breaks, and the break spawns the medium particle.
        Assert.True(map.ApplyDamage(new Vector3i(10, 3, 10), 1, 40f, false));
        Assert.True(Map.instance.GetBlock(new Vector3i(10, 3, 10)).IsEmpty());
        Assert.NotNull(GameObject.Find("Particle_MEDIUM(Clone)"));
    }

    [Fact]
    public void ClockCountsDownFortyMinutesThenTheOfflineMatchEnds()
    {
        World.Boot();
        World.StartOffline();
        // Half-second frames make the long waits below take fewer frames.
        Engine.frameLength = 0.5f;
        World.Run("wait 1644");
        Assert.Equal("12:34", GameManager.instance.ClockToString());
        Assert.Equal(GameManager.GameState.Started, GameManager.instance.state);

        // The 1644 and 756 waited seconds together make the 2400 s of forty minutes.
        World.Run("wait 756");
        Assert.Equal(GameManager.GameState.Finished, GameManager.instance.state);
        Assert.NotNull(GameObject.Find("PauseMenu"));
        // The match-end pause menu offers no Resume button.
        Assert.Null(GameObject.Find("Resume"));
        Assert.True(GameObject.Find("LevelManager").GetComponent<AudioSource>().isPlaying);
    }
}
