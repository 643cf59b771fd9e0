/*
 * Shop entry for a piece of armor, backed by an ArmorData that is looked up from the numeric
 * gameId on first use. The first read of Armor also subscribes to PlayerData's equip-state event
 * and loads a stored purchase flag. Name, prefabs, durability and equipped state are all taken
 * from that ArmorData. Give applies permanent health and damage-reduction bonuses, then records
 * the purchase either through the armor or, for lab wins, through the local flag, which
 * IsAvailableForEquipment also accepts.
 */
using System;

using System.Xml.Serialization;

using Zenmetor.Localization;

using UnityEngine;

[XmlType("armorItem")]
public class ArmorShopItem : ConsumableShopItem {
    [XmlIgnore]
    protected GUIUtils.OnEquipStateChangedDelegate OnEquipStateChanged;
    public ArmorShopItem() {
        OnEquipStateChanged = null;
        _armor = null;
    }

    public override String GetLocalizatedInfo() {
        string infoTxt = string.Empty;
        // Armor is read through its getter here, so it is loaded on first use.
        if (infoText != string.Empty) {
            // Bonus multipliers become percentages clamped to 0..100. For example, DamageBonus
            // 1.25 gives 25, while 0.9 gives 0 and 2.5 gives 100.
            int granade = (int)(Mathf.Clamp01(Armor.DamageBonus - 1f) * 100);
            int points = (int)(Mathf.Clamp01(Armor.ScoringBonus - 1f) * 100);
            infoTxt = string.Format(Strings.GetParticularString("StoreItem|Info", id), Armor.BonusHealth, granade, points);
        }

        return infoTxt;
    }

    public void AddEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
        OnEquipStateChanged += deleg;
    }

    public void RemoveEquipStateChangedDelegate(GUIUtils.OnEquipStateChangedDelegate deleg) {
        OnEquipStateChanged -= deleg;
    }

    private void OnArmorEquipStateChanged(int id) {
        // The player-wide event fires for any armor, so only changes to this item's armor id are
        // passed on.
        if (OnEquipStateChanged != null && id == Armor.Id) {
            OnEquipStateChanged();
        }
    }

    protected override void OnAmountChanged() {
        if (AmountChangedDelegate != null) {
        }
    }

    public ArmorData Armor {
        get {
            if (_armor == null) {
                // gameId must parse as an int, or this throws.
                _armor = Singleton.ArmorManager.GetPlayerArmorById(int.Parse(gameId));
                if (Singleton.PlayerData != null) {
                    Singleton.PlayerData.OnArmorEquipStateChanged += OnArmorEquipStateChanged;
                }
                // This is the same storage key that Give writes for lab wins, so that flag is read
                // back here on a later load.
                _purchased = StorageHelper.ReadBool(string.Format("Player.Armor.{0}.Purchased", _armor.Id), false);
            }
            return _armor;
        }
    }

    ~ArmorShopItem() {
        if (Singleton.PlayerData != null) {
            Singleton.PlayerData.OnArmorEquipStateChanged -= OnArmorEquipStateChanged;
        }
    }

    public override void Override(ShopConfigItem destShopConfigItem) {
        base.Override(destShopConfigItem);
        ArmorShopItem armorItem = destShopConfigItem as ArmorShopItem;
        // Only a set handler and an already loaded armor are copied; a null value leaves the
        // destination's own.
        if (OnEquipStateChanged != null) {
            armorItem.OnEquipStateChanged = OnEquipStateChanged;
        }
        if (_armor != null) {
            armorItem._armor = _armor;
        }
    }

    public override ShopConfigItem Clone() {
        ArmorShopItem armorItem = new ArmorShopItem();
        Override(armorItem);
        return armorItem;
    }

    public override bool IsOnSale() {
        // While IsPurchaised is true, the item is neither on sale nor new.
        return !IsPurchaised() && base.IsOnSale();
    }

    public override bool IsNewItem() {
        return !IsPurchaised() && base.IsNewItem();
    }

    public bool IsUpgradeable {
        get {
            return Singleton.ArmorManager.IsArmorUpgradeable(int.Parse(gameId));
        }
    }

    #region ARMOR DELEGATION

    // they make too long lines while referencing :(
    public override string NameId {
        get {
            // A name id from the config wins over the armor's own.
            return !String.IsNullOrEmpty(nameId) ? nameId : Armor.NameId;
        }
    }

    public override string FullPrefab {
        get {
            return Armor.FullPrefab;
        }
    }

    public override string ReducedPrefab {
        get {
            return Armor.ReducedPrefab;
        }
    }

    public override string StorePrefab {
        get {
            return Armor.StorePrefab;
        }
    }

    public float Durability {
        get {
            return Armor.Durability;
        }
    }
    #endregion

    public override bool IsEquipped() {
        return Armor.Equipped;
    }

    public override bool IsAvailableForEquipment() {
        return Armor.Purchased || Purchased;
    }

    #region ISalableItem implementation

    public override string ShortClassName {
        get {
            return "Armor";
        }// need it for gear shop filtering
    }

    public override void Give() {
        // The constant bonuses stack onto the player's current values every time the armor is
        // given.
        if (Armor.ConstantMaxHealth > 0) {
            Singleton.PlayerData.SetMaxHealth(Singleton.PlayerData.MaxHealth + Armor.ConstantMaxHealth);
        }
        if (Armor.ConstantDamageReduction > 0f) {
            Singleton.PlayerData.SetDamageReduction(Singleton.PlayerData.DamageReduction + Armor.ConstantDamageReduction);
        }

        // Reset to the base value so that a new purchase starts from the base maximum.
        Armor.MaxHealth = Armor.BaseMaxHealth;

        // Lab wins skip Armor.Purchase and only set this item's flag, stored under the key that
        // the Armor getter reads.
        if (!winOnLab) {
            Armor.Purchase();
        } else {
            _purchased = true;
            StorageManagerCached.WriteCached(string.Format("Player.Armor.{0}.Purchased", Armor.Id), _purchased);
        }
    }

    public override void Add() {
        // Stacks onto the remaining health. With Health 30 and BaseMaxHealth 100, MaxHealth
        // becomes 130 and Health is refilled to 130.
        Armor.MaxHealth = Armor.Health + Armor.BaseMaxHealth;
        Armor.Health = Armor.MaxHealth;
    }

    private ArmorData _armor;
    private bool _purchased;

    public bool Purchased {
        get {
            return _purchased;
        }
    }

    public override void Equip() {
        // Tell the player data that we want to equip armor
        Singleton.PlayerData.SetCurrentArmorId(Armor.Id);
    }

    #endregion

    public override bool IsDiscover() {
        return Armor.IsDiscover();
    }

    public override void Discover() {
        // Only new items are marked, and this entry and its ArmorData are marked together.
        if (IsNewItem()) {
            base.Discover();
            Armor.Discover();
        }
    }
}
