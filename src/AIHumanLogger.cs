/*
 * Gives the AI human logger singleton its fixed logger name.
 */
using UnityEngine;
public class AIHumanLogger : LoggerSingleton<AIHumanLogger>
{
    public AIHumanLogger()
    {
        SetLoggerName("App.Game.AIHuman");
    }
}
