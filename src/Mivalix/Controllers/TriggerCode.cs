/*
 * Trigger codes that start at one, so Mount is one and Restart is eight.
 */
namespace Mivalix.Controllers
{
    public enum TriggerCode
    {
        Mount = 1,
        Fire,
        Reload,
        Jump,
        NextWeapon,
        PreviousWeapon,
        Pause,
        Restart
    }
}
