// Stand-in for UnityEngine.UI.Graphic, Text and Image (Unity's engine is not available here):
// plain state in serialized fields, so that Instantiate copies it; nothing is drawn.
namespace UnityEngine.UI
{
    /// <summary>
    /// Graphic keeps a colour and raycast flag, Text its string, Image a sprite and 0-to-1 fill;
    /// the colour, text and sprite setters only store, whereas Unity's also mark the graphic for
    /// redrawing.
    /// </summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        Color colorValue = Color.white;
        [SerializeField]
        bool raycastTargetValue = true;

        public virtual Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public virtual bool raycastTarget
        {
            get { return raycastTargetValue; }
            set { raycastTargetValue = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        string textValue = string.Empty;

        public virtual string text
        {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField]
        Sprite spriteValue;
        [SerializeField]
        float fillAmountValue = 1f;

        public Sprite sprite
        {
            get { return spriteValue; }
            set { spriteValue = value; }
        }

        public float fillAmount
        {
            get { return fillAmountValue; }
            set { fillAmountValue = Mathf.Clamp01(value); }
        }
    }
}
