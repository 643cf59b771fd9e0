// The debug scenes that the code loads: "challenge" (TestChallenge, from the main menu's multiplayer
// button and SurvialScript) and "survial_test" (SurvialScript, from TestChallenge), as the host builds them.
using UnityEngine;

public static partial class HostScenes
{
	static void RegisterDebug()
	{
		EngineLoop.Scenes["challenge"] = () => Activate(Root("TestChallenge", typeof(TestChallenge)));
		EngineLoop.Scenes["survial_test"] = () => Activate(Root("SurvialScript", typeof(SurvialScript)));
	}
}
