/*
 * Nine UI element kinds, Panel at zero through InputField at eight.
 */
namespace Mivalix
{
    public enum UIElementType
    {
        Panel,
        Button,
        Text,
        Image,
        RawImage,
        Slider,
        Scrollbar,
        Toggle,
        InputField
    }
}
