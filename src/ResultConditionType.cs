/// <summary>
/// Mission outcomes, where failure by player death is kept apart from other failure.
/// </summary>
public enum ResultConditionType
{
	MissionWin = 0,
	MissionFailedPlayerDead = 1,
	MissionFailed = 2,
	MissionEndlessFinishedWaveGroup = 3
}
