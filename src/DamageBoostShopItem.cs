/*
 * A consumable damage boost. Giving it adds count boosts of this item's multiplier and duration to
 * the player, and each instance passes changes of the player's damage boost amount on to its
 * listeners.
 */
using System.Xml.Serialization;

[XmlType("damageBoostItem")]
public class DamageBoostShopItem : ConsumableShopItem
{
	[XmlAttribute("multiplier")]
	public int multiplier;

	[XmlAttribute("seconds")]
	public int seconds;

	/// <summary>
	/// 0 marks an unset multiplier or duration, so Override copies only the set ones.
	/// </summary>
	public DamageBoostShopItem()
	{
		multiplier = 0;
		seconds = 0;
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddDamageBoostAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.DamageBoostAmount);
		}
	}

	~DamageBoostShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveDamageBoostAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override void Override(ShopConfigItem destShopConfigItem)
	{
		base.Override(destShopConfigItem);
		DamageBoostShopItem item = destShopConfigItem as DamageBoostShopItem;
		// Only positive values are copied, so a zero multiplier or duration here keeps the
		// destination's value.
		if (multiplier > 0)
		{
			item.multiplier = multiplier;
		}
		if (seconds > 0)
		{
			item.seconds = seconds;
		}
	}

	public override ShopConfigItem Clone()
	{
		DamageBoostShopItem item = new DamageBoostShopItem();
		// The fresh instance starts at zero, so Override copies over every set field, including
		// the listeners from the base.
		Override(item);
		return item;
	}

	public override string ShortClassName
	{
		get { return "DamageBoost"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.ChangeDamageBoostCount(new PowerupExtraDamage(multiplier, seconds), count);
	}
}
