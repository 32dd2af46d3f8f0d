// Stand-in for UnityEngine.TextMesh (Unity's engine is not available here): a 3D label's text
// and colour; nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        [SerializeField]
        string textValue = string.Empty;
        [SerializeField]
        Color colorValue = Color.white;

        public string text
        {
            get { return textValue; }
            set { textValue = value; }
        }

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
