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

	static void LoadMission(string name, int frames = 30)
	{
		TestWorld.Start(3);
		Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName(name), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(frames);
	}

	static List<AIBehaviour> AliveEnemies()
	{
		List<AIBehaviour> list = new List<AIBehaviour>();
		foreach (AIBehaviour ai in (AIBehaviour[])Object.FindObjectsOfType(typeof(AIBehaviour)))
			if (ai.IsAlive) list.Add(ai);
		return list;
	}

	static void KillAll()
	{
		foreach (AIBehaviour ai in AliveEnemies())
		{
			HitDescriptor hit = new HitDescriptor { damage = 1000f, projectileOwner = WeaponOwner.Player, hitType = WeaponHitType.COMMON, headShotKoef = 1f };
			ai.gameObject.SendMessage("OnHit", hit);
		}
		EngineLoop.Frames(30);
	}

	[Fact]
	public void MissionLoadsAndItsSpawnersSendEnemies()
	{
		LoadMission("mission101");
		Assert.False(Loading.Exist);
		Assert.True(GameplayRoot.IsGameplayStarted);
		Assert.Equal(0, LevelRoot.CurrentStageIndex);
		Assert.Equal(FlowTypes.ShootingFlow, PlayerRoot.CurrentFlowType);
		Assert.NotEmpty(AliveEnemies());
	}

	[Fact]
	public void FireButtonShotTakesHealthFromAnEnemy()
	{
		LoadMission("mission101");
		GameMessenger.Send(GameMessenger.Messages.InputButtonDown, GameInput.Buttons.Fire);
		EngineLoop.Frames(30);
		GameMessenger.Send(GameMessenger.Messages.InputButtonUp, GameInput.Buttons.Fire);
		Assert.Contains(AliveEnemies(), ai => ai.Health < ai.MaxHealth * ai.HealthMultiply);
	}

	[Fact]
	public void KillsSendAIDiedAndAClearedStageCompletes()
	{
		LoadMission("mission101");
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
		LoadMission("mission103");
		KillAll();
		EngineLoop.Frames(60);
		Assert.True(GameplayRoot.IsLevelFinished);
		Assert.NotNull(Singleton.LevelProgression.GetPassedByName("mission103"));
	}
}
