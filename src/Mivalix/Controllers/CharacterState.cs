/*
 * Fifteen character states from None at zero to Spawn at fourteen, covering movement, weapon
 * handling and death.
 */
namespace Mivalix.Controllers
{
    public enum CharacterState
    {
        None,
        Idle,
        Walk,
        Run,
        Climb,
        Swim,
        Jump,
        ControlDevice,
        Fall,
        Die,
        Reaction,
        Holster,
        Draw,
        Drawn,
        Spawn

    }
}
