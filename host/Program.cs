// The host example: it does the engine player's part. It starts the program at the boot scene, runs frames at a
// fixed step, and feeds the input a device would, from lines typed on standard input:
//   (empty line)    one frame          frames N    N frames
//   press PATH      a tap on the control at that path (e.g. "MainMenu/StoreButton"); PATH#N taps the N-th where several share it
//                   (a finger reaches only a control that is shown, on screen and not under a popup)
//   hold PATH N     a finger holds the control for the next N frames, run by the commands after it (a slide meanwhile
//                   aims while Fire is held; the automatic weapons fire only while it is held)
//   drag PATH V     the finger drags the knob of the slider at PATH to the value V (0 to 1)
//   slide DX DY     the finger slides over the screen (on no control) by DX, DY pixels, as when aiming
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
				Console.WriteLine(UIManager.instance.SimulateTap(argument) ? "pressed " + argument : "no control to touch at " + argument);
				EngineLoop.Frame();
				break;
			case "hold":
			{
				string path = argument.Substring(0, Math.Max(0, argument.LastIndexOf(' ')));
				int frames = int.Parse(argument.Substring(path.Length + 1));
				bool held = UIManager.instance.FindControl(path) is AutoSpriteControlBase control && UIManager.instance.SimulatePress(control, frames) >= 0;
				Console.WriteLine(held ? "holding " + path + " for " + frames + " frames" : "no control to touch at " + path);
				break;
			}
			case "drag":
			{
				string path = argument.Substring(0, Math.Max(0, argument.LastIndexOf(' ')));
				AutoSpriteControlBase control = UIManager.instance.FindControl(path);
				UISlider slider = control as UISlider ?? (control as UIScrollKnob)?.slider;
				UIScrollKnob knob = slider != null ? slider.GetKnob() : null;
				int finger = knob != null ? UIManager.instance.SimulatePress(knob) : -1;
				if (finger < 0)
				{
					Console.WriteLine("no slider to touch at " + path);
					EngineLoop.Frame();
					break;
				}
				// The finger moves from the knob to the place of the value along the slider.
				float value = float.Parse(argument.Substring(path.Length + 1), System.Globalization.CultureInfo.InvariantCulture);
				Vector3 at = knob.transform.localPosition;
				Camera camera = Singleton.UI.UICamera;
				Vector3 to = camera.WorldToScreenPoint(slider.transform.TransformPoint(new Vector3((value - 0.5f) * slider.width, at.y, at.z)));
				Slide(finger, to - camera.WorldToScreenPoint(knob.transform.position));
				Console.WriteLine("dragged " + path + " to " + slider.Value);
				break;
			}
			case "slide":
			{
				string[] d = argument.Split(' ');
				Slide(UIManager.instance.SimulatePress(null), new Vector3(float.Parse(d[0], System.Globalization.CultureInfo.InvariantCulture),
					float.Parse(d[1], System.Globalization.CultureInfo.InvariantCulture), 0f));
				break;
			}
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

	/// <summary>The finger moves by delta over SlideFrames frames, a step a frame, and is lifted.</summary>
	static void Slide(int finger, Vector3 delta)
	{
		for (int i = 0; i < SlideFrames; i++)
		{
			EngineLoop.Frame();
			UIManager.instance.SimulateMove(finger, delta / SlideFrames);
		}
		EngineLoop.Frame();
		UIManager.instance.SimulateRelease(finger);
		EngineLoop.Frame();
	}

	const int SlideFrames = 10;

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
