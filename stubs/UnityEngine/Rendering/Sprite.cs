// Stand-in for UnityEngine.Sprite (Unity's engine is not available here): a named part of a
// texture; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
