using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar of the HUD: a fill image and a text with the value, e.g. the player's health.
/// </summary>
public class DisplayBar : MonoBehaviour
{
    public Image fill;

    public Text text;

    public void SetValue(float value, float max)
    {
        fill.fillAmount = max > 0f ? value / max : 0f;
        text.text = Mathf.CeilToInt(value).ToString();
    }
}
