/*
 * Six particle effect kinds: three sizes, then fire, blood and destruct.
 */
namespace Mivalix.Particles
{
    public enum ParticleType
    {
        SMALL,
        MEDIUM,
        LARGE,
        FIRE,
        BLOOD,
        DESTRUCT
    }
}
