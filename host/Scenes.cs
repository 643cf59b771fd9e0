// The scenes that the program loads, as the host builds them: each adds the scene's root objects with the
// components that the code finds there by name or type, and nothing else.
using System;
using UnityEngine;

public static partial class HostScenes
{
	public static void Register()
	{
		EngineLoop.Scenes["boot"] = () => Activate(Root("Boot", typeof(Boot)));
		RegisterMaps();
		RegisterMissions();
		RegisterEndless();
		RegisterDebug();
	}

	/// <summary>Wakes a scene's roots once all of them are built, so that every Awake runs before any Start, as
	/// in a scene that the player loads.</summary>
	internal static void Activate(params GameObject[] roots)
	{
		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	/// <summary>A root object with the given components, asleep until the scene is activated.</summary>
	internal static GameObject Root(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}

	/// <summary>An object under parent with the given components.</summary>
	internal static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
			go.AddComponent(type);
		return go;
	}
}
