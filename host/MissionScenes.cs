// The mission scenes (campaign levels), as the host builds them: the gameplay root, the level root, one root per
// stage (its spawner, hivemind and vantage point) and the player.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterMissions()
	{
		foreach (string level in new[] { "mission101", "mission102", "mission103" })
		{
			string name = level;
			EngineLoop.Scenes[name] = () => Mission(LevelBuilderUtility.GetLevelDescriptionByName(name));
		}
	}

	/// <summary>A campaign level: one stage root per stage of its description, each with a squad spawner set for the
	/// stage's difficulty.</summary>
	internal static void Mission(LevelBuilderUtility.LevelDescription level)
	{
		System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();
		roots.Add(Root("GameplayRoot", typeof(GameplayRoot), typeof(AIFactory), typeof(WinLoseProcessor)));
		for (int i = 0; i < level.stages.Count; i++)
		{
			GameObject stage = Root("Stage" + (i + 1), typeof(StageRoot));
			stage.transform.position = new Vector3(0f, 0f, 20f * i);
			Child(stage, "VantagePoint", typeof(VantagePoint));
			GameObject hivemind = Child(stage, "Hivemind", typeof(AIHumanHivemind));
			Child(hivemind, "FirePoint", typeof(AIHumanFirePoint)).transform.localPosition = new Vector3(0f, 0f, 12f);
			GameObject spawner = Child(stage, "Spawner", typeof(AIHumanSpawner), typeof(AISpawnObjectStartStageLauncher));
			spawner.transform.localPosition = new Vector3(0f, 0f, 15f);
			spawner.GetComponent<AIHumanSpawner>().UseForDifficulty = level.stages[i].SpawnersDifficulty;
			roots.Add(stage);
		}
		roots.Add(Player());
		// Last, so that it finds the stages awake.
		roots.Add(Root("LevelRoot", typeof(LevelRoot)));
		GameObject effects = Root("EffectsRoot", typeof(EffectsRoot));
		EffectsRoot fx = effects.GetComponent<EffectsRoot>();
		fx._anihilateEffectsPrespawn = new EffectsRoot.AnigaleteEffectsPrespawn[0];
		fx.ExplosionsEffect = Child(effects, "FarExplosions", typeof(FarZenitkiExplosionsEffect)).GetComponent<FarZenitkiExplosionsEffect>();
		fx.RandomGroundExplosionTemplate = Child(effects, "GroundExplosion", typeof(ParticleSystem));
		fx.RandomWaterExplosionTemplate = Child(effects, "WaterExplosion", typeof(ParticleSystem));
		fx.GrenadeExplosionTemplate = Child(effects, "GrenadeExplosion", typeof(ParticleSystem));
		fx.RocketExplosionTemplate = Child(effects, "RocketExplosion", typeof(ParticleSystem));
		fx.ParaBombExplosionTemplate = Child(effects, "ParaBombExplosion", typeof(ParticleSystem));
		roots.Add(Root("PowerupRoot", typeof(PowerupRoot)));
		roots.Add(effects);
		GameObject camera = Root("CameraRoot", typeof(CameraRoot));
		Child(camera, "Camera", typeof(Camera), typeof(PostProcessProgram));
		roots.Add(camera);
		Activate(roots.ToArray());
	}

	static GameObject Player()
	{
		GameObject player = Root("PlayerRoot", typeof(PlayerBehaviour_Parameters), typeof(PlayerRoot).Assembly.GetType("Syleren.Player.PlayerBehaviour_MainFlow"),
			typeof(PlayerRoot).Assembly.GetType("Syleren.Player.PlayerBehaviour_CutsceneFlow"), typeof(PlayerRoot), typeof(PlayerWeaponRoot));
		PlayerRoot root = player.GetComponent<PlayerRoot>();
		root.DustStepParticleSystem = Child(player, "DustStep", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		root.WaterStepParticleSystem = Child(player, "WaterStep", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		root.AnimatedModel = (GameObject)Utils.LoadAssetByPath("Assets/Resources/Prefabs/Player/PlayerModel.prefab");
		return player;
	}
}
