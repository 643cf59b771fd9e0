using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Test support: a fresh engine world for each test, and a save folder of the test run's own.</summary>
public static class TestWorld
{
	public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	static TestWorld()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
	}

	/// <summary>Ends the last run of the app (it quits, and every object is destroyed); unless keepSave, deletes the
	/// save files; then reloads the store of saved data.</summary>
	public static void Fresh(bool keepSave = false)
	{
		EngineLoop.Quit();
		EngineLoop.Reset();
		UnityEngine.Random.seed = 1; // each test plays the same game
		// A new run of the app builds its lasting objects anew: the next access builds the managers and loads the save
		// again, and the time manager is made again.
		Singleton.Exists = false;
		typeof(TimeManager).GetField("_exists", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		MapFlowScript.StartView = MapFlowScript.TypeView.MainMenu; // a new run opens the maps on their first view
		// and starts with no session statistics (kills, planes, tanks) and no mission description handed over
		typeof(GameStatistic).GetField("_values", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Collections.Generic.Dictionary<string, object>());
		LevelRoot.LoadedLevelDescription = null;
		if (!keepSave && Directory.Exists(SaveFolder))
			Directory.Delete(SaveFolder, true);
		StorageManagerCached.Reset();
	}

	/// <summary>Starts the program as the host example does and runs the given number of frames.</summary>
	public static void Start(int frames = 10, bool keepSave = false)
	{
		Fresh(keepSave);
		HostProgram.Start();
		EngineLoop.Frames(frames);
	}
}
