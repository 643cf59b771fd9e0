// The maps scene (campaign map, main menu, store), as the host builds it.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterMaps()
	{
		EngineLoop.Scenes["maps"] = () => Activate(Root("FlowMap", typeof(MapFlowScript)));
	}
}
