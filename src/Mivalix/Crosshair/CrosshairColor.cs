/*
 * Three crosshair colors: Blue zero, Red one, Green two.
 */
namespace Mivalix.Crosshair
{
    public enum CrosshairColor
    {
        Blue,
        Red,
        Green
    }
}
