using System;
using System.IO;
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

	/// <summary>Destroys every object; unless keepSave, deletes the save files and reloads the empty store.</summary>
	public static void Fresh(bool keepSave = false)
	{
		EngineLoop.Reset();
		Singleton.Exists = false; // the next Singleton access builds the managers and loads the save again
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
