/// <summary>
/// Debug switches that the debug menu turns on and off.
/// </summary>
public static class DebugRoot
{
	/// <summary>
	/// The player takes no damage.
	/// </summary>
	public static bool GodMode;
}
