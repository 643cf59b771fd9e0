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
		SetStatic(typeof(GameStatistic), "_values", new System.Collections.Generic.Dictionary<string, object>());
		LevelRoot.LoadedLevelDescription = null;
		// The project's other statics that last as long as the app's process, as a new process starts them:
		MapFlowScript.StoreStart = "bank";                 // the store group that a pause menu or revive asked the maps to open
		SetStatic(typeof(StoreScreen), "_lastGroupName", null); // the store opens on the group last shown in this run
		WinLoseProcessor.ReviveCount = -1;                   // the revives left in the run's endless mission
		WinLoseProcessor.LastLevelProgression = null;        // the last mission's result that the maps show
		Singleton.OnFriendsOrGlobalScoresLoaded = null;      // set by the endless screen: else a destroyed screen's handler
		SetStatic(typeof(SpyMissionHelper), "_spy", null);   // the spy mission state read once from the run's save
		TapjoyManager.mapHasBeenShowed = false;              // offer points are polled only once the run has shown its map
		SetStatic(typeof(SocialHelper), "_logins", new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Action, Action>>()); // logins waiting for a sign-in answer
		DebugRoot.GodMode = false;                           // the debug menu's god mode
		if (!keepSave && Directory.Exists(SaveFolder))
			Directory.Delete(SaveFolder, true);
		StorageManagerCached.Reset();
	}

	/// <summary>Puts a private static of the project back to its initial value (one that only a new process would reset).</summary>
	static void SetStatic(Type type, string field, object value)
	{
		FieldInfo f = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
		if (f == null) throw new MissingFieldException(type.Name, field);
		f.SetValue(null, value);
	}

	/// <summary>Starts the program as the host example does and runs the given number of frames.</summary>
	public static void Start(int frames = 10, bool keepSave = false)
	{
		Fresh(keepSave);
		HostProgram.Start();
		EngineLoop.Frames(frames);
	}

	/// <summary>Starts the program and loads the mission as its briefing does, then runs the given number of frames.</summary>
	public static void LoadMission(string name, int frames = 30)
	{
		Start(3);
		Loading.LoadMission(LevelBuilderUtility.GetLevelDescriptionByName(name), "LoadingScreenBrief", true, HintMessageType.Factoid);
		EngineLoop.Frames(frames);
	}

	/// <summary>Opens the endless screen past its first-visit prizes popup, as the maps open it.</summary>
	public static EndlessView OpenEndlessView()
	{
		StorageManagerCached.WriteCached("FirstOpenEndlessPremissionScreen", false);
		EndlessView view = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/Maps/EndlessView.prefab").GetComponent<EndlessView>();
		EngineLoop.Frames(2);
		view.Init();
		view.EnableView(true, true);
		EngineLoop.Frames(5);
		return view;
	}

	/// <summary>Runs the test with the network time set to the given local time, then back to this machine's clock.</summary>
	public static void AtNetworkTime(DateTime time, Action test)
	{
		ServerTime.Now = time;
		try { test(); }
		finally { ServerTime.Now = null; }
	}

	/// <summary>Runs the action and returns what the engine logged meanwhile.</summary>
	public static string Log(Action action)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(old); }
		return log.ToString();
	}
}
