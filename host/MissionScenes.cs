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
		roots.Add(Root("GameplayRoot", typeof(GameplayRoot), typeof(AIFactory), typeof(WinLoseProcessor), typeof(AIAllySpawnSystem)));
		for (int i = 0; i < level.stages.Count; i++)
		{
			GameObject stage = Root("Stage" + (i + 1), typeof(StageRoot));
			Child(stage, "VantagePoint", typeof(VantagePoint));
			GameObject hivemind = Child(stage, "Hivemind", typeof(AIHumanHivemind));
			Child(hivemind, "FirePoint", typeof(AIHumanFirePoint)).transform.localPosition = new Vector3(0f, 0f, 12f);
			// The squad spawner under the hivemind, which counts the humans of its spawners; the first stage's
			// spawner marks a spy in a spy mission.
			GameObject spawner = Child(hivemind, "Spawner", typeof(AIHumanSpawner), typeof(AISpawnObjectStartStageLauncher));
			spawner.transform.localPosition = new Vector3(0f, 0f, 15f);
			spawner.GetComponent<AIHumanSpawner>().UseForDifficulty = level.stages[i].SpawnersDifficulty;
			spawner.GetComponent<AIHumanSpawner>().AddSpy = i == 0;
			if (i == 0 && level.levelName == "mission101")
			{
				// mission101 starts with an ally beside the player: his fire point, and the joint where the stage
				// starts, behind which he comes in.
				GameObject allyPoint = Child(hivemind, "AllyFirePoint", typeof(AIHumanFirePoint));
				allyPoint.GetComponent<AIHumanFirePoint>().Ally = true;
				allyPoint.transform.localPosition = new Vector3(3f, 0f, 2f);
				stage.GetComponent<StageRoot>().StageJointStart = Child(stage, "StageJointStart").transform;
			}
			if (level.stages[i].TankID != null)
			{
				// The stage's tank, behind its squad; the spawner takes the tank id from the stage.
				GameObject tanks = Child(stage, "TankSpawner", typeof(AITankSpawner), typeof(AISpawnObjectStartStageLauncher));
				tanks.transform.localPosition = new Vector3(0f, 0f, 18f);
				tanks.GetComponent<AITankSpawner>().UseForDifficulty = level.stages[i].SpawnersDifficulty;
			}
			if (level.stages[i].AckackDescrID != null && level.gamePlayDescription.type == EGamePlayType.GAMEPLAY_NORMAL)
			{
				// A campaign stage's planes (their waves named by the stage), woken with the stage, and the convoy
				// condition that counts them and their paratroops.
				GameObject planes = Child(stage, "AirPlanes", typeof(AIGroupAirPlaneSpawner), typeof(AISpawnObjectStartStageLauncher));
				planes.GetComponent<AIGroupAirPlaneSpawner>().Infos = new System.Collections.Generic.List<PlaneGroupsSpawnInfo>();
				stage.AddComponent<AirPlaneConvoyCompleteCondition>();
			}
			stage.transform.position = new Vector3(0f, 0f, 20f * i); // moves the stage with its children
			roots.Add(stage);
		}
		roots.Add(Player());
		// Last, so that it finds the stages awake.
		GameObject levelRoot = Root("LevelRoot", typeof(LevelRoot));
		// The run path that the player follows from one stage's vantage point to the next.
		Child(levelRoot, "RunPath", typeof(Trajectory)).GetComponent<Trajectory>().Points =
			new[] { Vector3.zero, new Vector3(0f, 0f, 20f * level.stages.Count) };
		roots.Add(levelRoot);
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
		roots.Add(Hud());
		roots.Add(effects);
		GameObject camera = Root("CameraRoot", typeof(CameraRoot));
		// The post effects first, as PostProcessProgram finds them on its own object when it starts.
		Child(camera, "Camera", typeof(Camera), typeof(ContusionPostEffect), typeof(HitBlurPostEffect), typeof(LowHealthPostEffect),
			typeof(FreezeHitPostEffect), typeof(FlameHitPostEffect), typeof(PoisonHitPostEffect), typeof(BloomPostEffect),
			typeof(SunShaftPostEffect), typeof(ColorCorrectionPostEffect), typeof(DistortionPostEffect), typeof(RainPostEffect), typeof(PostProcessProgram));
		GameObject lens = camera.transform.Find("Camera").gameObject;
		lens.GetComponent<HitBlurPostEffect>().SeparableBlurMaterial = new Material((Shader)null);
		lens.GetComponent<LowHealthPostEffect>().LowHealthMaterial = new Material((Shader)null);
		lens.GetComponent<BloomPostEffect>().BrightnessMaterial = new Material((Shader)null);
		lens.GetComponent<SunShaftPostEffect>().SkyBoxDifferenceMaterial = new Material((Shader)null);
		lens.GetComponent<SunShaftPostEffect>().RadialBlurMaterial = new Material((Shader)null);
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
