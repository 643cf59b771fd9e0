/*
 * Shop entry that sells several items at once, taken from the shop config group with the same id.
 * Give and Equip run through every listed item, and Give then shows a success popup containing a
 * plate of the bundle. readyToShow hides the bundle once any contained weapon or its turret is
 * purchased, filling WeaponList, Turret and Armor from the item refs on demand. Name and prefabs
 * come from a BundleData looked up by gameId on first use.
 */
using System;

using System.Linq;

using System.Xml.Serialization;

using System.Collections.Generic;

using UnityEngine;

[XmlType("bundleItem")]
public class BundleShopItem : InventoryShopItem {
    public BundleShopItem() {
        _data = null;
        WeaponList = null;
        Turret = null;
        Armor = null;
    }

    public List<ShopConfigGroup.Reference> ItemRefs {
        get {
            if (Singleton.ShopData.shopConfig == null) {
                return null;
            }
            // The bundle's contents come from the config group whose id equals this item's id.
            ShopConfigGroup bundle = Singleton.ShopData.shopConfig.rawGroups.Find(x => x.id == id);
            if (bundle == null) {
                return null;
            }
            // Refs with no visible setting count as visible. Hidden refs are left out of Give,
            // Equip and the item lists.
            return bundle.itemRefs.FindAll(x => !x.visible.HasValue || x.visible.Value);
        }
    }

    private BundleData _data;
    public BundleData Data {
        get {
            if (_data == null) {
                _data = Singleton.MiscellaneousManager.FindBundleData(gameId);
            }
            return _data;
        }
    }

    public override void Override(ShopConfigItem destShopConfigItem) {
        base.Override(destShopConfigItem);
        BundleShopItem shopItem = destShopConfigItem as BundleShopItem;
        // Only an already loaded BundleData is copied; otherwise the copy looks it up itself.
        if (_data != null) {
            shopItem._data = _data;
        }
    }

    public override ShopConfigItem Clone() {
        BundleShopItem bundleItem = new BundleShopItem();
        Override(bundleItem);
        return bundleItem;
    }

    public override string NameId {
        get {
            return !String.IsNullOrEmpty(nameId) ? nameId : Data.NameId;
        }
    }

    public override bool IsConsumable() {
        return true;
    }

    #region BundleData DELEGATION

    public override string FullPrefab {
        get {
            return Data.FullPrefab;
        }
    }

    public override string ReducedPrefab {
        get {
            return Data.ReducedPrefab;
        }
    }

    public override string StorePrefab {
        get {
            return Data.StorePrefab;
        }
    }
    #endregion

    #region ISalableItem implementation

    public override string ShortClassName {
        get {
            return "Bundle";
        }
    }

    public bool ShouldShowConfirmPurchase() {
        bool shouldShow = false;
        // Armor is set only after readyToShow has run. Before that, or for bundles without armor,
        // no confirmation is asked.
        if (Armor != null && Armor.IsEquipped()) {
            shouldShow = true;
        }
        return shouldShow;
    }

    public override bool readyToShow {
        get {
            // Without a config or a matching group, the bundle is never shown.
            if (ItemRefs == null) {
                return false;
            }
            if (WeaponList == null) {
                InitWeapons();
            }
            // Turret and Armor stay null for bundles that lack them, so those searches repeat on
            // each call.
            if (Turret == null) {
                InitTurret();
            }
            if (Armor == null) {
                InitArmor();
            }
            bool hasWeapon = false;
            // ItemRefs is not null here, so InitWeapons has set WeaponList.
            foreach (WeaponShopItem wsi in WeaponList) {
                if (wsi.IsPurchaised()) {
                    hasWeapon = true;
                    break;
                }
            }
            // The base conditions must also hold; a bundle without a turret is not held back by
            // it.
            return base.readyToShow && !hasWeapon && (Turret == null || !Turret.IsPurchaised());
        }
    }

    public List<WeaponShopItem> WeaponList {
        get;
        private set;
    }

    public TurretShopItem Turret {
        get;
        private set;
    }

    public ArmorShopItem Armor {
        get;
        private set;
    }

    private void InitWeapons() {
        // FindAll returns an empty list rather than null, so WeaponList is always set here.
        List<ShopConfigGroup.Reference> list = ItemRefs.FindAll(x => x.item is WeaponShopItem);
        if (list != null) {
            WeaponList = new List<WeaponShopItem>();
            foreach (ShopConfigGroup.Reference weaponRef in list) {
                WeaponList.Add(weaponRef.item as WeaponShopItem);
            }
        }
    }

    private void InitTurret() {
        ShopConfigGroup.Reference turretRef = ItemRefs.Find(x => x.item is TurretShopItem);
        if (turretRef != null) {
            Turret = turretRef.item as TurretShopItem;
        }
    }

    private void InitArmor() {
        ShopConfigGroup.Reference armorRef = ItemRefs.Find(x => x.item is ArmorShopItem);
        if (armorRef != null) {
            Armor = armorRef.item as ArmorShopItem;
        }
    }

    public override void Give() {
        foreach (ShopConfigGroup.Reference itemRef in ItemRefs) {
            // Every listed item is treated as an InventoryShopItem.
            InventoryShopItem sItem = itemRef.item as InventoryShopItem;
            sItem.Give();
        }
        var popup = PopupManager.CreateOKPopupWindow(Zenmetor.Localization.Strings.GetString("SUCCESS"), Zenmetor.Localization.Strings.GetString("All the items from the bundle pack were purchased successfully"), null, false);
        var generalBlock = Utils.IsInMission ? "InMission" : "Regular";
        var window = Utils.FindTransform(Utils.FindTransform(popup.transform, generalBlock), "CustomText");
        // The popup shows a plate of the bundle itself, with its buy and stats buttons removed.
        GameObject itemPlateGO = Utils.LoadAndInstantiateAssetByPath(prefab);
        InventoryStoreFrontItemPlate itemPlate = itemPlateGO.GetComponentInChildren<InventoryStoreFrontItemPlate>();
        itemPlate.Init(this, false, false);
        Transform offset = Utils.FindTransform(itemPlateGO.transform, "BuyButtonOffset");
        if (offset != null) {
            GameObject.Destroy(offset.gameObject);
        }
        offset = Utils.FindTransform(itemPlateGO.transform, "StatsButtonOffset");
        if (offset != null) {
            GameObject.Destroy(offset.gameObject);
        }
        var msgText = window.GetComponent<SpriteText>();
        var frame = Utils.FindTransform(itemPlateGO.transform, "Background").GetComponent<CompositeFrame>();
        var itemHeight = frame.height;
        var indent = 2.0f;
        itemPlateGO.transform.parent = window;
        // Places the plate above the message: it is raised by its height, a 2-unit gap and half
        // the text's height, and shifted left by half its width to center it.
        itemPlateGO.transform.localPosition = Vector3.up * (itemHeight + indent + msgText.LineSpan * msgText.GetDisplayLineCount() / 2f) + Vector3.left * frame.width / 2f;
        Utils.SetLayerToRenderers(itemPlateGO, Const.GUILayer);
        // Moves the message down by half of the plate height plus the gap, minus 8, so plate and
        // text sit together in the popup.
        window.localPosition += Vector3.down * (itemHeight + indent - 8) / 2;

        // Refreshes an open store front, if one is found, so its group updates after the purchase.
        var itemContainer = UnityEngine.Object.FindObjectOfType(typeof(CK2StoreFrontItemContainer)) as CK2StoreFrontItemContainer;
        if (itemContainer != null) {
            itemContainer.UpdateGroup();
        }
    }

    public override void Equip() {
        foreach (ShopConfigGroup.Reference itemRef in ItemRefs) {
            InventoryShopItem sItem = itemRef.item as InventoryShopItem;
            sItem.Equip();
        }
    }
    #endregion
    public override bool IsDiscover() {
        return Data.IsDiscover();
    }
    public override void Discover() {
        // Only a new bundle is marked, on both its BundleData and the shop entry.
        if (IsNewItem()) {
            Data.Discover();
            base.Discover();
        }
    }
}
