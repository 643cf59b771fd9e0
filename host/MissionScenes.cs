// The mission scenes (campaign, endless and arcade levels, and the HUD), as the host builds them.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterMissions()
	{
	}
}
