// The maps scene (campaign map, main menu, store), as the host builds it: the roots that MapFlowScript,
// ButtonFlowCreate, CommonGUI and StoreFlowScript find by name or type.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterMaps()
	{
		EngineLoop.Scenes["maps"] = Maps;
	}

	static void Maps()
	{
		GameObject camera = Root("BackgroundCamera", typeof(Camera));
		GameObject flowMap = Root("FlowMap", typeof(MapFlowScript), typeof(MapsScreen_HideableElement));
		// The map's screens and the store take turns in the UI camera's view: the map hides 1000 units up, out of
		// it; the store's screen lies 1000 units above its root (StoreFlowScript places it in view when it wakes,
		// and shows it by moving the root 1000 down), so that it starts out of view at its hidden place.
		MapsScreen_HideableElement mapPlace = flowMap.GetComponent<MapsScreen_HideableElement>();
		mapPlace.HiddenPosition = 1000f * Vector3.up;
		mapPlace.IsInstant = true;
		Child(flowMap, "FirstShadow", typeof(MapsScreen_HAlpha), typeof(UIButton));
		GameObject buttons = Root("ButtonsFlow", typeof(ButtonFlowCreate));
		flowMap.GetComponent<MapFlowScript>().ButtonsFlow = buttons.GetComponent<ButtonFlowCreate>();
		GameObject store = Root("Store", typeof(StoreFlowScript));
		store.transform.position = 1000f * Vector3.down;
		Activate(camera, flowMap, buttons, CommonGui(), store);
		store.transform.position = Vector3.zero;
	}

	/// <summary>The top bar: currency counters, level and rank, XP bar and the get-free button.</summary>
	static GameObject CommonGui()
	{
		GameObject gui = Root("CommonGUI", typeof(CommonGUI));
		foreach (string name in new[] { "PlayerRankOffset", "HcIcon", "ScIcon", "AxIcon", "XPBarBackground" })
			Child(gui, name);
		foreach (string name in new[] { "HardCurrencyText", "SoftCurrencyText", "AxisCurrencyText", "LevelNumberLabel" })
			Child(gui, name, typeof(SpriteText));
		foreach (string name in new[] { "HcImage", "ScImage", "AxImage", "XPBar" })
			Child(gui, name, typeof(PackedSprite));
		Child(gui, "GetFreeButton", typeof(UIButton));
		return gui;
	}
}
