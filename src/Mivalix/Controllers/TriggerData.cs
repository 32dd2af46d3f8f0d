/*
 * Key name and joystick button bound to one trigger entry.
 */
using System;

namespace Mivalix.Controllers
{
    [Serializable]
    public class TriggerData
    {
        public string keyCode;
        public int joyButton;
    }
}
