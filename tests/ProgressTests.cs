/*
 * Exercises the game's progression features end to end: level-up and rate-me popups, achievements,
 * tutorials, campaign, star, season and bureau rewards, and endless-mode leaderboards and score
 * challenges. Each test starts the program through TestWorld, changes state on the Singleton
 * services, advances frames with EngineLoop, taps controls through UIManager, and asserts on
 * balances, popups, HUD states or captured log text. Many tests flush StorageManagerCached and
 * restart with keepSave: true to prove that a reward is paid once and a step stays done across a
 * reload. Tests that change process-wide or static state (an environment variable,
 * PlayGameServices.DeviceAccount, received challenges, SpyMissionHelper) restore it so later tests
 * start clean.
 */
using System;
using UnityEngine;
using Xunit;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;

/// <summary>Progression rewards, achievements, tutorial, rate me, challenges and leaderboards.</summary>
public class ProgressTests
{
	/// <summary>
	/// Finds the UIButton named name anywhere under root, fails the test if the simulated tap is
	/// refused, then runs two frames so the button's handler has taken effect before the caller
	/// asserts.
	/// </summary>
	static void Tap(Component root, string name)
	{
		Assert.True(UIManager.instance.SimulateTap(Utils.FindComponent<UIButton>(root.gameObject, name)));
		EngineLoop.Frames(2);
	}

	[Fact]
	public void EndlessChallengeHelpersAreFoundByTheirOwnLeaderboard()
	{
		TestWorld.Start(3);
		// Assert.Same checks identity, so each leaderboard id must map to the very helper instance
		// the Singleton exposes, not to an equal copy.
		Assert.Same(Singleton.EndlessChallengeHelperCharlieGroup, Singleton.GetEndlessChallengeHelper("FLCN_BOARD_LAB_GROUP_3"));
		Assert.Same(Singleton.EndlessChallengeHelper, Singleton.GetEndlessChallengeHelper("FLCN_LAB_DEFENCE"));
	}

	[Fact]
	public void ForcedPurchaseStepStaysDoneAfterReload()
	{
		TestWorld.Start(3);
		// Recording mission101 this way puts the tutorial into its forced-purchase step, which the
		// next line confirms.
		Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		Assert.True(TutorialHelper.IsForcingPurchase);
		InventoryShopItem smg = Singleton.ShopData.FindShopItemById("smg1");
		// Both currencies are credited generously so the purchase cannot fail for lack of funds,
		// whichever currency smg1 costs.
		Singleton.PlayerData.AddSoftCurrency(100000, "test", "CREDIT_SC");
		Singleton.PlayerData.AddHardCurrency(100000, PlayerData.HCSource.Purchase, "test", "CREDIT_SC");
		smg.Purchase();
		Assert.False(TutorialHelper.IsForcingPurchase);
		// Writes the cached save to storage; without it the keepSave restart could read the save
		// from before the purchase and bring the forced step back.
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
			// TestWorld.Log returns the text logged while its action runs; the first Aquire plus
			// one frame must report the achievement at full progress.
			Assert.Contains("achievement FLCN_ACHIEVE_FIRST_BLOOD at 100%", TestWorld.Log(() => { achievements.Aquire(); EngineLoop.Frame(); }));
			// A second Aquire must not report the same achievement again, so completion is
			// recorded once.
			Assert.DoesNotContain("FLCN_ACHIEVE_FIRST_BLOOD", TestWorld.Log(achievements.Aquire));
			StorageManagerCached.Flush();

			// The second kill is counted after the reload, so the expected 2% depends on the kill
			// from before the flush surviving in the save.
			TestWorld.Start(3, keepSave: true);
			Singleton.AchievementsManager.EnemyKilled(WeaponType.MACHINE_GUN, false);
			Singleton.AchievementsManager.AcumulatePerLevelStatistics();
			Assert.Contains("achievement FLCN_ACHIEVE_ACHIEVE_ROOKIE at 2%", TestWorld.Log(Singleton.AchievementsManager.Aquire));
		}
		finally
		{
			// Clearing the account and signing in again keeps this test's account out of later
			// tests, even when an assertion fails.
			PlayGameServices.DeviceAccount = null;
			PlayGameServices.SignIn();
		}
	}

	[Fact]
	public void RateNowPaysOnceAndTheAskStops()
	{
		// The environment variable is process-wide, so the finally block clears it again;
		// otherwise every later test would run as this build type.
		Environment.SetEnvironmentVariable("BUILD_TYPE", "google");
		try
		{
			TestWorld.Start(3);
			PlayerData player = Singleton.PlayerData;
			// Raises XP in steps of 10 until the derived Level reaches 3, the level at which the
			// rate-me popup becomes eligible.
			while (player.Level < 3)
				player.XP += 10;
			EngineLoop.Frames(2); // the level-up screen shows first
			Assert.True(RateMePopupWindow.ShouldShow());
			RateMePopupWindow window = PopupManager.CreateRateMeWindow();
			EngineLoop.Frames(2);
			// Snapshots the balance so the assertion below checks a payout of exactly 5 hard
			// currency, whatever the start balance.
			int hard = player.HardCurrency;
			Tap(window, "RateNowButton");
			Assert.Equal(hard + 5, player.HardCurrency);
			// The popup must be destroyed and must not ask again once the player has rated.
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
		EngineLoop.Frames(2); // the level-up screen shows first
		// The cap of 5 stops the loop if ShouldShow never turns false; the exact count is asserted
		// below.
		int shown = 0;
		while (RateMePopupWindow.ShouldShow() && shown < 5)
		{
			RateMePopupWindow window = PopupManager.CreateRateMeWindow();
			EngineLoop.Frames(2);
			Tap(window, button);
			shown++;
		}
		// NeverAsk ends the asking after one showing; Remind allows three showings in all. Neither
		// button marks the game as rated.
		Assert.Equal(button == "NeverAskButton" ? 1 : 3, shown);
		Assert.False(player.GameRated);
	}

	[Fact]
	public void EndCampaignPaysItsRewardAndMarksTheCampaignEnded()
	{
		TestWorld.Start(3);
		int soft = Singleton.PlayerData.SoftCurrency;
		// Creating the window pays the reward at once, before any tap: 300 soft currency here,
		// with CurrencyReward selecting which balance.
		MapView.EndCampaignInfo info = new MapView.EndCampaignInfo { CampaignName = "UTAH", CompleteReward = 300, CurrencyReward = "soft" };
		PopupEndCampaign popup = PopupManager.CreateEndCampaignWindow(info);
		EngineLoop.Frames(2);
		Assert.Equal(soft + 300, Singleton.PlayerData.SoftCurrency);
		// The campaign's name must also be stored in the EndedCampaigns list; null is the default
		// returned when the key is absent.
		Assert.Contains("UTAH", StorageHelper.ReadXml<System.Collections.Generic.List<string>>("EndedCampaigns", null));
		Tap(popup, "ContinueButton");
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupEndCampaign)));
	}

	[Fact]
	public void LevelUpScreenPaysItsOwnLevelsRewardOnce()
	{
		TestWorld.Start(3);
		PlayerData player = Singleton.PlayerData;
		int hard = player.HardCurrency;
		// Two levels are gained in one pass, so two level-up screens are due.
		while (player.Level < 3) // two levels at once: the first screen is level 2's
			player.XP += 10;
		EngineLoop.Frames(60);
		LevelUpScreen screen = UnityEngine.Object.FindObjectOfType(typeof(LevelUpScreen)) as LevelUpScreen;
		Assert.NotNull(screen);
		// Only level 2's HardReward is paid so far: if that reward were R, the balance is hard +
		// R, with level 3's reward not yet added.
		Assert.Equal(hard + player.LevelsHCReward.Find(r => r.Level == 2).HardReward, player.HardCurrency);
		Assert.Equal("2", Utils.FindTransform(screen.transform, "GoldTextCenter").Find("Text").GetComponent<SpriteText>().Text); // its plate: level 2's gold
		Assert.True(GUIUtils.ShouldShowLevelUpScreen()); // level 3's screen waits for the map
		EngineLoop.Frames(60);
		// After another 60 frames the balance has not changed, so neither level 2's screen paying
		// twice nor level 3's screen paying early passes this check.
		Assert.Equal(hard + player.LevelsHCReward.Find(r => r.Level == 2).HardReward, player.HardCurrency);
	}

	[Theory]
	[InlineData("challenge", typeof(TestChallenge))]
	[InlineData("survial_test", typeof(SurvialScript))]
	public void DebugScenesOpenTheirScreens(string scene, Type screen)
	{
		TestWorld.Start(3);
		// Each data row pairs a debug scene with the component its screen must create within five
		// frames.
		Application.LoadLevel(scene);
		EngineLoop.Frames(5);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(screen));
	}

	[Fact]
	public void MapShowsTheStarsRewardOnceAndPaysIt()
	{
		TestWorld.Start(3);
		// With all three flags set, mission101 earns the stars that trigger the map's reward popup
		// after the reload.
		Singleton.LevelProgression.AddLevelToList("mission101", true, true, true);
		StorageManagerCached.Flush();
		TestWorld.Start(3, keepSave: true);
		int soft = Singleton.PlayerData.SoftCurrency;
		EngineLoop.Frames(200);
		PopupStarsReward popup = UnityEngine.Object.FindObjectOfType(typeof(PopupStarsReward)) as PopupStarsReward;
		Assert.NotNull(popup);
		// The 500 soft currency is already credited while the popup is still on screen, before
		// Continue is tapped.
		Assert.Equal(soft + 500, Singleton.PlayerData.SoftCurrency);
		Tap(popup, "ContinueButton");
		EngineLoop.Frames(200);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupStarsReward)));
		// A further keepSave restart must neither show the popup again nor pay a second time.
		TestWorld.Start(200, keepSave: true);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupStarsReward)));
		Assert.Equal(soft + 500, Singleton.PlayerData.SoftCurrency);
	}

	[Theory]
	[InlineData("dailybonus_sc_1", 500)]
	[InlineData("dailybonus_hc_1", 10)]
	[InlineData("smg2", 1)]
	public void StarsRewardGivesItsItemOrCurrency(string reward, int number)
	{
		TestWorld.Start(3);
		PlayerData player = Singleton.PlayerData;
		// Picks what to measure for each reward: the soft balance, the hard balance, or smg2's
		// ownership as 0 or 1, so the expected gain is always before + number.
		Func<int> balance = reward == "dailybonus_sc_1" ? () => player.SoftCurrency : reward == "dailybonus_hc_1" ? () => player.HardCurrency : () => Singleton.ShopData.FindShopItemById("smg2").IsPurchaised() ? 1 : 0;
		int before = balance();
		// Creating the window alone must grant the reward; no button is tapped.
		PopupManager.CreateRewardWindow(new StarsRewardData.StarsRewardInfo { Stars = 3, Reward = reward, RewardNumber = number });
		Assert.Equal(before + number, balance());
	}

	[Fact]
	public void MapShowsTheOneTimePrizeOnceInItsSeason()
	{
		// Fixes the network time the season check reads for everything inside the lambda.
		TestWorld.AtNetworkTime(new DateTime(2013, 12, 25, 12, 0, 0), () =>
		{
			TestWorld.Start(3);
			Singleton.LevelProgression.AddLevelToList("mission101", false, false, false);
			Singleton.LevelProgression.AddLevelToList("mission102", false, false, false);
			DailyBonusHelper.AcknowledgePendingDailyBonusReward();
			// The prize is granted while the map loads after the restart, and the credit line
			// appears in that restart's log.
			Assert.Contains("CREDIT_IN_GAME_AWARD (One Time Prize)", TestWorld.Log(() => TestWorld.Start(200, keepSave: true)));
			PopupOneTimePrize popup = UnityEngine.Object.FindObjectOfType(typeof(PopupOneTimePrize)) as PopupOneTimePrize;
			Tap(popup, "ContinueButton");
			// After Continue, a further restart logs no prize and shows no popup: the prize is
			// given once per season.
			Assert.DoesNotContain("One Time Prize", TestWorld.Log(() => TestWorld.Start(200, keepSave: true)));
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupOneTimePrize)));
		});
	}

	[Fact]
	public void SeasonStorePrizeIsRecordedUnderTheKeyTheSeasonCheckReads()
	{
		TestWorld.Start(5);
		// The season key is built from eventId, so this prize must be recorded under
		// SeasonStoreInfo.christmas.
		OneTimePrizeInfo prize = new OneTimePrizeInfo { eventId = "christmas", anniversary = 2012, currentYear = 2013, weaponId = "smg2", prefab = "Assets/Resources/GUI/Prefabs/Store/Icons/Smg2.prefab" };
		PopupOneTimePrize popup = PopupManager.CreateOneTimePrizeWindow(prize, true);
		// The record is written when the window is created, before Continue is tapped; 0 is the
		// default for a missing key.
		Assert.Equal(1, StorageHelper.ReadXml("SeasonStoreInfo.christmas", 0));
		Tap(popup, "ContinueButton");
		EngineLoop.Frames(10);
		// Continue sends the player to the map with the store as the first view.
		Assert.Equal(MapFlowScript.TypeView.Store, MapFlowScript.FirstView);
	}

	[Fact]
	public void BureauUnlockPaysThePassedMissionsGrantOnce()
	{
		TestWorld.Start(0);
		// Passing mission103 is what unlocks the bureau group on the map below.
		Singleton.LevelProgression.AddLevelToList("mission103", false, false, false);
		int axis = Singleton.PlayerData.AxisCurrency;
		EngineLoop.Frames(200);
		PopupBureauUnlock popup = UnityEngine.Object.FindObjectOfType(typeof(PopupBureauUnlock)) as PopupBureauUnlock;
		Assert.True(Singleton.ShopData.IsBureauGroupUnlocked());
		// The unlock grants 20 axis currency, paid by the time the popup is on screen.
		Assert.Equal(axis + 20, Singleton.PlayerData.AxisCurrency);
		Tap(popup, "BureauStore");
		EngineLoop.Frames(10);
		Assert.Equal(MapFlowScript.TypeView.Store, MapFlowScript.FirstView);
		StorageManagerCached.Flush();
		// After a flush and restart neither the popup nor the grant repeats.
		TestWorld.Start(200, keepSave: true);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupBureauUnlock)));
		Assert.Equal(axis + 20, Singleton.PlayerData.AxisCurrency);
	}

	[Fact]
	public void MainMenuIntelButtonShowsTheBureauInfo()
	{
		TestWorld.Start(5);
		Singleton.ShopData.UnlockBureauGroup();
		// A spy sighting that an earlier test left in SpyMissionHelper's static would take the button's place.
		SpyMissionHelper.SpyInfo?.ListAllMissionsKontagentIds.Clear();
		// HostProgram.Run presses controls by name or scene path; the main menu needs five frames
		// to build before its Intel button can be pressed.
		HostProgram.Run("press MainMenuButton");
		EngineLoop.Frames(5);
		HostProgram.Run("press MainMenu(Clone)/Buttons/IntellButton");
		PopupBureauInfo popup = UnityEngine.Object.FindObjectOfType(typeof(PopupBureauInfo)) as PopupBureauInfo;
		Assert.NotNull(popup);
		// Only the start of the text is checked, since the rest of the sentence follows it.
		Assert.StartsWith("Win axis plans ", popup.transform.Find("Offset/Section1/SubText").GetComponent<SpriteText>().Text);
	}

	/// <summary>Checks that the map tutorial's arrow points at target (it bounces within 50 units); returns the shown message.</summary>
	static string Hint(Transform target)
	{
		TutorialMapView view = UnityEngine.Object.FindObjectOfType(typeof(TutorialMapView)) as TutorialMapView;
		Transform arrow = view.transform.Find("tutorialArrow");
		Assert.True(arrow.gameObject.activeSelf);
		// Only the on-screen plane counts, so z is zeroed before the distance is measured against
		// the 50-unit bounce.
		Vector3 gap = arrow.position - target.position;
		gap.z = 0;
		Assert.InRange(gap.magnitude, 0f, 50f);
		// Returns null while the hint panel is hidden, so a caller can check that the arrow points
		// somewhere with no message shown.
		return view.GetComponent<MapsScreen_HideableElement>().Visible ? view.GetComponentInChildren<SpriteText>().Text : null;
	}

	[Fact]
	public void MapTutorialLeadsFromTheCampaignToTheMachineGunAndBack()
	{
		TestWorld.Start(3);
		Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		Singleton.PlayerData.XP = 100; Singleton.PlayerData.OldLevel = 2; // mission101's level 2, where smg1 unlocks; its level-up screen seen
		Singleton.PlayerData.AddSoftCurrency(100000, "test", "CREDIT_SC");
		StorageManagerCached.Flush();
		TestWorld.Start(100, keepSave: true);
		// The first chapter button of the map is where the tutorial's first arrow must point.
		Transform campaign = (UnityEngine.Object.FindObjectOfType(typeof(MapView)) as MapView).MapChapterButtons[0];
		Assert.Equal("Select a campaign", Hint(campaign));

		Assert.True(UIManager.instance.SimulateTap(campaign.GetComponent<UIButton>()));
		EngineLoop.Frames(100);
		CampaignView campaignView = UnityEngine.Object.FindObjectOfType(typeof(CampaignView)) as CampaignView;
		// The true argument includes inactive children, so the mission 102 button is found even if
		// it is not yet shown.
		Assert.Equal("Select a new mission", Hint(Array.Find(campaignView.GetComponentsInChildren<ButtonItem>(true), b => b.MissionNumber == 102).transform));

		HostProgram.Run("press MainStoreButton");
		EngineLoop.Frames(100);
		// Finds the store plate for smg1 among all plates by its item id.
		InventoryStoreFrontItemPlate smg = Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(InventoryStoreFrontItemPlate)), p => ((InventoryStoreFrontItemPlate)p).GetItemId() == "smg1") as InventoryStoreFrontItemPlate;
		Transform buy = smg.GetComponentInChildren<BuyEquipEquippedHandler>().transform;
		Assert.Equal("PURCHASE A MACHINE GUN", Hint(buy));

		Assert.True(UIManager.instance.SimulateTap(buy.GetComponentInChildren<UIButton>()));
		EngineLoop.Frames(100);
		// Buying the machine gun ends the forced purchase, and the arrow then points at the back
		// icon with no message.
		Assert.False(TutorialHelper.IsForcingPurchase);
		Assert.Null(Hint(GameObject.Find("BackIcon").transform));
	}

	static EHUDElementState Hud(string element)
	{
		// GameObject.Find only returns active objects, so each element must stay active and show
		// hidden or disabled only through its Visibility value.
		return GameObject.Find("HUD/HUD_Common/" + element).GetComponent<HUD_Element>().Visibility;
	}

	/// <summary>The hint's text while it shows, else null.</summary>
	static string MissionHint()
	{
		return Hud("TutorialHint") == EHUDElementState.Active ? GameObject.Find("HUD/HUD_Common/TutorialHint/text").GetComponent<SpriteText>().Text : null;
	}

	/// <summary>mission101's first play opens in cover on the tutorial: each step shows its hint and arrow and leaves
	/// only its own button to tap (later ones hidden, earlier ones greyed out); the tap moves on to the next step, and
	/// the first shot ends the hints.</summary>
	[Fact]
	public void MissionTutorialLeadsFromCoverToScopeToFire()
	{
		TestWorld.LoadMission("mission101", 90);
		// Each row names the button to tap, the hint expected before the tap, and the
		// space-separated elements that must be disabled or hidden at that step.
		foreach ((string tap, string hint, string disabled, string hidden) in new[] {
			("CoverButton", "TAP THE COVER BUTTON TO STAND UP", "", "ScopeButton FireButton MedkitButton"),
			("ScopeButton", "TAP THE SCOPE BUTTON", "CoverButton", "FireButton MedkitButton"),
			("FireButton", "DRAG YOUR FINGER TO AIM AND TAP THE FIRE BUTTON TO FIRE", "CoverButton ScopeButton", "MedkitButton") })
		{
			Assert.Equal(hint, MissionHint());
			Assert.Equal(EHUDElementState.Active, Hud("TutorialArrow"));
			Assert.Equal(EHUDElementState.Active, Hud(tap));
			// RemoveEmptyEntries matters for the first row, whose disabled list is empty: without
			// it, Split yields one empty name and Hud would look up the HUD_Common root itself.
			foreach (string element in disabled.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				Assert.Equal(EHUDElementState.Disabled, Hud(element));
			foreach (string element in hidden.Split(' '))
				Assert.Equal(EHUDElementState.Hidden, Hud(element));
			Assert.True(UIManager.instance.SimulateTap("HUD/HUD_Common/" + tap));
			// Forty frames let the tutorial advance to the next step before the next row is
			// checked.
			EngineLoop.Frames(40);
		}
		// After the shot the hint and arrow are gone, and cover and scope are active again.
		Assert.Null(MissionHint());
		Assert.Equal(EHUDElementState.Hidden, Hud("TutorialArrow"));
		Assert.Equal(EHUDElementState.Active, Hud("CoverButton"));
		Assert.Equal(EHUDElementState.Active, Hud("ScopeButton"));
	}

	/// <summary>Starts the program and loads mission101, the tutorial mission, as its briefing does: passed already
	/// (a replay) or not (the first play).</summary>
	static void LoadTutorialMission(bool passed)
	{
		TestWorld.Start(3);
		if (passed)
			Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		// Loads the mission the way its briefing does, through the loading screen with a factoid
		// hint.
		Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName("mission101"), "LoadingScreenBrief", true, HintMessageType.Factoid);
	}

	/// <summary>Once mission101 is passed, its replay shows no tutorial step: no hint, no arrow, the fire button free.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MissionTutorialShowsOnlyOnTheFirstPlay(bool passed)
	{
		LoadTutorialMission(passed);
		EngineLoop.Frames(90);
		Assert.Equal(passed ? null : "TAP THE COVER BUTTON TO STAND UP", MissionHint());
		Assert.Equal(passed ? EHUDElementState.Hidden : EHUDElementState.Active, Hud("TutorialArrow"));
		// On the first play the fire button stays hidden until its tutorial step; on a replay it
		// is active from the start.
		Assert.Equal(passed ? EHUDElementState.Active : EHUDElementState.Hidden, Hud("FireButton"));
	}

	/// <summary>Outside the two tutorial missions, the first time the player falls to a quarter of his health with a
	/// medkit in stock, time stops on "USE MEDKIT" with the arrow on the medkit button and every other control greyed
	/// out; the medkit heals, time runs on and the hint is not shown again.</summary>
	[Fact]
	public void MissionTutorialPointsAtTheMedkitWhenHurt()
	{
		TestWorld.LoadMission("mission103");
		Singleton.PlayerData.MedkitsAmount = 1;
		// Damage of 0.8 times MaxHealth leaves a fifth of it: with a MaxHealth of 100, 80 damage
		// leaves 20, below the quarter threshold of 25.
		PlayerRoot.Instance.gameObject.SendMessage("OnHit", new HitDescriptor { damage = Singleton.PlayerData.MaxHealth * 0.8f, projectileOwner = WeaponOwner.EnemyHuman, hitType = WeaponHitType.COMMON });
		EngineLoop.Frames(5);
		Assert.Equal("USE MEDKIT", MissionHint());
		Assert.Equal(EHUDElementState.Active, Hud("TutorialArrow"));
		Assert.Equal(EHUDElementState.Active, Hud("MedkitButton"));
		foreach (string element in new[] { "FireButton", "ScopeButton", "CoverButton", "ReloadButton", "AirStrikeButton" })
			Assert.Equal(EHUDElementState.Disabled, Hud(element));
		// Time is stopped while the medkit hint is shown.
		Assert.Equal(0f, TimeManager.TimeScale);

		Assert.True(UIManager.instance.SimulateTap("HUD/HUD_Common/MedkitButton"));
		EngineLoop.Frames(5);
		Assert.Null(MissionHint());
		Assert.Equal(1f, TimeManager.TimeScale);
		Assert.Equal(0, Singleton.PlayerData.MedkitsAmount);
		// The medkit is used, time runs again, and the saved flag that keeps the hint from
		// returning is set.
		Assert.True(Singleton.PlayerData.ShowedHintUseMedKit);
	}

	/// <summary>Runs the test with the given player signed in, and nobody after it.</summary>
	static void SignedIn(string account, Action test)
	{
		PlayGameServices.DeviceAccount = account;
		try
		{
			// Logs in for the account set above before the test body runs.
			SocialHelper.Login(null);
			test();
		}
		finally
		{
			// Received challenges are static, so they are cleared along with the account to keep
			// them out of later tests.
			Zenmetor.GameCenterExtensions.ReceivedChallenges.Clear();
			PlayGameServices.DeviceAccount = null;
			PlayGameServices.SignIn();
		}
	}

	static Zenmetor.GameCenterExtensions.ScoreChallenge ChallengeFrom(string friend, string player, long score)
	{
		// Builds a challenge on the FLCN_LAB_DEFENCE board, issued today by friend to player for
		// the given score.
		return new Zenmetor.GameCenterExtensions.ScoreChallenge { issuingPlayerID = friend, receivingPlayerID = player, issueDate = DateTime.Today, score = new Zenmetor.GameCenterExtensions.ChallengeScore { leaderboardID = "FLCN_LAB_DEFENCE", value = score } };
	}

	[Fact]
	public void EndlessLeaderboardRowOpensThePlayersInfo() => SignedIn("dan", () =>
	{
		TestWorld.Start(30);
		// Reports 1234 for the signed-in player so the global board has a row for dan.
		SocialHelper.ReportLeaderboard("FLCN_LAB_DEFENCE", 1234, Utils.CreatePlayerLeaderboardContext(true));
		TestWorld.OpenEndlessView();
		Assert.True(UIManager.instance.SimulateTap("GlobalButton"));
		EngineLoop.Frames(20);
		UserInfo row = Array.Find(UnityEngine.Object.FindObjectsOfType(typeof(UserInfo)), u => ((UserInfo)u).transform.Find("Name").GetComponent<UILabel>().text == "dan") as UserInfo;
		// The score is shown with a thousands separator, as 1,234.
		Assert.Equal("1,234", row.transform.Find("Score").GetComponent<SpriteText>().Text);
		Assert.True(UIManager.instance.SimulateTap(row.ChangeButton));
		PopupUserInfo info = UnityEngine.Object.FindObjectOfType(typeof(PopupUserInfo)) as PopupUserInfo;
		Assert.Equal("1,234", info.transform.Find("Score").GetComponent<SpriteText>().Text);
		// The popup shows the player's first weapon under its localized name.
		Assert.Equal(Strings.GetString(Singleton.PlayerData.GetWeapon(0).NameId), info.transform.Find("Weapons/Weapon1/WeaponName").GetComponent<SpriteText>().Text);
	});

	[Fact]
	public void ChallengeFromThePlayersInfoReportsTheScoreAndIsNotResentForTheSameScore() => SignedIn("eve", () =>
	{
		TestWorld.Start(3);
		SocialHelper.ScoreInfo bob = new SocialHelper.ScoreInfo(new CustomUser("bob", "bob", null, true, UnityEngine.SocialPlatforms.UserState.Online), new CustomScore(DateTime.Now, "900", "FLCN_LAB_DEFENCE", 0, "bob", 900, 0), 2);
		// The window is opened with 1500 as the score to challenge bob with.
		PopupUserInfo info = PopupManager.CreateUserInfoWindow(bob, 1500, "FLCN_LAB_DEFENCE", true, false, UnityEngine.SocialPlatforms.UserScope.FriendsOnly, 2);
		Tap(info, "ChallengeButton");
		List<SocialHelper.ScoreInfo> board = null;
		// Loading the global board after the tap shows whether the challenge also reported eve's
		// score; the callback fills board after one frame.
		SocialHelper.LoadGlobalScores("FLCN_LAB_DEFENCE", UnityEngine.SocialPlatforms.TimeScope.AllTime, scores => board = new List<SocialHelper.ScoreInfo>(scores));
		EngineLoop.Frame();
		Assert.Equal(1500, board.Find(s => s.User.id == "eve").Score.value);
		StorageManagerCached.Flush();

		TestWorld.Start(3, keepSave: true);
		// After the reload, a challenge for the same 1500 is refused while 1501 is allowed, so
		// only a higher score can be resent.
		Assert.False(Singleton.EndlessChallengeHelper.CanSendScoreChallengeToPlayer("bob", 1500));
		Assert.True(Singleton.EndlessChallengeHelper.CanSendScoreChallengeToPlayer("bob", 1501));
		info = PopupManager.CreateUserInfoWindow(bob, 1500, "FLCN_LAB_DEFENCE", true, false, UnityEngine.SocialPlatforms.UserScope.FriendsOnly, 2);
		// For the score already sent, the challenge button is not shown.
		Assert.False(Utils.FindTransform(info.transform, "ChallengeButton").gameObject.activeSelf);
	});

	[Theory]
	[InlineData(701, 1, 0)]
	[InlineData(700, 0, 1)]
	[InlineData(300, 0, 1)]
	public void MultiplayerChallengeAgainstAFriendsScoreIsWonOrLostAndSaved(long score, int wins, int loses) => SignedIn("fay", () =>
	{
		TestWorld.Start(3);
		Zenmetor.GameCenterExtensions.ReceivedChallenges.Add(ChallengeFrom("bob", "fay", 700));
		MultiplayerChallengeHelper helper = new MultiplayerChallengeHelper("FLCN_LAB_DEFENCE");
		helper.Init();
		helper.SendScoreChallengeToPlayer("bob", score, "", null);
		helper.SaveChallenges();
		StorageManagerCached.Flush();
		// Answering bob's received challenge with a score marks that challenge declined.
		Assert.True(Zenmetor.GameCenterExtensions.ReceivedChallenges[0].Declined);

		TestWorld.Start(3, keepSave: true);
		helper = new MultiplayerChallengeHelper("FLCN_LAB_DEFENCE");
		// Loading with bob's profile restores the saved result after the restart, with no reply
		// pending from bob.
		helper.LoadChallenges(new List<UnityEngine.SocialPlatforms.IUserProfile> { new CustomUser("bob", "bob", null, true, UnityEngine.SocialPlatforms.UserState.Online) });
		Assert.Equal(wins, helper.GetPlayerWinsCount("bob"));
		Assert.Equal(loses, helper.GetPlayerLosesCount("bob"));
		Assert.False(helper.IsWaitReplyFromFriend("bob"));
	});

	[Fact]
	public void EndlessDebugScreenTakesTheSurvivalScoreUpToThePlayersLeaderboardBest() => SignedIn("gus", () =>
	{
		TestWorld.Start(3);
		SocialHelper.ReportLeaderboard("FLCN_LAB_DEFENCE", 4321, 0);
		// The reported best is not in SurvivalScore until the debug screen runs.
		Assert.Equal(0, Singleton.PlayerData.SurvivalScore);
		new GameObject("EndlessViewTemp").AddComponent<EndlessViewTemp>();
		EngineLoop.Frames(2);
		// Two frames after the debug screen is created, SurvivalScore equals the leaderboard best
		// reported above.
		Assert.Equal(4321, Singleton.PlayerData.SurvivalScore);
	});

	[Fact]
	public void FriendsChallengeIsListedForItsLeaderboardUntilDeclined() => SignedIn("hal", () =>
	{
		TestWorld.Start(3);
		Zenmetor.GameCenterExtensions.ScoreChallenge challenge = ChallengeFrom("bob", "hal", 800);
		Zenmetor.GameCenterExtensions.ReceivedChallenges.Add(challenge);
		EndlessChallengeHelper helper = Singleton.EndlessChallengeHelper;
		List<ScoreChallengeHelper.ScoreChallengeInfo> loaded = null;
		// The challenge is on FLCN_LAB_DEFENCE, so the endless helper lists it while the alpha
		// group's helper, given Assert.Empty as its callback, must list nothing.
		helper.LoadReceivedChallenges(list => loaded = list);
		Assert.Equal("bob", Assert.Single(loaded).FriendID);
		Singleton.EndlessChallengeHelperAlphaGroup.LoadReceivedChallenges(Assert.Empty);
		// Declining removes the challenge, so the helper reports none and its list loads empty.
		helper.DeclineChallenge("bob", challenge);
		Assert.False(helper.IsPlayerHasChallenges());
		helper.LoadReceivedChallenges(list => loaded = list);
		Assert.Empty(loaded);
	});

	/// <summary>mission101's first win logs the tutorial's first-mission step on its win screen; a replay's win, once
	/// the mission is passed, logs no first-play step.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void MissionTutorialLogsTheFirstWinOnlyOnce(bool passed)
	{
		LoadTutorialMission(passed);
		EngineLoop.Frames(30);
		string log = TestWorld.Log(() =>
		{
			// Two stages are cleared in turn, each given 300 frames to move on once its enemies
			// are dead.
			for (int stage = 0; stage < 2; stage++)
			{
				foreach (AIBehaviour ai in (AIBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(AIBehaviour)))
					if (ai.IsAlive && !ai.Ally) // the squad, and the stage's tank to a rocket's blast
						ai.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 1000f, damageForTank = 1000f, explosion = ai.IsTank, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON });
				EngineLoop.Frames(300);
			}
			InMissionUpsell upsell = (InMissionUpsell)UnityEngine.Object.FindObjectOfType(typeof(InMissionUpsell));
			if (upsell != null) // the won mission's offer holds back its result
				Tap(upsell, "CloseButton");
			EngineLoop.Frames(100);
		});
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu)));
		// The first-mission step is logged only when mission101 had not been passed before this
		// win.
		Assert.Equal(!passed, log.Contains("07_First_Mission_Completed"));
	}
}
