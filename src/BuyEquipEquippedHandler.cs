/*
 * Drives the buy button on a store item plate, plus the Equip and Equipped parts that replace it
 * once an item is owned. Each Init overload binds one source: an inventory shop item, a real-money
 * currency pack, or owned weapon data. It picks the "Regular" or "Sale" child as BuyButton, stores
 * price and currency through property setters, and hooks the purchase delegate. Purchase and
 * equip-state callbacks then destroy the buy button and spawn parts on the parent plate through
 * ShowEquipEquipped. The setters only write to the UI once BuyButton exists, so ShowBuy re-applies
 * every stored value. OnDestroy removes the subscriptions that Init added.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor;

[System.Serializable]
public class BuyEquipEquippedHandler : MonoBehaviour
{
    /// <summary>
    /// Invoked by OnPurchase after every purchase of the bound inventory item; it stays null until
    /// a handler is added.
    /// </summary>
    private GUIUtils.ButtonDelegate _itemPurchaisedDelegate;

    /// <summary>
    /// Uses delegate combination, so adding the same handler twice makes it run twice per purchase,
    /// and each Remove call takes off one copy.
    /// </summary>
    public void AddItemPurchaisedDelegate(GUIUtils.ButtonDelegate deleg)
    {
        _itemPurchaisedDelegate += deleg;
    }

    public void RemoveItemPurchaisedDelegate(GUIUtils.ButtonDelegate deleg)
    {
        _itemPurchaisedDelegate -= deleg;
    }

    /// <summary>
    /// Assigned by Init or OnSaleEnded from the "Regular" or "Sale" child. It stays null for the
    /// weapon-data Init. After HideBuy destroys its object, Unity's overloaded null comparison
    /// makes the null checks below treat it as absent.
    /// </summary>
    public UIButton BuyButton {get; private set;}
    
    /// <summary>
    /// The setter writes the text at once only if BuyButton exists; otherwise the value is just
    /// stored until ShowBuy applies it.
    /// </summary>
    public string PriceText
    {
        get
        {
            return _priceText;
        }
        set
        {
            _priceText = value;
            ApplyPriceTextToBuyButton();
        }
    }

    /// <summary>
    /// Written to "OldPriceParent/Price" only while _isOnSale is true.
    /// </summary>
    public string OldPriceText
    {
        get
        {
            return _oldPriceText;
        }
        set
        {
            _oldPriceText = value;
            ApplyPriceTextToBuyButton();
        }
    }

    /// <summary>
    /// ApplyCurrencyToBuyButton recognises only "soft", "hard" and "axis"; any other value selects
    /// no icon.
    /// </summary>
    public string Currency
    {
        get
        {
            return _currency;
        }
        set
        {
            _currency = value;
            ApplyCurrencyToBuyButton();
        }
    }
    
    public string OldCurrency
    {
        get
        {
            // Falls back to Currency when unset or empty, so a sale in the same currency shows the
            // same icon on both prices.
            return string.IsNullOrEmpty(_oldCurrency) ? _currency : _oldCurrency;
        }
        set
        {
            _oldCurrency = value;
            ApplyCurrencyToBuyButton();
        }
    }
    
    /// <summary>
    /// The setter re-hooks an existing button at once; otherwise hooking waits for ShowBuy or the
    /// currency-pack Init.
    /// </summary>
    public GUIUtils.ButtonDelegate BuyButtonDelegate
    {
        get
        {
            return _buyButtonDelegate;
        }
        set
        {
            _buyButtonDelegate = value;
            if (BuyButton != null)
            {
                GUIUtils.HookButton(BuyButton, _buyButtonDelegate);
            }
        }
    }

    /// <summary>
    /// Order matters: the casts and delegate come first, then price values are stored, the button
    /// child is chosen, lottery items are reshaped, and finally either equip state or the buy UI is
    /// shown.
    /// </summary>
    public void Init(InventoryShopItem item, InventoryStoreFrontItemPlate parent = null)
    {
        _parent = parent;
        _inventoryShopItem = item;
        // A cast yields null when the item is not of that type; later branches and OnDestroy test
        // which casts are non-null.
        _weaponShopItem = _inventoryShopItem as WeaponShopItem;
        _turretShopItem = _inventoryShopItem as TurretShopItem;
        _armorShopItem = _inventoryShopItem as ArmorShopItem;
        _bundleShopItem = _inventoryShopItem as BundleShopItem;
        _quadzookaShopItem = _inventoryShopItem as QuadzookaShopItem;

        // Captures item. A bundle whose confirmation check is true is bought only after Yes in the
        // popup; every other item is bought at once. The PlayHaven click event is skipped while in
        // a mission.
        BuyButtonDelegate = ()=>
        {
            if (!Utils.IsInMission)
            {
                PlayHavenHelper.BuyStoreItemClicked(item);
            }
            if (_bundleShopItem != null && _bundleShopItem.ShouldShowConfirmPurchase())
            {
                string message = string.Format(Zenmetor.Localization.Strings.GetString("You are going to purchase the pack {0} and fully restore existing armor {1}. Are you sure?"),
                                               Zenmetor.Localization.Strings.GetString(_bundleShopItem.NameId),
                                               Zenmetor.Localization.Strings.GetString(_bundleShopItem.Armor.NameId));
                GUIUtils.ButtonDelegate callback = () => { _bundleShopItem.Purchase(); };
                PopupManager.CreateYesNoPopupWindow(Zenmetor.Localization.Strings.GetString("WARNING"), message, callback);
            }
            else
            {
                _inventoryShopItem.Purchase();
            }
        };
        
        // Soft takes precedence over axis. An item flagged as neither gets the hard colour.
        _priceTextColor = _inventoryShopItem.CurrencySoft ? 
                                         SoftCurrencyTextColor : _inventoryShopItem.CurrencyAxis
                                         ? AxisCurrencyTextColor : HardCurrencyTextColor;

        _isOnSale = _inventoryShopItem.IsOnSale();

        // On sale, the old price and old currency come from price and currency, and the new ones
        // from salePrice and saleCurrency. An empty saleCurrency keeps the item's own currency for
        // both.
        if (_isOnSale)
        {
            OldPriceText = Utils.GetMoneyString(_inventoryShopItem.price);
            OldCurrency = _inventoryShopItem.currency;
            PriceText = Utils.GetMoneyString(_inventoryShopItem.salePrice.Value);
            Currency = string.IsNullOrEmpty(_inventoryShopItem.saleCurrency) ? _inventoryShopItem.currency : _inventoryShopItem.saleCurrency;
        }
        else
        {
            PriceText = Utils.GetMoneyString(_inventoryShopItem.price);
            Currency = _inventoryShopItem.currency;
        }
        
        // Both children must exist in the prefab; a missing one makes FindChild return null and
        // the .gameObject access throw.
        GameObject regularBuyButtonObj = transform.FindChild("Regular").gameObject;
        GameObject saleBuyButtonObj = transform.FindChild("Sale").gameObject;
        
        // Adds a kinematic Rigidbody to each button object that lacks one, so physics does not
        // move it.
        if (regularBuyButtonObj.GetComponent<Rigidbody>() == null)
        {
            regularBuyButtonObj.AddComponent<Rigidbody>().isKinematic = true;
        }

        if (saleBuyButtonObj.GetComponent<Rigidbody>() == null)
        {
            saleBuyButtonObj.AddComponent<Rigidbody>().isKinematic = true;
        }

		// The unused child is only deactivated, not destroyed, so OnSaleEnded can later reactivate
		// "Regular".
		BuyButton = (_isOnSale ? saleBuyButtonObj : regularBuyButtonObj).GetComponent<UIButton>();
		(_isOnSale ? regularBuyButtonObj: saleBuyButtonObj).SetActive(false);
        
        // Both buttons are registered under the active button's parent name, so GetActiveElements
        // also returns the inactive one.
        _listControlledStrings.Add(new StringControlledElement(BuyButton.transform.parent.name, saleBuyButtonObj.GetComponent<UIButton>()));
        _listControlledStrings.Add(new StringControlledElement(BuyButton.transform.parent.name, regularBuyButtonObj.GetComponent<UIButton>()));


        // Removed again in OnDestroy.
        _inventoryShopItem.AddOnPurchaseDelegate(OnPurchase);

        // The else-if chain subscribes at most one typed item to equip-state changes.
        if (_weaponShopItem != null)
        {
            _weaponShopItem.AddEquipStateChangedDelegate(OnEquipStateChanged);
        }
        else if (_turretShopItem != null)
        {
            _turretShopItem.AddEquipStateChangedDelegate(OnEquipStateChanged);
        }
        else if (_armorShopItem != null)
        {
            _armorShopItem.AddEquipStateChangedDelegate(OnEquipStateChanged);
        }
        else if (_quadzookaShopItem != null)
        {
            _quadzookaShopItem.AddEquipStateChangedDelegate(OnEquipStateChanged);
        }

        // Lottery and lab-win items swap the price display for a label; their price parts are
        // destroyed below.
        if (item.isLotery || item.winOnLab)
        {
            LocalizationComponent loca = Utils.FindTransform(BuyButton.transform, "BuyLabel").GetComponent<LocalizationComponent>();

            if (item.isLotery)
            {
                // levelNumber is only a by-ref argument for GetState; its value is not read here.
                int levelNumber = 0;
                // Only a mystery box whose popup state is GETPRIZE shows "GET IT!"; every other
                // lottery item gets SetParticularString("LOTERY", "PLAY").
                if (!(item is MisteryBoxShopItem) ||
                    PopupMisteryBox.GetState(item.id, ref levelNumber) != MisteryBoxPopupState.GETPRIZE)
                {
                    loca.SetParticularString("LOTERY", "PLAY");
                }
                else
                {
                    loca.SetString("GET IT!");
                }
            }
            else
            {
                loca.SetString("WIN");
            }

            Transform priceBackground = Utils.FindTransform(BuyButton.transform, "BackgroundPrice");
            Transform priceParent = Utils.FindTransform(BuyButton.transform, "PriceParent");
            Transform oldPriceParent = Utils.FindTransform(BuyButton.transform, "OldPriceParent");

            if (priceParent != null)
            {
                if (item.isLotery)
                {
                    // Hard maps to HcImage, soft to ScImage, and anything else to AxImage; the
                    // initial value matches the hard branch.
                    string prefix = "HcImage";
                    if (_inventoryShopItem.CurrencyHard)
                    {
                        prefix = "HcImage";
                    }
                    else if (_inventoryShopItem.CurrencySoft)
                    {
                        prefix = "ScImage";
                    }
                    else
                    {
                        prefix = "AxImage";
                    }

                    PackedSprite icon = Utils.FindTransform(priceParent, prefix).GetComponent<PackedSprite>();
                    if (icon != null)
                    {
                        icon.transform.parent = BuyButton.transform;
                        // Moves the icon onto the button and to its left. For example, button
                        // width 100 and icon width 20 give x = -(50 + 20) = -70.
                        icon.transform.localPosition = Vector3.left*(BuyButton.width/2 + icon.width);
                        icon.name = "LoteryIcon";
                    }

                    if (priceBackground != null && icon != null)
                    {
                        // The background is reparented under the icon, pushed one unit along z and
                        // narrowed to 0.383 of its x scale.
                        priceBackground.parent = icon.transform;
                        priceBackground.transform.localPosition = Vector3.forward;
                        priceBackground.transform.localScale = new Vector3(0.383f, 1f, 1f);
                        priceBackground.name = "LoteryBackground";
                    }
                }
                else
                {
                    if (priceBackground != null)
                    {
                        Destroy(priceBackground.gameObject);
                    }
                }
                // The price parent is destroyed in both branches; the icon survives only because
                // it was reparented out of it above.
                Destroy(priceParent.gameObject);
            }

            if (oldPriceParent != null)
            {
                Destroy(oldPriceParent.gameObject);
            }
        }

        // Owned items lose the buy button and get equip state instead.
        if (item.IsPurchaised())
        {
            HideBuy();
            ShowEquipEquipped();
        }
        else
        {
            ShowBuy();
        }
    }

    /// <summary>
    /// Init for real-money currency packs. There is no sale or equip state here, and the "Sale"
    /// child is destroyed instead of hidden.
    /// </summary>
    public void Init(CurrencyShopItem item)
    {
        _currencyShopItem = item;

        // Sound and analytics run on every tap, before the network check, so they are recorded
        // even when only the no-network dialog follows.
        BuyButtonDelegate = ()=>
        {
          Singleton.SoundManager.PlaySound(SoundManager.SOUND_STORE_PURCHASE_COMPLETE);
          GameAnalytics.IAPBuyClicked(_currencyShopItem.GetPriceAsString(), (int) _currencyShopItem.amount,
                                      _currencyShopItem.Name,
                                      _currencyShopItem.currency);
          GameAnalyticsKontagent.IAP_BuyClicked(_currencyShopItem);
          // The "add_button_pressed" flag is reported once and then cleared.
          if (GameStatistic.GetValueBool("add_button_pressed"))
          {
              GameAnalyticsKontagent.AddCurrency(GameStatistic.GetValueString("add_button_pressed_on_window"), true);
              GameStatistic.SetValue("add_button_pressed", false);
          }


            if (!Utils.IsInMission)
            {
                PlayHavenHelper.BuyStoreItemClicked(item);
            }
            if (Utils.IsNetworkReachable())
            {
                // Only an item in the AvailableForPurchase state starts a purchase; in other
                // states a tap does nothing beyond the analytics.
                if (_currencyShopItem.state == IAPShopConfigItem.State.AvailableForPurchase)
                {
                    _currencyShopItem.Buy();
                    Singleton.ShopData.IAPLoading.CreateTransactionDialog(_currencyShopItem);
                }
            }
            else
            {
                Singleton.ShopData.IAPLoading.CreateNoNetworkDialog();
            }
        };

        // On first Init, BuyButton is still null here, so the text is only stored.
        PriceText = _currencyShopItem.GetPriceAsString();
        _isOnSale = false;
        GameObject regularBuyButtonObj = transform.FindChild("Regular").gameObject;
        GameObject saleBuyButtonObj = transform.FindChild("Sale").gameObject;

        BuyButton = regularBuyButtonObj.GetComponent<UIButton>();
        _listControlledStrings.Add(new StringControlledElement(regularBuyButtonObj.transform.parent.name, BuyButton));        
        Destroy(saleBuyButtonObj);
        
        // When the store supports the Currency capability, the price background and parent are
        // hidden and the button is hooked directly, skipping ShowBuy; the stored price is then
        // never written. Otherwise ShowBuy writes it.
        if (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.Currency))
        {
            BuyButton.transform.FindChild("BackgroundPrice").GetComponent<PackedSprite>().gameObject.SetActive(false);
            BuyButton.transform.FindChild("PriceParent").gameObject.SetActive(false);
            GUIUtils.HookButton(BuyButton, _buyButtonDelegate);
        }
        else
        {
            ShowBuy();
        }
    }

    /// <summary>
    /// Init for owned weapon data: both buy children are hidden, and only the equip parts appear.
    /// </summary>
    public void Init(PlayerWeaponData weapon, InventoryStoreFrontItemPlate parent)
    {
        _parent = parent;
        _weapon = weapon;
        // Removed again in OnDestroy.
        _weapon.OnEquipStateChanged += new GUIUtils.OnEquipStateChangedDelegate(OnEquipStateChanged);

        transform.FindChild("Regular").gameObject.SetActive(false);
        transform.FindChild("Sale").gameObject.SetActive(false);     

        ShowEquipEquipped();
    }

    /// <summary>
    /// Expects BuyButton to be set. Alignment reads which currency icon is active, so it must run
    /// after ApplyCurrencyToBuyButton.
    /// </summary>
    public void ShowBuy()
    {
        GUIUtils.HookButton(BuyButton, _buyButtonDelegate);
        
        ApplyPriceTextToBuyButton();
        ApplyCurrencyToBuyButton();
        AlignPriceAndCurrency();
    }

    /// <summary>
    /// Unparents before destroying because Unity's Destroy is deferred to the end of the frame;
    /// detaching removes the button from hierarchy lookups at once. BuyButton itself is not
    /// cleared.
    /// </summary>
    public void HideBuy()
    {
        if (BuyButton != null)
        {
            BuyButton.transform.parent = null;
            GameObject.Destroy(BuyButton.gameObject);
        }
    }

    private void ShowEquipEquipped()
    {
        // Does nothing without a parent plate or a bound weapon or inventory item; for example, it
        // is a no-op after the currency-pack Init.
        if ((_weapon == null && _inventoryShopItem == null) || _parent == null) return;

        bool isEquipped = _weapon != null ? _weapon.Equiped : _inventoryShopItem.IsEquipped();

        if (isEquipped)
        {
            // Uses Unity's implicit Object-to-bool conversion, so the Equipped part is spawned
            // only when the plate has no child named "Equipped".
            if (Utils.FindTransform(_parent.transform, "Equipped") == false)
            {
                if (_armorShopItem != null)
                {
                    // Armor uses the two-argument SpawnPart form, and its button lets the player
                    // unequip the current armor.
                    _equipped = _parent.SpawnPart("EquippedButton", "Equipped");
                }
                else
                {
                    _equipped = _parent.SpawnPart("Equipped");
                }
                if (_equipped != null && _armorShopItem != null)
                {
                    UIButton equippedButton = _equipped.GetComponentInChildren<UIButton>();
                    GUIUtils.HookButton(equippedButton, ()=>
                                        {
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_STORE_ITEM_EQUIPED);
                        Singleton.PlayerData.UnequipCurrentArmor();
                    });
                    _listControlledStrings.Add(new StringControlledElement("EquipButton", equippedButton));
                }
            }
        }
        else
        {
            // Weapon data counts as available unless its Id is 0; shop items ask
            // IsAvailableForEquipment.
            bool available = _weapon != null ? true : _inventoryShopItem.IsAvailableForEquipment();

            if (_weapon != null && _weapon.Id == 0)
            {
                available = false;
            }

            if (available)
            {
                // Assumes the spawned EquipButton part has a child named "Button" carrying a
                // UIButton.
                _equipButton = _parent.SpawnPart("EquipButton").FindChild("Button").GetComponent<UIButton>();

                GUIUtils.HookButton(_equipButton, ()=>
                                    {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_STORE_ITEM_EQUIPED);
                    (_inventoryShopItem ?? Singleton.WeaponManager.GetShopItemByWeaponId(_weapon.Id)).Equip();
                });
                _listControlledStrings.Add(new StringControlledElement("EquipButton", _equipButton));
            }
        }
    }

    /// <summary>
    /// Undoes every subscription made by Init so a destroyed component is not called back.
    /// </summary>
    private void OnDestroy()
    {
        if (_weapon != null)
        {
            _weapon.OnEquipStateChanged -= OnEquipStateChanged;
        }
        if (_inventoryShopItem != null)
        {
            _inventoryShopItem.RemoveOnPurchaseDelegate(OnPurchase);
            if (_weaponShopItem != null)
            {
                _weaponShopItem.RemoveEquipStateChangedDelegate(OnEquipStateChanged);
            }
            if (_turretShopItem != null)
            {
                _turretShopItem.RemoveEquipStateChangedDelegate(OnEquipStateChanged);
            }
            if (_armorShopItem != null)
            {
                _armorShopItem.RemoveEquipStateChangedDelegate(OnEquipStateChanged);
            }
            if (_quadzookaShopItem != null)
            {
                _quadzookaShopItem.RemoveEquipStateChangedDelegate(OnEquipStateChanged);
            }
        }
    }

    /// <summary>
    /// Assumes "PriceParent/Price" exists and, on sale, "OldPriceParent/Price"; both prices share
    /// the item's currency colour.
    /// </summary>
    private void ApplyPriceTextToBuyButton()
    {
        if (BuyButton != null)
        {
            SpriteText priceText = BuyButton.transform.FindChild("PriceParent/Price").GetComponent<SpriteText>();
            
            priceText.Text = PriceText;
            priceText.Color = _priceTextColor;

            if (_isOnSale)
            {
                SpriteText oldPriceText = BuyButton.transform.FindChild("OldPriceParent/Price").GetComponent<SpriteText>();
                
                oldPriceText.Text = OldPriceText;
                oldPriceText.Color = _priceTextColor;
            }
        }
    }

    private void ApplyCurrencyToBuyButton()
    {
        if (BuyButton != null)
        {
            // The out arguments store the selected icons in fields for AlignPriceAndCurrency.
            ApplyCurrencyToBuyButton(Currency, BuyButton.transform.FindChild("PriceParent"), out _activeCurrencyIcon);

            if (_isOnSale && !string.IsNullOrEmpty(OldCurrency))
            {
                ApplyCurrencyToBuyButton(OldCurrency, BuyButton.transform.FindChild("OldPriceParent"), out _oldActiveCurrencyIcon);
            }
        }
    }

    /// <summary>
    /// Acts only when all three icon paths exist under parent. It hides the two unchosen icons but
    /// does not activate the chosen one.
    /// </summary>
    private void ApplyCurrencyToBuyButton(string currency, Transform parent, out PackedSprite icon)
    {
        Transform scIcon = parent.FindChild("ScIcon/ScImage");
        Transform hcIcon = parent.FindChild("HcIcon/HcImage");
        Transform axIcon = parent.FindChild("AxIcon/AxImage");
        icon = null;
        if (scIcon != null &&
            hcIcon != null &&
            axIcon != null)
        {
            if (currency.Equals("soft"))
            {
                icon = scIcon.GetComponent<PackedSprite>();
                hcIcon.gameObject.SetActive(false);
                axIcon.gameObject.SetActive(false);
            }
            else if (currency.Equals("hard"))
            {
                icon = hcIcon.GetComponent<PackedSprite>();
                scIcon.gameObject.SetActive(false);
                axIcon.gameObject.SetActive(false);
            }
            else if (currency.Equals("axis"))
            {
                icon = axIcon.GetComponent<PackedSprite>();
                scIcon.gameObject.SetActive(false);
                hcIcon.gameObject.SetActive(false);
            }
            // In the first call the out argument is _activeCurrencyIcon itself, so an unrecognised
            // currency leaves it null and hides all three icons. In the old-price call this check
            // reads the main price's icon instead.
            if (_activeCurrencyIcon == null)
            {
                scIcon.gameObject.SetActive(false);
                hcIcon.gameObject.SetActive(false);
                axIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Aligns the main price, then the old price when on sale.
    /// </summary>
    private void AlignPriceAndCurrency()
    {
        if (BuyButton != null)
        {
            AlignPriceAndCurrency(BuyButton.transform.FindChild("PriceParent"),
                              _activeCurrencyIcon, null);

            if (_isOnSale)
            {
                AlignPriceAndCurrency(
                                  BuyButton.transform.FindChild("OldPriceParent"), _oldActiveCurrencyIcon, null);
            }
        }
    }

    /// <summary>
    /// Icons are searched under the whole button rather than parent, in the order hard, soft, then
    /// axis, so the shift comes from the first active icon found.
    /// </summary>
    private void AlignPriceAndCurrency(Transform parent, PackedSprite icon, PackedSprite crossing)
    {
        Transform priceBackgroundTransform = BuyButton.transform.FindChild("BackgroundPrice");

        PackedSprite priceBackground = priceBackgroundTransform != null ? 
                                       priceBackgroundTransform.GetComponent<PackedSprite>() : null;

        Transform hcIcon = Utils.FindTransform(BuyButton.transform, "HcImage");
        Transform scIcon = Utils.FindTransform(BuyButton.transform, "ScImage");
        Transform axIcon = Utils.FindTransform(BuyButton.transform, "AxImage");

        Transform priceTransform = parent.Find("Price");
        SpriteText priceText = priceTransform.GetComponent<SpriteText>();

        float shift = 0;

        if (hcIcon != null && hcIcon.gameObject.activeInHierarchy)
        {
            shift = hcIcon.GetComponent<PackedSprite>().width;
        }
        else if (scIcon != null && scIcon.gameObject.activeInHierarchy)
        {
            shift = scIcon.GetComponent<PackedSprite>().width;
        }
        else if (axIcon != null && axIcon.gameObject.activeInHierarchy)
        {
            shift = axIcon.GetComponent<PackedSprite>().width;
        }

        // With no active icon, the price is right-anchored near the background's edge. For
        // example, background width 60 gives x = 60/2 - 2 = 28.
        if (Mathf.Approximately(shift, 0))
        {
            priceText.SetAnchor(SpriteText.Anchor_Pos.Middle_Right);
            Vector3 pricePlace = priceTransform.localPosition;
            if (priceBackground != null)
            {
                pricePlace.x = priceBackground.width / 2 - 2;
            }
            priceTransform.localPosition = pricePlace;
        }

        if (priceBackground != null)
        {
            TextScale priceTextScaler = priceTransform.GetComponent<TextScale>();
            // The text is scaled to fit beside the icon. For example, background 60 and icon 16
            // give maxWidth 60 - 16 - 2 = 42.
            priceTextScaler.maxWidth = priceBackground.width - shift - 2;
            priceTextScaler.Scale();
        }        
    }

    /// <summary>
    /// Public fields so each can be set per prefab in the Inspector; all default to white.
    /// </summary>
    public Color HardCurrencyTextColor = Color.white;
    public Color SoftCurrencyTextColor = Color.white;
    public Color AxisCurrencyTextColor = Color.white;
    
    private Color _priceTextColor = Color.white;
    private string _priceText = string.Empty;
    private string _oldPriceText = string.Empty;
    private string _currency = string.Empty;
    private string _oldCurrency = string.Empty;
    private PlayerWeaponData _weapon;

    private InventoryShopItem _inventoryShopItem;
    private CurrencyShopItem _currencyShopItem;
    private WeaponShopItem _weaponShopItem;
    private TurretShopItem _turretShopItem;
    private ArmorShopItem _armorShopItem;
    private BundleShopItem _bundleShopItem;
    private QuadzookaShopItem _quadzookaShopItem;
    private InventoryStoreFrontItemPlate _parent;

    private UIButton _equipButton;
    private Transform _equipped;
    /// <summary>
    /// True only while the sale button is in use; OnSaleEnded clears it.
    /// </summary>
    private bool _isOnSale;
    private PackedSprite _activeCurrencyIcon;
    private PackedSprite _oldActiveCurrencyIcon;

    /// <summary>
    /// GetActiveElements returns this list itself, so callers also see entries added later by
    /// ShowEquipEquipped.
    /// </summary>
    private List<StringControlledElement> _listControlledStrings = new List<StringControlledElement>();
    
    private GUIUtils.ButtonDelegate _buyButtonDelegate;

    /// <summary>
    /// Notifies listeners first. The buy button then stays for the listed repeat-purchase types and
    /// is destroyed for everything else.
    /// </summary>
    private void OnPurchase(InventoryShopItem item)
    {
        if (_itemPurchaisedDelegate != null)
        {
            _itemPurchaisedDelegate();
        }
        if (!(_inventoryShopItem is BazookaShopItem) &&
            !(_inventoryShopItem is GrenadeShopItem) &&
            !(_inventoryShopItem is MedkitShopItem) &&
            !(_inventoryShopItem is DamageBoostShopItem) &&
            !(_inventoryShopItem is BundleShopItem) &&
            !(_inventoryShopItem is ReviveShopItem) &&
            !(_inventoryShopItem is AirStrikeShopItem) &&
            !(_inventoryShopItem is MisteryBoxShopItem))
        {
            HideBuy();
        }
        // Equip state is rebuilt when the item does not auto-equip, or when a weapon or quadzooka
        // is still unequipped. An auto-equipping item that is already equipped is left to
        // OnEquipStateChanged.
        if (!_inventoryShopItem.ShouldEquipOnPurchase() ||
            ((_weaponShopItem != null && !_weaponShopItem.IsEquipped()) ||
             (_quadzookaShopItem != null && !_quadzookaShopItem.IsEquipped())))
        {
            ShowEquipEquipped();
        }
    }

    /// <summary>
    /// Switches back to the regular button when a sale ends. The _isOnSale check makes repeat calls
    /// no-ops, and owned items only have the flag cleared.
    /// </summary>
    public void OnSaleEnded()
    {
        if (_isOnSale)
        {
            // Cleared before the setters and ShowBuy run, so they no longer touch OldPriceParent;
            // the stored old price and currency simply go unused.
            _isOnSale = false;
            if (_inventoryShopItem != null)
            {
                if (!_inventoryShopItem.IsPurchaised())
                {
                    // Destroys the sale button before reactivating the "Regular" child that Init
                    // deactivated.
                    HideBuy();
                    GameObject regularBuyButtonObj = transform.FindChild("Regular").gameObject;
                    regularBuyButtonObj.SetActive(true);
                    BuyButton = regularBuyButtonObj.GetComponent<UIButton>();

                    PriceText = Utils.GetMoneyString(_inventoryShopItem.price);
                    Currency = _inventoryShopItem.currency;
                    ShowBuy();
                    // Repeats Init's lottery and lab-win reshaping on the new regular button.
                    if (_inventoryShopItem.isLotery || _inventoryShopItem.winOnLab)
                    {
                        LocalizationComponent loca = Utils.FindTransform(BuyButton.transform, "BuyLabel").GetComponent<LocalizationComponent>();

                        if (_inventoryShopItem.isLotery)
                        {
                            int levelNumber = 0;
                            if (!(_inventoryShopItem is MisteryBoxShopItem) ||
                                PopupMisteryBox.GetState(_inventoryShopItem.id, ref levelNumber) != MisteryBoxPopupState.GETPRIZE)
                            {
                                loca.SetParticularString("LOTERY", "PLAY");
                            }
                            else
                            {
                                loca.SetString("GET IT!");
                            }
                        }
                        else
                        {
                            loca.SetString("WIN");
                        }

                        Transform priceBackground = Utils.FindTransform(BuyButton.transform, "BackgroundPrice");
                        Transform priceParent = Utils.FindTransform(BuyButton.transform, "PriceParent");
                        Transform oldPriceParent = Utils.FindTransform(BuyButton.transform, "OldPriceParent");

                        if (priceParent != null)
                        {
                            if (_inventoryShopItem.isLotery)
                            {
                                string prefix = "HcImage";
                                if (_inventoryShopItem.CurrencyHard)
                                {
                                    prefix = "HcImage";
                                }
                                else if (_inventoryShopItem.CurrencySoft)
                                {
                                    prefix = "ScImage";
                                }
                                else
                                {
                                    prefix = "AxImage";
                                }

                                PackedSprite icon = Utils.FindTransform(priceParent, prefix).GetComponent<PackedSprite>();
                                if (icon != null)
                                {
                                    icon.transform.parent = BuyButton.transform;
                                    icon.transform.localPosition = Vector3.left * (BuyButton.width / 2 + icon.width);
                                    icon.name = "LoteryIcon";
                                }

                                if (priceBackground != null && icon != null)
                                {
                                    priceBackground.parent = icon.transform;
                                    priceBackground.transform.localPosition = Vector3.forward;
                                    priceBackground.transform.localScale = new Vector3(0.383f, 1f, 1f);
                                    priceBackground.name = "LoteryBackground";
                                }
                            }
                            else
                            {
                                if (priceBackground != null)
                                {
                                    Destroy(priceBackground.gameObject);
                                }
                            }
                            Destroy(priceParent.gameObject);
                        }

                        if (oldPriceParent != null)
                        {
                            Destroy(oldPriceParent.gameObject);
                        }
                    }
                }
            }
        } 
    }

    /// <summary>
    /// Removes whichever part no longer matches the equip state, then rebuilds through
    /// ShowEquipEquipped. A quadzooka also loses its buy button once equipped.
    /// </summary>
    private void OnEquipStateChanged()
    {
        bool isEquipped = _weapon != null ? _weapon.Equiped : _inventoryShopItem.IsEquipped();

        if (isEquipped)
        {
            if (null != _equipButton)
            {
                RemoveTransform(_equipButton.transform);
            }
            if (_quadzookaShopItem != null)
            {
                HideBuy();
            }
        }
        else if (null != _equipped)
        {
            RemoveTransform(_equipped);
        }
        ShowEquipEquipped();
    }

    /// <summary>
    /// Unparents first so ShowEquipEquipped's "Equipped" name lookup cannot find a part still
    /// waiting for its deferred destroy. Returns false only for a null transform.
    /// </summary>
    private bool RemoveTransform(Transform trans)
    {
        if (trans == null)
        {
            return false;
        }

        trans.parent = null;
        GameObject.DestroyObject(trans.gameObject);
        return true;
    }

    public List<StringControlledElement> GetActiveElements()
    {
        return _listControlledStrings;
    }
}
