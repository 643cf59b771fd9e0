// The endless and arcade mission scenes, as the host builds them: levels_descr.xml names them, and they are built
// like a campaign level (see MissionScenes.cs) from their own description.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterEndless()
	{
		foreach (string level in new[] { "mapEndless", "arcade1" })
		{
			string name = level;
			EngineLoop.Scenes[name] = () => Mission(LevelBuilderUtility.GetLevelDescriptionByName(name));
		}
	}
}
