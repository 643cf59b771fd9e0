using System;
using System.IO;
using UnityEngine;
using Xunit;
using Zenmetor.Localization;
using PGS = Zenmetor.Plugins.ASocial.PlayGameServices;

/// <summary>The infrastructure the game rests on: save and load, messages, sound, strings, analytics, effects, debug menu.</summary>
public class CoreTests
{
	static string SavePath(string name) { return Path.Combine(Application.persistentDataPath, name); }

	/// <summary>Starts the program again on the save left on disk, as a relaunch does.</summary>
	static void Relaunch()
	{
		TestWorld.Start(5, keepSave: true);
	}

	// Progress made in the game is saved and comes back on the next launch.
	[Fact]
	public void ProgressSurvivesRelaunch()
	{
		TestWorld.Start(5);
		int coins = Singleton.PlayerData.SoftCurrency;
		Singleton.LevelProgression.AddLevelToList("mission101", true, true, false);
		Singleton.PlayerData.AddSoftCurrency(150, "test", "CREDIT_SC");
		StorageManagerCached.Flush();

		Relaunch();
		Assert.Equal(2, Singleton.LevelProgression.GetStarsCount());
		Assert.Equal(coins + 150, Singleton.PlayerData.SoftCurrency);
	}

	// A saved turret ID that names no turret of Weapons.xml still loads, with the config's default turret.
	[Fact]
	public void SavedTurretThatNoLongerExistsLoadsTheDefaultTurret()
	{
		TestWorld.Start(5);
		int turret = Singleton.PlayerData.PrimaryTurret.Id;
		StorageManagerCached.WriteCached("Player.PrimaryTurretId", 999);
		StorageManagerCached.Flush();

		Relaunch();
		Assert.Equal(turret, Singleton.PlayerData.PrimaryTurret.Id);
	}

	[Fact]
	public void SaveOfAnotherVersionIsCleared()
	{
		TestWorld.Fresh();
		StorageManagerCached.WriteCached("Player.Level", 7);
		StorageManagerCached.Flush();
		File.WriteAllText(SavePath("save"), File.ReadAllText(SavePath("save")).Replace("0.1.1", "0.0.9"));

		StorageManagerCached.Reset();
		Assert.Equal(0, StorageHelper.ReadInt("Player.Level", 0));
	}

	// The first save fills backup2; a save once backup2 is over 40 s old fills backup1. With the main
	// file broken, the newer backup is loaded and the failure is reported to analytics.
	[Theory]
	[InlineData(true, 2)]
	[InlineData(false, 1)]
	public void BrokenSaveLoadsTheNewerBackup(bool backup1Newer, int expected)
	{
		TestWorld.Fresh();
		StorageManagerCached.WriteCached("Player.Level", 1);
		StorageManagerCached.Flush();
		File.SetLastWriteTimeUtc(SavePath("save_backup2"), DateTime.UtcNow.AddSeconds(-100));
		StorageManagerCached.WriteCached("Player.Level", 2);
		StorageManagerCached.Flush();
		Assert.True(File.Exists(SavePath("save_backup1")));
		if (!backup1Newer)
			File.SetLastWriteTimeUtc(SavePath("save_backup1"), DateTime.UtcNow.AddSeconds(-200));
		File.WriteAllText(SavePath("save"), "<broken");

		string log = TestWorld.Log(StorageManagerCached.Reset);
		Assert.Equal(expected, StorageHelper.ReadInt("Player.Level", 0));
		Assert.Contains("[Kontagent] save st1=SAVE_FILE_LOAD_FAIL", log);
	}

	// Saved while signed in, the progress goes to the cloud; a device without it loads it back.
	[Fact]
	public void CloudSaveIsLoadedOnAnotherDevice()
	{
		TestWorld.Start(5);
		PGS.DeviceAccount = "player@example.com";
		try
		{
			PGS.SignIn();
			Singleton.LevelProgression.AddLevelToList("mission102", true, true, true);
			StorageManagerCached.Flush();
			PGS.DeviceAccount = null;
			PGS.SignIn();
			TestWorld.Start(5);
			Assert.Equal(0, Singleton.LevelProgression.GetStarsCount());
			PGS.DeviceAccount = "player@example.com";
			PGS.SignIn();

			bool? loaded = null;
			Singleton.Instance.StartCoroutine(Singleton.Instance.LoadFromICloud(0.1f, r => loaded = r));
			EngineLoop.Frames(10);
			Assert.True(loaded);
			Singleton.LevelProgression.Load();
			Assert.Equal(3, Singleton.LevelProgression.GetStarsCount());
		}
		finally
		{
			PGS.DeviceAccount = null;
			PGS.SignIn();
		}
	}

	// A save made over another device's cloud copy conflicts on load; the player's answer to the
	// alert keeps the cloud copy (-1, written over the local save) or the local one (-2).
	[Theory]
	[InlineData("-1", 3)]
	[InlineData("-2", 1)]
	public void CloudConflictKeepsThePlayersChoice(string answer, int stars)
	{
		TestWorld.Start(5);
		PGS.DeviceAccount = "player@example.com";
		try
		{
			PGS.SignIn();
			Singleton.LevelProgression.AddLevelToList("mission102", true, true, true);
			StorageManagerCached.Flush();
			PGS.SaveFromOtherDevice("1|3", StorageManagerCached.getByteArray());
			TestWorld.Start(5);
			Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
			StorageManagerCached.Flush();

			Singleton.Instance.StartCoroutine(Singleton.Instance.LoadFromICloud(0.1f, null));
			EngineLoop.Frames(2);
			Assert.True(Singleton.Instance.IsResolvingCloudDataConflict);
			AJavaTools.UI.Answer(answer);
			EngineLoop.Frames(10);
			Singleton.LevelProgression.Load();
			Assert.Equal(stars, Singleton.LevelProgression.GetStarsCount());
		}
		finally
		{
			PGS.DeviceAccount = null;
			PGS.SignIn();
		}
	}

	// A message reaches a first-commit subscriber's handler (GameplayRoot.OnStageComplete logs the
	// stage to analytics with its parameters, as a tutorial stage while under two levels are passed);
	// once unsubscribed it no longer does.
	[Fact]
	public void MessageReachesSubscriberUntilUnsubscribed()
	{
		TestWorld.Start(5);
		Application.LoadLevel("mission101");
		EngineLoop.Frames(5);
		GameStatistic.SetValue("mission_name", "mission101");

		string log = TestWorld.Log(() => GameMessenger.Send(GameMessenger.Messages.StageComplete));
		Assert.Contains("[Flurry] TUTORIAL_STAGE_COMPLETE", log);
		Assert.Contains("info1=" + LevelRoot.CurrentStageIndex, log);

		GameMessenger.Unsubscribe(GameMessenger.Messages.StageComplete, UnityEngine.Object.FindObjectOfType(typeof(GameplayRoot)));
		Assert.DoesNotContain("STAGE_COMPLETE", TestWorld.Log(() => GameMessenger.Send(GameMessenger.Messages.StageComplete)));
	}

	// The tracker started at boot adds this run's time to the saved play time (899 s) and sends the 15-minute
	// event, not the 30-minute one; a win that makes two passed levels reports the tutorial complete on the maps.
	[Fact]
	public void MobileAppTrackingSendsPlayedTimeAndTutorialComplete()
	{
		TestWorld.Fresh();
		StorageManagerCached.WriteCached("Player.TotalPlayedTime", 899f);
		StorageManagerCached.Flush();
		TestWorld.Start(3, keepSave: true);
		Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		string log = TestWorld.Log(() =>
		{
			Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName("mission103"), "LoadingScreenBrief", true, HintMessageType.Factoid);
			EngineLoop.Frames(30);
			foreach (AIBehaviour ai in (AIBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(AIBehaviour)))
				if (ai.IsAlive && !ai.Ally)
					ai.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 1000f, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f });
			EngineLoop.Frames(90);
			Assert.True(UIManager.instance.SimulateTap("ContinueButton"));
			EngineLoop.Frames(120);
		});
		Assert.Contains("[MobileAppTracking] event_15", log);
		Assert.DoesNotContain("event_30", log);
		Assert.Contains("[MobileAppTracking] tutorial_complete", log);
	}

	// Music is found by id and played with its settings, at the player's music volume.
	[Fact]
	public void MusicPlaysWithItsSettingsAndFollowsTheMusicSetting()
	{
		TestWorld.Start(5);
		SoundManager.MusicVolume = 1f;
		Singleton.SoundManager.PlayMusic("music_menu");
		EngineLoop.Frames(40);
		AudioSource music = GameObject.Find("MusicSource").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.True(music.loop);
		Assert.Equal(0.8f, music.volume, 3);

		SoundManager.MusicVolume = 0f;
		EngineLoop.Frame();
		Assert.Equal(0f, music.volume);
		SoundManager.MusicVolume = 1f;
	}

	// The en table's strings, plain, with a context and with arguments, shown by the component.
	[Fact]
	public void LocalizationComponentShowsTheTableString()
	{
		TestWorld.Fresh();
		GameObject label = new GameObject("Label", typeof(SpriteText), typeof(LocalizationComponent));
		LocalizationComponent text = label.GetComponent<LocalizationComponent>();
		text.SetStringFormat("HEALTH", 50);
		Assert.Equal("KEEP 50% HEALTH", label.GetComponent<SpriteText>().Text);
		text.SetParticularString("SIMPLE_STRING", "GOLD");
		Assert.Equal("GOLD", label.GetComponent<SpriteText>().Text);
		Assert.Equal("NOT IN TABLE", Strings.GetString("NOT IN TABLE"));
	}

	// The camera's post effects set up per the device's quality (1024x768: simplified, so no
	// distortions and no hit blur) and play a contusion.
	[Fact]
	public void PostEffectsSetUpOnTheCameraPerQuality()
	{
		TestWorld.Start(3);
		GameObject camera = new GameObject("MainCamera", typeof(Camera), typeof(RenderHook), typeof(PostProcessProgram),
			typeof(ContusionPostEffect), typeof(HitBlurPostEffect), typeof(LowHealthPostEffect), typeof(FreezeHitPostEffect),
			typeof(FlameHitPostEffect), typeof(PoisonHitPostEffect), typeof(BloomPostEffect), typeof(SunShaftPostEffect),
			typeof(ColorCorrectionPostEffect), typeof(DistortionPostEffect), typeof(RainPostEffect));
		EngineLoop.Frames(2);
		Assert.Equal(SylerenQualityRenderSettings.EPostEffectsSet.Simplified, SylerenQualityRenderSettings.PostEffectsSet);
		Assert.True(ColorCorrectionManager.Exists);

		PostProcessProgram program = camera.GetComponent<PostProcessProgram>();
		program.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.HitBlur);
		Assert.False(camera.GetComponent<HitBlurPostEffect>().IsVisible);
		program.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.Contusion);
		Assert.True(camera.GetComponent<ContusionPostEffect>().IsVisible);
		EngineLoop.Frames(3);
	}

	// mission102's light names its dynamic weather: 3 s clear, a 2 s blend to rain (the level's color
	// correction takes the rain's rain amount, the rain sound starts), 10 s of rain in which the thunder flashes crack,
	// and a 2 s blend back to clear.
	[Fact]
	public void LevelWeatherTurnsToRainWithThunderAndBack()
	{
		TestWorld.LoadMission("mission102", 1);
		// Its stage fails once its plane flies off undowned, and the result screen would pause the weather: here it needs none downed.
		GameObject.Find("Stage1").GetComponent<AirPlaneConvoyCompleteCondition>().PercentDestroyAirPlane = 0f;
		AudioSourceWrapper rain = GameObject.Find("AmbientRainSource").GetComponent<AudioSourceWrapper>();
		Assert.Equal(0f, ColorCorrectionManager.RainAmount);
		EngineLoop.Frames(160);
		Assert.Equal(1f, ColorCorrectionManager.RainAmount, 3);
		Assert.True(rain.Playing(SoundManager.SOUND_AMBIENT_RAIN));
		bool thunder = false;
		for (int i = 0; i < 280; i++)
		{
			EngineLoop.Frame();
			foreach (AudioSourceWrapper source in (AudioSourceWrapper[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSourceWrapper)))
				thunder |= source.Playing(SoundManager.SOUND_THUNDER_CRACK);
		}
		Assert.True(thunder);
		EngineLoop.Frames(100);
		Assert.Equal(0f, ColorCorrectionManager.RainAmount);
		Assert.False(rain.Playing(SoundManager.SOUND_AMBIENT_RAIN));
	}

	// A rifle bullet that hits a soldier at his fire point shows the blood hit effect at the hit.
	[Fact]
	public void BulletHitShowsTheHitEffectAtTheHit()
	{
		TestWorld.LoadMission("mission101", 300);
		AIBehaviour soldier = Array.Find((AIBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(AIBehaviour)), ai => ai.IsAlive && !ai.Ally);
		PlayerWeaponBehaviour weapon = PlayerWeaponRoot.CurrentWeaponBehaviour;
		Collider body = Utils.FindTransform(soldier.transform, ((AIHumanBehaviour_Wrapper)soldier).Model.ColliderBodyName).GetComponent<Collider>();
		Ray ray = new Ray(weapon.FireDummy.position, body.bounds.center - weapon.FireDummy.position);
		Assert.True(body.Raycast(ray, out RaycastHit hit, float.PositiveInfinity));
		weapon.PerformSingleShot(ray, 1f);
		GameObject blood = GameObject.Find("BulletBlood(Clone)");
		Assert.True(blood.activeSelf);
		Assert.Equal(hit.point, blood.transform.position);
	}

	// The debug menu opens as a popup and its button toggles god mode.
	[Fact]
	public void DebugMenuTogglesGodMode()
	{
		TestWorld.Start(5);
		bool before = DebugRoot.GodMode;
		HostProgram.Run("debug");
		Assert.True(PopupManager.IsPopupActive);
		DebugMenu menu = (DebugMenu)UnityEngine.Object.FindObjectOfType(typeof(DebugMenu));
		Assert.True(UIManager.instance.SimulateTap(Utils.FindComponent<UIButton>(menu.transform, "GodModeButton")));
		Assert.NotEqual(before, DebugRoot.GodMode);
		DebugRoot.GodMode = before;
	}

	// The starting gold moves into the wallet once; a second launch leaves it as it was.
	[Fact]
	public void StartingGoldIsCarriedIntoTheWalletOnce()
	{
		TestWorld.Start(5);
		int gold = Singleton.PlayerData.HardCurrency;
		Relaunch();
		Assert.Equal(gold, Singleton.PlayerData.HardCurrency);
	}

	// A pause that is continued within its one-second fade-out keeps the mission's music playing.
	[Fact]
	public void ShortPauseInAMissionKeepsTheMusic()
	{
		TestWorld.LoadMission("mission103");
		AudioSourceWrapper music = GameObject.Find("MusicSource").GetComponent<AudioSourceWrapper>();
		Assert.True(music.Playing("music_mission"));
		GameplayRoot.PauseGame();
		EngineLoop.Frames(10);
		GameplayRoot.ResumeGame();
		EngineLoop.Frames(60);
		Assert.False(music.Paused());
		Assert.True(music.GetComponent<AudioSource>().isPlaying);
	}
}
