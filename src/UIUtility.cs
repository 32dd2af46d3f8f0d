using UnityEngine;
using UnityEngine.UI;

public static class UIUtility
{
    /// <summary>
    /// A new Image showing the sprite, placed under the canvas.
    /// </summary>
    public static Image CreateImage(Sprite sprite, Canvas canvas)
    {
        GameObject go = new GameObject(sprite != null ? sprite.name : "Image", typeof(RectTransform));
        go.transform.SetParent(canvas.transform, false);
        Image image = go.AddComponent<Image>();
        image.sprite = sprite;
        return image;
    }
}
