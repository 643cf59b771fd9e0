/*
 * A consumable that speeds up a crate's delivery. Giving it adds its pack count to the player's
 * delivery amount, and each instance passes changes of that amount on to its listeners.
 */
using System.Xml.Serialization;

[XmlType("deliveryItem")]
public class DeliveryShopItem : ConsumableShopItem
{
	/// <summary>
	/// Id of the crate whose delivery this item speeds up.
	/// </summary>
	[XmlAttribute("shopItemId")]
	public string shopItemId = string.Empty;

	public DeliveryShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			// Every delivery item listens to the same single delivery amount of the player,
			// whatever its crate.
			Singleton.PlayerData.AddDeliveryAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.DeliveryAmount);
		}
	}

	~DeliveryShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveDeliveryAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		// An empty crate id here keeps the destination's id, just as the base keeps an unset count
		// or picture.
		if (!string.IsNullOrEmpty(shopItemId))
		{
			(destShopConfigItem as DeliveryShopItem).shopItemId = shopItemId;
		}
	}

	public override ShopConfigItem Clone()
	{
		DeliveryShopItem item = new DeliveryShopItem();
		Override(item);
		return item;
	}

	public override string ShortClassName
	{
		get { return "Delivery"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.DeliveryAmount += count;
	}
}
