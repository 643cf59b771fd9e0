/// <summary>
/// Three difficulty levels, where NORMAL is an alias that shares Medium's value of 1.
/// </summary>
public enum SpawnerDifficulty
{
	Easy = 0,
	Medium = 1,
	Hard = 2,
	NORMAL = Medium
}
