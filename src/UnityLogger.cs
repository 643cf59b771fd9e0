using UnityEngine;

/// <summary>
/// Writes the loggers' lines to the engine log; lines below Level are dropped.
/// </summary>
public static class UnityLogger
{
	public static class LoggerLevel
	{
		public const int DEBUG = 10;
		public const int INFO = 20;
		public const int WARN = 30;
		public const int ERROR = 40;
	}

	public static int Level = LoggerLevel.INFO;

	public static void Write(int level, string loggerName, string message)
	{
		if (level < Level)
			return;
		string line = "[" + loggerName + "] " + message;
		if (level >= LoggerLevel.ERROR)
			Debug.LogError(line);
		else if (level >= LoggerLevel.WARN)
			Debug.LogWarning(line);
		else
			Debug.Log(line);
	}
}
