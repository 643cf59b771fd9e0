/*
 * Builds one store plate for a shop item or a player weapon. An Init overload first sorts the item
 * into a PlateType and into typed views of the same object made with as-casts. InitParts then
 * loads part prefabs into the matching "<name>Offset" children of "Offsets" and sets each one up.
 * Every object it spawns goes into _spawnedObjects, and Cleanup destroys them. Buttons that other
 * code drives are gathered for GetActiveElements. Icons and badges can be deferred through
 * DelayedExecutionQueue. Start widens the layout when stretching was requested. A weapon shop item
 * also gets a purchase delegate that reruns InitUpgradeButton until OnDestroy removes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InventoryStoreFrontItemPlate : StoreFrontItem
{
    /// <summary>
    /// Only the ShopConfigItem Init overload sets this. The PlayerWeaponData overloads and
    /// DoubleInit leave it as it was, so a plate built from weapon data alone returns an empty id
    /// from GetItemId. The sale, new and delivery badges also receive this value.
    /// </summary>
    public ShopConfigItem Item { get; private set; }

    public string GetItemId()
    {
        return null != Item ? Item.id : string.Empty;
    }

    /// <summary>
    /// The parameterless path queues the icon, stretches for wide screens and lets the power text
    /// hide. The shorter overloads below pass false for canHidePowerText.
    /// </summary>
    public override void Init(ShopConfigItem item)
    {
        Init(item, true, true, true);
    }

    public void Init(ShopConfigItem item, bool shouldQueueIcon)
    {
        Init(item, shouldQueueIcon, true);
    }

    public void Init(ShopConfigItem item, bool shouldQueueIcon, bool shouldStretchForWide)
    {
        Init(item, shouldQueueIcon, shouldStretchForWide, false);
    }
    /// <summary>
    /// The typed fields must be set before InitParts runs, because every Init* part method decides
    /// what to spawn from which of these fields is non-null.
    /// </summary>
    public void Init(ShopConfigItem item, bool shouldQueueIcon, bool shouldStretchForWide, bool canHidePowerText)
    {
        _shouldStretchForWide = shouldStretchForWide;

        Item = item;
        // Both are as-casts of the same object. An item that is not an InventoryShopItem takes the
        // else branch and becomes a CURRENCY_ITEM plate, whether or not the currency cast
        // succeeded.
        _inventoryShopItem = item as InventoryShopItem;
        _currencyShopItem = item as CurrencyShopItem;

        if (null != _inventoryShopItem)
        {
            _plateType = PlateType.INVENTORY_ITEM;
            _weaponShopItem = _inventoryShopItem as WeaponShopItem;
            if (null != _weaponShopItem)
            {
                _weapon = _weaponShopItem.Weapon;
            }

            // The turret check runs after the weapon check, so if both casts succeed, the Turret
            // value ends up in _weapon.
            _turretShopItem = _inventoryShopItem as TurretShopItem;
            if (null != _turretShopItem)
            {
                _weapon = _turretShopItem.Turret;
            }

            _armorShopItem = _inventoryShopItem as ArmorShopItem;
            _quadzookaShopItem = _inventoryShopItem as QuadzookaShopItem;
            _consumableShopItem = _inventoryShopItem as ConsumableShopItem;
            _bundleShopItem = _inventoryShopItem as BundleShopItem;
            _misteryBoxShopItem = _inventoryShopItem as MisteryBoxShopItem;
            _weaponSlotShoptItem = _inventoryShopItem as WeaponSlotShopItem;
        }
        else
        {
            _plateType = PlateType.CURRENCY_ITEM;
        }
        // Runs after _plateType is chosen, because GetPrefabName, InitName and
        // InitBuyEquipEquipped all switch on it.
        InitParts(shouldQueueIcon, canHidePowerText);

        // After a purchase the delegate calls InitUpgradeButton again, so a weapon that has just
        // been bought can gain its upgrade button without a full re-init. OnDestroy removes the
        // delegate under the same condition.
        if (null != _weaponShopItem)
        {
            _inventoryShopItem.AddOnPurchaseDelegate(InitUpgradeButton);
        }
    }
    /// <summary>
    /// Builds a combined plate: the weapon item on the left half ("Offsets") and a currency reward
    /// on the "CurrencyReward" half. With no currency, the right half is destroyed and the plate is
    /// set up as a normal single plate through Init.
    /// </summary>
    public void DoubleInit(ShopConfigItem weapon, CurrencyShopItem currency, bool shouldQueueIcon, bool shouldStretchForWide)
    {
        Transform rightHalf = Utils.FindTransform(transform, "CurrencyReward");
        if (null != currency)
        {
            Transform shopCenter = Utils.FindTransform(rightHalf, "OffsetsC");

            Transform refTransformGoldText = Utils.FindTransform(rightHalf, "GoldText");
            Transform goldTextCenter = Utils.FindTransform(refTransformGoldText, "GoldTextCenter");
            Transform refTransformGoldC = Utils.FindTransform(shopCenter, "IconFullC");

            // Passing true pushes the icon's first child to a negative x scaled by the aspect
            // modifier, as SpawnIcon does for wide store icons.
            SpawnIcon(refTransformGoldC, currency.FullPrefab, true);

            SpriteText _goldText = Utils.FindComponent<SpriteText>(refTransformGoldText, "Text");
            PackedSprite _goldPicture = Utils.FindTransform(refTransformGoldText, "HcImage").GetComponent<PackedSprite>();

            _goldText.Text = Utils.GetMoneyString((int)currency.amount);
            // Lays the picture and the text out left to right from x = 0 with a 1-unit gap, then
            // moves their centre back by half the total so the pair is centred. For example, with
            // a picture 20 wide and text 40 wide, the picture sits at 10, the text at 20 + 1 + 20
            // = 41, the total is 61, and the centre moves left by 30.5.
            float totallWidth = 0;

            totallWidth += _goldPicture.width / 2;
            _goldPicture.transform.localPosition = Vector3.right * totallWidth;

            totallWidth += _goldPicture.width / 2;
            totallWidth += 1;

            totallWidth += _goldText.TotalWidth / 2;
            _goldText.transform.localPosition = Vector3.right * totallWidth;

            totallWidth += _goldText.TotalWidth / 2;
            goldTextCenter.localPosition -= Vector3.right * totallWidth / 2;

            Transform nameRight = Utils.FindTransform(transform, "ShopPlateName");
            // Currency only: the right-hand name moves to x = 0 but takes the y and z of the main
            // name, the main name is removed, and the icon centre and gold text are both
            // re-centred at x = 0.
            if (null == weapon)
            {
                Transform goldNameRight = Utils.FindTransform(rightHalf, "ShopPlateNameC");
                goldNameRight.parent.localPosition = new Vector3(0, nameRight.parent.localPosition.y, nameRight.parent.localPosition.z);

                Destroy(nameRight.gameObject);

                shopCenter.localPosition = Vector3.zero;
                refTransformGoldText.localPosition = new Vector3(0, refTransformGoldText.localPosition.y, refTransformGoldText.localPosition.z);
            }
            else
            {
                // Repeats the classification from Init. Unlike Init, this path does not set Item
                // or the weapon-slot field and does not register the purchase delegate.
                _shouldStretchForWide = shouldStretchForWide;

                _inventoryShopItem = weapon as InventoryShopItem;
                _currencyShopItem = weapon as CurrencyShopItem;

                if (null != _inventoryShopItem)
                {
                    _plateType = PlateType.INVENTORY_ITEM;
                    _weaponShopItem = _inventoryShopItem as WeaponShopItem;
                    if (null != _weaponShopItem)
                    {
                        _weapon = _weaponShopItem.Weapon;
                    }

                    _turretShopItem = _inventoryShopItem as TurretShopItem;
                    if (null != _turretShopItem)
                    {
                        _weapon = _turretShopItem.Turret;
                    }

                    _armorShopItem = _inventoryShopItem as ArmorShopItem;
                    _quadzookaShopItem = _inventoryShopItem as QuadzookaShopItem;
                    _consumableShopItem = _inventoryShopItem as ConsumableShopItem;
                    _bundleShopItem = _inventoryShopItem as BundleShopItem;
                    _misteryBoxShopItem = _inventoryShopItem as MisteryBoxShopItem;
                }
                else
                {
                    _plateType = PlateType.CURRENCY_ITEM;
                }

                // Always passes false for canHidePowerText on combined plates.
                InitParts(shouldQueueIcon, false);

                Transform leftHalf = Utils.FindTransform(transform, "Offsets");
                Transform refTransformGold = Utils.FindTransform(leftHalf, "IconFull");

                // The left icon moves left by two thirds of the right icon centre's x and both
                // halves shrink so they fit side by side. For example, a centre at x = 30 puts the
                // left icon at x = -20.
                refTransformGold.localPosition = Vector3.left * shopCenter.localPosition.x * 2 / 3;
                refTransformGold.localScale = Vector3.one * 0.7f;

                shopCenter.localScale = Vector3.one * 0.6f;
            }
        }
        else
        {
            // The reward half is removed before Init, so the single-plate parts do not overlap an
            // empty reward area.
            Destroy(rightHalf.gameObject);

            Init(weapon, shouldQueueIcon, shouldStretchForWide);
        }
    }

    /// <summary>
    /// Weapon-data overloads. The one-argument form passes canHidePowerText as true and the others
    /// pass false.
    /// </summary>
    public void Init(PlayerWeaponData weapon)
    {
        Init(weapon, true, true, true);
    }

    public void Init(PlayerWeaponData weapon, bool shouldQueueIcon)
    {
        Init(weapon, shouldQueueIcon, true, false);
    }

    public void Init(PlayerWeaponData weapon, bool shouldQueueIcon, bool shouldStretchForWide)
    {
        Init(weapon, shouldQueueIcon, shouldStretchForWide, false);
    }
    public void Init(PlayerWeaponData weapon, bool shouldQueueIcon, bool shouldStretchForWide, bool canHidePowerText)
    {
        _shouldStretchForWide = shouldStretchForWide;

        _weapon = weapon;
        // A WEAPON plate takes its name, prefabs and buy handler from _weapon instead of a shop
        // item.
        _plateType = PlateType.WEAPON;
        InitParts(shouldQueueIcon, canHidePowerText);
    }

    /// <summary>
    /// Destroys every tracked part, icon and badge and then empties both lists, so a later Init
    /// starts from a bare plate. It expects InitParts to have created _spawnedObjects already.
    /// </summary>
    public void Cleanup()
    {
        foreach (GameObject sObject in _spawnedObjects)
        {
            // Entries can already be gone, for example a loading stub that the queued icon
            // callback destroyed. Unity's null comparison skips these.
            if (sObject != null)
            {
                DestroyImmediate(sObject);
            }
        }

        _spawnedObjects.Clear();
        _listControlledElements.Clear();
    }

    /// <summary>
    /// Order matters. _offsetParent must be found before any SpawnPart call. InitStatsButton must
    /// run before InitName, which measures the spawned "StatsButton" for its width limit.
    /// InitProfit runs before InitProfitAxis. _listControlledElements fills in the order buy-button
    /// elements, upgrade button, then stats button.
    /// </summary>
    void InitParts(bool shouldQueueIcon, bool canHidePowerText)
    {
        if (null == _spawnedObjects)
        {
            _spawnedObjects = new List<GameObject>();
        }

        _offsetParent = Utils.FindTransform(transform, "Offsets");
        InitIcons(shouldQueueIcon);
        InitBadge(shouldQueueIcon);
        InitAmount();
        InitAmountPrize();
        InitBuyEquipEquipped();
        // Called with the same signature the purchase delegate uses.
        InitUpgradeButton(_inventoryShopItem);
        InitDurability();
        InitLock();
        InitParameters();
        InitPower(canHidePowerText);
        InitSaleBadge();
        InitProfit();
        InitProfitAxis();
        InitStatsButton();
        InitName();
        InitBaseDefenseMarker();
        InitNeedScoreText();
        InitInfoButton();
        InitDeliveryBadge();
    }

    /// <summary>
    /// Reads _shouldStretchForWide, so an Init call has to happen before Unity calls Start on this
    /// component.
    /// </summary>
    void Start()
    {
        if (_shouldStretchForWide)
        {
            Transform topPartTransform = Utils.FindTransform(transform, "ItemCenter");
            if (null != topPartTransform)
            {
                Vector3 topPosition = topPartTransform.localPosition;
                // Fallback width, twice the centre's offset, used only when none of the background
                // pieces below exist.
                float frameWidth = topPosition.x * 2;
                float topW = 0;

                // topW keeps the original width of the bottom-centre sprite, and the sprite is
                // widened by the aspect modifier.
                PackedSprite sprite = Utils.FindComponent<PackedSprite>(topPartTransform, "BackgroundBottomCenter");
                if (null != sprite)
                {
                    topW = sprite.width;
                    frameWidth = sprite.width * GUIUtils.GetAspectModifier();
                    sprite.SetSize(frameWidth, sprite.height);
                }

                //bg
                CompositeFrame backgroundButton = Utils.FindComponent<CompositeFrame>(topPartTransform, "BackgroundBorders");
                if (null != backgroundButton)
                {
                    // D is the part of the border frame beyond the bottom-centre sprite. Only the
                    // inner width scales, so the borders keep their size. For example, a border
                    // 120 wide, topW 100 and a modifier of 1.2 give 100 * 1.2 + 20 = 140.
                    float D = backgroundButton.width - topW;
                    frameWidth = topW * GUIUtils.GetAspectModifier() + D;
                    backgroundButton.SetWidth(frameWidth);
                }


                PackedSprite backgroundMiddle = Utils.FindComponent<PackedSprite>(topPartTransform, "BackgroundBottom");
                if (null != backgroundMiddle)
                {

                    // When a border frame exists, the middle strip copies its new width so the two
                    // line up exactly.
                    frameWidth = backgroundMiddle.width * GUIUtils.GetAspectModifier();
                    if (null != backgroundButton)
                    {
                        frameWidth = backgroundButton.width;
                    }
                    backgroundMiddle.SetSize(frameWidth, backgroundMiddle.height);
                }

                CompositeFrame backgroundInner = Utils.FindComponent<CompositeFrame>(topPartTransform, "BackgroundName");
                if (null != backgroundInner)
                {
                    frameWidth = backgroundInner.width * GUIUtils.GetAspectModifier();
                    backgroundInner.SetWidth(frameWidth);
                }

                // frameWidth ends as the last width computed here, from "Background" or else from
                // the "Borders" sprites, and that value decides the centre below.
                CompositeFrame background = Utils.FindComponent<CompositeFrame>(topPartTransform, "Background");
                if (null != background)
                {
                    frameWidth = background.width * GUIUtils.GetAspectModifier();
                    background.SetWidth(frameWidth);
                }
                else
                {
                    Transform bordersTransform = Utils.FindTransform(transform, "Borders");
                    if (null != bordersTransform)
                    {
                        PackedSprite leftBorder = Utils.FindComponent<PackedSprite>(bordersTransform, "Top");
                        PackedSprite rightBorder = Utils.FindComponent<PackedSprite>(bordersTransform, "Bottom");

                        frameWidth = leftBorder.width * GUIUtils.GetAspectModifier();
                        leftBorder.SetSize(frameWidth, leftBorder.height);
                        rightBorder.SetSize(frameWidth, rightBorder.height);
                    }
                }

                // Putting the centre at half the final width keeps the frame's left edge at x = 0.
                // A width of 140 puts the centre at x = 70.
                topPosition.x = frameWidth / 2;
                topPartTransform.localPosition = topPosition;
            }

            // The name and every child of "Offsets" have their x multiplied by the same modifier,
            // so parts spread out in proportion to the widened frame.
            Transform nameTransform = Utils.FindTransform(transform, "Name");
            Vector3 namePosition = nameTransform.transform.localPosition;
            namePosition.x *= GUIUtils.GetAspectModifier();
            nameTransform.transform.localPosition = namePosition;

            for (int i = 0; i < _offsetParent.GetChildCount(); ++i)
            {
                Transform offset = _offsetParent.GetChild(i);
                Vector3 pos = offset.transform.localPosition;
                pos.x *= GUIUtils.GetAspectModifier();
                offset.transform.localPosition = pos;
            }
        }
    }

    /// <summary>
    /// Fills "ShopPlateName" by plate type. Weapon data goes through localization by NameId, while
    /// shop items supply an already localized name.
    /// </summary>
    void InitName()
    {
        SpriteText nameSprite = Utils.FindComponent<SpriteText>(transform, "ShopPlateName");
        if (null != nameSprite)
        {
            string strName = string.Empty;
            switch (_plateType)
            {
                case PlateType.INVENTORY_ITEM:
                    strName = _inventoryShopItem.LocalizatedName;
                    break;

                case PlateType.CURRENCY_ITEM:
                    strName = _currencyShopItem.LocalizatedName;
                    break;

                case PlateType.WEAPON:
                    strName = Zenmetor.Localization.Strings.GetString(_weapon.NameId);
                    break;
            }

            nameSprite.Text = strName;
            // A TextScale is added when the prefab has none, so the fitting below always runs.
            TextScale scale = nameSprite.GetComponent<TextScale>();
            if (null == scale)
            {
                scale = nameSprite.gameObject.AddComponent<TextScale>();
            }

            // The name may grow only up to the next element. With a stats button, that is the gap
            // from the name's parent to the button's left edge: an offset at 200, a button 60 wide
            // and a parent at 40 give 100. Without one, it is half the name background's width
            // minus the parent's x. The height limit is the character size plus 2.
            Vector3 sparentp = nameSprite.transform.parent.localPosition;
            Vector3 statsp = Vector3.zero;
            float max = 0.0f;
            float maxh = nameSprite.characterSize + 2;
            Transform statsButton = Utils.FindTransform(transform, "StatsButton");
            if (null != statsButton)
            {
                UIButton button = statsButton.GetComponentInChildren<UIButton>();
                statsp = (Utils.FindTransform(transform, "StatsButtonOffset")).localPosition;
                max = statsp.x - button.width - sparentp.x;
                _listControlledElements.Add(new StringControlledElement(statsButton.name, button));
            }
            else
            {
                CompositeFrame background = Utils.FindComponent<CompositeFrame>(transform, "BackgroundName");
                max = (background.width) / 2.0f - sparentp.x;
            }
            scale.maxWidth = max;
            scale.maxHeight = maxh;
            scale.Scale();
        }
    }

    /// <summary>
    /// Maps the icon anchor kind and plate type to a prefab name. Currency items use FullPrefab for
    /// the STORE kind too, and a case that matches nothing returns an empty string.
    /// </summary>
    string GetPrefabName(IconPrefab prefab)
    {
        switch (prefab)
        {
            case IconPrefab.STORE:
                switch (_plateType)
                {
                    case PlateType.INVENTORY_ITEM:
                        return _inventoryShopItem.StorePrefab;

                    case PlateType.CURRENCY_ITEM:
                        return _currencyShopItem.FullPrefab;

                    case PlateType.WEAPON:
                        return _weapon.StorePrefab;
                }
                break;

            case IconPrefab.FULL:
                switch (_plateType)
                {
                    case PlateType.INVENTORY_ITEM:
                        return _inventoryShopItem.FullPrefab;

                    case PlateType.CURRENCY_ITEM:
                        return _currencyShopItem.FullPrefab;

                    case PlateType.WEAPON:
                        return _weapon.FullPrefab;
                }
                break;

            case IconPrefab.REDUCED:
                switch (_plateType)
                {
                    case PlateType.INVENTORY_ITEM:
                        return _inventoryShopItem.ReducedPrefab;

                    case PlateType.CURRENCY_ITEM:
                        return _currencyShopItem.ReducedPrefab;

                    case PlateType.WEAPON:
                        return _weapon.ReducedPrefab;
                }
                break;
        }

        return string.Empty;
    }

    void InitIcons(bool shouldQueueIcon)
    {
        // Uses the first anchor the plate layout has, in the order IconStore, IconFull,
        // IconReduced. The choice decides which prefab GetPrefabName returns.
        IconPrefab iconPrefab = IconPrefab.STORE;
        Transform parentTransform = Utils.FindTransform(transform, "IconStore");
        if (null == parentTransform)
        {
            iconPrefab = IconPrefab.FULL;
            parentTransform = Utils.FindTransform(transform, "IconFull");
            if (null == parentTransform)
            {
                iconPrefab = IconPrefab.REDUCED;
                parentTransform = Utils.FindTransform(transform, "IconReduced");
            }
        }

        bool shouldShowFullInStore = false;
        if (IconPrefab.STORE == iconPrefab)
        {
            // Wide store icons apply only to stretched plates at an aspect of at least 1.55. 16:9
            // (about 1.78) qualifies and 4:3 (about 1.33) does not.
            shouldShowFullInStore = _shouldStretchForWide && GUIUtils.GetAspect() >= 1.55f;
            if (shouldShowFullInStore)
            {
                iconPrefab = IconPrefab.STORE;
            }
        }

        string prefabToSpawnName = GetPrefabName(iconPrefab);

        // Deferred path: a loading stub is shown at once and a queued delegate later swaps it for
        // the real icon. This spreads the cost of loading icons when many plates are built
        // together.
        if (shouldQueueIcon)
        {
            GameObject loadingIcon = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/InventoryItemLoading.prefab");
            Utils.SetLayerToRenderers(loadingIcon, Const.GUILayer);

            loadingIcon.transform.parent = parentTransform;
            loadingIcon.transform.localPosition = Vector3.zero;

            if (null != _spawnedObjects)
            {
                _spawnedObjects.Add(loadingIcon);
            }

            // Locals captured for the closure. Cleanup or destroying the plate turns them into
            // Unity-null, and the delegate then returns false without spawning anything.
            Transform spawnParent = parentTransform;
            GameObject stub = loadingIcon.gameObject;

            DelayedExecutionQueue.Queue(delegate()
            {
                if (null == spawnParent || null == stub)
                {
                    return false;
                }

                Destroy(stub);
                SpawnIcon(spawnParent, prefabToSpawnName, shouldShowFullInStore);
                return true;
            });
        }
        else
        {
            SpawnIcon(parentTransform, prefabToSpawnName, shouldShowFullInStore);
        }
    }

    /// <summary>
    /// Every icon is tracked for Cleanup and its scale is reset to one. For wide store icons, the
    /// model's x becomes negative whatever its sign and is scaled by the aspect modifier. For
    /// example, x = 10 or x = -10 with a modifier of 1.2 both become -12.
    /// </summary>
    void SpawnIcon(Transform parent, string prefabToSpawnName, bool shouldShowFullInStore)
    {
        GameObject icon = GUIUtils.SpawnPrefab(parent, prefabToSpawnName);

        if (null != _spawnedObjects)
        {
            _spawnedObjects.Add(icon);
        }
        icon.transform.localScale = Vector3.one;

        if (shouldShowFullInStore)
        {
            Transform model = icon.transform.GetChild(0);
            Vector3 modelPosition = model.localPosition;
            modelPosition.x = -1.0f * Mathf.Abs(modelPosition.x) * GUIUtils.GetAspectModifier();
            model.localPosition = modelPosition;
        }
    }

    /// <summary>
    /// The marker handler gets the inventory item when there is one and otherwise the currency
    /// item.
    /// </summary>
    void InitBaseDefenseMarker()
    {
        Transform baseDefenseMarkerTransform = SpawnPart("BaseDefenseMarker");

        if (null != baseDefenseMarkerTransform)
        {
            BaseDefenseMarkerHandler baseDefenseMarkerHandler = baseDefenseMarkerTransform.GetComponent<BaseDefenseMarkerHandler>();

            if (null != _inventoryShopItem)
            {
                baseDefenseMarkerHandler.Init(_inventoryShopItem);
            }
            else
            {
                baseDefenseMarkerHandler.Init(_currencyShopItem);
            }
        }
    }

	/// <summary>
	/// Shows the item's need-score text when the layout has a "ScoreTextOffset". The inventory item
	/// is preferred over the currency item.
	/// </summary>
	void InitNeedScoreText() {
		Transform scoreText = SpawnPart("ScoreText");
		if (null != scoreText) {
			SpriteText text = scoreText.GetComponent<SpriteText>();
			if (null != _inventoryShopItem) {
				text.Text = _inventoryShopItem.needScoreText;
			} else {
				text.Text = _currencyShopItem.needScoreText;
			}
			text.transform.localScale = Vector3.one;
		}
	}

    void InitAmount()
    {
        // PopupMisteryBox.GetState fills x2 through ref. It stays 0 for plates without an
        // inventory item.
        int x2 = 0;
        if (_inventoryShopItem != null)
            PopupMisteryBox.GetState(_inventoryShopItem.id, ref x2);

        // Consumables show their amount unless they are also armor or quadzooka items. A mystery
        // box shows it only when x2 is above 0.
        bool needToShow = null != _consumableShopItem && null == _armorShopItem && null == _quadzookaShopItem && (null == _misteryBoxShopItem || null != _misteryBoxShopItem && x2>0);

        if (needToShow)
        {
            Transform amountTransform = SpawnPart("Amount");
            if (null != amountTransform)
            {
                AmountHandler amountHandler = amountTransform.GetComponent<AmountHandler>();
                amountHandler.Init(_consumableShopItem);


            }
        }
    }

    /// <summary>
    /// The count comes from the currency amount, cast to int, or else from the consumable count. A
    /// count of 1 or less leaves the label empty, and 5 shows as "x5".
    /// </summary>
    void InitAmountPrize()
    {
        Transform countPriceTransform = SpawnPart("AmountPrize");

        if (null != countPriceTransform)
        {
            int count = 0;

            if (null != _currencyShopItem)
            {
                count = (int)_currencyShopItem.amount;
            }
            else
                if (null != _consumableShopItem)
                {
                    count = _consumableShopItem.count;
                }
            SpriteText text=countPriceTransform.GetComponent<SpriteText>();

            if (count>1) text.Text="x"+count;
            else text.Text = string.Empty;

        }
    }

    /// <summary>
    /// Weapons that are both bought and upgradeable get the normal button, so the "SpecialButton"
    /// child is removed. Upgradeable armor that has been bought gets the special button, so
    /// "Button" is removed. Only the weapon path checks whether the bureau group is unlocked, and
    /// it shows an information popup instead of opening the upgrade screen when it is not.
    /// </summary>
    void InitUpgradeButton(InventoryShopItem item)
    {
        // A turret also fills _weapon, but the button needs _weaponShopItem, so turrets never pass
        // the weapon branch.
        bool isPurchased = null != _weapon ? _weapon.Purchased : false;
        bool isUpgradeable = null != _weaponShopItem && _weaponShopItem.IsUpgradeable;
       
        if (isPurchased && isUpgradeable)
        {
            Transform upgradeTransform = SpawnPart("UpgradeButton");
            if (null != upgradeTransform)
            {

                Transform upgradeprice = upgradeTransform.FindChild("SpecialButton");
                if (upgradeprice!=null)
                    Destroy(upgradeprice.gameObject);

                UIButton button = upgradeTransform.GetComponentInChildren<UIButton>();
                if (null != button)
                {
                    StoreScreen storeScreen = MapFlowScript.StoreScreen;
                    if (null != storeScreen)
                    {
                        if (Singleton.ShopData.IsBureauGroupUnlocked())
                        {
                            // On press, the store screen switches to UpgradeScreen and
                            // AdjustUpgradeWeaponScreen receives the new screen object.
                            GUIUtils.HookScreenSwitchButton<StoreScreen, UpgradeScreen>(button, null, AdjustUpgradeWeaponScreen, storeScreen.BackwarderGenerator);
                        }
                        else
                        {
                            GUIUtils.HookButton(button,
                                delegate()
                                    {
                                        PopupManager.CreateOKPopupWindow(string.Empty,
                                            Zenmetor.Localization.Strings.GetString("Our weapons department is working on ways to unlock the full potential of this weapon. Check back soon for upgrades."),
                                            null, false);
                                    });
                        }
                    }

                    // This check sits outside the store-screen check, so the sale badge still
                    // appears when no store screen is active.
                    if (Singleton.WeaponManager.UpgradeIsOnSaleForWeaponID(_weapon.Id))
                    {
                        InitUpgradeSaleBadge(_weaponShopItem, button.transform);
                    }
					_listControlledElements.Add(new StringControlledElement(button.name, button));
                }
                else
                {
                    Destroy(upgradeTransform.gameObject);
                }
            }
        }
        else
            if (null != _armorShopItem && _armorShopItem.Purchased && _armorShopItem.IsUpgradeable)
            {
                Transform upgradeTransform = SpawnPart("UpgradeButton");
                if (null != upgradeTransform)
                {
                    Transform normalButton = upgradeTransform.FindChild("Button");
                    if (normalButton!=null)
                        Destroy(normalButton.gameObject);

                    UIButton button = upgradeTransform.FindChild("SpecialButton").GetComponentInChildren<UIButton>();
                    if (null != button)
                    {
                        StoreScreen storeScreen = MapFlowScript.StoreScreen;
                        if (null != storeScreen)
                        {
                            GUIUtils.HookScreenSwitchButton<StoreScreen, UpgradeScreen>(button, null, AdjustUpgradeWeaponScreen, storeScreen.BackwarderGenerator);
                        }

                        // For armor, the upgrade-sale badge is also held back while the item is
                        // marked as new.
                        if (Singleton.ArmorManager.UpgradeIsOnSaleForArmorID(_armorShopItem.Armor.Id) && !_inventoryShopItem.IsNewItem())
                        {
                            InitUpgradeSaleBadge(_armorShopItem, button.transform);
                        }

                        _listControlledElements.Add(new StringControlledElement(button.name, button));
                    }
                    else
                    {
                        Destroy(upgradeTransform.gameObject);
                    }
                }
            }
    }

    /// <summary>
    /// Adds two markers for an upgrade sale. One is the plate's "SaleBadge" part, when the layout
    /// has a slot for it. The other is a half-scale button badge under the button's "BadgeOffset",
    /// whose handler is given a list holding only this item.
    /// </summary>
    void InitUpgradeSaleBadge(ShopConfigItem item, Transform parentTransform)
    {
        if (null != item)
        {
            List<ShopConfigItem> list = new List<ShopConfigItem>();
            Transform saleBadge = SpawnPart("SaleBadge");
            if (null != saleBadge)
            {
                SaleBadgeHandler badgeHandler = saleBadge.GetComponent<SaleBadgeHandler>();
                badgeHandler.Init(item);
            }

            Transform badgePartTransform = Utils.FindTransform(parentTransform, "BadgeOffset");
            if (null != badgePartTransform)
            {
                GameObject badge = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/SaleBadgeButtonNormal.prefab");
                Utils.SetLayerToRenderers(badge, Const.GUILayer);

                SaleBadgeButtonHandler badgeHandler = badge.GetComponentInChildren<SaleBadgeButtonHandler>();
                if (null != badgeHandler)
                {
                    list.Add(item);
                    badgeHandler.Init(list);
                }

                if (null != _spawnedObjects)
                {
                    _spawnedObjects.Add(badge);
                }

                badge.transform.parent = badgePartTransform;
                badge.transform.localPosition = Vector3.zero;
                badge.transform.localScale = Vector3.one * 0.5f;
            }
        }
    }

    /// <summary>
    /// Callback for the screen switch. It plays the proceed sound and starts the view change as a
    /// coroutine on this plate, so destroying the plate stops it. It then sets up the screen with
    /// the weapon item, or the armor item when there is no weapon item, and points every
    /// EZScreenPlacement in it at the UI camera.
    /// </summary>
    public void AdjustUpgradeWeaponScreen(GameObject upgradeScreen)
    {
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_PROCEED_BUTTON_CLICK);
        MapFlowScript mapFlow = MapFlowScript.MapFlow;
        StartCoroutine(mapFlow.GoToView(MapFlowScript.TypeView.Upgrade));

        UpgradeScreen screen = upgradeScreen.GetComponent<UpgradeScreen>();
        if (null != _weaponShopItem)
        {
            screen.Init(_weaponShopItem);
        }
        else if (null != _armorShopItem)
        {
            screen.Init(_armorShopItem);
        }

        foreach (EZScreenPlacement obj in screen.GetComponentsInChildren<EZScreenPlacement>())
        {
            obj.RenderCamera = Singleton.UI.UICamera;
        }
    }

    void InitBuyEquipEquipped()
    {
        // Armor that has already been bought gets no buy button. Every other plate gets one when
        // the layout has a "BuyButtonOffset".
        if (null == _armorShopItem || !_armorShopItem.Purchased)
        {
            Transform buyEquipTransform = SpawnPart("BuyButton");
            if (null != buyEquipTransform)
            {
                _buyEquipEquippedHandler = buyEquipTransform.GetComponent<BuyEquipEquippedHandler>();
                switch (_plateType)
                {
                    case PlateType.INVENTORY_ITEM:
                        // Inventory and weapon plates pass this plate to the handler. Currency
                        // plates pass only the item.
                        _buyEquipEquippedHandler.Init(_inventoryShopItem, this);
                        break;

                    case PlateType.CURRENCY_ITEM:
                        _buyEquipEquippedHandler.Init(_currencyShopItem);
                        break;

                    case PlateType.WEAPON:
                        _buyEquipEquippedHandler.Init(_weapon, this);
                        break;
                }

				// The handler's own buttons join this plate's controlled elements.
				_listControlledElements.AddRange(_buyEquipEquippedHandler.GetActiveElements());
            }
        }
    }

    void InitDurability()
    {
        // Armor plates only. The handler receives the inventory-item view of the same armor
        // object.
        if (null != _armorShopItem)
        {
            Transform durabilityTransform = SpawnPart("Durability");
            if (null != durabilityTransform)
            {
                DurabilityHandler durabilityHandler = durabilityTransform.GetComponent<DurabilityHandler>();
                durabilityHandler.Init(_inventoryShopItem);
            }
        }
    }

    void InitLock()
    {
		// The level lock comes first and only applies to items not yet bought. The breakthrough
		// lock is checked only when the level lock does not apply, and it ignores whether the item
		// was bought.
		if (null != _inventoryShopItem && !_inventoryShopItem.IsLevelFit && !_inventoryShopItem.IsPurchaised()) {
            Transform lockTransform = SpawnPart("LevelLock");
            if (null != lockTransform) {
                LevelLockHandler lockHandler = lockTransform.GetComponent<LevelLockHandler>();
                lockHandler.Init(_inventoryShopItem, _shouldStretchForWide);
            }
		} else if (null != _inventoryShopItem && !_inventoryShopItem.IsBreakthroughFit) {
			Transform breakthroughLockTransform = SpawnPart("BreakthroughLock");
			if (null != breakthroughLockTransform) {
				BreakthroughLockHandle lockHandler = breakthroughLockTransform.GetComponent<BreakthroughLockHandle>();
				lockHandler.Init(_inventoryShopItem, _shouldStretchForWide);
			}
		}
    }

    void InitParameters()
    {
        // Parameters and power only exist when _weapon is set, which happens on weapon, turret and
        // weapon-data plates.
        if (null != _weapon)
        {
            Transform parametersTransform = SpawnPart("Parameters");
            if (null != parametersTransform)
            {
                ParametersHandler parametersHandler = parametersTransform.GetComponent<ParametersHandler>();
                parametersHandler.Init(_weapon);
            }
        }
    }

    void InitPower(bool canHidePowerText)
    {
        if (null != _weapon)
        {
            Transform powerTransform = SpawnPart("Power");
            if (null != powerTransform)
            {
                // "Arrows" and "Arrows/Inverse" are looked up under the power part's parent
                // offset, so the plate layout decides whether arrows show and which way they
                // point.
                bool canUpgrade = null != powerTransform.parent.FindChild("Arrows");
                bool inversed = canUpgrade && null != powerTransform.parent.FindChild("Arrows/Inverse");

                PowerHandler powerHandler = powerTransform.GetComponent<PowerHandler>();
                powerHandler.Init(_weapon, canUpgrade, inversed, canHidePowerText);
            }
        }
    }

    /// <summary>
    /// Refreshes the first PowerHandler in this plate's children without rebuilding any part.
    /// </summary>
    public void ReInitPower()
    {
        if (null != _weapon)
        {
            PowerHandler powerHandler = transform.GetComponentInChildren<PowerHandler>();
            if (null != powerHandler)
            {
                powerHandler.ReInit();
            }
        }
    }

    void InitDeliveryBadge()
    {
        bool needed = false;
        // The badge appears only for items with timed delivery, and only while the player's
        // DeliveryAmount is 0.
        if (null != _inventoryShopItem && _inventoryShopItem.HasTimeDelivery())
        {
            needed = Singleton.PlayerData.DeliveryAmount == 0;
        }

        if (needed)
        {
            Transform deliveryBadgeTransform = SpawnPart("DeliveryBadge");
            if (null != deliveryBadgeTransform)
            {
                DeliveryBadgeHandler deliveryBadgeHandler = deliveryBadgeTransform.GetComponent<DeliveryBadgeHandler>();
                deliveryBadgeHandler.Init(Item);
            }
        }
    }

    void InitSaleBadge()
    {
        // A sale badge wins over a new badge. Currency items also need a valid discount and never
        // count as new.
        bool isOnSale = false;
        bool isNewItem = false;
        if (null != _inventoryShopItem)
        {
            isOnSale = _inventoryShopItem.IsOnSale();
            isNewItem = _inventoryShopItem.IsNewItem();
        }
        else if (null != _currencyShopItem)
        {
            isOnSale = _currencyShopItem.IsOnSale() && _currencyShopItem.IsValidDiscount();
        }

        if (isOnSale)
        {
            Transform saleBadgeTransform = SpawnPart("SaleBadge");
            if (null != saleBadgeTransform)
            {
                SaleBadgeHandler badgeHandler = saleBadgeTransform.GetComponent<SaleBadgeHandler>();
                badgeHandler.Init(Item, transform);
            }
        }
        else if (isNewItem)
        {
            Transform newBadgeTransform = SpawnPart("NewBadge");
            if (null != newBadgeTransform)
            {
                NewBadgeHandler newHandler = newBadgeTransform.GetComponent<NewBadgeHandler>();
                newHandler.Init(Item, transform);
            }
        }
    }

    void InitProfit()
    {
        // Currency plates with a sale description get the profit label. When bonusAxis is 0 the
        // label moves into the "ProfitAxisOffset" slot, which InitProfitAxis leaves empty in that
        // case because it needs bonusAxis above 0.
        if (PlateType.CURRENCY_ITEM == _plateType && !string.IsNullOrEmpty(_currencyShopItem.saleDescription))
        {
            Transform profitTransform = SpawnPart("Profit");
            if (null != profitTransform)
            {
                SpriteText profitLabel = profitTransform.GetComponent<SpriteText>();
                profitLabel.Text = Zenmetor.Localization.Strings.GetString(_currencyShopItem.saleDescription);

                if (0 == _currencyShopItem.bonusAxis)
                {
                    profitTransform.parent = _offsetParent.FindChild("ProfitAxisOffset");
                    profitTransform.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    void InitProfitAxis()
    {
        if (PlateType.CURRENCY_ITEM == _plateType && _currencyShopItem.bonusAxis > 0)
        {
            Transform profitAxisTransform = SpawnPart("ProfitAxis");
            if (null != profitAxisTransform)
            {
                SpriteText axisSpriteText = profitAxisTransform.GetComponent<SpriteText>();

                PackedSprite sprite = Utils.FindComponent<PackedSprite>(axisSpriteText.gameObject, "AxImage");

                // Measures one space so enough spaces can be counted to cover the "AxImage" icon,
                // plus one. For example, an icon 30 wide and a space 7 wide give 30 / 7 = 4, and 4
                // + 1 = 5 spaces.
                axisSpriteText.Text = " ";
                float spaceLength = axisSpriteText.TotalWidth;
                int spaceCount = (int)(sprite.width / spaceLength) + 1;
                string space = string.Empty;
                for (int i = 0; i < spaceCount; i++)
                {
                    space += " ";
                }

                // A "{0}" placeholder is left before the bonus amount. Its index is read from
                // DisplayString while the placeholder is still in the text, and then the spaces
                // replace it.
                axisSpriteText.Text = " + {0} " + string.Format("RGBA(0.27,0.5,1,1){0}[#]", _currencyShopItem.bonusAxis);
                int imagePosition = axisSpriteText.DisplayString.IndexOf("{0}");

                axisSpriteText.Text = string.Format(axisSpriteText.Text, space);

                axisSpriteText.GetComponent<TextScale>().Scale();
                // The icon is centred between the insertion points at the start and end of the run
                // of spaces. Only its x and z change.
                Vector3 pos = (axisSpriteText.GetInsertionPointPos(imagePosition) + axisSpriteText.GetInsertionPointPos(imagePosition + spaceCount)) / 2;
                sprite.transform.position = new Vector3(pos.x, sprite.transform.position.y, pos.z);
            }
        }
    }

    void InitStatsButton()
    {
        // The stats button is considered for weapons, bundles, armor, consumables and weapon
        // slots, and mystery boxes are excluded.
        bool needed = null != _weapon || null != _bundleShopItem || null != _armorShopItem || null != _consumableShopItem;
        
        needed = needed && null == _misteryBoxShopItem || null != _weaponSlotShoptItem;
        if (needed)
        {
            Transform statsButton = SpawnPart("StatsButton");
            if (null != statsButton)
            {
                StatsButtonHandler statsHandler = statsButton.GetComponent<StatsButtonHandler>();
                // The handler gets the inventory item when there is one and falls back to the
                // weapon data on weapon-data plates.
                if (null != _inventoryShopItem)
                {
                    statsHandler.Init(_inventoryShopItem);
                }
                else
                {
                    statsHandler.Init(_weapon);
                }

                // Items with info text, and bundles, relabel the button to "INFO".
                bool shouldRename = (null != _inventoryShopItem && !string.IsNullOrEmpty(_inventoryShopItem.infoText)) || null != _bundleShopItem;
                if (shouldRename)
                {
                    statsHandler.RenameButton("INFO");
                }
            }
        }
    }

    void InitInfoButton()
    {
        // Inventory plates outside missions get an info button. Its StatsButtonHandler is added at
        // run time, not read from the prefab.
        if (null != _inventoryShopItem && !Utils.IsInMission)
        {
            Transform infoButton = SpawnPart("InfoButton");
            if (null != infoButton)
            {
                StatsButtonHandler statsHandler = infoButton.gameObject.AddComponent<StatsButtonHandler>();

                if (null != _inventoryShopItem)
                {
                    statsHandler.Init(_inventoryShopItem);
                }
            }
        }
    }

    public Transform SpawnPart(string name)
    {
        return SpawnPart(name, name);
    }

    /// <summary>
    /// A part spawns only if the layout has a "&lt;offsetName&gt;Offset" child under "Offsets".
    /// Returning null is how a layout leaves a part out, and every caller checks for it.
    /// _offsetParent must already be set by InitParts.
    /// </summary>
    public Transform SpawnPart(string name, string offsetName)
    {
        Transform parent = _offsetParent.FindChild(offsetName + "Offset");
        if (null == parent)
        {
            return null;
        }

        GameObject prefab = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/" + name + ".prefab");
        Utils.SetLayerToRenderers(prefab, Const.GUILayer);

        if (null != _spawnedObjects)
        {
            _spawnedObjects.Add(prefab);
        }

        Transform prefabTransform = prefab.transform;
        // Renaming to the plain part name removes the clone suffix Unity adds, so lookups by name
        // such as "StatsButton" in InitName still work.
        prefabTransform.name = name;
        prefabTransform.parent = parent;
        prefabTransform.localPosition = Vector3.zero;
        return prefabTransform;
    }

    /// <summary>
    /// Inventory plates only. When both the level and breakthrough requirements are met,
    /// "BadgeOffset" moves to z = -20. The badge text is localized unless it is empty, and spawning
    /// is deferred in the same way as the icon.
    /// </summary>
    void InitBadge(bool shouldQueueIcon)
    {
        if (PlateType.INVENTORY_ITEM == _plateType)
        {
            if (_inventoryShopItem.IsLevelFit && _inventoryShopItem.IsBreakthroughFit)
            {
                Transform badgePartTransform = Utils.FindTransform(_offsetParent, "BadgeOffset");
                if (null != badgePartTransform)
                {
                    badgePartTransform.localPosition = new Vector3(badgePartTransform.localPosition.x, badgePartTransform.localPosition.y, -20);
                }
            }

            string badgeText = _inventoryShopItem.badgeText != string.Empty ? Zenmetor.Localization.Strings.GetString(_inventoryShopItem.badgeText) : string.Empty;
            if (shouldQueueIcon)
            {
                DelayedExecutionQueue.Queue(delegate()
                {
                    SpawnBadge(_inventoryShopItem.badgeType, badgeText);
                    return true;
                });
            }
            else
            {
                SpawnBadge(_inventoryShopItem.badgeType, badgeText);
            }
        }
    }
    /// <summary>
    /// Badge types 1 to 3 pick a stamp prefab and its anchor under "BadgeOffset". Any other type
    /// leaves both strings empty and nothing spawns.
    /// </summary>
    void SpawnBadge(int typeStamp, string text)
    {
        string prefabBadgeName = string.Empty;
        string path = string.Empty;
        switch (typeStamp)
        {
            case 1:
                prefabBadgeName = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/Badges/Stamp1/Prefabs/Stamp1.prefab";
                path = "BadgeOffset/Stamp1";
                break;

            case 2:
                prefabBadgeName = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/Badges/Stamp2/Prefabs/Stamp2.prefab";
                path = "BadgeOffset/Stamp2";
                break;

            case 3:
                prefabBadgeName = "Assets/Resources/GUI/Prefabs/Store/ItemPlates/Parts/Badges/Stamp3/Prefabs/Stamp3.prefab";
                path = "BadgeOffset/Stamp3";
                break;
        }

        if ((string.Empty != path) && (string.Empty != prefabBadgeName) && (null != _offsetParent))
        {
            Transform badgeParentTransform = _offsetParent.FindChild(path);
            if (null != badgeParentTransform)
            {
                GameObject badgeBase = GUIUtils.SpawnPrefab(badgeParentTransform, prefabBadgeName);
                if (null != _spawnedObjects)
                {
                    _spawnedObjects.Add(badgeBase);
                }
                badgeBase.transform.localRotation = Quaternion.identity;

                // The text is split on newlines and only the first two pieces are used. "BEST\n
                // VALUE" fills Text1 with "BEST" and Text2 with "VALUE". If the stamp has only one
                // of the two labels, it gets "BEST VALUE" joined with a single space.
                string[] lines = text.Split("\n".ToCharArray());
                SpriteText firstLine = Utils.FindComponent<SpriteText>(badgeBase.transform, "Text1");
                SpriteText secondLine = Utils.FindComponent<SpriteText>(badgeBase.transform, "Text2");

                if (1 < lines.Length)
                {
                    if (null != firstLine && null != secondLine)
                    {
                        firstLine.Text = lines[0].TrimEnd(" ".ToCharArray());
                        secondLine.Text = lines[1].TrimStart(" ".ToCharArray());
                    }
                    else if (null != firstLine)
                    {
                        firstLine.Text = lines[0].TrimEnd(" ".ToCharArray()) + " " + lines[1].TrimStart(" ".ToCharArray());
                    }
                    else if (null != secondLine)
                    {
                        secondLine.Text = lines[0].TrimEnd(" ".ToCharArray()) + " " + lines[1].TrimStart(" ".ToCharArray());
                    }
                }
                else
                {
                    // Single-line text goes to the first label present, and the second label is
                    // cleared when both exist.
                    if (null != firstLine && null != secondLine)
                    {
                        firstLine.Text = lines[0];
                        secondLine.Text = string.Empty;
                    }
                    else if (null != firstLine)
                    {
                        firstLine.Text = lines[0];
                    }
                    else if (null != secondLine)
                    {
                        secondLine.Text = lines[0];
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the purchase delegate under the same condition Init used to add it, so a destroyed
    /// plate no longer receives purchase callbacks.
    /// </summary>
    void OnDestroy()
    {
        if (null != _weaponShopItem)
        {
            _inventoryShopItem.RemoveOnPurchaseDelegate(InitUpgradeButton);
        }
    }

    /// <summary>
    /// Buttons exposed to outside controllers: buy-handler elements, the upgrade button and the
    /// stats button used for the name limit. Cleanup empties it.
    /// </summary>
    List<StringControlledElement> _listControlledElements = new List<StringControlledElement>();

	/// <summary>
	/// Returns the live list, not a copy, so callers see later additions and the clearing done by
	/// Cleanup.
	/// </summary>
	public List<StringControlledElement> GetActiveElements() {
		return _listControlledElements;
	}

    /// <summary>
    /// Picks which source the switch statements read: the inventory item, the currency item or
    /// _weapon.
    /// </summary>
    public enum PlateType
    {
        INVENTORY_ITEM,
        CURRENCY_ITEM,
        WEAPON
    }

    /// <summary>
    /// Icon anchor kind, chosen by which icon child the plate layout contains.
    /// </summary>
    enum IconPrefab
    {
        STORE,
        FULL,
        REDUCED,
    }

    PlateType _plateType;
    /// <summary>
    /// Typed views of the current item made with as-casts. A field is null whenever the item is not
    /// that subtype, and the Init* methods test these for null to decide what to spawn.
    /// </summary>
    PlayerWeaponData _weapon;
    InventoryShopItem _inventoryShopItem;
    CurrencyShopItem _currencyShopItem;
    WeaponShopItem _weaponShopItem;
    TurretShopItem _turretShopItem;
    ArmorShopItem _armorShopItem;
    QuadzookaShopItem _quadzookaShopItem;
    MisteryBoxShopItem _misteryBoxShopItem;
    WeaponSlotShopItem _weaponSlotShoptItem;
    ConsumableShopItem _consumableShopItem;
    BundleShopItem _bundleShopItem;
    /// <summary>
    /// Created on the first InitParts. Every spawn helper adds to it so Cleanup can destroy all
    /// generated objects.
    /// </summary>
    List<GameObject> _spawnedObjects;
    /// <summary>
    /// The "Offsets" child found in InitParts. SpawnPart, SpawnBadge and the stretch logic in Start
    /// all rely on it.
    /// </summary>
    Transform _offsetParent;
    BuyEquipEquippedHandler _buyEquipEquippedHandler;
    /// <summary>
    /// Read by Start, by InitIcons to choose wide store icons and by the lock handlers.
    /// </summary>
    bool _shouldStretchForWide;
}
