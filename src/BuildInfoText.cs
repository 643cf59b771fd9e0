using UnityEngine;

/// <summary>
/// The build lines added under the about text; with devInfo, also the device and the data folder.
/// </summary>
public static class BuildInfoText
{
	public static string Get(bool devInfo)
	{
		string text = "\n\nBuild: " + Zenmetor.UnityBuildSystem.BuildInfo.buildTag;
		if (devInfo)
			text += "\nDevice: " + SystemInfo.deviceModel + "\nData: " + Application.persistentDataPath;
		return text;
	}
}
