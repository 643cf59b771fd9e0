using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A campaign mission, as the program runs it: loaded through Loading.LoadMission, played with the HUD's
/// fire input, its stages cleared and its result recorded.</summary>
public class MissionTests
{
	/// <summary>Counts the AIDied messages, as the mission's own listeners receive them.</summary>
	class DeathListener
	{
		public int Died;
		void OnAIDied(AIBehaviour ai) { Died++; }
	}

	static List<AIBehaviour> AliveEnemies()
	{
		List<AIBehaviour> list = new List<AIBehaviour>();
		foreach (AIBehaviour ai in (AIBehaviour[])Object.FindObjectsOfType(typeof(AIBehaviour)))
			if (ai.IsAlive && !ai.Ally) list.Add(ai);
		return list;
	}

	static void KillAll(System.Predicate<AIBehaviour> which = null, int frames = 30)
	{
		foreach (AIBehaviour ai in AliveEnemies().FindAll(which ?? (ai => true)))
		{
			// a tank (mission101's first stage holds the tutorial's) falls to a rocket's blast
			HitDescriptor hit = new HitDescriptor { damage = 1000f, damageForTank = 1000f, explosion = ai.IsTank, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f };
			ai.gameObject.SendMessage("OnHit", hit);
		}
		EngineLoop.Frames(frames);
	}

	[Fact]
	public void MissionLoadsAndItsSpawnersSendEnemies()
	{
		TestWorld.LoadMission("mission101");
		Assert.False(Loading.Exist);
		Assert.True(GameplayRoot.IsGameplayStarted);
		Assert.Equal(0, LevelRoot.CurrentStageIndex);
		Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
		Assert.NotEmpty(AliveEnemies());
	}

	/// <summary>One bullet from the player's weapon (the rifle) takes from a soldier what its Weapons.xml data gives:
	/// damage1 up to range1, falling linearly to damage2 at range2, times headShotCoef on the head collider. The path's
	/// other factors (a damage powerup, the player armor's DamageBonus, an event modifier, the soldier's
	/// VulnerabilityWeaponDamageMultiply and DamageBuff) are neutral in a fresh game; difficulty only picks spawners.</summary>
	[Theory]
	[InlineData(false, 10f)]
	[InlineData(true, 10f)]
	[InlineData(false, 50f)]
	[InlineData(true, 50f)]
	public void OneBulletTakesTheDamageOfTheWeaponsData(bool head, float distance)
	{
		TestWorld.LoadMission("mission101");
		PlayerWeaponBehaviour weapon = PlayerWeaponRoot.CurrentWeaponBehaviour;
		ShooterPlayerWeaponData data = (ShooterPlayerWeaponData)weapon.BaseWeaponData;
		AIHumanBehaviour_Wrapper ai = (AIHumanBehaviour_Wrapper)AliveEnemies().Find(e => e.gameObject.activeInHierarchy);
		ai.transform.position = weapon.FireDummy.position + Vector3.right * distance;
		Collider target = Utils.FindTransform(ai.transform, head ? ai.Model.ColliderHeadName : ai.Model.ColliderBodyName).GetComponent<Collider>();
		Ray ray = new Ray(weapon.FireDummy.position, target.bounds.center - weapon.FireDummy.position);
		Assert.True(target.Raycast(ray, out RaycastHit hit, float.PositiveInfinity));
		float health = ai.Health;
		weapon.PerformSingleShot(ray, 1f); // 1: SingleShootByRay's multiplier without a damage powerup
		float expected = Mathf.Lerp(data.Damage1, data.Damage2, (hit.distance - data.Range1) / (data.Range2 - data.Range1));
		Assert.Equal(expected * (head ? data.HeadShotCoef : 1f), health - ai.Health, 3);
	}

	/// <summary>mission101's first stage has an ally fire point: once play starts an ally comes in behind the player,
	/// runs to it and trades fire with the squad, whose shots hit him.</summary>
	[Fact]
	public void AllyTakesHisFirePointAndTheEnemysFire()
	{
		TestWorld.LoadMission("mission101");
		AIBehaviour ally = System.Array.Find((AIBehaviour[])Object.FindObjectsOfType(typeof(AIBehaviour)), ai => ai.Ally);
		Assert.NotNull(ally);
		EngineLoop.Frames(300);
		Assert.Equal(GameObject.Find("Stage1/Hivemind/AllyFirePoint").transform.position, ally.transform.position);
		Assert.True(ally.Health < ally.MaxHealth * ally.HealthMultiply);
	}

	[Fact]
	public void KillsSendAIDiedAndAClearedStageCompletes()
	{
		TestWorld.LoadMission("mission101");
		DeathListener listener = new DeathListener();
		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, listener);
		int enemies = AliveEnemies().Count;
		KillAll();
		GameMessenger.Unsubscribe(GameMessenger.Messages.AIDied, listener);
		Assert.Equal(enemies, listener.Died);
		Assert.True(LevelRoot.CurrentStage.CompleteCondition);
		Assert.Equal(FlowTypes.RunningFlow, PlayerRoot.CurrentFlowType);
		Assert.NotEmpty(AliveEnemies());
	}

	[Fact]
	public void LastStageClearedWinsTheMission()
	{
		TestWorld.LoadMission("mission103");
		KillAll();
		EngineLoop.Frames(60);
		Assert.True(GameplayRoot.IsLevelFinished);
		Assert.NotNull(Singleton.LevelProgression.GetPassedByName("mission103"));
	}

	[Fact]
	public void PlayerRunsToTheNextStageAndWinsAMultiStageMission()
	{
		TestWorld.LoadMission("mission101");
		KillAll();
		EngineLoop.Frames(300);
		Assert.Equal(1, LevelRoot.CurrentStageIndex);
		Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
		Assert.Equal(LevelRoot.CurrentStage.GeneralVantagePoint.transform.position, PlayerRoot.Instance.transform.position);
		KillAll();
		EngineLoop.Frames(60);
		Assert.True(GameplayRoot.IsLevelFinished);
	}

	/// <summary>mission103 pays xpscPerStar 70 in currency and XP, and a grenade, for each of its three stars on a
	/// first pass, plus the kill rewards; the stars are saved.</summary>
	[Fact]
	public void WinRewardsEveryNewStarAndTheKillsAndSavesTheStars()
	{
		TestWorld.LoadMission("mission103");
		int sc = Singleton.PlayerData.SoftCurrency, grenades = Singleton.PlayerData.GrenadesAmount;
		KillAll();
		EngineLoop.Frames(60);
		int kills = GameStatistic.GetValueInt("killed_human_enemies"), heads = GameStatistic.GetValueInt("killed_human_enemies_headshots");
		// Player.xml: a kill pays 10 currency and 10 XP, a headshot 15 more of each.
		Assert.Equal(3 * 70 + kills * 10 + heads * 15, Singleton.PlayerData.SoftCurrency - sc);
		Assert.Equal(3 * 70 + kills * 10 + heads * 15, Singleton.PlayerData.XP);
		Assert.Equal(grenades + 3, Singleton.PlayerData.GrenadesAmount);
		TestWorld.Fresh(keepSave: true);
		Assert.Equal(3, Singleton.LevelProgression.GetPassedByName("mission103").StarsCount);
	}

	/// <summary>A mission played after another in the same run counts its own kills only: mission101's tank and
	/// soldiers are not paid again by mission103's win.</summary>
	[Fact]
	public void NextMissionCountsOnlyItsOwnKills()
	{
		TestWorld.LoadMission("mission101");
		KillAll();
		Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName("mission103"), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(30);
		KillAll();
		EngineLoop.Frames(60);
		Assert.True(GameplayRoot.IsLevelFinished);
		Assert.Equal(0, GameStatistic.GetValueInt("killed_tanks"));
		Assert.Equal(3, GameStatistic.GetValueInt("killed_human_enemies"));
	}

	[Theory]
	[InlineData("ContinueButton", "maps")]
	public void WinLoseMenuButtonsLeaveTheMission(string button, string scene)
	{
		TestWorld.LoadMission("mission103");
		KillAll();
		EngineLoop.Frames(60);
		Assert.True(UIManager.instance.SimulateTap(button));
		EngineLoop.Frames(60);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DeathOffersARevivePaidInHardCurrencyOrGivingUp(bool revive)
	{
		TestWorld.LoadMission("mission103");
		int hc = Singleton.PlayerData.HardCurrency;
		PlayerRoot.Instance.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 10000f, projectileOwner = WeaponOwner.EnemyHuman, hitType = WeaponHitType.COMMON });
		EngineLoop.Frames(150);
		Assert.False(PlayerRoot.IsAlive);
		Assert.True(UIManager.instance.SimulateTap(revive ? "BuyButton/Regular" : "DieButton"));
		EngineLoop.Frames(60);
		Assert.Equal(revive, PlayerRoot.Exist && PlayerRoot.IsAlive);
		Assert.Equal(revive ? hc - 10 : hc, Singleton.PlayerData.HardCurrency);
		Assert.Equal(revive ? "mission103" : "maps", Application.loadedLevelName);
	}

	/// <summary>mission102 names a start cutscene (levels_descr.xml startCutscene, cutscenes_descr.xml): it holds the
	/// player in the cutscene flow with its subtitles for two seconds, then play begins; a tap skips it.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void StartCutscenePlaysThenShootingBegins(bool tap)
	{
		TestWorld.LoadMission("mission102", 10);
		Assert.Equal(FlowTypes.CutsceneFlow, PlayerRoot.CurrentFlowType);
		if (tap)
			Press(GameInput.Buttons.TapAnywhere, 5);
		else
			EngineLoop.Frames(30);
		Assert.Equal(tap ? FlowTypes.ShootingFlow : FlowTypes.CutsceneFlow, PlayerRoot.CurrentFlowType);
		EngineLoop.Frames(60);
		Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
	}

	/// <summary>The same start cutscene on a device whose locale writes decimals with a comma: its start times
	/// (cutscenes_descr.xml, "0.1" and "1.9") are read as written, so it plays and then play begins.</summary>
	[Fact]
	public void StartCutscenePlaysOnACommaDecimalLocale()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
		try
		{
			TestWorld.LoadMission("mission102", 10);
			Assert.Equal(FlowTypes.CutsceneFlow, PlayerRoot.CurrentFlowType);
			EngineLoop.Frames(90);
			Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>mission102's first stage sends a plane that drops two paratroops (ackack_descr.xml: paratroop_drop);
	/// only those shot as they fall count as killed, not those that land; the stage completes only with half of the
	/// plane and its paratroops shot down (unshot, they land while the plane flies off).</summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void StagePlaneDropsParatroopsThatMustBeShotDown(bool shoot)
	{
		TestWorld.LoadMission("mission102");
		for (int i = 0; i < 60 && (GameStatistic.GetValueInt("all_paratroops") < 2 || AliveEnemies().Exists(ai => ai is AIParatroop)); i++)
			KillAll(ai => shoot && ai is AIParatroop, 10);
		KillAll();
		Assert.Equal(2, GameStatistic.GetValueInt("all_paratroops"));
		Assert.Equal(shoot ? 2 : 0, GameStatistic.GetValueInt("killed_paratroops"));
		Assert.Equal(shoot ? 1 : 0, GameStatistic.GetValueInt("killed_airplanes"));
		Assert.Equal(shoot, LevelRoot.CurrentStage.CompleteCondition);
	}

	/// <summary>mission102's second stage sends its tank (tank_light) behind the squad; small arms leave it whole, a
	/// bazooka rocket destroys it, and the stage completes.</summary>
	[Fact]
	public void StageTankSpawnsAndABazookaDestroysIt()
	{
		TestWorld.LoadMission("mission102");
		KillAll(null, 3000);
		Press(GameInput.Buttons.TapAnywhere, 300); // the dodge step holds the run at the wall on its way until a tap
		Assert.Equal(1, LevelRoot.CurrentStageIndex);
		AIBehaviour tank = AliveEnemies().Find(ai => ai.IsTank);
		Assert.NotNull(tank);
		KillAll(ai => !ai.IsTank); // the squad falls; the tank takes no harm from bullets
		tank.gameObject.SendMessage("OnHit", new HitDescriptor { damage = 1000f, damageForTank = 1000f, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON });
		Assert.True(tank.IsAlive);
		Assert.False(LevelRoot.CurrentStage.CompleteCondition);
		Singleton.PlayerData.BazookasAmount = 1;
		Press(GameInput.Buttons.Bazooka, 60);
		Press(GameInput.Buttons.Fire, 120);
		Assert.False(tank.IsAlive);
		Assert.True(LevelRoot.CurrentStage.CompleteCondition);
	}

	static void Press(GameInput.Buttons button, int frames)
	{
		GameMessenger.Send(GameMessenger.Messages.InputButtonDown, button);
		EngineLoop.Frames(2);
		GameMessenger.Send(GameMessenger.Messages.InputButtonUp, button);
		EngineLoop.Frames(frames);
	}

	/// <summary>The briefing of mission101 offers its recommended weapon (smg1, 500 soft currency, from level 2) and
	/// starts the mission.</summary>
	[Fact]
	public void BriefingBuysTheRecommendedWeaponAndStartsTheMission()
	{
		TestWorld.Start(5);
		Singleton.PlayerData.XP = 100; Singleton.PlayerData.OldLevel = 2; // level 2, where smg1 unlocks; its level-up screen seen
		HostProgram.Run("press MapButton1");
		HostProgram.Run("press MissionNodeBtn(Clone)");
		EngineLoop.Frames(5);
		int soft = Singleton.PlayerData.SoftCurrency;
		Assert.True(UIManager.instance.SimulateTap("MissionBriefView(Clone)/Item/WeaponPlate(Clone)/Offsets/BuyButtonOffset/BuyButton/Regular"));
		Assert.Equal(soft - 500, Singleton.PlayerData.SoftCurrency);
		Assert.True(UIManager.instance.SimulateTap("MissionBriefView(Clone)/ButtonStart"));
		EngineLoop.Frames(30);
		Assert.Equal("mission101", Application.loadedLevelName);
		Assert.True(GameplayRoot.IsGameplayStarted);
	}

	/// <summary>A charging soldier (mission103's hivemind allows charges) walks at the player, shooting as he goes
	/// and taking no shooting ticket, and 3 m away ends his charge with a grenade (EnemyGrenadeForCharge.prefab) that
	/// lands 0.4 m short of the player's vantage point and blows up; he then goes back to his fire point. The debug
	/// menu's god mode keeps the player alive through the charge.</summary>
	[Fact]
	public void ChargeEndsWithAGrenadeAtThePlayer()
	{
		TestWorld.LoadMission("mission103");
		DebugRoot.GodMode = true;
		ControlledGrenade grenade = null;
		string log = TestWorld.Log(() =>
		{
			for (int i = 0; i < 3000 && (grenade == null || grenade.transform.parent != null); i++) // until it leaves his hand
			{
				EngineLoop.Frames(1);
				grenade = (ControlledGrenade)Object.FindObjectOfType(typeof(ControlledGrenade));
			}
			EngineLoop.Frames(30);
			Assert.Equal(0.4f, Vector3.Distance(grenade.transform.position, PlayerRoot.CurrentVP.transform.position), 2);
			EngineLoop.Frames(200);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.True(grenade == null);
		Assert.NotEmpty(AliveEnemies().FindAll(ai => ai.transform.position == GameObject.Find("Stage1/Hivemind/FirePoint").transform.position));
	}

	/// <summary>Hivemind.xml is read the same on a device whose culture writes decimals with a comma: mission103's
	/// hivemind (level3) multiplies its soldiers' damage by 1.3, not by 13.</summary>
	[Fact]
	public void HivemindReadsItsDecimalsOnACommaDecimalDevice()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			TestWorld.LoadMission("mission103");
			AIHumanHivemind hivemind = (AIHumanHivemind)Object.FindObjectOfType(typeof(AIHumanHivemind));
			Assert.Equal(1.3f, hivemind.CurrentDamageMultiplier, 3);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>mission102's first stage fails by its own condition, not a death: its plane flies off with too few of
	/// its paratroops shot. The mission ends on the result screen's MISSION FAILED, also when a hit as the stage fails
	/// would leave the player a fifth of his health (until its result the first play keeps its tutorial: the health
	/// floor, and no medkit hint freezing play), and the lost first play logs no Second_Mission_Completed.</summary>
	[Fact]
	public void StageFailureShowsMissionFailed()
	{
		TestWorld.LoadMission("mission102");
		string log = TestWorld.Log(() =>
		{
			for (int i = 0; i < 600 && !LevelRoot.CurrentStage.CompleteFailed; i++)
				EngineLoop.Frames(1);
			PlayerRoot.Instance.gameObject.SendMessage("OnHit", new HitDescriptor { damage = GameStatistic.GetValueInt("hp_player") - Singleton.PlayerData.MaxHealth / 5f, projectileOwner = WeaponOwner.EnemyHuman, hitType = WeaponHitType.COMMON });
			EngineLoop.Frames(100);
		});
		Assert.True(PlayerRoot.IsAlive);
		WinLoseMenu menu = (WinLoseMenu)Object.FindObjectOfType(typeof(WinLoseMenu));
		Assert.Contains(menu.GetComponentsInChildren<SpriteText>(), text => text.Text == "MISSION FAILED");
		Assert.DoesNotContain("Second_Mission_Completed", log);
	}

	/// <summary>mission102's run to its second stage meets a wall: the tutorial's dodge step (the HUD's dodge element
	/// shown) holds the run at the wall until a tap, and the tapped dodge takes the player over it to the stage.</summary>
	[Fact]
	public void DodgeStepHoldsTheRunUntilATapThenThePlayerJumpsTheWall()
	{
		TestWorld.LoadMission("mission102");
		for (int i = 0; i < 60 && (GameStatistic.GetValueInt("all_paratroops") < 2 || AliveEnemies().Exists(ai => ai is AIParatroop)); i++)
			KillAll(ai => ai is AIParatroop, 10);
		KillAll(null, 3000); // the step slows the run, and at the wall the run waits
		Assert.Equal(0f, TimeManager.TimeScale);
		Assert.True(HUD_Controller.IsActiveHUDElement(EHUDElementType.DODGE_BUTTON));
		Press(GameInput.Buttons.TapAnywhere, 300);
		Assert.Equal(1f, TimeManager.TimeScale);
		Assert.Equal(1, LevelRoot.CurrentStageIndex);
		Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
	}
}
