/// <summary>
/// The game's loggers, named per class like those of Zenmetor.Logging.
/// </summary>
public class LoggerSingleton<T> : Zenmetor.Logging.LoggerSingleton<T> where T : LoggerSingleton<T>, new()
{
}
