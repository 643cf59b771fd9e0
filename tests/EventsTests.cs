using System;
using UnityEngine;
using Xunit;
using PGS = Zenmetor.Plugins.ASocial.PlayGameServices;

/// <summary>Timed events and their prizes, spy missions, endless waves and arcade planes.</summary>
public class EventsTests
{
	/// <summary>Starts the program with a signed-in player online, as the event screens need.</summary>
	static void StartOnline()
	{
		TestWorld.Start(30);
		PGS.DeviceAccount = "player@example.com";
		PGS.SignIn();
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	static void SignOut()
	{
		PGS.DeviceAccount = null;
		PGS.SignIn();
	}

	// The endless screen shows the current event's prizes and starts the event; a beaten prize wave is
	// paid by the win popup the next time the screen checks the event.
	[Fact]
	public void EndlessScreenStartsTheEventAndPaysAWonPrize()
	{
		StartOnline();
		try
		{
			EndlessView view = TestWorld.OpenEndlessView();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupEventPrizes)));
			GameEventInfo info = EndlessEventHelper.GetCurrentEventInfo();
			Assert.Equal("event_3", info.NameEvent);
			Assert.True(info.IsStarted);

			Assert.NotNull(EndlessEventHelper.CheckWaveForGivePrize(EndlessEventHelper.GetCurrentEvent(), 5));
			int soft = Singleton.PlayerData.SoftCurrency;
			view.EnableView(true, true);
			EngineLoop.Frames(5);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupWinEventPrize)));
			Assert.Equal(soft + 1000, Singleton.PlayerData.SoftCurrency);
			Assert.Contains("1", EndlessEventHelper.GetCurrentEventInfo().GivedPrizesList);
		}
		finally
		{
			SignOut();
		}
	}

	// A wave prize needs exactly its wave, a score prize at least its score; a leader prize never comes
	// from either, and nothing is won before the event is started.
	[Theory]
	[InlineData(true, "wave", 5, "1")]
	[InlineData(true, "wave", 6, null)]
	[InlineData(true, "score", 5000, "2")]
	[InlineData(true, "score", 9000, "2")]
	[InlineData(true, "score", 4999, null)]
	[InlineData(false, "wave", 5, null)]
	[InlineData(false, "score", 5000, null)]
	public void EventPrizeConditions(bool started, string kind, int value, string prizeId)
	{
		StartOnline();
		try
		{
			GameEvent current = EndlessEventHelper.GetCurrentEvent();
			GameEventInfo info = new GameEventInfo(current.GameEventName);
			info.IsStarted = started;
			EndlessEventHelper.SaveEventInfo(info);
			GameEvent.GameEventPrize prize = kind == "wave" ? EndlessEventHelper.CheckWaveForGivePrize(current, value)
				: EndlessEventHelper.CheckScoreForGivePrize(current, value);
			Assert.Equal(prizeId, prize == null ? null : prize.PrizeID);
			Assert.Equal(prizeId == null ? new string[0] : new[] { prizeId }, EndlessEventHelper.GetCurrentEventInfo().NeedGivePrizesList.ToArray());
		}
		finally
		{
			SignOut();
		}
	}

	/// <summary>Starts with the bureau unlocked and today's bonus taken, and goes from the main menu to the map.</summary>
	static PopupSpySightings OpenMapWithBureau()
	{
		TestWorld.Start(0);
		GameStatistic.SetValue("ShowBureau", 0); // the session's statistics outlive the test world; a new session has none
		Singleton.ShopData.UnlockBureauGroup();
		DailyBonusHelper.AcknowledgePendingDailyBonusReward();
		EngineLoop.Frames(30);
		HostProgram.Run("press MainMenu(Clone)/Buttons/CampaignButton");
		EngineLoop.Frames(30);
		return UnityEngine.Object.FindObjectOfType(typeof(PopupSpySightings)) as PopupSpySightings;
	}

	/// <summary>Opens the sightings popup and tries the slot that holds mission101, which loads it as a spy mission.</summary>
	static void TrySpyMission101()
	{
		PopupSpySightings popup = OpenMapWithBureau();
		int slot = SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.IndexOf(1) + 1;
		UIManager.instance.SimulateTap(popup.transform.Find("Offset/MissionsOffset/slot" + slot + "/TryButton").GetComponent<UIButton>());
		EngineLoop.Frames(300);
	}

	// With no saved spy the map offers a sighting of countOfMaps missions; trying one loads it as a spy
	// mission and counts today's try.
	[Fact]
	public void SpySightingOnTheMapLoadsTheSpyMission()
	{
		PopupSpySightings popup = OpenMapWithBureau();
		Assert.NotNull(popup);
		Assert.Equal(2, SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds.Count);
		int first = SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds[0];
		UIManager.instance.SimulateTap(popup.transform.Find("Offset/MissionsOffset/slot1/TryButton").GetComponent<UIButton>());
		EngineLoop.Frames(300);
		Assert.Equal(first, LevelRoot.LoadedLevelDescription.kontagentMissionID);
		Assert.True(LevelRoot.LoadedLevelDescription.missionWithSpy);
		Assert.Equal(1, StorageHelper.ReadXml<int>("Spy.CountToday", 0));
	}

	// In the spy mission (mission101) the first stage's spawner marks a soldier as the spy; the HUD's spy
	// marker blinks over him until he is killed, and the won mission pays the spy reward in axis plans.
	[Fact]
	public void SpyIsMarkedOnTheHudAndTheWonSpyMissionPaysTheReward()
	{
		TrySpyMission101();
		AIHumanBehaviour_Wrapper spy = Array.Find((AIHumanBehaviour_Wrapper[])UnityEngine.Object.FindObjectsOfType(typeof(AIHumanBehaviour_Wrapper)), ai => ai.IsSpy);
		Assert.NotNull(spy);
		Transform marker = GameObject.Find("HUD/HUD_Common/SpyMarker").transform;
		Func<int> shown = () => (marker.Find("Point1").gameObject.activeSelf ? 1 : 0) + (marker.Find("Point2").gameObject.activeSelf ? 1 : 0);
		Assert.Equal(1, shown());
		int axis = Singleton.PlayerData.AxisCurrency, reward = SpyMissionHelper.SpyInfo.RewardCount;
		spy.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 100000f, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f });
		EngineLoop.Frames(2);
		Assert.Equal(0, shown());
		KillAll<AIBehaviour>(); // the squad and the tutorial's tank
		EngineLoop.Frames(300);
		KillAll<AIBehaviour>();
		EngineLoop.Frames(60);
		Assert.True(GameplayRoot.IsLevelFinished);
		Assert.True(reward > 0);
		Assert.Equal(axis + reward, Singleton.PlayerData.AxisCurrency);
	}

	// The won spy mission's result shows the spy's message and the axis plans won, in place of its stars.
	[Fact]
	public void WonSpyMissionsResultShowsTheSpyMessageAndThePlansWon()
	{
		TrySpyMission101();
		int reward = SpyMissionHelper.SpyInfo.RewardCount;
		KillAll<AIBehaviour>(); // mission101's two stages
		EngineLoop.Frames(300);
		KillAll<AIBehaviour>();
		EngineLoop.Frames(60);
		Transform spy = ((WinLoseMenu)UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu))).transform.Find("Offset/Default/Spy");
		Assert.Equal(WinLoseProcessor.FindSuperSpy ? "Axis Super Spy Is Down! Good Work Solider!" : "Axis SPY Is Down! Next time find that SUPER SPY!", spy.Find("SpyText").GetComponent<SpriteText>().Text);
		Assert.Equal(reward.ToString(), spy.Find("Rewards/AxText").GetComponent<SpriteText>().Text);
	}

	// An informant marks the mission whose middle stage has the lowest hivemind level as the super spy's,
	// and from then on the reward is the top one.
	[Theory]
	[InlineData(1, 2, 0)]
	[InlineData(2, 1, 1)]
	public void InformantPicksTheEasiestMissionAndTheTopReward(int id1, int id2, int superSpy)
	{
		OpenMapWithBureau();
		SpyMissionHelper.SpyInfo.ListAllMissionsKontagentIds = new System.Collections.Generic.List<int> { id1, id2 };
		SpyMissionHelper.SetCheckedMission(true, false);
		SpyMissionHelper.CalculateSpyReward();
		Assert.Equal(superSpy, SpyMissionHelper.SpyInfo.IdOfMisssionWithSuperSpy);
		Assert.Equal(5, SpyMissionHelper.SpyInfo.RewardCount);
	}

	// Without an informant the reward is a weighted roll over all of spyMissionsConfig.xml's prizes (chances 0.5,
	// 0.3 and 0.2), though it lists more prizes (3) than maps (2): the top one, 5 plans, comes too, and then stays.
	[Fact]
	public void SpyRewardRollCanWinTheTopPrize()
	{
		OpenMapWithBureau();
		Assert.False(SpyMissionHelper.SpyInfo.MaxChance);
		for (int i = 0; i < 100 && SpyMissionHelper.SpyInfo.RewardCount != 5; i++)
			SpyMissionHelper.CalculateSpyReward();
		Assert.Equal(5, SpyMissionHelper.SpyInfo.RewardCount);
		Assert.True(SpyMissionHelper.SpyInfo.MaxChance);
	}

	static void LoadLevel(string name)
	{
		TestWorld.Start(30);
		Loading.LoadMission(MapFlowScript.LevelDescriptions.Find(l => l.levelName == name), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(300);
		Assert.Equal(name, Application.loadedLevelName);
	}

	static void KillAll<T>() where T : AIBehaviour
	{
		foreach (T ai in (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)))
			if (ai.IsAlive)
				ai.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 100000f, damageForTank = 100000f, explosion = ai.IsTank, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f });
		EngineLoop.Frames(30);
	}

	// In the endless level the first wave's enemy set is spawned once play starts; clearing it raises the
	// wave number and, after the wave's delay, the next sub-wave becomes current and its set comes.
	[Fact]
	public void EndlessClearedWaveStartsTheNext()
	{
		LoadLevel("mapEndless");
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType(typeof(AIHumanBehaviour_Wrapper)));
		KillAll<AIHumanBehaviour_Wrapper>();
		Assert.Equal(1, GameStatistic.GetValueInt("wave_number"));
		EngineLoop.Frames(120);
		Assert.Equal(1, AIHumanSpawnerEndless.CurrentWaveIndex);
		Assert.Contains((AIBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(AIHumanBehaviour_Wrapper)), ai => ai.IsAlive);
	}

	// A run from the first wave counts each cleared wave as beaten, so wave 5's rewards popup reads 5 waves beaten
	// and gives that wave's item.
	[Fact]
	public void RewardsPopupReadsTheWavesBeatenAndGivesTheWavesItem()
	{
		LoadLevel("mapEndless");
		int grenades = Singleton.PlayerData.GrenadesAmount;
		for (int wave = 0; wave < 5; wave++)
		{
			KillAll<AIHumanBehaviour_Wrapper>();
			EngineLoop.Frames(120);
		}
		PopupGuaranteedRewards popup = (PopupGuaranteedRewards)UnityEngine.Object.FindObjectOfType(typeof(PopupGuaranteedRewards));
		Assert.Equal("5", popup.transform.Find("Offset/RecapOffset/WavesBeat/Count").GetComponent<SpriteText>().Text);
		Assert.Equal(grenades + 3, Singleton.PlayerData.GrenadesAmount); // endless_common.xml: wave 5 gives grenades_3
	}

	// In the arcade level the plane spawner sends planes once play starts; shot-down planes score (the HUD shows
	// the total), and when the arcade clock runs out the convoy condition fails the stage and the result menu records
	// the high score.
	[Fact]
	public void ArcadePlanesScoreAndTimeUpEndsTheMission()
	{
		LoadLevel("arcade1");
		int planes = UnityEngine.Object.FindObjectsOfType(typeof(AIAirPlaneBase)).Length;
		Assert.NotEqual(0, planes);
		KillAll<AIAirPlaneBase>();
		Assert.Equal(planes, GameStatistic.GetValueInt("killed_airplanes"));
		int score = PlayerRoot.Instance.GetComponent<ArcadeScore>().GetArcadeScore();
		Assert.True(score > 0);
		Assert.Equal(score.ToString(), GameObject.Find("HUD/HUD_Common/ScoreSurvival/text").GetComponent<SpriteText>().Text);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu)));
		EngineLoop.Frames(30 * 120);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu)));
		Assert.Equal(score, Singleton.PlayerData.ArcadeScore);
	}

	// During the arcade event (event_4, 1 to 8 February 2030 by the network time) the endless
	// screen's Play loads arcade1; the run ends on time with the recap headed by ArcadeScore's score.
	[Fact]
	public void ArcadeEventsRunEndsWithTheRecapOfItsArcadeScore()
	{
		TestWorld.AtNetworkTime(new DateTime(2030, 2, 3, 12, 0, 0), () =>
		{
			TestWorld.Start(30);
			TestWorld.OpenEndlessView();
			Assert.True(UIManager.instance.SimulateTap("PlayButton"));
			EngineLoop.Frames(300);
			Assert.Equal("arcade1", Application.loadedLevelName);
			KillAll<AIAirPlaneBase>();
			int score = PlayerRoot.Instance.GetComponent<ArcadeScore>().GetArcadeScore();
			EngineLoop.Frames(30 * 120);
			Transform title = ((WinLoseMenu)UnityEngine.Object.FindObjectOfType(typeof(WinLoseMenu))).transform.Find("Offset/Survival/TitleMainSurvival");
			Assert.Equal("NEW HIGH SCORE", title.Find("Text").GetComponent<SpriteText>().Text);
			Assert.Equal(Utils.GetMoneyString(score), title.Find("Value").GetComponent<SpriteText>().Text);
		});
	}

	// Clearing wave 5, the wave that shows its reward (endless_common.xml show_reward), opens the
	// rewards popup; the started event's wave prize (condition_complete_wave 5) is then paid by the win popup.
	[Fact]
	public void FifthWaveClearedShowsTheRewardsAndPaysTheEventsWavePrize()
	{
		StartOnline();
		try
		{
			TestWorld.OpenEndlessView();
			Singleton.EndlessManager.CurrentWaveNumber = 4;
			Loading.LoadMission(MapFlowScript.LevelDescriptions.Find(l => l.levelName == "mapEndless"), "LoadingScreenBrief", true, HintMessageType.Factoid);
			EngineLoop.Frames(300);
			int soft = Singleton.PlayerData.SoftCurrency;
			KillAll<AIHumanBehaviour_Wrapper>();
			EngineLoop.Frames(60);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupGuaranteedRewards)));
			Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupWinEventPrize)));
			Assert.Contains("1", EndlessEventHelper.GetCurrentEventInfo().GivedPrizesList);
			Assert.True(Singleton.PlayerData.SoftCurrency >= soft + 1000);
		}
		finally
		{
			SignOut();
		}
	}
}
