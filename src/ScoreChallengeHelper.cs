using System;
using System.Collections.Generic;
using UnityEngine;
using Challenge = Zenmetor.GameCenterExtensions.Challenge;
using ScoreChallenge = Zenmetor.GameCenterExtensions.ScoreChallenge;

/// <summary>
/// Base of the score challenge helpers: one per leaderboard, it loads the challenges received from
/// friends and hands the ones for its leaderboard to the subclass.
/// </summary>
public abstract class ScoreChallengeHelper
{
	/// <summary>
	/// The local player's standing against one friend on one leaderboard. Counters and the pending
	/// round are kept in the save under the player, friend and leaderboard ids.
	/// </summary>
	public class ScoreChallengeInfo
	{
		private const string SAVE_KEY = "Challenge.LeaderboardID.{0}.PlayerID.{1}.FriendID.{2}.";

		private string _saveKey;

		public string FriendID;
		public ScoreChallenge ScoreChallenge;
		public long PlayerScore;
		public long FriendScore;
		public bool IsWaitReplyFriend;
		public bool IsFirstPlayWithFriend;
		public int PlayerWinsCount;
		public int PlayerLosesCount;

		public ScoreChallengeInfo(string playerID, string friendID, string leaderboardID)
		{
			FriendID = friendID;
			_saveKey = string.Format(SAVE_KEY, leaderboardID, playerID, friendID);
			PlayerWinsCount = StorageHelper.ReadInt(_saveKey + "Wins", 0);
			PlayerLosesCount = StorageHelper.ReadInt(_saveKey + "Loses", 0);
			PlayerScore = StorageHelper.ReadLong(_saveKey + "PlayerScore", 0L);
			FriendScore = StorageHelper.ReadLong(_saveKey + "FriendScore", 0L);
			IsWaitReplyFriend = StorageHelper.ReadBool(_saveKey + "WaitReply", false);
			IsFirstPlayWithFriend = StorageHelper.ReadBool(_saveKey + "FirstPlay", true);
		}

		public void AddPlayerWinsCount(int count)
		{
			PlayerWinsCount += count;
		}

		public void AddPlayerLosesCount(int count)
		{
			PlayerLosesCount += count;
		}

		public void Save()
		{
			StorageManagerCached.WriteCached(_saveKey + "Wins", PlayerWinsCount);
			StorageManagerCached.WriteCached(_saveKey + "Loses", PlayerLosesCount);
			StorageManagerCached.WriteCached(_saveKey + "PlayerScore", PlayerScore);
			StorageManagerCached.WriteCached(_saveKey + "FriendScore", FriendScore);
			StorageManagerCached.WriteCached(_saveKey + "WaitReply", IsWaitReplyFriend);
			StorageManagerCached.WriteCached(_saveKey + "FirstPlay", IsFirstPlayWithFriend);
		}
	}

	protected string _leaderboardID;
	protected Action<List<ScoreChallengeInfo>> _onChallengesLoaded;
	protected Action _onPlayerWin;
	protected Action _onPlayerLose;

	protected ScoreChallengeHelper(string leaderboardID)
	{
		_leaderboardID = leaderboardID;
	}

	public string LeaderboardID
	{
		get { return _leaderboardID; }
	}

	/// <summary>
	/// Challenges go between signed-in players only.
	/// </summary>
	public static bool IsChallengesSupported()
	{
		return SocialHelper.IsPlayerAuthenticated();
	}

	/// <summary>
	/// Picks up the challenges already waiting for the player.
	/// </summary>
	public virtual void Init()
	{
		LoadReceivedChallenges(_onChallengesLoaded);
	}

	/// <summary>
	/// The callback gets the loaded challenges as the subclass keeps them.
	/// </summary>
	public void LoadReceivedChallenges(Action<List<ScoreChallengeInfo>> onChallengesLoaded)
	{
		_onChallengesLoaded = onChallengesLoaded;
		Zenmetor.GameCenterExtensions.LoadReceivedChallenges(OnChallengesLoaded);
	}

	/// <summary>
	/// The score challenges on the given leaderboard; an empty list when there are none.
	/// </summary>
	protected List<ScoreChallenge> GetScoreChallengesForSpecificLeaderboard(List<Challenge> challenges, string leaderboardID)
	{
		List<ScoreChallenge> scoreChallenges = new List<ScoreChallenge>();
		if (challenges != null)
		{
			foreach (Challenge challenge in challenges)
			{
				ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
				if (scoreChallenge != null && scoreChallenge.score.leaderboardID == leaderboardID)
				{
					scoreChallenges.Add(scoreChallenge);
				}
			}
		}
		return scoreChallenges;
	}

	protected void ChallengesDebugInfo(IList<ScoreChallenge> scoreChallenges)
	{
		Debug.Log("Challenges on " + _leaderboardID + ": " + scoreChallenges.Count);
		foreach (ScoreChallenge scoreChallenge in scoreChallenges)
		{
			Debug.Log("Challenge from " + scoreChallenge.issuingPlayerID + " to " + scoreChallenge.receivingPlayerID + ", score " + scoreChallenge.score.value + ", issued " + scoreChallenge.issueDate);
		}
	}

	protected abstract void OnChallengesLoaded(bool result, List<Challenge> challenges);

	protected abstract void OnChallengeReceived(Challenge challenge);

	protected abstract void OnChallengeSelected(Challenge challenge);

	protected abstract void OnChallengeCompletedLocally(Challenge challenge);

	protected abstract void OnChallengeCompletedRemotely(Challenge challenge);
}
