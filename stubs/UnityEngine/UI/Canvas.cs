// Stand-in for UnityEngine.Canvas (Unity's engine is not available here): a screen-space canvas
// covering the whole screen; nothing is laid out or drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }
    }
}
