using System;

/// <summary>
/// One leaderboard entry: when and by whom it was reported, its place and value, and the packed
/// context (weapons and armor, see Utils.ParseLeaderboardContext) that travels with it.
/// </summary>
public class CustomScore
{
	public DateTime date;
	public string formattedValue;
	public string leaderboardID;
	public int rank;
	public string userID;
	public long value;
	public ulong context;

	public CustomScore(DateTime date, string formattedValue, string leaderboardID, int rank, string userID, long value, ulong context)
	{
		this.date = date;
		this.formattedValue = formattedValue;
		this.leaderboardID = leaderboardID;
		this.rank = rank;
		this.userID = userID;
		this.value = value;
		this.context = context;
	}
}
