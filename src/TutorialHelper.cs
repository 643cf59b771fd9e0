/// <summary>
/// Where the player is in the tutorial: the first two campaign missions and the map between
/// them, then the first map and mission after them. Everything is read from the save (passed
/// levels, bought items, weapon upgrades), so a part once done stays done after a reload.
/// </summary>
public static class TutorialHelper
{
	private const string FIRST_MISSION = "mission101";
	private const string SECOND_MISSION = "mission102";
	private const string FORCED_PURCHASE_ITEM = "smg1";

	/// <summary>
	/// Set by the tank steps while their hint is up.
	/// </summary>
	public static bool IsInfiniteBazooka;
	public static bool IsInfiniteGrenades;

	/// <summary>
	/// The dodge counter at which the dodge step shows; negative shows it at any count.
	/// </summary>
	public static int NeedJump;

	private static int PassedLevelsCount
	{
		get { return Singleton.LevelProgression.PassedLevelsCount; }
	}

	/// <summary>
	/// The mission last loaded is played for the first time: it is not passed yet and its play is
	/// not lost (a failed stage ends it on the result screen; until that screen shows, the play
	/// keeps its tutorial), or it has just been won for the first time (the result's copy of its
	/// progression, taken before the win was saved, has no star) and stays loaded through its win
	/// screen.
	/// </summary>
	private static bool IsFirstPlayOf(string levelName)
	{
		LevelProgressionInformation before = WinLoseProcessor.LastLevelProgression;
		return LevelRoot.LoadedLevelDescription != null && LevelRoot.LoadedLevelDescription.levelName == levelName
			&& (Singleton.LevelProgression.GetPassedByName(levelName) == null && !(LevelRoot.CurrentStage != null && LevelRoot.CurrentStage.CompleteFailed && UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu)) != null)
				|| GameplayRoot.IsLevelFinished && before != null && before.SceneName == levelName && before.StarsCount == 0);
	}

	private static bool IsOnMap
	{
		get { return !Utils.IsInMission; }
	}

	public static bool IsFirstMission
	{
		get { return IsFirstPlayOf(FIRST_MISSION); }
	}

	public static bool IsSecondMission
	{
		get { return IsFirstPlayOf(SECOND_MISSION); }
	}

	/// <summary>
	/// The first mission played after the tutorial: two levels passed before it, three after.
	/// </summary>
	public static bool IsNextMission
	{
		get
		{
			return LevelRoot.LoadedLevelDescription != null && !IsFirstMission && !IsSecondMission
				&& IsFirstPlayOf(LevelRoot.LoadedLevelDescription.levelName) && PassedLevelsCount >= 2 && PassedLevelsCount <= 3;
		}
	}

	/// <summary>
	/// The map between the two tutorial missions.
	/// </summary>
	public static bool IsFirstMap
	{
		get { return IsOnMap && PassedLevelsCount == 1; }
	}

	/// <summary>
	/// The map after the tutorial missions, until the next mission is passed.
	/// </summary>
	public static bool IsSecondMap
	{
		get { return IsOnMap && PassedLevelsCount == 2; }
	}

	/// <summary>
	/// On the first map the machine gun must be bought before the second mission can start.
	/// </summary>
	public static bool IsForcingPurchase
	{
		get
		{
			if (!IsFirstMap)
			{
				return false;
			}
			InventoryShopItem item = Singleton.ShopData.FindShopItemById(FORCED_PURCHASE_ITEM);
			return item != null && !item.IsPurchaised();
		}
	}

	/// <summary>
	/// The upgrade screen tutorial ends with the first upgrade bought.
	/// </summary>
	public static bool IsFinishUpgradeTutorial
	{
		get { return !Singleton.WeaponManager.IsNullUpgrades(); }
	}

	public static bool IsTutorialEnded
	{
		get { return PassedLevelsCount >= 2; }
	}
}
