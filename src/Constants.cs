/// <summary>
/// Depths of the GUI: a HUD item's distance from the UI camera is its depth times ResMult.
/// </summary>
public static class Constants
{
	public static class GUIDepth
	{
		public const float UI = 5f;
		public const float ResMult = 1f;
	}
}
