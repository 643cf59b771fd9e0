/*
 * Shows a popup asking which of the player's two weapon slots a new weapon should replace. Init
 * fills the new-weapon plate and the prompt text with the current primary, current secondary and
 * new weapon names, hooks OK to close the popup, and builds the primary and secondary plates with
 * their change buttons. A change button writes the new weapon into its slot. Equip then rebuilds
 * both plates in reinit mode, which unhooks and hides both change buttons, so only one swap can be
 * made per popup.
 */
using UnityEngine;

public class WeaponEquipSelect : MonoBehaviour
{
    private PopupWindow _mainPopup;
    private PlayerWeaponData _weapon;


    public void Init(
        PlayerWeaponData weapon)
    {
        // The close button is removed, leaving OK as this screen's own way to close the popup.
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, true);

        _mainPopup.RemoveCloseButton();
        _weapon = weapon;

        var itemPlate = Utils.FindComponent<InventoryStoreFrontItemPlate>(
            transform,
            "NewItem"
        );
        itemPlate.Init(_weapon, false, false);

        var changeText = transform.FindChild("ChangeText");
        var localization = changeText.GetComponent<LocalizationComponent>();
        localization.SetStringFormat(
            localization.Id,
            Zenmetor.Localization.Strings.GetString(Singleton.PlayerData.PrimaryWeapon.NameId),
            Zenmetor.Localization.Strings.GetString(Singleton.PlayerData.SecondaryWeapon.NameId),
            Zenmetor.Localization.Strings.GetString(weapon.NameId)
        );
        var textScale = changeText.GetComponent<TextScale>();
        if (textScale != null)
        {
            textScale.Scale();
        }

        var okButton = Utils.FindComponent<UIButton>(
            transform,
            "OKButton"
        );
        GUIUtils.HookButton(
            okButton,
            () => _mainPopup.Close()
        );

        InitPlate(true);
        InitPlate(false);
    }

    private void InitPlate(
        bool isPrimary)
    {
        InitPlate(isPrimary, false);
    }

    private void InitPlate(
        bool isPrimary,
        bool reinit)
    {
        // The local variable named transform hides the component's own property, hence
        // base.transform for the lookup.
        var transform = Utils.FindTransform(
            base.transform,
            isPrimary ? "PrimaryItem" : "SecondaryItem"
        );
        // Read after any swap, so in reinit mode the changed slot's plate shows the new weapon.
        var weapon = isPrimary ? Singleton.PlayerData.PrimaryWeapon : Singleton.PlayerData.SecondaryWeapon;

        var changeButton = Utils.FindComponent<UIButton>(
            transform,
            "ChangeButton"
        );
        if (reinit)
        {
            if (changeButton != null)
            {
                GUIUtils.UnHookButton(changeButton);
                changeButton.gameObject.SetActive(false);
            }
        }
        else if (isPrimary)
        {
            GUIUtils.HookButton(changeButton, EquipToPrimary);
        }
        else
        {
            GUIUtils.HookButton(changeButton, EquipToSecondary);
        }

        var itemPlate = transform.GetComponent<InventoryStoreFrontItemPlate>();

        // Reinit clears the plate and adds a fresh BuyButtonOffset child under its Offsets node
        // before Init fills the plate again.
        if (reinit)
        {
            itemPlate.Cleanup();

            var go = new GameObject("BuyButtonOffset");
            go.transform.parent = Utils.FindTransform(itemPlate.transform, "Offsets");
        }

        itemPlate.Init(weapon, false, false);

        string localizedName = Zenmetor.Localization.Strings.GetString(weapon.NameId);
        var name = Utils.FindComponent<SpriteText>(
            transform,
            "ShopPlateName"
        );
        if (isPrimary)
        {
            name.Text = Zenmetor.Localization.Strings.GetStringFormat("PRIMARY SLOT NAME", localizedName);
        }
        else
        {
            name.Text = Zenmetor.Localization.Strings.GetStringFormat("SECONDARY SLOT NAME", localizedName);
        }

        TextScale textScale = name.GetComponent<TextScale>();
        if (textScale != null)
        {
            textScale.Scale();
        }

        var power = Utils.FindComponent<PowerHandler>(
            transform,
            "Power"
        );
        // Both plates compare against the new weapon's power, including a slot that now holds the
        // new weapon.
        power.CompareWith(_weapon.GUIPower);
    }

    private void EquipToPrimary()
    {
        Singleton.PlayerData.PrimaryWeapon = _weapon;
        Equip();
    }

    private void EquipToSecondary()
    {
        Singleton.PlayerData.SecondaryWeapon = _weapon;
        Equip();
    }

    private void Equip()
    {
        // Both plates are rebuilt, not just the changed one, so both change buttons are removed.
        InitPlate(true, true);
        InitPlate(false, true);
    }
}
