using System;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>Endless and arcade modes, timed events and spy missions.</summary>
public class EndlessTests
{
	static XmlNode Node(string xml)
	{
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml);
		return doc.DocumentElement;
	}

	static XmlNode Config(string file, string path)
	{
		return Utils.LoadXMLConfig("Assets/Configs/XML/" + file).SelectSingleNode(path);
	}

	// The endless view's Play button loads the endless map, where the player scores with SurvivalScore.
	[Fact]
	public void EndlessViewPlayLoadsTheEndlessMap()
	{
		TestWorld.Start(30);
		TestWorld.OpenEndlessView();
		UIManager.instance.SimulateTap("PlayButton");
		EngineLoop.Frames(200);
		Assert.Equal("mapEndless", Application.loadedLevelName);
		Assert.NotNull(PlayerRoot.Instance.GetComponent<SurvivalScore>());
		// The wave counter, a plain HUD text, reports the state it was last set to.
		Assert.True(HUD_Controller.IsActiveHUDElement(EHUDElementType.WAVE_COUNTER));
	}

	// The first visit to the endless view shows the wave prizes (grenades_3 from wave 5 in the first slot)
	// once; its Play button loads the endless map.
	[Fact]
	public void EndlessFirstVisitShowsThePrizesAndPlays()
	{
		TestWorld.Start(30);
		EndlessView view = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Maps/EndlessView.prefab").GetComponent<EndlessView>();
		EngineLoop.Frames(2);
		view.Init();
		view.EnableView(true, true);
		PopupEndlessPremissionPrizes popup = UnityEngine.Object.FindObjectOfType(typeof(PopupEndlessPremissionPrizes)) as PopupEndlessPremissionPrizes;
		Assert.Equal(1, popup.transform.Find("Offset/Points/Point0").childCount);
		Assert.False(StorageHelper.ReadBool("FirstOpenEndlessPremissionScreen", true));
		UIManager.instance.SimulateTap(popup.transform.Find("PlayButton").GetComponent<UIButton>());
		EngineLoop.Frames(200);
		Assert.Equal("mapEndless", Application.loadedLevelName);
	}

	// A wave's best score is saved and read back after a restart; only the gain counts.
	[Fact]
	public void EndlessHighScoresAreSavedAndReadBack()
	{
		TestWorld.Start(3);
		EndlessManager endless = Singleton.EndlessManager;
		endless.UnlockWave(2);
		endless.SetWaveMaxScore(1, 300);
		endless.SetWaveGroupMaxScore(0, 300);
		endless.SaveHighScores();
		endless.SetWaveMaxScore(1, 450);
		Assert.True(endless.IsWaveMaxScoreUpdated(1));
		StorageManagerCached.Flush();

		TestWorld.Start(3, keepSave: true);
		EndlessManager reread = Singleton.EndlessManager;
		Assert.Equal(2, reread.LastWaveNumberUnlocked);
		Assert.Equal(450f, reread.GetWaveMaxScore(1));
		Assert.Equal(300f, reread.GetWaveGroupMaxScore(0));
		Assert.True(reread.IsWaveUnlocked(2));
		Assert.False(reread.IsWaveUnlocked(3));
	}

	// The next sub-wave follows goto_id, else the next one; anything out of range wraps to 0.
	[Theory]
	[InlineData(0, 1)]
	[InlineData(38, 39)]
	[InlineData(39, 0)]
	[InlineData(40, 0)]
	[InlineData(-1, 0)]
	public void EndlessNextSubWave(int index, int next)
	{
		TestWorld.Start(3);
		Assert.Equal(next, Singleton.EndlessManager.GetNextSubWaveIndex(index));
	}

	// The arcade level loads as the program loads a mission, and the player scores with ArcadeScore.
	[Fact]
	public void ArcadeLevelLoadsWithArcadeScore()
	{
		TestWorld.Start(30);
		Loading.LoadMission(MapFlowScript.LevelDescriptions.Find(l => l.levelName == "arcade1"), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(200);
		Assert.Equal("arcade1", Application.loadedLevelName);
		Assert.NotNull(PlayerRoot.Instance.GetComponent<ArcadeScore>());
	}

	// Added arcade time flows in as the clock runs, and the end fires when it reaches zero.
	[Theory]
	[InlineData(2f, 0f, 2f)]
	[InlineData(2f, 1f, 3f)]
	[InlineData(2f, -1f, 1f)]
	public void ArcadeTimerEndsAfterStartPlusAddedTime(float start, float added, float end)
	{
		TestWorld.Start(3);
		ArcadeTimer timer = new ArcadeTimer(start);
		bool ended = false;
		timer.SetDelegate(t => { });
		timer.SetDelegateEndTime(() => ended = true);
		timer.AddTime(added);
		float elapsed = 0;
		while (!ended && elapsed < 10)
		{
			EngineLoop.Frames(1);
			elapsed += Time.deltaTime;
			timer.Update();
		}
		Assert.Equal(end, elapsed, 1);
	}

	// The arcade score pipeline, each ScoreAlgorithms.xml algorithm on its own.
	[Theory]
	[InlineData("KillFactor", "Bomber", 0, 0f, 100f)]
	[InlineData("KillFactor", "Tank", 0, 0f, 0f)]
	[InlineData("WaveFactor", "Bomber", 0, 0f, 1f)]
	[InlineData("WaveFactor", "Bomber", 5, 0f, 1.5f)]
	[InlineData("MaxDistKillFactor", "Bomber", 0, 300f, 1f)]
	[InlineData("MaxDistKillFactor", "Bomber", 0, 400f, 2f)]
	[InlineData("MinDistKillFactor", "Bomber", 0, 30f, 1f)]
	[InlineData("MinDistKillFactor", "Bomber", 0, 10f, 1.2f)]
	public void ArcadeScoreAlgorithms(string algorithmId, string enemy, int wave, float distance, float factor)
	{
		TestWorld.Fresh();
		XmlNode node = Config("ScoreAlgorithms.xml", "ScoreAlgorithms/ScoreAlgorithm[@id='" + algorithmId + "']");
		IScoreAlgorithm algorithm = algorithmId == "KillFactor" ? new KillScoreAlgorithm()
			: algorithmId == "WaveFactor" ? new WaveScoreAlgorithm()
			: algorithmId == "MaxDistKillFactor" ? (IScoreAlgorithm)new MaxDistKillScoreAlgorithm() : new MinDistKillScoreAlgorithm();
		algorithm.Init(node);
		SourceInfo source = new SourceInfo();
		source.Set(new Vector3(0, 0, distance), enemy, 0);
		CalculatorInfo calc = new CalculatorInfo();
		calc.Set(Vector3.zero, wave);
		Assert.Equal(factor, algorithm.Calculate(1f, source, calc), 3);
	}

	// Two planes downed in the same physics step (one explosion) are a multi-kill: the second scores x(1 + 0.5 * 2).
	[Fact]
	public void ArcadeMultiKillCountsKillsInTheSameStep()
	{
		TestWorld.Fresh();
		MultiKillScoreAlgorithm algorithm = new MultiKillScoreAlgorithm();
		algorithm.Init(Config("ScoreAlgorithms.xml", "ScoreAlgorithms/ScoreAlgorithm[@id='MultiKillFactor']"));
		SourceInfo source = new SourceInfo();
		source.Set(Vector3.zero, "Bomber", 0);
		CalculatorInfo calc = new CalculatorInfo();
		calc.Set(Vector3.zero, 0);
		Assert.Equal(1f, algorithm.Calculate(1f, source, calc), 3);
		Assert.Equal(2f, algorithm.Calculate(1f, source, calc), 3);
	}

	// Timed windows (BaseTimingInfo) by period.
	[Theory]
	[InlineData("once", "", "01/10/2014 00:00:00", "01/17/2014 00:00:00", "2014-01-12 10:00", true)]
	[InlineData("once", "", "01/10/2014 00:00:00", "01/17/2014 00:00:00", "2014-01-18 10:00", false)]
	[InlineData("once", "", "01/10/2014 00:00:00", "01/17/2014 00:00:00", "2014-01-09 10:00", false)]
	[InlineData("daily", "", "01/01/2014 09:00:00", "01/01/2014 18:00:00", "2020-05-05 12:00", true)]
	[InlineData("daily", "", "01/01/2014 09:00:00", "01/01/2014 18:00:00", "2020-05-05 19:00", false)]
	[InlineData("weekly", "saturday", "01/01/2014 00:00:00", "01/01/2014 23:00:00", "2024-06-01 12:00", true)]
	[InlineData("weekly", "saturday", "01/01/2014 00:00:00", "01/01/2014 23:00:00", "2024-06-02 12:00", false)]
	[InlineData("monthly", "15", "01/01/2014 10:00:00", "01/01/2014 20:00:00", "2024-06-15 12:00", true)]
	[InlineData("monthly", "15", "01/01/2014 10:00:00", "01/01/2014 20:00:00", "2024-06-16 12:00", false)]
	public void TimedWindows(string period, string every, string start, string end, string at, bool inside)
	{
		BaseTimingInfo timing = new BaseTimingInfo();
		timing.Load(Node("<e><timings><timing period='" + period + "' every='" + every + "' start='" + start + "' end='" + end + "'/></timings></e>"));
		Assert.Equal(inside, timing.IsInTimingRange(DateTime.Parse(at, System.Globalization.CultureInfo.InvariantCulture)));
	}

	// Events from GameEvents.xml, their prizes in position order and their modifiers.
	[Fact]
	public void GameEventsCarryPrizesAndModifiers()
	{
		TestWorld.Start(3);
		GameEventsManager events = Singleton.GameEventsManager;
		GameEvent zombies = events.GetGameEventForName("event_2");
		Assert.True(zombies.IsInTimingRange(new DateTime(2030, 1, 12)));
		Assert.False(events.GetGameEventForName("event_1").IsInTimingRange(new DateTime(2030, 1, 12)));
		Assert.Equal(new[] { 1, 2 }, zombies.GameEventPrizes.ConvertAll(p => p.PrizePosition).ToArray());
		Assert.True(zombies.GameEventModifier.GetZombieMode());
		Assert.NotNull(zombies.GameEventModifier.GetSpyInfoByIndexWave(39));
		Assert.Null(zombies.GameEventModifier.GetSpyInfoByIndexWave(40));
	}

	// The zombie event's modifier swaps the shared materials to the zombie look and restores them when it goes.
	[Fact]
	public void ZombieModifierSwapsAndRestoresMaterials()
	{
		TestWorld.Fresh();
		Material soldier = new Material(Shader.Find("Soldier"));
		Material zombie = new Material(Shader.Find("Zombie"));
		GameObject go = new GameObject("Zombies");
		ZombieModifier modifier = go.AddComponent<ZombieModifier>();
		modifier.src = new[] { soldier };
		modifier.dst = new[] { zombie };
		EngineLoop.Frames(1);
		Assert.Equal("Zombie", soldier.shader.name);
		UnityEngine.Object.Destroy(go);
		EngineLoop.Frames(1);
		Assert.Equal("Soldier", soldier.shader.name);
	}

	// With nobody signed in, a leaderboard tab shows the spinner while signing in, and the sign-in's failure,
	// answered on a later frame, hides it again.
	[Fact]
	public void FailedSignInHidesTheLeaderboardSpinner()
	{
		TestWorld.Start(30);
		EndlessView view = TestWorld.OpenEndlessView();
		Assert.True(UIManager.instance.SimulateTap(Utils.FindComponent<UIButton>(view.gameObject, "GlobalButton")));
		GameObject spinner = view.transform.Find("LoadingIconOffset/Loading(Clone)").gameObject;
		Assert.True(spinner.activeSelf);
		EngineLoop.Frame();
		Assert.False(spinner.activeSelf);
	}

	// The network time picks the timed event: on the zombies event's dates, that event is the current one.
	[Fact]
	public void NetworkTimeOnTheZombiesEventsDatesMakesItCurrent()
	{
		TestWorld.AtNetworkTime(new DateTime(2030, 1, 12, 12, 0, 0), () =>
		{
			TestWorld.Start(3);
			EndlessEventHelper.GetCurrentEvent();
			Assert.True(Singleton.GameEventsManager.IsZombieModifier());
		});
	}
}
