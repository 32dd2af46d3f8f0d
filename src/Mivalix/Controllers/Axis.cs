/*
 * Axis selection: X only, Y only, or both X and Y.
 */
namespace Mivalix.Controllers
{
    public enum Axis
    {
        X,
        Y,
        X_AND_Y
    }
}
