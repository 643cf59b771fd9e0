using System;

/// <summary>
/// Tracks the days in a row the player came back: the first visit of a day has a pending reward
/// until acknowledged; a missed day starts the row over at day 1.
/// </summary>
public static class DailyBonusHelper
{
	private const string LAST_DATE_KEY = "DailyBonus.LastDate";

	private const string LAST_DAY_KEY = "DailyBonus.LastDay";

	/// <summary>
	/// The network time's date, as the game's other timed offers go by.
	/// </summary>
	private static DateTime Today
	{
		get
		{
			return ServerTime.GetCurrentLocalTime().Date;
		}
	}

	/// <summary>
	/// Today's reward when not yet acknowledged today, else null.
	/// </summary>
	public static DailyBonusRewards.DailyBonusRewardItem GetPendingDailyBonusReward()
	{
		DateTime lastDate = StorageHelper.ReadXml(LAST_DATE_KEY, DateTime.MinValue);
		if (lastDate == Today)
		{
			return null;
		}
		int day = (lastDate == Today.AddDays(-1)) ? StorageHelper.ReadInt(LAST_DAY_KEY, 0) + 1 : 1;
		return DailyBonusRewards.GetRewardForDay(day);
	}

	public static void AcknowledgePendingDailyBonusReward()
	{
		DailyBonusRewards.DailyBonusRewardItem reward = GetPendingDailyBonusReward();
		if (reward == null)
		{
			return;
		}
		StorageManagerCached.WriteCached(LAST_DATE_KEY, Today);
		StorageManagerCached.WriteCached(LAST_DAY_KEY, reward.ActualDay);
		StorageManagerCached.Flush();
	}
}
