// Stand-in for the Mono runtime's Mono.Runtime, which the engine's player runs on. .NET keeps its own signal
// handlers, so there is nothing to reinstall; src/Mono/Runtime.cs calls into Mono's internals and stays out of
// the build.
namespace Mono
{
	public class Runtime
	{
		public static void InstallSignalHandlers()
		{
			UnityEngine.Debug.Log("Mono.Runtime: the .NET runtime keeps its own signal handlers");
		}
	}
}
