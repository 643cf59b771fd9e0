/*
 * Gives each subclass T static log methods that tag messages with T's name. The first call creates
 * the single T, whose constructor names it, and every call passes that name with a level to
 * UnityLogger.Write.
 */
namespace Zenmetor.Logging
{
	/// <summary>
	/// A named logger, one per class T; T names itself with SetLoggerName in its constructor.
	/// </summary>
	public class LoggerSingleton<T> where T : LoggerSingleton<T>, new()
	{
		private static T _instance;

		private string _name;

		private static T Instance
		{
			get
			{
				if (_instance == null)
					_instance = new T();
				return _instance;
			}
		}

		protected void SetLoggerName(string name)
		{
			_name = name;
		}

		public static bool IsEnabledFor(int level)
		{
			return level >= UnityLogger.Level;
		}

		public static void LogDebug(string message)
		{
			UnityLogger.Write(UnityLogger.LoggerLevel.DEBUG, Instance._name, message);
		}

		public static void LogDebugFormat(string format, params object[] args)
		{
			// The level test comes before string.Format, so a debug message below the threshold
			// costs no formatting.
			if (IsEnabledFor(UnityLogger.LoggerLevel.DEBUG))
				LogDebug(string.Format(format, args));
		}

		public static void LogWarning(string message)
		{
			UnityLogger.Write(UnityLogger.LoggerLevel.WARN, Instance._name, message);
		}

		public static void LogError(string message)
		{
			UnityLogger.Write(UnityLogger.LoggerLevel.ERROR, Instance._name, message);
		}
	}
}
