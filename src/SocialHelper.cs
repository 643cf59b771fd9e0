using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Zenmetor.Plugins.ASocial;

/// <summary>
/// Sign-in, leaderboards, friends and achievements through Google Play Games, whose service keeps
/// what was reported and answers on a later frame. What is reported while nobody is signed in waits
/// here and goes out with ReportLeaderboards/ReportAchievements after a sign-in.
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

	private static List<CustomScore> _pendingScores = new List<CustomScore>();
	private static Dictionary<string, float> _pendingAchievements = new Dictionary<string, float>();

	/// <summary>
	/// The logins (success, fail) waiting for the sign-in service's answer.
	/// </summary>
	private static List<KeyValuePair<Action, Action>> _logins = new List<KeyValuePair<Action, Action>>();

	static SocialHelper()
	{
		PlayGameServices.onConnectedToPGSHandler += OnSignInAnswered;
		PlayGameServices.onConnectionToPGSFailed += OnSignInAnswered;
	}

	/// <summary>
	/// The signed-in account; while nobody is signed in, a nameless user with an empty id.
	/// </summary>
	public static IUserProfile LocalUser
	{
		get
		{
			string account = IsPlayerAuthenticated() ? PlayGameServices.DeviceAccount : string.Empty;
			if (_localUser.id != account)
			{
				_localUser = new CustomUser(account, account, null, false, IsPlayerAuthenticated() ? UserState.Online : UserState.Offline);
			}
			return _localUser;
		}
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
	/// Signs in if needed: then onSuccess or onFail runs when the service answers, on a later frame.
	/// </summary>
	public static void Login(Action onSuccess, Action onFail = null)
	{
		if (PlayGameServices.IsSignedIn)
		{
			ReportLeaderboards();
			ReportAchievements();
			if (onSuccess != null)
			{
				onSuccess();
			}
			return;
		}
		_logins.Add(new KeyValuePair<Action, Action>(onSuccess, onFail));
		PlayGameServices.SignIn();
	}

	/// <summary>
	/// A sign-in, whoever started it, sends what waits here; then every waiting login gets the answer.
	/// </summary>
	private static void OnSignInAnswered(object sender, EventArgs args)
	{
		List<KeyValuePair<Action, Action>> logins = _logins;
		_logins = new List<KeyValuePair<Action, Action>>();
		if (IsPlayerAuthenticated())
		{
			ReportLeaderboards();
			ReportAchievements();
		}
		foreach (KeyValuePair<Action, Action> login in logins)
		{
			Action answer = IsPlayerAuthenticated() ? login.Key : login.Value;
			if (answer != null)
			{
				answer();
			}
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
	/// Sends the progress kept while signed out; the service keeps the best.
	/// </summary>
	public static void ReportAchievements()
	{
		if (!IsPlayerAuthenticated())
		{
			return;
		}

		foreach (KeyValuePair<string, float> pending in _pendingAchievements)
		{
			PlayGameServices.ReportAchievement(pending.Key, pending.Value);
		}
		_pendingAchievements.Clear();
	}

	public static void ReportLeaderboard(string leaderboardID, long score, ulong context)
	{
		_pendingScores.Add(new CustomScore(DateTime.Now, score.ToString(), leaderboardID, 0, null, score, context));
		ReportLeaderboards();
	}

	/// <summary>
	/// Sends the scores kept while signed out, under the signed-in player.
	/// </summary>
	public static void ReportLeaderboards()
	{
		if (!IsPlayerAuthenticated())
		{
			return;
		}

		foreach (CustomScore pending in _pendingScores)
		{
			PlayGameServices.SubmitScore(pending.leaderboardID, pending.value, pending.context);
		}
		_pendingScores.Clear();
	}

	public static void LoadGlobalScores(string leaderboardID, TimeScope timeScope, Action<IEnumerable<ScoreInfo>> onLoaded)
	{
		LoadScores(leaderboardID, timeScope, false, onLoaded);
	}

	public static void LoadFriendsScores(string leaderboardID, TimeScope timeScope, Action<IEnumerable<ScoreInfo>> onLoaded)
	{
		LoadScores(leaderboardID, timeScope, true, onLoaded);
	}

	/// <summary>
	/// The board's rows reported within the time scope, for everyone or for the local player and
	/// friends, ranked by score over the whole board; empty while signed out.
	/// </summary>
	private static void LoadScores(string leaderboardID, TimeScope timeScope, bool friendsOnly, Action<IEnumerable<ScoreInfo>> onLoaded)
	{
		DateTime from = timeScope == TimeScope.Today ? DateTime.Today : timeScope == TimeScope.Week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
		PlayGameServices.LoadScores(leaderboardID, delegate(List<PlayGameServices.LeaderboardScore> board)
		{
			List<ScoreInfo> scores = new List<ScoreInfo>();
			for (int i = 0; i < board.Count; i++)
			{
				IUserProfile user = FindUser(board[i].PlayerID);
				if (board[i].Date >= from && (!friendsOnly || user == LocalUser || user.isFriend))
				{
					scores.Add(new ScoreInfo(user, new CustomScore(board[i].Date, board[i].Value.ToString(), leaderboardID, i + 1, user.id, board[i].Value, board[i].Context), board.Count));
				}
			}
			onLoaded(scores);
		});
	}

	/// <summary>
	/// Answers the local player's place as a share of the board (0.1 is the top tenth; lower is better), as the
	/// events' leader prizes give it, or 0 when the player has no score there.
	/// </summary>
	public static void CheckPercentOnLeaderboard(string leaderboardID, Action<float> onChecked)
	{
		PlayGameServices.LoadScores(leaderboardID, delegate(List<PlayGameServices.LeaderboardScore> board)
		{
			int rank = board.FindIndex(s => s.PlayerID == LocalUser.id) + 1;
			onChecked(rank > 0 ? (float)rank / board.Count : 0f);
		});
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
		if (userID == LocalUser.id)
		{
			return LocalUser;
		}
		IUserProfile friend = _friends.Find(f => f.id == userID);
		return friend ?? new CustomUser(userID, userID, null, false, UserState.Offline);
	}
}
