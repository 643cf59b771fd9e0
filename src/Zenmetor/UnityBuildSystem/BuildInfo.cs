namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// What identifies this build: its tag is the version of the game's assembly.
	/// </summary>
	public static class BuildInfo
	{
		public static string buildTag
		{
			get { return typeof(BuildInfo).Assembly.GetName().Version.ToString(); }
		}
	}
}
