/*
 * Runs mission103, or mission101 in the forfeit and upsell tests, taps HUD buttons and popup
 * buttons through UIManager.SimulateTap, and then checks player data, active powerups, pause
 * state, time scale and the loaded scene. Each test reads a value before its tap and compares it
 * after the frames the tap needs. The two Tap helpers step two frames after every tap, so a
 * handler's effect can be asserted straight away. The bool a helper returns shows whether the tap
 * landed, which lets tests also check that a button was blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The mission's HUD, pause menu, in-mission store and power-ups, as a player reaches them: by tapping the
/// HUD's buttons in a loaded mission.</summary>
public class HudTests
{
	/// <summary>
	/// Taps the element at a scene path and returns SimulateTap's result; the two frames run
	/// whether or not the tap landed.
	/// </summary>
	static bool Tap(string path)
	{
		bool tapped = UIManager.instance.SimulateTap(path);
		EngineLoop.Frames(2);
		return tapped;
	}

	/// <summary>
	/// Taps a button inside the first popup of type T. With no such popup it returns false without
	/// tapping, so asserting the result also checks that the popup was open.
	/// </summary>
	static bool Tap<T>(string button) where T : Component
	{
		T popup = (T)Object.FindObjectOfType(typeof(T));
		bool tapped = popup != null && UIManager.instance.SimulateTap(Utils.FindComponent<UIButton>(popup.transform, button));
		EngineLoop.Frames(2);
		return tapped;
	}

	/// <summary>
	/// Keeps every AIBehaviour whose IsAlive is true; allies are not filtered out, so a living ally
	/// counts too.
	/// </summary>
	static List<AIBehaviour> AliveEnemies()
	{
		List<AIBehaviour> list = new List<AIBehaviour>();
		foreach (AIBehaviour ai in (AIBehaviour[])Object.FindObjectsOfType(typeof(AIBehaviour)))
			if (ai.IsAlive) list.Add(ai);
		return list;
	}

	[Fact]
	public void TappingTheHudFireButtonShootsAnEnemy()
	{
		TestWorld.LoadMission("mission103");
		for (int i = 0; i < 10; i++)
			Assert.True(Tap("HUD/HUD_Common/FireButton"));
		EngineLoop.Frames(20);
		// MaxHealth times HealthMultiply is an enemy's full health, so this needs at least one
		// living enemy to be damaged.
		Assert.Contains(AliveEnemies(), ai => ai.Health < ai.MaxHealth * ai.HealthMultiply);
	}

	[Fact]
	public void HealthBarAndAmmoShowThePlayersValues()
	{
		TestWorld.LoadMission("mission103");
		for (int i = 0; i < 3; i++)
			PlayerRoot.DebugDecreaseHealth();
		EngineLoop.Frames(2);
		// Three debug hits must leave the bar's x scale at 0.7, within three decimals.
		Assert.Equal(0.7f, GameObject.Find("HUD/HUD_Common/PlayerHealthBar/health").transform.localScale.x, 3);
		Tap("HUD/HUD_Common/FireButton");
		EngineLoop.Frames(20);
		string ammo = GameObject.Find("HUD/HUD_Common/ReloadButton/ammoLabel").GetComponent<SpriteText>().Text;
		// Common ammo shows bullets and clip size, for example "29/30". Other ammo shows a rounded
		// percentage, so 15 of 30 reads "50%".
		Assert.Equal(PlayerWeaponRoot.CurrentWeaponBehaviour.CommonAmmoType
			? PlayerWeaponRoot.GetBulletsInClipCurWeapon() + "/" + PlayerWeaponRoot.GetClipSizeCurWeapon()
			: Mathf.RoundToInt(100 * PlayerWeaponRoot.GetBulletsInClipCurWeapon() / PlayerWeaponRoot.GetClipSizeCurWeapon()) + "%", ammo);
		Assert.True(PlayerWeaponRoot.GetBulletsInClipCurWeapon() < PlayerWeaponRoot.GetClipSizeCurWeapon());
	}

	[Fact]
	public void WeaponSwitchButtonSwitchesToTheOtherWeaponAndBack()
	{
		TestWorld.LoadMission("mission103");
		// The array order matters: the first switch moves from the primary weapon to the
		// secondary, and the second switch moves back.
		foreach (PlayerWeaponData weapon in new[] { Singleton.PlayerData.SecondaryWeapon, Singleton.PlayerData.PrimaryWeapon })
		{
			Assert.True(Tap("HUD/HUD_Common/WeaponSwitchButton"));
			EngineLoop.Frames(60);
			Assert.Same(weapon, Singleton.PlayerData.CurrentWeapon);
			Assert.True(PlayerWeaponRoot.IsCurrentWeapon(weapon));
			float bullets = weapon.WeaponClip.BulletsInClip;
			Tap("HUD/HUD_Common/FireButton");
			EngineLoop.Frames(20);
			Assert.True(weapon.WeaponClip.BulletsInClip < bullets);
		}
		// Each of the two switch taps adds one to this statistic.
		Assert.Equal(2, GameStatistic.GetValueInt("tut_weapon_switch_count"));
	}

	[Fact]
	public void PauseButtonOpensThePauseMenuAndContinueResumes()
	{
		TestWorld.LoadMission("mission103");
		Assert.True(Tap("HUD/HUD_Common/PauseButton"));
		Assert.True(GameplayRoot.IsGamePaused);
		Assert.Equal(0f, Time.timeScale, 3);
		// The pause menu covers the HUD, so its own button is tapped through the popup helper.
		Assert.True(Tap<PauseMenu>("ContinueButton"));
		EngineLoop.Frames(2);
		Assert.False(GameplayRoot.IsGamePaused);
		Assert.Equal(1f, Time.timeScale, 3);
		Assert.Null(Object.FindObjectOfType(typeof(PauseMenu)));
	}

	[Theory]
	[InlineData(3, 1)]
	[InlineData(0, 0)]
	public void MedkitButtonHealsAndTakesOneMedkit(int hits, int used)
	{
		TestWorld.LoadMission("mission103");
		for (int i = 0; i < hits; i++)
			PlayerRoot.DebugDecreaseHealth();
		int medkits = Singleton.PlayerData.MedkitsAmount;
		float health = PlayerRoot.HealthPercentage;
		Assert.True(Tap("HUD/HUD_Common/MedkitButton"));
		Assert.Equal(medkits - used, Singleton.PlayerData.MedkitsAmount);
		// Healing adds HealthInMedkit as a share of MaxHealth, capped at full. If a medkit held
		// half of MaxHealth, 0.7 would become 1.
		Assert.Equal(used > 0 ? Mathf.Min(1f, health + Singleton.PlayerData.HealthInMedkit / Singleton.PlayerData.MaxHealth) : 1f, PlayerRoot.HealthPercentage, 3);
	}

	[Fact]
	public void WithNoMedkitsTheButtonOpensTheStoreAndABoughtPackIsUsed()
	{
		TestWorld.LoadMission("mission103");
		for (int i = 0; i < 3; i++)
			PlayerRoot.DebugDecreaseHealth();
		// With no medkits left, the button opens InMissionStore and pauses the game instead of
		// healing.
		Singleton.PlayerData.MedkitsAmount = 0;
		int cash = Singleton.PlayerData.SoftCurrency;
		Assert.True(Tap("HUD/HUD_Common/MedkitButton"));
		Assert.True(GameplayRoot.IsGamePaused);
		Assert.True(Tap<InMissionStore>("Offer1/BuyButton/Regular"));
		EngineLoop.Frames(2);
		Assert.Null(Object.FindObjectOfType(typeof(InMissionStore)));
		Assert.False(GameplayRoot.IsGamePaused);
		// Offer1 costs 200 soft currency. The pack is used at once, leaving two medkits and full
		// health.
		Assert.Equal(cash - 200, Singleton.PlayerData.SoftCurrency);
		Assert.Equal(2, Singleton.PlayerData.MedkitsAmount);
		Assert.Equal(1f, PlayerRoot.HealthPercentage, 3);
	}

	[Theory]
	[InlineData("mission103", "maps")]
	[InlineData("mission101", "mission101")]
	public void ForfeitLeavesForTheMapsButRestartsTheFirstMission(string mission, string next)
	{
		TestWorld.LoadMission(mission);
		Assert.True(Tap("HUD/HUD_Common/PauseButton"));
		Assert.True(Tap<PauseMenu>("ForfeitButton"));
		EngineLoop.Frames(60);
		// Forfeiting mission103 loads the maps, while mission101 reloads itself; in both cases the
		// time scale is back to 1.
		Assert.Equal(next, Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale, 3);
	}

	[Fact]
	public void PauseMenuSettingsOpensTheSettingsWindow()
	{
		TestWorld.LoadMission("mission103");
		Assert.True(Tap("HUD/HUD_Common/PauseButton"));
		Assert.True(Tap<PauseMenu>("SettingsButton"));
		// Settings replaces the pause menu, but the game stays paused.
		Assert.Null(Object.FindObjectOfType(typeof(PauseMenu)));
		Assert.NotNull(Object.FindObjectOfType(typeof(PopupSettingsMenu)));
		Assert.True(GameplayRoot.IsGamePaused);
	}

	[Fact]
	public void MissionPlaysItsLevelsMusic()
	{
		TestWorld.LoadMission("mission103");
		Assert.Contains((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)), a => a.isPlaying && a.clip != null && a.clip.name == "music_mission");
	}

	[Fact]
	public void AirStrikeButtonSpendsAStrikeThatHitsTheStagesEnemies()
	{
		TestWorld.LoadMission("mission103");
		int strikes = Singleton.PlayerData.AirStrikeAmount;
		// The strike is spent on the tap. After 200 frames it is no longer active and some
		// AIBehaviour has lost health.
		Assert.True(Tap("HUD/HUD_Common/AirStrikeButton"));
		Assert.Equal(strikes - 1, Singleton.PlayerData.AirStrikeAmount);
		Assert.NotNull(PowerupRoot.GetActivePowerup<PowerupAirStrike>());
		EngineLoop.Frames(200);
		Assert.Null(PowerupRoot.GetActivePowerup<PowerupAirStrike>());
		Assert.Contains((AIBehaviour[])Object.FindObjectsOfType(typeof(AIBehaviour)), ai => ai.Health < ai.MaxHealth * ai.HealthMultiply);
	}

	[Fact]
	public void ExtraDamageButtonMakesTheBoostActiveForItsTime()
	{
		TestWorld.LoadMission("mission103");
		// Gives one damage boost to spend, so the tap uses it instead of opening the store.
		Singleton.PlayerData.ChangeDamageBoostCount(new PowerupExtraDamage(2, 3), 1);
		Assert.True(Tap("HUD/HUD_Common/ExtraDamageButton"));
		Assert.Equal(0, Singleton.PlayerData.DamageBoostAmount);
		Assert.Equal(2, PowerupRoot.GetActivePowerup<PowerupExtraDamage>().MultiplierDamage);
		// 200 frames outlast the boost's active time.
		EngineLoop.Frames(200);
		Assert.Null(PowerupRoot.GetActivePowerup<PowerupExtraDamage>());
	}

	/// <summary>mission101's upsells (levels_descr.xml): giving up after death (on a replay, as its first play can't be
	/// lost) offers the helmet on sale for 150 soft currency, bought at once, and then the maps load; a win offers
	/// the assault SMG for 20 gold, more than the player has, so its buy button offers a gold pack for real money,
	/// which the billing stand-in leaves unpaid: nothing is bought, and the offer holds back the result menu.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void UpsellAfterTheMissionSellsItsItemOrEndsInBilling(bool win)
	{
		TestWorld.Start(3);
		// On a loss, mission101 is first recorded as passed, so this run is a replay that can be
		// lost.
		if (!win)
			Singleton.LevelProgression.AddLevelToList("mission101", true, false, false);
		Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName("mission101"), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(30);
		// On a loss the win flag makes the loop run zero times. On a win it clears both stages,
		// with 300 frames each for the run to the next stage.
		for (int i = 0; win && i < 2; i++)
		{
			foreach (AIBehaviour ai in AliveEnemies())
				ai.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 1000f, damageForTank = 1000f, explosion = ai.IsTank, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f });
			EngineLoop.Frames(300);
		}
		if (!win)
		{
			// The hit kills the player, 150 frames bring up the death screen, and DieButton gives
			// up.
			PlayerRoot.Instance.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 10000f, projectileOwner = WeaponOwner.EnemyHuman, hitType = WeaponHitType.COMMON });
			EngineLoop.Frames(150);
			Assert.True(Tap("DieButton"));
		}
		Assert.True(InMissionUpsell.Exist);
		int soft = Singleton.PlayerData.SoftCurrency, hard = Singleton.PlayerData.HardCurrency;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; // the store needs the network
		Assert.True(Tap<InMissionUpsell>("Offer/BuyButton/Sale"));
		// On a win the sale button opens InsufficientFunds, and its buy button leads to billing,
		// which stays unpaid here.
		if (win)
			Assert.True(Tap<InsufficientFunds>("Offset/Offer/BuyButtonOffset/BuyButton/Regular"));
		EngineLoop.Frames(120);
		// On a win the unpaid offer stays open, with hard currency unchanged and no result menu;
		// on a loss only 150 soft currency is spent before the maps load.
		Assert.Equal(win, InMissionUpsell.Exist);
		Assert.Equal(!win, Singleton.ShopData.FindShopItemById(win ? "smg2" : "armor_helmet").IsPurchaised());
		Assert.Equal(win ? soft : soft - 150, Singleton.PlayerData.SoftCurrency);
		Assert.Equal(hard, Singleton.PlayerData.HardCurrency);
		Assert.Null(Object.FindObjectOfType(typeof(WinLoseMenu)));
		Assert.Equal(win ? "mission101" : "maps", Application.loadedLevelName);
	}

	/// <summary>The HUD's grenade button throws a grenade (Grenade.prefab) from the player's hand; one grenade is
	/// spent, and the button shows the count left. Thrown with the aim slid down to the ground, it lands on it by the
	/// soldiers, and its blast kills one.</summary>
	[Fact]
	public void GrenadeButtonThrowsAGrenadeAndSpendsOne()
	{
		TestWorld.LoadMission("mission103");
		// Slides the aim down so that the throw lands on the ground near the soldiers.
		HostProgram.Run("slide 0 5000");
		int grenades = Singleton.PlayerData.GrenadesAmount;
		Assert.True(Tap("HUD/HUD_Common/GrenadeButton"));
		EngineLoop.Frames(40);
		Grenade grenade = (Grenade)Object.FindObjectOfType(typeof(Grenade));
		// A grenade without a parent has left the hand, and a nonzero velocity shows it was
		// thrown.
		Assert.Null(grenade.transform.parent);
		Assert.NotEqual(Vector3.zero, grenade.rigidbody.velocity);
		Assert.Equal(grenades - 1, Singleton.PlayerData.GrenadesAmount);
		Assert.Equal((grenades - 1).ToString(), GameObject.Find("HUD/HUD_Common/GrenadeButton/firstText").GetComponent<SpriteText>().Text);
		EngineLoop.Frames(60);
		// After 60 more frames it lies still, and its blast then leaves fewer living enemies.
		Assert.Equal(Vector3.zero, grenade.rigidbody.velocity);
		int alive = AliveEnemies().Count;
		EngineLoop.Frames(120);
		Assert.True(AliveEnemies().Count < alive);
	}

	/// <summary>With no damage boost, the HUD's boost button opens the in-mission store (two packs, Stores.xml), whose
	/// popup covers the HUD; the bought pack's boost is used at once: double damage for its 10 seconds.</summary>
	[Fact]
	public void WithNoBoostTheButtonOpensTheStoreAndABoughtBoostIsUsed()
	{
		TestWorld.LoadMission("mission103");
		int cash = Singleton.PlayerData.SoftCurrency;
		Assert.True(Tap("HUD/HUD_Common/ExtraDamageButton"));
		// The store popup now covers the HUD, so a second tap on the boost button does not land.
		Assert.False(Tap("HUD/HUD_Common/ExtraDamageButton"));
		Assert.True(Tap<InMissionStore>("Offer1/BuyButton/Regular"));
		EngineLoop.Frames(2);
		// Offer1 costs 300 soft currency. Its boost is used at once, so none is left in stock.
		Assert.Equal(cash - 300, Singleton.PlayerData.SoftCurrency);
		Assert.Equal(0, Singleton.PlayerData.DamageBoostAmount);
		PowerupExtraDamage boost = PowerupRoot.GetActivePowerup<PowerupExtraDamage>();
		Assert.Equal(2, boost.MultiplierDamage);
		Assert.Equal(10, boost.ActionTime);
	}
}
