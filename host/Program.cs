// The host example: it does the engine player's part. It starts the program at the boot scene, runs frames at a
// fixed step, and feeds the input a device would, from lines typed on standard input:
//   (empty line)    one frame          frames N    N frames
//   press PATH      a tap on the control at that path (e.g. "MainMenu/StoreButton"); PATH#N taps the N-th where several share it
//   back            the device's back key          pause / resume    the app goes to the background and back
//   list            the active objects at the root  quit             the app quits
//   debug           opens the debug menu (a developer's build opens it by hand)
// The engine's log goes to standard output.
using System;
using UnityEngine;

public static class HostProgram
{
	/// <summary>Registers the scenes and loads the boot scene, as the player does at launch.</summary>
	public static void Start()
	{
		HostScenes.Register();
		Application.LoadLevel("boot");
	}

	/// <summary>Runs one typed command; returns false once the app has quit.</summary>
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		string argument = words.Length > 1 ? words[1] : "";
		switch (command)
		{
			case "":
				EngineLoop.Frame();
				break;
			case "frames":
				EngineLoop.Frames(int.Parse(argument));
				break;
			case "press":
				Console.WriteLine(UIManager.instance.SimulateTap(argument) ? "pressed " + argument : "no active control at " + argument);
				EngineLoop.Frame();
				break;
			case "back":
				Input.SimulateKey(KeyCode.Escape);
				EngineLoop.Frame();
				break;
			case "pause":
			case "resume":
				EngineLoop.Pause(command == "pause");
				break;
			case "list":
				foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					if (go.transform.parent == null && go.activeInHierarchy)
						Console.WriteLine(go.name);
				break;
			case "quit":
				EngineLoop.Quit();
				break;
			case "debug":
				PopupManager.CreateDebugMenuPopup();
				EngineLoop.Frame();
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
		return !EngineLoop.HasQuit;
	}

	static int Main()
	{
		Start();
		EngineLoop.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Run(line))
				return 0;
		EngineLoop.Quit();
		return 0;
	}
}
