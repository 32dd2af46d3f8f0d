/*
 * Input sources: keyboard, touch screen, joystick, or Automatic.
 */
namespace Mivalix.Controllers {
    public enum InputMethod {
        Keyboard,
        TouchScreen,
        Joystick,
        Automatic
    }
}
