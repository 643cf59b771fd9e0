/*
 * Adds the item's count to the player's informant amount when given, and passes each change of
 * that amount on to AmountChangedDelegate.
 */
using System.Xml.Serialization;

[XmlType("informantItem")]
public class InformantShopItem : ConsumableShopItem
{
	public InformantShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddInformantAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.InformantAmount);
		}
	}

	~InformantShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveInformantAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		InformantShopItem item = new InformantShopItem();
		// Clone builds a fresh item, which subscribes by itself in its constructor, and lets
		// Override fill it from this one.
		Override(item);
		return item;
	}

	public override string ShortClassName
	{
		get { return "Informant"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.InformantAmount += count;
	}
}
