using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The daily bonus calendar of DailyBonus.xml: the store item given on each day in a row; after
/// the last configured day the calendar starts over. Special days hold the bigger rewards.
/// </summary>
public static class DailyBonusRewards
{
	public class DailyBonusRewardItem
	{
		/// <summary>
		/// The day in a row this reward is for, counted from 1 without wrapping.
		/// </summary>
		public int ActualDay;

		public InventoryShopItem InventoryShopItem;

		public CurrencyShopItem CurrencyShopItem;

		public float ScaleParameter = 1f;

		public bool IsSpecial;
	}

	private static List<XmlNode> _days;

	private static List<XmlNode> Days
	{
		get
		{
			if (_days == null)
			{
				_days = new List<XmlNode>();
				foreach (XmlNode node in Utils.LoadXMLConfig("Assets/Configs/XML/DailyBonus.xml")["dailyBonus"].SelectNodes("day"))
				{
					_days.Add(node);
				}
			}
			return _days;
		}
	}

	public static DailyBonusRewardItem GetRewardForDay(int day)
	{
		XmlNode node = Days[(day - 1) % Days.Count];
		ShopConfigItem item = Singleton.ShopData.shopConfig.FindItemById(XmlHelper.GetStringAttribute(node, "item"));
		DailyBonusRewardItem reward = new DailyBonusRewardItem();
		reward.ActualDay = day;
		reward.InventoryShopItem = item as InventoryShopItem;
		reward.CurrencyShopItem = item as CurrencyShopItem;
		reward.ScaleParameter = XmlHelper.GetFloatAttribute(node, "scale", 1f);
		reward.IsSpecial = XmlHelper.GetBoolAttribute(node, "special");
		return reward;
	}

	/// <summary>
	/// The first special reward after the given day; with no special day configured, the next day.
	/// </summary>
	public static DailyBonusRewardItem GetNextSpecialReward(int day)
	{
		for (int next = day + 1; next <= day + Days.Count; next++)
		{
			DailyBonusRewardItem reward = GetRewardForDay(next);
			if (reward.IsSpecial)
			{
				return reward;
			}
		}
		return GetRewardForDay(day + 1);
	}
}
