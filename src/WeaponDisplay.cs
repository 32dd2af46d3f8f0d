using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the name and icon of the player's current weapon on the HUD.
/// </summary>
public class WeaponDisplay : MonoBehaviour
{
    public Text weaponName;

    public Image weaponIcon;

    public void SetData(string name, Sprite icon)
    {
        weaponName.text = name;
        weaponIcon.sprite = icon;
    }
}
