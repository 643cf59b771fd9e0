/*
 * A consumable store item that unlocks campaigns. Giving it adds its pack count to the player's
 * campaign unlock amount, and each instance passes changes of that amount on to its listeners.
 */
using System.Xml.Serialization;

[XmlType("campaignItem")]
public class CampaignShopItem : ConsumableShopItem
{
	public CampaignShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			// The item hears of amount changes only if player data exists when it is built.
			Singleton.PlayerData.AddCampaignsUnlockAmountChangedDelegate(OnAmountChanged);
		}
	}

	protected override void OnAmountChanged()
	{
		if (AmountChangedDelegate != null)
		{
			AmountChangedDelegate(Singleton.PlayerData.CampaignsUnlockAmount);
		}
	}

	~CampaignShopItem()
	{
		if (Singleton.PlayerData != null)
		{
			Singleton.PlayerData.RemoveCampaignsUnlockAmountChangedDelegate(OnAmountChanged);
		}
	}

	public override ShopConfigItem Clone()
	{
		CampaignShopItem item = new CampaignShopItem();
		Override(item);
		return item;
	}

	public override string ShortClassName
	{
		get { return "Campaign"; }
	}

	public override void Give()
	{
		Singleton.PlayerData.CampaignsUnlockAmount += count;
	}
}
