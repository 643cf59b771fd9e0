/*
 * Shop entry for bazookas: giving it adds count to the player's bazooka amount, and changes to
 * that amount are passed on to listeners with the new value. Each instance registers with
 * PlayerData when constructed and unregisters in its finalizer, so instances made by Clone
 * register too.
 */
using System.Xml.Serialization;

using Zenmetor.Localization;
//bazooka shop item is a specific powerup and has special methods.
[XmlType("bazookaItem")]
public class BazookaShopItem : ConsumableShopItem {
    public BazookaShopItem() {
        if (Singleton.PlayerData != null) {
            Singleton.PlayerData.AddBazookasAmountChangedDelegate(OnAmountChanged);
        }
    }

    protected override void OnAmountChanged() {
        if (AmountChangedDelegate != null) {
            AmountChangedDelegate(Singleton.PlayerData.BazookasAmount);
        }
    }

    ~BazookaShopItem() {
        if (Singleton.PlayerData != null) {
            Singleton.PlayerData.RemoveBazookasAmountChangedDelegate(OnAmountChanged);
        }
    }

    public override ShopConfigItem Clone() {
        BazookaShopItem BSItem = new BazookaShopItem();
        Override(BSItem);
        return BSItem;
    }

    #region ISalableItem implementation

    public override string ShortClassName {
        get {
            return "Bazooka";
        }
    }

    public override void Give() {
        Singleton.PlayerData.BazookasAmount += count;
    }

    public override string LocalizatedName {
        get {
            // The item count is formatted into the localized name.
            return Strings.GetStringFormat(NameId, count);
        }
    }
    #endregion
}
