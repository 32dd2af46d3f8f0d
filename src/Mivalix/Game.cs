/*
 * Four game identifiers, STONE through CLASH, numbered zero to three.
 */
namespace Mivalix
{
    public enum Game
    {
        STONE,
        STEAM,
        SPACE,
        CLASH
    }
}
