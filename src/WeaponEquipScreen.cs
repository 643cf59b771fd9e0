/*
 * Runs the popup that picks one of five weapon slots for a new weapon and lets the player buy
 * locked slots. Init builds a five-entry shop list in which null means the slot is owned, selects
 * the first empty slot and sets up each slot row. It then passes the named buttons and
 * _mappingInfo to ControllerManager, and the result joins the popup's active mapping elements.
 * Slot buttons change _selectedWeaponSlot, a purchase nulls that slot's entry and refreshes its
 * row and the next, and the equip button writes the weapon to the selected slot and closes the
 * popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponEquipScreen : MonoBehaviour
{
    /// <summary>
    /// Slot rows by index. InitWeaponSlot and the check and lock helpers read indices 0 to 4, so
    /// five entries are needed.
    /// </summary>
    public List<Transform> WeaponSlotTransforms;

    private PopupWindow _mainPopup;
    private PlayerWeaponData _weaponForEquipment;
    /// <summary>
    /// Five entries in slot order: a null entry is an owned slot, and a non-null entry is the shop
    /// item that buys that slot.
    /// </summary>
    private List<WeaponSlotShopItem> _weaponSlotsAvailableForPurchase;
    private int _selectedWeaponSlot;

    private readonly Color CHECKED_TEXT_COLOR = Color.green;
    private readonly Color UNCHECKED_TEXT_COLOR = Color.white;

    private List<StringControlledElement> _listControlledeElements;

    /// <summary>
    /// A on EquipButton and X on any change button act on that element. Down and Up move between
    /// neighbouring change buttons without wrapping, because Up from ChangeButton1 and Down from
    /// ChangeButton5 have no entry. The change-button names match those built in InitWeaponSlot
    /// from the button name plus slotIndex + 1.
    /// </summary>
    private readonly List<ControllerManager.MappingInfo> _mappingInfo =
        new List<ControllerManager.MappingInfo>()
        {
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.A,
                ControlledActions.ActionState.Down,
                "EquipButton",
                "EquipButton"
            ),

            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.X,
                ControlledActions.ActionState.Down,
                "ChangeButton1",
                "ChangeButton1"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.X,
                ControlledActions.ActionState.Down,
                "ChangeButton2",
                "ChangeButton2"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.X,
                ControlledActions.ActionState.Down,
                "ChangeButton3",
                "ChangeButton3"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.X,
                ControlledActions.ActionState.Down,
                "ChangeButton4",
                "ChangeButton4"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.X,
                ControlledActions.ActionState.Down,
                "ChangeButton5",
                "ChangeButton5"
            ),

            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Down,
                ControlledActions.ActionState.Down,
                "ChangeButton1",
                "ChangeButton2"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Down,
                ControlledActions.ActionState.Down,
                "ChangeButton2",
                "ChangeButton3"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Down,
                ControlledActions.ActionState.Down,
                "ChangeButton3",
                "ChangeButton4"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Down,
                ControlledActions.ActionState.Down,
                "ChangeButton4",
                "ChangeButton5"
            ),

            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Up,
                ControlledActions.ActionState.Down,
                "ChangeButton5",
                "ChangeButton4"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Up,
                ControlledActions.ActionState.Down,
                "ChangeButton4",
                "ChangeButton3"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Up,
                ControlledActions.ActionState.Down,
                "ChangeButton3",
                "ChangeButton2"
            ),
            new ControllerManager.MappingInfo(
                ControlledActions.ActionType.Up,
                ControlledActions.ActionState.Down,
                "ChangeButton2",
                "ChangeButton1"
            ),

            new ControllerManager.ListMappingInfo(
                "equipList",
                new List<string>()
                {
                    "ChangeButton1",
                    "ChangeButton2",
                    "ChangeButton3",
                    "ChangeButton4",
                    "ChangeButton5"
                }
            )
        };

    public WeaponEquipScreen()
    {
        WeaponSlotTransforms = new List<Transform>(5);
        _weaponSlotsAvailableForPurchase = new List<WeaponSlotShopItem>();
        _listControlledeElements = new List<StringControlledElement>();
    }

    public void Init(PlayerWeaponData weapon)
    {
        // The popup's close delegate is OnClose, which removes the purchase subscriptions made
        // while the rows are built.
        _mainPopup = PopupManager.CreatePopupWindow(string.Empty, gameObject, false);
        _mainPopup.RemoveCurrency();
        _mainPopup.AddOnCloseDelegate(OnClose);

        _weaponForEquipment = weapon;

        // init new item
        var itemPlate = Utils.FindComponent<InventoryStoreFrontItemPlate>(
            transform,
            "NewItem"
        );
        itemPlate.Init(_weaponForEquipment, false, false);

        var equipButton = Utils.FindComponent<UIButton>(
            transform,
            "EquipButton"
        );
        GUIUtils.HookButton(equipButton, EquipButtonClick);
        _listControlledeElements.Add(new StringControlledElement(equipButton.name, equipButton));

        _weaponSlotsAvailableForPurchase = Singleton.MiscellaneousManager.FindWeaponSlotShopItems();
        if (_weaponSlotsAvailableForPurchase != null)
        {
            // Sorted by ascending price and padded at the front with nulls to five entries, so the
            // cheapest buyable slots follow the owned ones. Three items priced 100, 200 and 300
            // give [null, null, 100, 200, 300].
            _weaponSlotsAvailableForPurchase = _weaponSlotsAvailableForPurchase.OrderBy<WeaponSlotShopItem, int>(x => x.price)
                                                                               .ToList();

            var emptyCell = 5 - _weaponSlotsAvailableForPurchase.Count;
            _weaponSlotsAvailableForPurchase.InsertRange(0, Enumerable.Repeat(default(WeaponSlotShopItem), emptyCell));

            for (int i = 0; i < _weaponSlotsAvailableForPurchase.Count; i++)
            {
                // Items already bought are nulled as well: with the 100 item bought, [null, null,
                // 100, 200, 300] becomes [null, null, null, 200, 300].
                if (_weaponSlotsAvailableForPurchase[i] != null)
                {
                    if (_weaponSlotsAvailableForPurchase[i].IsPurchaised())
                    {
                        _weaponSlotsAvailableForPurchase[i] = null;
                    }
                }
            }
        }
        else
        {
            // Without shop items, all five slots count as owned.
            _weaponSlotsAvailableForPurchase.AddRange(Enumerable.Repeat(default(WeaponSlotShopItem), 5));
        }

        // The selection is set before the rows are built, because InitWeaponSlot draws the row
        // whose index equals it as checked.
        _selectedWeaponSlot = FindFirstFreeWeaponSlot();
        for (int i = 0; i < 5; i++)
        {
            InitWeaponSlot(i);
        }

        // Parsed only after every row has added its change button, so those buttons are in the
        // list when it is parsed.
        var controlledElements = ControllerManager.ParseListToControlledElements(
            _listControlledeElements,
            _mappingInfo
        );

        if (controlledElements != null && controlledElements.Count > 0)
        {
            _mainPopup.MappingActiveElements.AddRange(controlledElements);
        }
    }

    private void InitWeaponSlot(
        int slotIndex)
    {
        bool isWeaponSlotPurchased = _weaponSlotsAvailableForPurchase[slotIndex] == null;
        var slotNode = WeaponSlotTransforms[slotIndex];

        var weaponName = Utils.FindComponent<SpriteText>(
            slotNode,
            "Name",
            true
        );
        var playerWeapon = Singleton.PlayerData.GetWeapon(slotIndex);
        weaponName.Text = playerWeapon != null ? Zenmetor.Localization.Strings.GetString(playerWeapon.NameId) : Zenmetor.Localization.Strings.GetString("EMPTY");

        var textScale = weaponName.GetComponent<TextScale>();
        if (textScale != null)
        {
            textScale.Scale();
        }

        weaponName.gameObject.SetActive(isWeaponSlotPurchased);

        if (!isWeaponSlotPurchased)
        {
            // An unbought slot row is shown only when the slot before it is owned, so only the
            // next slot to buy appears, and an unbought slot 0 is never shown. Owned rows are not
            // toggled here.
            bool activeWeaponSlot = slotIndex > 0 && _weaponSlotsAvailableForPurchase[slotIndex - 1] == null;
            slotNode.gameObject.SetActive(activeWeaponSlot);
        }

        var changeWeaponButton = Utils.FindComponent<UIButton>(
            slotNode,
            "ChangeButton"
        );

        if (changeWeaponButton != null)
        {
            GUIUtils.HookButton(
                changeWeaponButton,
                () =>
                    {
                        // isWeaponSlotPurchased is captured when the hook is made, so a row hooked
                        // while locked ignores clicks until InitWeaponSlot runs for it again.
                        if (isWeaponSlotPurchased)
                        {
                            WeaponSlotChecked(_selectedWeaponSlot, false);
                            _selectedWeaponSlot = slotIndex;
                            WeaponSlotChecked(_selectedWeaponSlot, true);
                        }
                    }
            );
            // Registered as ChangeButton1 to ChangeButton5 for a button named ChangeButton, which
            // are the names that _mappingInfo uses.
            _listControlledeElements.Add(new StringControlledElement(string.Format("{0}{1}", changeWeaponButton.name, slotIndex + 1), changeWeaponButton));


            WeaponSlotChecked(slotIndex, slotIndex == _selectedWeaponSlot);

            WeaponSlotLocked(slotIndex, !isWeaponSlotPurchased);
        }

        var buyWeaponButton = Utils.FindComponent<BuyEquipEquippedHandler>(
            slotNode,
            "BuyButton"
        );

        if (buyWeaponButton != null)
        {
            if (isWeaponSlotPurchased)
            {
                buyWeaponButton.gameObject.SetActive(false);
            }
            else
            {
                buyWeaponButton.Init(_weaponSlotsAvailableForPurchase[slotIndex], null);
                // Subscribed so that a purchase refreshes this screen; OnClose removes the
                // delegate from entries that are still non-null.
                _weaponSlotsAvailableForPurchase[slotIndex].AddOnPurchaseDelegate(OnWeaponShopItemPurchase);
            }
        }
    }

    /// <summary>
    /// A checked slot shows its Checked child with green name text; an unchecked slot hides the
    /// child and uses white text.
    /// </summary>
    private void WeaponSlotChecked(
        int slotIndex,
        bool isChecked)
    {
        var checkedController = Utils.FindTransform(
            WeaponSlotTransforms[slotIndex],
            "Checked",
            true
        );
        checkedController.gameObject.SetActive(isChecked);

        var weaponName = Utils.FindComponent<SpriteText>(
            WeaponSlotTransforms[slotIndex],
            "Name",
            true
        );
        weaponName.Color = isChecked ? CHECKED_TEXT_COLOR : UNCHECKED_TEXT_COLOR;
    }

    /// <summary>
    /// Shows the Locked child for unbought slots and hides it for owned ones.
    /// </summary>
    private void WeaponSlotLocked(
        int slotIndex,
        bool isLocked)
    {
        var lockedController = Utils.FindTransform(
            WeaponSlotTransforms[slotIndex],
            "Locked",
            true
        );
        lockedController.gameObject.SetActive(isLocked);
    }

    private int FindFirstFreeWeaponSlot()
    {
        // Returns the first empty slot among the available ones, else the last available index.
        // With three slots and weapons in 0 and 1 it returns 2, with all three full it also
        // returns 2, and with no available slots it returns 0.
        int equipSlot = 0;

        for (int i = 0; i < Singleton.PlayerData.AvailableWeaponSlots; i++)
        {
            equipSlot = i;
            if (Singleton.PlayerData.GetWeapon(i) == null)
            {
                break;
            }
        }

        return equipSlot;
    }

    private void OnClose()
    {
        foreach (WeaponSlotShopItem weaponSlot in _weaponSlotsAvailableForPurchase)
        {
            if (weaponSlot != null)
            {
                weaponSlot.RemoveOnPurchaseDelegate(OnWeaponShopItemPurchase);
            }
        }
    }

    private void EquipButtonClick()
    {
        Singleton.PlayerData.SetWeapon(_weaponForEquipment, _selectedWeaponSlot);

        if (_mainPopup != null)
        {
            _mainPopup.Close();
        }
    }

    private void OnWeaponShopItemPurchase(InventoryShopItem item)
    {
        var weaponShopItem = item as WeaponSlotShopItem;

        // Finds the bought slot by shop item id among the non-null entries.
        int index = -1;
        for (int i = 0; i < _weaponSlotsAvailableForPurchase.Count; i++)
        {
            if (_weaponSlotsAvailableForPurchase[i] != null && _weaponSlotsAvailableForPurchase[i].id == weaponShopItem.id)
            {
                index = i;
                break;
            }
        }
        // Nulling the entry marks the slot as owned before the rows are rebuilt.
        _weaponSlotsAvailableForPurchase[index] = null;

        WeaponSlotChecked(_selectedWeaponSlot, false);

        // The bought slot becomes the selection, so InitWeaponSlot draws it checked and unlocked.
        // The next row is then rebuilt so that it appears now that its predecessor is owned;
        // buying slot 3 shows slot 4.
        _selectedWeaponSlot = index;

        InitWeaponSlot(index);

        if (index < _weaponSlotsAvailableForPurchase.Count - 1)
        {
            InitWeaponSlot(index + 1);
        }
    }
}
