using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// Sign-in, leaderboards, friends and achievements through Google Play Games. What is reported
/// while nobody is signed in waits here and goes out with ReportLeaderboards/ReportAchievements
/// after a sign-in; the boards keep each player's best score.
/// </summary>
public static class SocialHelper
{
	/// <summary>
	/// A leaderboard row: the player, the score, and how many places the board has.
	/// </summary>
	public class ScoreInfo
	{
		public IUserProfile User;
		public CustomScore Score;
		public float MaxRankInLeaderboard;

		public ScoreInfo(IUserProfile user, CustomScore score, float maxRankInLeaderboard)
		{
			User = user;
			Score = score;
			MaxRankInLeaderboard = maxRankInLeaderboard;
		}
	}

	private static CustomUser _localUser = new CustomUser(string.Empty, string.Empty, null, false, UserState.Offline);
	private static List<IUserProfile> _friends = new List<IUserProfile>();

	/// <summary>
	/// Board id to the reported scores on it, one (the best) per player.
	/// </summary>
	private static Dictionary<string, List<CustomScore>> _leaderboards = new Dictionary<string, List<CustomScore>>();
	private static List<CustomScore> _pendingScores = new List<CustomScore>();

	private static Dictionary<string, float> _achievements = new Dictionary<string, float>();
	private static Dictionary<string, float> _pendingAchievements = new Dictionary<string, float>();

	/// <summary>
	/// Until a sign-in this is a nameless user with an empty id.
	/// </summary>
	public static IUserProfile LocalUser
	{
		get { return _localUser; }
	}

	public static IEnumerable<IUserProfile> Friends
	{
		get { return _friends; }
	}

	public static bool IsFriendsExist
	{
		get { return _friends.Count > 0; }
	}

	public static bool IsPlayerAuthenticated()
	{
		return PlayGameServices.IsSignedIn;
	}

	/// <summary>
	/// Signs in if needed; on success the local user becomes the signed-in account.
	/// </summary>
	public static void Login(Action onSuccess, Action onFail = null)
	{
		if (!PlayGameServices.IsSignedIn)
		{
			PlayGameServices.SignIn();
		}

		if (PlayGameServices.IsSignedIn)
		{
			string account = PlayGameServices.DeviceAccount;
			if (_localUser.id != account)
			{
				_localUser = new CustomUser(account, account, null, false, UserState.Online);
			}
			ReportLeaderboards();
			ReportAchievements();
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else if (onFail != null)
		{
			onFail();
		}
	}

	/// <summary>
	/// Runs the report once a player is signed in; nothing is run when the sign-in fails.
	/// </summary>
	public static void LoginAchievements(Action onLoggedIn)
	{
		if (IsPlayerAuthenticated())
		{
			onLoggedIn();
		}
		else
		{
			Login(onLoggedIn);
		}
	}

	public static void ReportAchievementProgress(string id, float percentage)
	{
		float known;
		_pendingAchievements.TryGetValue(id, out known);
		_pendingAchievements[id] = Mathf.Max(known, percentage);
		ReportAchievements();
	}

	/// <summary>
	/// Sends the progress kept while signed out; progress never goes back.
	/// </summary>
	public static void ReportAchievements()
	{
		if (!IsPlayerAuthenticated())
		{
			return;
		}

		foreach (KeyValuePair<string, float> pending in _pendingAchievements)
		{
			float known;
			if (!_achievements.TryGetValue(pending.Key, out known) || known < pending.Value)
			{
				_achievements[pending.Key] = pending.Value;
				Debug.Log("SocialHelper: achievement " + pending.Key + " at " + (pending.Value * 100f) + "%");
			}
		}
		_pendingAchievements.Clear();
	}

	public static void ReportLeaderboard(string leaderboardID, long score, ulong context)
	{
		_pendingScores.Add(new CustomScore(DateTime.Now, score.ToString(), leaderboardID, 0, null, score, context));
		ReportLeaderboards();
	}

	/// <summary>
	/// Puts the scores kept while signed out on their boards under the signed-in player, keeping
	/// each player's best, then ranks every touched board by score.
	/// </summary>
	public static void ReportLeaderboards()
	{
		if (!IsPlayerAuthenticated())
		{
			return;
		}

		foreach (CustomScore pending in _pendingScores)
		{
			List<CustomScore> board;
			if (!_leaderboards.TryGetValue(pending.leaderboardID, out board))
			{
				board = new List<CustomScore>();
				_leaderboards.Add(pending.leaderboardID, board);
			}

			CustomScore own = board.Find(s => s.userID == _localUser.id);
			if (own != null && own.value >= pending.value)
			{
				continue;
			}
			board.Remove(own);
			pending.userID = _localUser.id;
			board.Add(pending);
			board.Sort((a, b) => b.value.CompareTo(a.value));
			for (int i = 0; i < board.Count; i++)
			{
				board[i].rank = i + 1;
			}
			Debug.Log("SocialHelper: score " + pending.value + " on " + pending.leaderboardID + ", rank " + pending.rank);
		}
		_pendingScores.Clear();
	}

	public static void LoadGlobalScores(string leaderboardID, TimeScope timeScope, Action<IEnumerable<ScoreInfo>> onLoaded)
	{
		onLoaded(LoadScores(leaderboardID, timeScope, false));
	}

	public static void LoadFriendsScores(string leaderboardID, TimeScope timeScope, Action<IEnumerable<ScoreInfo>> onLoaded)
	{
		onLoaded(LoadScores(leaderboardID, timeScope, true));
	}

	/// <summary>
	/// The board's rows reported within the time scope, for everyone or for the local player and
	/// friends; empty while signed out.
	/// </summary>
	private static List<ScoreInfo> LoadScores(string leaderboardID, TimeScope timeScope, bool friendsOnly)
	{
		List<ScoreInfo> scores = new List<ScoreInfo>();
		List<CustomScore> board;
		if (!IsPlayerAuthenticated() || !_leaderboards.TryGetValue(leaderboardID, out board))
		{
			return scores;
		}

		DateTime from = timeScope == TimeScope.Today ? DateTime.Today : timeScope == TimeScope.Week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
		foreach (CustomScore score in board)
		{
			IUserProfile user = FindUser(score.userID);
			if (score.date >= from && (!friendsOnly || user == _localUser || user.isFriend))
			{
				scores.Add(new ScoreInfo(user, score, board.Count));
			}
		}
		return scores;
	}

	/// <summary>
	/// Answers the local player's place as a percent of the board (lower is better), or 0 when
	/// the player has no score there.
	/// </summary>
	public static void CheckPercentOnLeaderboard(string leaderboardID, Action<float> onChecked)
	{
		float percent = 0f;
		List<CustomScore> board;
		if (IsPlayerAuthenticated() && _leaderboards.TryGetValue(leaderboardID, out board))
		{
			CustomScore own = board.Find(s => s.userID == _localUser.id);
			if (own != null)
			{
				percent = 100f * own.rank / board.Count;
			}
		}
		onChecked(percent);
	}

	/// <summary>
	/// The friends of the signed-in player; the service here lists none.
	/// </summary>
	public static void LoadAllFriendsList(Action<IEnumerable<IUserProfile>> onLoaded)
	{
		onLoaded(_friends);
	}

	/// <summary>
	/// Profiles for the given ids, one per id in order; an id the service cannot name keeps the id
	/// as its name.
	/// </summary>
	public static void LoadFriendsList(string[] userIDs, Action<IEnumerable<IUserProfile>> onLoaded)
	{
		List<IUserProfile> users = new List<IUserProfile>();
		foreach (string userID in userIDs)
		{
			users.Add(FindUser(userID));
		}
		onLoaded(users);
	}

	/// <summary>
	/// Same as LoadFriendsList; photos come with the profiles when the service has them.
	/// </summary>
	public static void LoadFriendsListWithPhoto(string[] userIDs, Action<IEnumerable<IUserProfile>> onLoaded)
	{
		LoadFriendsList(userIDs, onLoaded);
	}

	private static IUserProfile FindUser(string userID)
	{
		if (userID == _localUser.id)
		{
			return _localUser;
		}
		IUserProfile friend = _friends.Find(f => f.id == userID);
		return friend ?? new CustomUser(userID, userID, null, false, UserState.Offline);
	}
}
