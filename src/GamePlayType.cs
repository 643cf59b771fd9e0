/// <summary>
/// Mission kinds by what the player must do, in terms of the level's gameplay type: a kill-enemies
/// mission is an ordinary campaign mission.
/// </summary>
public static class GamePlayType
{
	public const EGamePlayType KillEnemies = EGamePlayType.GAMEPLAY_NORMAL;
}
