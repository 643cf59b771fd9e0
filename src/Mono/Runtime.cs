/*
 * Exposes the runtime's internal signal-handler installation call as a public static method.
 */
using System.Runtime.CompilerServices;

namespace Mono
{
public class Runtime
{
	[MethodImpl (MethodImplOptions.InternalCall)]
	extern static void mono_runtime_install_handlers ();

	public static void InstallSignalHandlers()
	{
		mono_runtime_install_handlers();
	}
}
}
