/*
 * Sells air strike powerups: the configured seconds and damage go into a PowerupAirStrike that is
 * granted count times, and changes to the player's air strike amount are passed on to listeners.
 * Each instance registers with PlayerData when constructed and unregisters in its finalizer. Clone
 * builds a fresh instance and copies settings into it through Override.
 */
using System.Xml.Serialization;

using Zenmetor.Localization;

[XmlType("airStrikeItem")]
public class AirStrikeShopItem : ConsumableShopItem {

    [XmlAttribute("seconds")]
    public int seconds;

    [XmlAttribute("damage")]
    public int damage;

    public AirStrikeShopItem() {
        // -1 seconds and 0 damage mean "unset", and Override skips unset values when copying.
        seconds = -1;
        damage = 0;

        if (Singleton.PlayerData != null) {
            Singleton.PlayerData.AddAirStrikeAmountChangedDelegate(OnAmountChanged);
        }
    }

    protected override void OnAmountChanged() {
        if (AmountChangedDelegate != null) {
            AmountChangedDelegate(Singleton.PlayerData.AirStrikeAmount);
        }
    }

    ~AirStrikeShopItem() {
        if (Singleton.PlayerData != null) {
            Singleton.PlayerData.RemoveAirStrikeAmountChangedDelegate(OnAmountChanged);
        }
    }

    public override void Override(ShopConfigItem destShopConfigItem) {
        base.Override(destShopConfigItem);
        AirStrikeShopItem asi = destShopConfigItem as AirStrikeShopItem;
        // Only set values overwrite the destination. For example, seconds -1 leaves the
        // destination's seconds as they were. The destination is used as an AirStrikeShopItem.
        if (seconds >= 0) {
            asi.seconds = seconds;
        }
        if (damage > 0) {
            asi.damage = damage;
        }
    }

    public override ShopConfigItem Clone() {
        AirStrikeShopItem ASItem = new AirStrikeShopItem();
        Override(ASItem);
        return ASItem;
    }

    public override string LocalizatedName {
        get {
            return Strings.GetStringFormat(NameId, count);
        }
    }

    #region ISalableItem implementation

    public override string ShortClassName {
        get {
            return "AirStrike";
        }
    }

    public override void Give() {
        Singleton.PlayerData.ChangeAirStrikeCount(new PowerupAirStrike(damage, seconds), count);
    }
    #endregion
}
