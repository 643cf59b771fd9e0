using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.Plugins.ASocial;

/// <summary>Progression rewards, achievements, tutorial, rate me, challenges and leaderboards.</summary>
public class ProgressTests
{
	static void Tap(Component root, string name)
	{
		Assert.True(UIManager.instance.SimulateTap(Utils.FindComponent<UIButton>(root.gameObject, name)));
		EngineLoop.Frames(2);
	}

	/// <summary>Runs the action and returns what it logged.</summary>
	static string Log(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	[Fact]
	public void EndlessChallengeHelpersAreFoundByTheirOwnLeaderboard()
	{
		TestWorld.Start(3);
		Assert.Same(Singleton.EndlessChallengeHelperCharlieGroup, Singleton.GetEndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_3"));
		Assert.Same(Singleton.EndlessChallengeHelper, Singleton.GetEndlessChallengeHelper("FLCN_LAB_DEFENCE"));
	}

	[Fact]
	public void ForcedPurchaseStepStaysDoneAfterReload()
	{
		TestWorld.Start(3);
		Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		Assert.True(TutorialHelper.IsForcingPurchase);
		InventoryShopItem smg = Singleton.ShopData.FindShopItemById("smg1");
		Singleton.PlayerData.AddSoftCurrency(100000, "test", "CREDIT_SC");
		Singleton.PlayerData.AddHardCurrency(100000, PlayerData.HCSource.Purchase, "test", "CREDIT_SC");
		smg.Purchase();
		Assert.False(TutorialHelper.IsForcingPurchase);
		StorageManagerCached.Flush();

		TestWorld.Start(3, keepSave: true);
		Assert.False(TutorialHelper.IsForcingPurchase);
		Assert.True(TutorialHelper.IsFirstMap);
	}

	[Fact]
	public void AchievementIsCompletedOnceAndItsCountIsSaved()
	{
		TestWorld.Start(3);
		PlayGameServices.DeviceAccount = "ann";
		try
		{
			AchievementsManager achievements = Singleton.AchievementsManager;
			achievements.EnemyKilled(WeaponType.MACHINE_GUN, false);
			achievements.AcumulatePerLevelStatistics();
			Assert.Contains("achievement FLCN_ACHIEVE_FIRST_BLOOD at 100%", Log(achievements.Aquire));
			Assert.DoesNotContain("FLCN_ACHIEVE_FIRST_BLOOD", Log(achievements.Aquire));
			StorageManagerCached.Flush();

			TestWorld.Start(3, keepSave: true);
			Singleton.AchievementsManager.EnemyKilled(WeaponType.MACHINE_GUN, false);
			Singleton.AchievementsManager.AcumulatePerLevelStatistics();
			Assert.Contains("achievement FLCN_ACHIEVE_ACHIEVE_ROOKIE at 2%", Log(Singleton.AchievementsManager.Aquire));
		}
		finally
		{
			PlayGameServices.DeviceAccount = null;
			PlayGameServices.SignIn();
		}
	}

	[Fact]
	public void RateNowPaysOnceAndTheAskStops()
	{
		Environment.SetEnvironmentVariable("BUILD_TYPE", "google");
		try
		{
			TestWorld.Start(3);
			PlayerData player = Singleton.PlayerData;
			while (player.Level < 3)
				player.XP += 10;
			Assert.True(RateMePopupWindow.ShouldShow());
			RateMePopupWindow window = PopupManager.CreateRateMeWindow();
			EngineLoop.Frames(2);
			int hard = player.HardCurrency;
			Tap(window, "RateNowButton");
			Assert.Equal(hard + 5, player.HardCurrency);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(RateMePopupWindow)));
			Assert.False(RateMePopupWindow.ShouldShow());
		}
		finally
		{
			Environment.SetEnvironmentVariable("BUILD_TYPE", null);
		}
	}

	[Theory]
	[InlineData("NeverAskButton")]
	[InlineData("RemindButton")]
	public void RateMeIsAskedAtMostThreeTimes(string button)
	{
		TestWorld.Start(3);
		PlayerData player = Singleton.PlayerData;
		while (player.Level < 3)
			player.XP += 10;
		int shown = 0;
		while (RateMePopupWindow.ShouldShow() && shown < 5)
		{
			RateMePopupWindow window = PopupManager.CreateRateMeWindow();
			EngineLoop.Frames(2);
			Tap(window, button);
			shown++;
		}
		Assert.Equal(button == "NeverAskButton" ? 1 : 3, shown);
		Assert.False(player.GameRated);
	}

	[Fact]
	public void EndCampaignPaysItsRewardAndMarksTheCampaignEnded()
	{
		TestWorld.Start(3);
		int soft = Singleton.PlayerData.SoftCurrency;
		MapView.EndCampaignInfo info = new MapView.EndCampaignInfo { CampaignName = "UTAH", CompleteReward = 300, CurrencyReward = "soft" };
		PopupEndCampaign popup = PopupManager.CreateEndCampaignWindow(info);
		EngineLoop.Frames(2);
		Assert.Equal(soft + 300, Singleton.PlayerData.SoftCurrency);
		Assert.Contains("UTAH", StorageHelper.ReadXml<System.Collections.Generic.List<string>>("EndedCampaigns", null));
		Tap(popup, "ContinueButton");
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupEndCampaign)));
	}

	[Fact]
	public void LevelUpScreenPaysTheLevelRewardOnce()
	{
		TestWorld.Start(3);
		PlayerData player = Singleton.PlayerData;
		int hard = player.HardCurrency;
		while (player.Level < 2)
			player.XP += 10;
		EngineLoop.Frames(60);
		LevelUpScreen screen = UnityEngine.Object.FindObjectOfType(typeof(LevelUpScreen)) as LevelUpScreen;
		Assert.NotNull(screen);
		Assert.Equal(hard + player.LevelsHCReward.Find(r => r.Level == 2).HardReward, player.HardCurrency);
		Assert.False(GUIUtils.ShouldShowLevelUpScreen());
		EngineLoop.Frames(60);
		Assert.Equal(hard + player.LevelsHCReward.Find(r => r.Level == 2).HardReward, player.HardCurrency);
	}

	[Fact]
	public void ChallengeSceneOpensTheChallengeScreen()
	{
		TestWorld.Start(3);
		Application.LoadLevel("challenge");
		EngineLoop.Frames(5);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(TestChallenge)));
	}
}
