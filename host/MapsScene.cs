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
		Child(flowMap, "FirstShadow", typeof(MapsScreen_HAlpha), typeof(UIButton));
		GameObject buttons = Root("ButtonsFlow", typeof(ButtonFlowCreate));
		flowMap.GetComponent<MapFlowScript>().ButtonsFlow = buttons.GetComponent<ButtonFlowCreate>();
		Activate(camera, flowMap, buttons, CommonGui(), Root("Store", typeof(StoreFlowScript)));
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
