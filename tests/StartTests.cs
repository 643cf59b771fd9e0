/*
 * Drives the game from start through the map, main menu, store, campaign unlock, back key, update
 * warnings, daily bonus and settings, checking the scene, player data and saved storage. Each test
 * starts the world with TestWorld.Start, presses controls by name or path through HostProgram.Run
 * or simulated taps, and advances EngineLoop frames before checking. Persistence tests call
 * EngineLoop.Pause(true) to write the save, then restart with keepSave: true so the next start
 * reads it. StartWithTwoMissionsPassed and OpenSettings build shared starting states, and Drag
 * moves a slider the way a touch would.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The program's start, the maps scene and its main menu, as the host example runs them.</summary>
public class StartTests
{
	/// <summary>
	/// Looks up a scene object by name or path and returns its component; GameObject.Find gives
	/// null for a missing object, so a wrong name fails here with a NullReferenceException rather
	/// than an assertion.
	/// </summary>
	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	[Fact]
	public void StartShowsTheMapWithThePlayersValues()
	{
		// The log captured while starting must hold the analytics session line and no line
		// beginning with "Exception: ".
		string log = TestWorld.Log(() => TestWorld.Start(30));
		Assert.Contains("[Flurry] session start", log);
		Assert.DoesNotContain("\nException: ", log);
		Assert.Equal("maps", Application.loadedLevelName);
		// A new player has no bureau, so the map is the first view, with its buttons and no back button.
		Assert.Equal(MapFlowScript.TypeView.Map, MapFlowScript.FirstView);
		Assert.True(Find<MapsScreen_HideableElement>("MainMenuButton").Visible);
		Assert.False(Find<MapsScreen_HideableElement>("BackButton").Visible);
		// Both labels go through Utils.GetMoneyString, the level as well as the cash.
		Assert.Equal(Utils.GetMoneyString(Singleton.PlayerData.SoftCurrency), Find<SpriteText>("SoftCurrencyText").Text);
		Assert.Equal(Utils.GetMoneyString(Singleton.PlayerData.Level), Find<SpriteText>("LevelNumberLabel").Text);
	}

	[Fact]
	public void PauseWritesTheSaveThatTheNextStartReads()
	{
		TestWorld.Start(5);
		// The expected balance is taken before adding, so both the label and the restarted save
		// are compared with the old balance plus 123.
		int soft = Singleton.PlayerData.SoftCurrency + 123;
		Singleton.PlayerData.AddSoftCurrency(123);
		Assert.Equal(Utils.GetMoneyString(soft), Find<SpriteText>("SoftCurrencyText").Text);
		// Pausing is the step that writes the "save" file; without it the keepSave restart would
		// have nothing to read.
		EngineLoop.Pause(true);
		Assert.True(File.Exists(Path.Combine(TestWorld.SaveFolder, "save")));

		TestWorld.Start(5, keepSave: true);
		Assert.Equal(soft, Singleton.PlayerData.SoftCurrency);
		Assert.Equal(Utils.GetMoneyString(soft), Find<SpriteText>("SoftCurrencyText").Text);
	}

	[Fact]
	public void MainMenuStoreButtonOpensTheStore()
	{
		TestWorld.Start(5);
		// The bureau group is unlocked first, so that the main menu button opens the main menu
		// rather than leaving the map in place.
		Singleton.ShopData.UnlockBureauGroup();
		Assert.True(HostProgram.Run("press MainMenuButton"));
		EngineLoop.Frames(5);
		Assert.Equal(MapFlowScript.TypeView.MainMenu, MapFlowScript.FirstView);

		// The store button is addressed under the instantiated main menu clone.
		HostProgram.Run("press MainMenu(Clone)/Buttons/StoreButton");
		EngineLoop.Frames(5);
		Assert.Equal(MapFlowScript.TypeView.Store, MapFlowScript.FirstView);
		Assert.True(Find<MapsScreen_HideableElement>("Store").Visible);
		Assert.True(Find<MapsScreen_HideableElement>("BackButton").Visible);
	}

	[Fact]
	public void MapOpensTheCampaignAndAMissionItsBriefing()
	{
		TestWorld.Start(5);
		HostProgram.Run("press MapButton1");
		EngineLoop.Frames(5);
		Assert.Equal(MapFlowScript.TypeView.Campaign, MapFlowScript.FirstView);
		// The first campaign shows three mission nodes.
		ButtonItem[] nodes = UnityEngine.Object.FindObjectsOfType(typeof(ButtonItem)) as ButtonItem[];
		Assert.Equal(3, nodes.Length);

		HostProgram.Run("press MissionNodeBtn(Clone)");
		EngineLoop.Frames(5);
		Assert.Equal(MapFlowScript.TypeView.Brief, MapFlowScript.FirstView);
	}

	[Theory]
	[InlineData(100, true)]
	[InlineData(0, false)]
	public void LockedCampaignIsBoughtWithHardCurrency(int added, bool unlocks)
	{
		TestWorld.Start(5);
		// Adding 100 makes the unlock affordable: a balance of H+100 drops to H+50. Adding 0
		// expects no change, so the starting balance must be below the 50 price.
		Singleton.PlayerData.AddHardCurrency(added, PlayerData.HCSource.Cheats);
		int hard = Singleton.PlayerData.HardCurrency;
		HostProgram.Run("press MapButton2");
		// Pressing a locked map button leaves the view on the map; only its Locked child opens the
		// unlock popup.
		Assert.Equal(MapFlowScript.TypeView.Map, MapFlowScript.FirstView);
		HostProgram.Run("press MapButton2/Locked");
		HostProgram.Run("press PopupUnlockCampaign(Clone)/BuyButton/Regular");
		EngineLoop.Frames(3);
		Assert.Equal(unlocks ? hard - 50 : hard, Singleton.PlayerData.HardCurrency);
		// An empty default list means a missing key reads as nothing unlocked.
		Assert.Equal(unlocks, StorageHelper.ReadXml("Campaign.Unlocked", new System.Collections.Generic.List<int>()).Contains(1));
		HostProgram.Run("press MapButton2");
		EngineLoop.Frames(5);
		Assert.Equal(unlocks ? MapFlowScript.TypeView.Campaign : MapFlowScript.TypeView.Map, MapFlowScript.FirstView);
	}

	[Theory]
	[InlineData("NoButton", false)]
	[InlineData("YesButton", true)]
	public void BackKeyOnTheMapAsksBeforeQuitting(string answer, bool quits)
	{
		TestWorld.Start(5);
		HostProgram.Run("press MapButton1");
		// The first back press only leaves the campaign for the map and opens no popup; only the
		// second press, made on the map, asks.
		HostProgram.Run("back");
		EngineLoop.Frames(3);
		Assert.Equal(MapFlowScript.TypeView.Map, MapFlowScript.FirstView);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(YesNoPopupWindow)));

		HostProgram.Run("back");
		EngineLoop.Frames(2);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(YesNoPopupWindow)));
		HostProgram.Run("press " + answer);
		// Thirty frames give the popup time to close and the quit time to register.
		EngineLoop.Frames(30);
		Assert.Equal(quits, EngineLoop.HasQuit);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(YesNoPopupWindow)));
	}

	[Theory]
	[InlineData(false, false, false)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	[InlineData(false, false, true)]
	public void MapWarnsOfUpdatesAndNewContent(bool recommended, bool required, bool content)
	{
		// These flags are static and outlive the test, so the finally block resets them and
		// resumes the popup manager even when an assertion fails.
		ForcedUpdate.UpdateRecommended = recommended;
		ForcedUpdate.QuitRequired = required;
		Zenmetor.DynamicContentPipeline.DynamicContent.UpdateAvailable = content;
		try
		{
			TestWorld.Start(10);
			// The briefing is a popup window kept hidden under the map, so one is always open.
			Assert.Equal(recommended || required || content ? 2 : 1, PopupManager.CountActivePopups);
		}
		finally
		{
			ForcedUpdate.UpdateRecommended = ForcedUpdate.QuitRequired = false;
			Zenmetor.DynamicContentPipeline.DynamicContent.UpdateAvailable = false;
			PopupManager.Resume();
		}
	}

	/// <summary>Starts with two missions passed, as their briefings' pass button records them, and the
	/// daily bonus last collected daysAgo on day lastDay of the row, as the popup's button writes it.</summary>
	static void StartWithTwoMissionsPassed(int daysAgo = 0, int lastDay = 0)
	{
		TestWorld.Start(5);
		// Two missions recorded as passed are what make the daily bonus eligible.
		Singleton.LevelProgression.AddLevelToList("mission101", false, false, false);
		Singleton.LevelProgression.AddLevelToList("mission102", false, false, false);
		// When lastDay is 0, nothing is written, so the player has no earlier collection. For
		// example, daysAgo 1 and lastDay 3 record day 3 as collected yesterday.
		if (lastDay > 0)
		{
			StorageManagerCached.WriteCached("DailyBonus.LastDate", DateTime.Now.Date.AddDays(-daysAgo));
			StorageManagerCached.WriteCached("DailyBonus.LastDay", lastDay);
		}
		// Save and restart so the bonus check runs on a start that already sees the two missions.
		EngineLoop.Pause(true);
		TestWorld.Start(10, keepSave: true);
	}

	[Fact]
	public void DailyBonusIsCollectedOnceADay()
	{
		TestWorld.Start(10);
		// Fewer than two missions passed: no bonus.
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupDailyBonus)));

		StartWithTwoMissionsPassed();
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(PopupDailyBonus)));
		// Day 1 of DailyBonus.xml: dailybonus_sc_1, 500 cash.
		Assert.Equal("500", Find<SpriteText>("PopupDailyBonus(Clone)/Offset/PlateNumbers/Numbers").Text);
		int soft = Singleton.PlayerData.SoftCurrency;
		HostProgram.Run("press ContinueButton");
		EngineLoop.Frames(3);
		Assert.Equal(soft + 500, Singleton.PlayerData.SoftCurrency);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupDailyBonus)));
		// Saving after collecting makes a same-day restart show no popup and keep the credited
		// 500.
		EngineLoop.Pause(true);

		TestWorld.Start(10, keepSave: true);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupDailyBonus)));
		Assert.Equal(soft + 500, Singleton.PlayerData.SoftCurrency);
	}

	[Theory]
	[InlineData(1, 3, 4, 0, 5)]   // the day after day 3: day 4, 5 gold
	[InlineData(2, 3, 1, 500, 0)] // a day missed: the row starts over at day 1
	[InlineData(1, 7, 8, 500, 0)] // after the calendar's last day its rewards start over
	public void DailyBonusPaysTheDayInARow(int daysAgo, int lastDay, int day, int soft, int hard)
	{
		// Rows traced: collected day 3 yesterday gives day 4 and 5 gold. Day 3 two days ago breaks
		// the row and restarts at day 1 with 500 cash. Day 7 yesterday is labelled day 8 but pays
		// day 1's 500 cash again.
		StartWithTwoMissionsPassed(daysAgo, lastDay);
		Assert.Equal("Day " + day, Find<SpriteText>("PlateToday/DayLabel").Text);
		int soft0 = Singleton.PlayerData.SoftCurrency, hard0 = Singleton.PlayerData.HardCurrency;
		HostProgram.Run("press ContinueButton");
		Assert.Equal(soft0 + soft, Singleton.PlayerData.SoftCurrency);
		Assert.Equal(hard0 + hard, Singleton.PlayerData.HardCurrency);
	}

	/// <summary>The main menu's button, labelled SETTINGS while the bureau is locked, opens the
	/// settings menu, whose settings button opens the settings popup.</summary>
	static PopupSettingsMenu OpenSettings()
	{
		TestWorld.Start(5);
		HostProgram.Run("press MainMenuButton");
		// While the bureau is locked, the main menu button opens the pause menu's in-map variant,
		// whose settings button is pressed here.
		HostProgram.Run("press PopupPauseMenu(Clone)/InMap/SettingsButton");
		EngineLoop.Frames(2);
		return UnityEngine.Object.FindObjectOfType(typeof(PopupSettingsMenu)) as PopupSettingsMenu;
	}

	/// <summary>Drags the slider's knob to the value, as a finger does.</summary>
	static void Drag(PopupSettingsMenu menu, string slider, float value)
	{
		UISlider control = menu.transform.FindTransform(slider).GetComponentInChildren<UISlider>();
		UIScrollKnob knob = control.GetKnob();
		// The knob is placed at (value − 0.5) × width from the slider's centre. For example, 0.25
		// on a 200-wide slider puts it at −50, so 0 is the left end and 1 is the right.
		knob.transform.localPosition = new Vector3((value - 0.5f) * control.width, 0f, 0f);
		// A drag event aimed at the knob makes the slider read the knob's new position.
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.DRAG, targetObj = knob };
		UIManager.instance.DispatchInput(ref ptr);
	}

	[Fact]
	public void SettingsSlidersSetTheVolumesThatTheNextStartReads()
	{
		PopupSettingsMenu menu = OpenSettings();
		Drag(menu, "MusicSlider", 0.25f);
		Drag(menu, "SoundSlider", 0.5f);
		Drag(menu, "Slider0", 0.75f);
		Assert.Equal(0.25f, SoundManager.MusicVolume);
		Assert.Equal(0.5f, SoundManager.SoundVolume);
		Assert.Equal(0.75f, Singleton.PlayerData.Sensitivity);
		// The OK button sits under the menu's parent, not under the menu itself.
		UIManager.instance.SimulateTap(menu.transform.parent.FindTransform("OKButton").GetComponent<UIButton>());
		EngineLoop.Frames(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupSettingsMenu)));

		// No pause comes before this restart, so the values must already be stored by the time the
		// OK tap has closed the menu.
		TestWorld.Start(5, keepSave: true);
		Assert.Equal(0.25f, SoundManager.MusicVolume);
		Assert.Equal(0.5f, SoundManager.SoundVolume);
		Assert.Equal(0.75f, Singleton.PlayerData.Sensitivity);
	}

	[Fact]
	public void SettingsNotificationsButtonTurnsPushNotificationsOffAndOn()
	{
		PopupSettingsMenu menu = OpenSettings();
		Assert.True(PushNotificationsManager.NotificationsEnable);
		// Each press toggles the setting, and the menu's OFF or ON child shows the new state.
		HostProgram.Run("press NotificationsButton");
		Assert.False(PushNotificationsManager.NotificationsEnable);
		Assert.True(menu.transform.FindTransform("OFF").gameObject.activeSelf);
		HostProgram.Run("press NotificationsButton");
		Assert.True(PushNotificationsManager.NotificationsEnable);
		Assert.True(menu.transform.FindTransform("ON").gameObject.activeSelf);
	}

	/// <summary>The back key closes the settings popup open over the map, and asks nothing; the next one asks once
	/// before quitting.</summary>
	[Fact]
	public void BackKeyClosesThePopupOverTheMapFirst()
	{
		OpenSettings();
		// With a popup open over the map, back closes that popup without asking. Only the next
		// press opens exactly one yes/no popup.
		HostProgram.Run("back");
		EngineLoop.Frames(2);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(PopupSettingsMenu)));
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(YesNoPopupWindow)));
		HostProgram.Run("back");
		EngineLoop.Frames(2);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(YesNoPopupWindow)));
	}
}
