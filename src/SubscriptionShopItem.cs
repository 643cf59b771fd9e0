using System.Xml.Serialization;

/// <summary>
/// A hard currency subscription of the bank; each paid period credits amount.
/// </summary>
[XmlType("subscriptionItem")]
public class SubscriptionShopItem : CurrencyShopItem
{
	public override ShopConfigItem Clone()
	{
		SubscriptionShopItem item = new SubscriptionShopItem();
		Override(item);
		return item;
	}
}
