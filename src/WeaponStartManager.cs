using UnityEngine;

/// <summary>
/// A weapon tile of the weapon selection. An unlocked tile stores its weapon for its slot when
/// clicked; a locked one asks for a reward video that unlocks it for this match.
/// </summary>
public class WeaponStartManager : MonoBehaviour
{
    public string weaponName;

    public WeaponSlot slot;

    public bool locked;

    public GameObject lockIcon;

    public LevelManager levelManager;

    protected void Start()
    {
        lockIcon.SetActive(locked);
    }

    public void OnClick()
    {
        if (locked)
        {
            levelManager.RequestRewardedWeapon(weaponName);
        }
        else
        {
            Select();
        }
    }

    public void Activate()
    {
        locked = false;
        lockIcon.SetActive(false);
    }

    public void Select()
    {
        switch (slot)
        {
            case WeaponSlot.Primary:
                levelManager.SelectPrimaryWeapon(weaponName);
                break;
            case WeaponSlot.Secondary:
                levelManager.SelectSecondaryWeapon(weaponName);
                break;
            case WeaponSlot.Melee:
                levelManager.SelectMeleeWeapon(weaponName);
                break;
        }
    }
}
