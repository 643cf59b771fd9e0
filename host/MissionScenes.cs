// The mission scenes (each campaign level that levels_descr.xml lists), as the host builds them: the gameplay root,
// the level root, one root per stage (its spawner, hivemind and vantage point) and the player.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterMissions()
	{
		foreach (LevelBuilderUtility.LevelDescription level in LevelBuilderUtility.GetLevelDescriptions())
			if (level.gamePlayDescription.type == EGamePlayType.GAMEPLAY_NORMAL)
			{
				string name = level.levelName;
				EngineLoop.Scenes[level.scenePath] = () => Mission(LevelBuilderUtility.GetLevelDescriptionByName(name));
			}
	}

	/// <summary>A campaign level: one stage root per stage of its description, each with a squad spawner set for the
	/// stage's difficulty.</summary>
	internal static void Mission(LevelBuilderUtility.LevelDescription level)
	{
		System.Collections.Generic.List<GameObject> roots = new System.Collections.Generic.List<GameObject>();
		roots.Add(Root("GameplayRoot", typeof(GameplayRoot), typeof(AIFactory), typeof(WinLoseProcessor), typeof(AIAllySpawnSystem)));
		// The ground, found by its name (the fire points, the effects), that thrown grenades land on, under every
		// stage: its top 1 unit down, below the soldiers' colliders and muzzles, which the models keep at their feet.
		GameObject ground = Root("Ground", typeof(Ground), typeof(MeshRenderer), typeof(BoxCollider));
		ground.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Syleren/Unlit_LM_LayerShader_Fog"));
		ground.transform.position = Vector3.down;
		ground.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		ground.GetComponent<BoxCollider>().size = new Vector3(1000f, 1f, 1000f);
		roots.Add(ground);
		for (int i = 0; i < level.stages.Count; i++)
		{
			GameObject stage = Root("Stage" + (i + 1), typeof(StageRoot));
			GameObject vp = Child(stage, "VantagePoint", typeof(VantagePoint));
			if (level.levelName == "mission101")
				vp.GetComponent<VantagePoint>().CoverType = VantagePoint.CoverTypeEnum.CoverSitting; // its tutorial starts in cover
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
			if (i == 1 && level.levelName == "mission101") // a mine on the run path to the second stage (the mines step)
				Child(stage, "Landmine", typeof(LandmineBehaviour)).transform.localPosition = new Vector3(0f, 0f, -10f);
			if (i == 1 && level.levelName == "mission102") // a wall on the run path to its second stage (the dodge step)
				Child(stage, "Obstacle", typeof(ObstacleTrigger), typeof(BoxCollider)).transform.localPosition = new Vector3(0f, 0f, -3f);
			if (i == 0 && level.levelName == "mission102") // a stationary gun at the first vantage point (the stationary-gun step)
				StationaryGun(vp, null);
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
				// condition that counts them and their paratroops. They come in at the right edge of the player's aim, 70
				// units ahead, and fly across it (at their 40 units' height, within its 30 degrees up), dropping their
				// paratroops in front of him.
				AIGroupAirPlaneSpawner planes = Child(stage, "AirPlanes", typeof(AIGroupAirPlaneSpawner), typeof(AISpawnObjectStartStageLauncher)).GetComponent<AIGroupAirPlaneSpawner>();
				planes.MinDistanceSpawn = planes.MaxDistanceSpawn = 165f;
				planes.YawSpawn = 65f;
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
		fx.AirStrikeExplosion = Child(effects, "AirStrikeExplosion", typeof(ParticleSystem));
		// The level's light, which the effects and the weather find by type, with its color correction and rain
		// material; mission102's light names its dynamic weather and the sky that the weather blends.
		GameObject light = Root("LightmapPreset", typeof(LightmapPreset));
		LightmapPreset preset = light.GetComponent<LightmapPreset>();
		preset.levelColorCorrection = ColorCorrection(0f);
		preset.RainMaterial = new Material((Shader)null);
		if (level.levelName == "mission102")
		{
			preset.DynamicZeus = DynamicZeus();
			preset.proceduralSkybox = (GameObject)Utils.LoadAssetByPath("Assets/Resources/Prefabs/Weather/ProceduralSkybox.prefab");
		}
		roots.Add(light);
		roots.Add(Root("PowerupRoot", typeof(PowerupRoot)));
		roots.Add(Hud());
		roots.Add(effects);
		GameObject camera = Root("CameraRoot", typeof(CameraRoot));
		// The post effects (the first one brings the PostProcessProgram that they require, which finds them when it
		// starts), then the render hook that hands the camera's picture to the program's compose pass.
		Child(camera, "Camera", typeof(Camera), typeof(ContusionPostEffect), typeof(HitBlurPostEffect), typeof(LowHealthPostEffect),
			typeof(FreezeHitPostEffect), typeof(FlameHitPostEffect), typeof(PoisonHitPostEffect), typeof(BloomPostEffect),
			typeof(SunShaftPostEffect), typeof(ColorCorrectionPostEffect), typeof(DistortionPostEffect), typeof(RainPostEffect), typeof(RenderHook));
		GameObject lens = camera.transform.Find("Camera").gameObject;
		lens.GetComponent<HitBlurPostEffect>().SeparableBlurMaterial = new Material((Shader)null);
		lens.GetComponent<LowHealthPostEffect>().LowHealthMaterial = new Material((Shader)null);
		lens.GetComponent<BloomPostEffect>().BrightnessMaterial = new Material((Shader)null);
		lens.GetComponent<SunShaftPostEffect>().SkyBoxDifferenceMaterial = new Material((Shader)null);
		lens.GetComponent<SunShaftPostEffect>().RadialBlurMaterial = new Material((Shader)null);
		roots.Add(camera);
		Activate(roots.ToArray());
	}

	/// <summary>A clip that moves the "motion" bone forward by distance over its length.</summary>
	static AnimationClip RootMotion(float distance, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.SetCurve("motion", typeof(Transform), "localPosition.z", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length, distance)));
		return clip;
	}

	/// <summary>A stationary gun's place at a vantage point, where the vantage point builds the player's primary
	/// turret, with the camera's place behind it and, if given, the place's own aiming limits.</summary>
	internal static void StationaryGun(GameObject vp, AimingParameters aiming)
	{
		StationaryGunWhiteBox gun = Child(vp, "StationaryGun", typeof(StationaryGunWhiteBox)).GetComponent<StationaryGunWhiteBox>();
		gun.IsStationaryGunPrimaryTurret = true;
		gun.AimingParamsOverride = aiming != null;
		gun.OverridedAimingParams = aiming;
		gun.BindingCamera = new CameraBinding();
		gun.BindingCamera.Positioning.bindPositionTransform = Child(gun.gameObject, "CameraPosition").transform;
		gun.BindingCamera.Positioning.bindPositionTransform.localPosition = new Vector3(0f, 1.5f, -1f);
		gun.BindingCamera.Positioning.bindTargetTransform = Child(gun.gameObject, "CameraTarget").transform;
		gun.BindingCamera.Positioning.bindTargetTransform.localPosition = new Vector3(0f, 1.5f, 10f);
		vp.GetComponent<VantagePoint>().StationaryGunParent = gun.transform;
	}

	/// <summary>A color correction with identity channel curves and the given rain amount.</summary>
	static PostProcessSettings ColorCorrection(float rain)
	{
		return new PostProcessSettings { RainAmount = rain, RedChannelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)),
			GreenChannelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)), BlueChannelCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) };
	}

	/// <summary>The dynamic weather prefab: 3 s clear, 2 s to rain, 10 s of rain with a thunder flash 1 s in and
	/// every 3 s (a 0.5 s white flash), 2 s back to clear.</summary>
	static GameObject DynamicZeus()
	{
		GameObject prefab = (GameObject)Utils.LoadAssetByPath("Assets/Resources/Prefabs/Weather/DynamicZeus.prefab");
		Zeus zeus = prefab.GetComponent<Zeus>();
		zeus.MainColorCorrection = ColorCorrection(0f);
		zeus.SecondColorCorrection = ColorCorrection(1f);
		zeus.MainSkyCloudMaterial = new Material((Shader)null);
		zeus.SecondSkyCloudMaterial = new Material((Shader)null);
		WeatherSystem.ThunderCurve flash = new WeatherSystem.ThunderCurve { StartTimeMinValue = 1f, StartTimeMaxValue = 1f,
			PeriodMinValue = 3f, PeriodMaxValue = 3f, ThunderColor = Color.white,
			Curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.5f, 0f)) };
		zeus.WeatherSettings = new WeatherSystem { UseDynamicWeather = true, MinTimeForFirstWeather = 3f, MaxTimeForFirstWeather = 3f,
			MinCrossTimeFirstToSecond = 2f, MaxCrossTimeFirstToSecond = 2f, MinTimeForSecondWeather = 10f, MaxTimeForSecondWeather = 10f,
			MinCrossTimeSecondToFirst = 2f, MaxCrossTimeSecondToFirst = 2f, RainSpray = new WeatherSystem.RandomRainSpray(),
			ThunderSettings = new WeatherSystem.Thunder { Curves = new[] { flash } } };
		return prefab;
	}

	static GameObject Player()
	{
		GameObject player = Root("PlayerRoot", typeof(PlayerBehaviour_Parameters), typeof(PlayerRoot).Assembly.GetType("Syleren.Player.PlayerBehaviour_MainFlow"),
			typeof(PlayerRoot).Assembly.GetType("Syleren.Player.PlayerBehaviour_CutsceneFlow"), typeof(PlayerRoot), typeof(PlayerWeaponRoot));
		PlayerRoot root = player.GetComponent<PlayerRoot>();
		root.DustStepParticleSystem = Child(player, "DustStep", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		root.WaterStepParticleSystem = Child(player, "WaterStep", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		root.AnimatedModel = (GameObject)Utils.LoadAssetByPath("Assets/Resources/Prefabs/Player/PlayerModel.prefab");
		// The wall jump's clips carry him forward by their root motion (the "motion" bone): the run up to the wall,
		// then over it, whether the jump succeeds or fails.
		Animation clips = root.AnimatedModel.GetComponent<Animation>();
		clips.AddClip(RootMotion(3f, 0.5f), "prepare_jump_wall");
		clips.AddClip(RootMotion(2f, 0.5f), "success_jump_wall");
		clips.AddClip(RootMotion(2f, 0.8f), "fail_jump_wall");
		// His eyes ("Looking", which his aim turns): the camera sits there in every pose, so it looks where he aims.
		Transform eyes = Child(player, "Looking").transform;
		eyes.localPosition = 1.5f * Vector3.up;
		PlayerBehaviour_Parameters pose = player.GetComponent<PlayerBehaviour_Parameters>();
		foreach (CameraBinding binding in new[] { pose.RunningCameraBinding, pose.ChangeVPCameraBinding, pose.ShootingCameraBinding,
			pose.ShootingLeftCameraBinding, pose.CoverCameraBinding, pose.CoverLeftCameraBinding, pose.ScopeShootingCameraBinding, pose.ScopeShootingLeftCameraBinding })
			binding.Positioning.bindPositionTransform = eyes;
		return player;
	}
}
