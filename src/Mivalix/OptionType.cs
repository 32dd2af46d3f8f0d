/*
 * Settings control kinds: toggle, slider, or language dropdown.
 */
namespace Mivalix
{
    public enum OptionType
    {
        Toggle,
        Slider,
        LanguageDropdown
    }
}
