// The mission's HUD, a root of each mission scene: the HUD view (HUDRoot, HUD_Controller, HUD_Common and the
// widgets), asleep until the scene is activated.
using UnityEngine;

public static partial class HostScenes
{
	internal static GameObject Hud()
	{
		GameObject hud = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/GUI/Prefabs/HUD/HUD.prefab");
		hud.name = "HUD";
		return hud;
	}
}
