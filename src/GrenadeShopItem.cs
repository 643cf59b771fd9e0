using System.Xml.Serialization;

[XmlType("grenadeItem")]
public class GrenadeShopItem : ConsumableShopItem
{
	public GrenadeShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.AddGrenadesAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.GrenadesAmount);
		}
	}

	~GrenadeShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveGrenadesAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		GrenadeShopItem item = new GrenadeShopItem();
		Override(item);
		return item;
	}

	public override string LocalizatedName
	{
		// The name is a format string that takes the pack count.
		get { return Zenmetor.Localization.Strings.GetStringFormat(NameId, count); }
	}

	public override string ShortClassName
	{
		get { return "Grenades"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.GrenadesAmount += count;
	}
}
