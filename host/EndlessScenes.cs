// The endless and arcade mission scenes, as the host builds them: levels_descr.xml names them, and they are built
// like a campaign level (see MissionScenes.cs) from their own description. The endless stage's spawner also
// runs the waves (AIHumanSpawnerEndless, found by type); the arcade stage has a plane spawner, woken when play
// starts, and the convoy condition that finds it among the stage's children.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterEndless()
	{
		EngineLoop.Scenes["mapEndless"] = () =>
		{
			Mission(LevelBuilderUtility.GetLevelDescriptionByName("mapEndless"));
			GameObject.Find("Stage1").transform.Find("Hivemind/Spawner").gameObject.AddComponent<AIHumanSpawnerEndless>();
			if (Singleton.GameEventsManager.IsZombieModifier()) // during a zombies event the scene holds its look
				Root("ZombieModifier", typeof(ZombieModifier)).SetActive(true);
		};
		EngineLoop.Scenes["arcade1"] = () =>
		{
			Mission(LevelBuilderUtility.GetLevelDescriptionByName("arcade1"));
			GameObject stage = GameObject.Find("Stage1");
			AIGroupAirPlaneSpawner planes = Child(stage, "AirPlanes", typeof(AIGroupAirPlaneSpawner), typeof(StageIndependentGameplayObject)).GetComponent<AIGroupAirPlaneSpawner>();
			stage.AddComponent<AirPlaneConvoyCompleteCondition>();
			// The player's anti-aircraft turret at the vantage point, whose aim reaches the planes' heights; the
			// planes come in far to the right and fly across it, as a campaign stage's do.
			StationaryGun(stage.transform.Find("VantagePoint").gameObject, new AimingParameters { CameraHorizontalAngle = 60f, CameraVerticalUpAngle = 45f, CameraVerticalDownAngle = 10f });
			planes.MinDistanceSpawn = planes.MaxDistanceSpawn = 275f;
			planes.YawSpawn = 74f;
		};
	}
}
