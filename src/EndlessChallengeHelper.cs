/*
 * Keeps the local player's score challenges for one leaderboard, grouped in a map keyed by the
 * issuing player's ID. The base helper's platform callbacks fill the map: a full load clears and
 * rebuilds it, while select and receive events add or refresh single entries matched by issue date
 * and score value. The completion callbacks only check and log. Queries, decline and the win or
 * lose paths read and change the same lists. Sending a challenge stores the sent score per
 * recipient in storage, and that stored score gates the next send to that recipient.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ScoreChallenge = Zenmetor.GameCenterExtensions.ScoreChallenge;
using Challenge = Zenmetor.GameCenterExtensions.Challenge;
using UnityEngine.SocialPlatforms;

public class EndlessChallengeHelper : ScoreChallengeHelper
{
    public EndlessChallengeHelper(string leaderboardID) : base(leaderboardID)
    {

    }

    #region Consts
    /// <summary>
    /// Storage key for the last score challenged to a user, formatted with the leaderboard ID first
    /// and then the user ID; leaderboard "L" and user "U" give
    /// "Challenge.LeaderboardID.L.UserID.U.Send". A user who was never challenged has no entry, and
    /// the read then falls back to 0.
    /// </summary>
    private const string CHALLENGE_USER_FILE_NAME = "Challenge.LeaderboardID.{0}.UserID.{1}.Send";
    #endregion
    #region Fields
    /// <summary>
    /// Set after the first Init so that later calls skip base.Init.
    /// </summary>
    private bool _isInited = false;
    /// <summary>
    /// Maps an issuing player ID to that player's challenge records. A list can be empty. A record
    /// can also outlive its platform challenge with ScoreChallenge set to null, which keeps its win
    /// and loss counts available to the count queries.
    /// </summary>
    private Dictionary<string, List<ScoreChallengeInfo>> _playersChallenges = new Dictionary<string, List<ScoreChallengeInfo>>();
    #endregion


    /// <summary>
    /// Runs base.Init at most once per instance. The flag is set only after base.Init returns, so
    /// an exception there leaves the helper uninitialised and a later call retries.
    /// </summary>
    public override void Init()
    {
        if (_isInited)
            return;

        base.Init();

        _isInited = true;
    }

    /// <summary>
    /// Resets the map to one empty list per friend ID and drops every stored record. A friend ID
    /// that appears twice keeps a single entry, because the TryGetValue check finds the list added
    /// the first time. A null friends list throws on the foreach.
    /// </summary>
    public void LoadChallenges(List<IUserProfile> friends)
    {
        _playersChallenges.Clear();

        foreach (var friend in friends)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            bool b = _playersChallenges.TryGetValue(friend.id, out scoreChallengesInfo);
            if (!b)
            {
                scoreChallengesInfo = new List<ScoreChallengeInfo>();
                _playersChallenges.Add(friend.id, scoreChallengesInfo);
            }
        }
    }

    /// <summary>
    /// Calls Save on every record of every player; players with empty lists contribute nothing.
    /// </summary>
    public void SaveChallenges()
    {
        foreach (var entry in _playersChallenges)
            foreach (var item in entry.Value)
                item.Save();
    }

    /// <summary>
    /// Returns true as soon as any record still holds a platform challenge. Records whose
    /// ScoreChallenge was cleared by the win or lose paths do not count, so a map holding only such
    /// records yields false.
    /// </summary>
    public bool IsPlayerHasChallenges()
    {
        bool isPlayerHasChallenges = false;
        foreach (var entry in _playersChallenges)
        {
            if (entry.Value != null)
            {
                ScoreChallengeInfo scoreChallengeInfo = entry.Value.Find((item) =>
                {
                    return item.ScoreChallenge != null;
                });

                if (scoreChallengeInfo != null)
                {
                    isPlayerHasChallenges = true;
                    break;
                }
            }
        }

        return isPlayerHasChallenges;
    }

    /// <summary>
    /// Flattens all lists into a new list in the map's enumeration order. The list is new, but its
    /// items are the same record objects held in the map, so changes made through them show up in
    /// the map.
    /// </summary>
    public List<ScoreChallengeInfo> GetAllChallengesIssuingByFriends()
    {
        List<ScoreChallengeInfo> scoreChallengeInfos = new List<ScoreChallengeInfo>();
        foreach (var playersChallenge in _playersChallenges)
        {
            if (playersChallenge.Value != null && playersChallenge.Value.Count > 0)
                scoreChallengeInfos.AddRange(playersChallenge.Value);
        }

        return scoreChallengeInfos;
    }

    /// <summary>
    /// Returns the live list stored for the friend, so callers that add or remove items change the
    /// map. An unknown ID leaves the out value at null, and null is returned.
    /// </summary>
    public List<ScoreChallengeInfo> GetChallegensIssuingByFriend(string friendID)
    {
        List<ScoreChallengeInfo> challenges = null;
        _playersChallenges.TryGetValue(friendID, out challenges);

        return challenges;
    }

    /// <summary>
    /// Finds the friend's record whose challenge has the same score value and issue date as the
    /// given one. It declines that challenge on the platform, then clears and removes the record,
    /// which drops its win and loss counts too. An unknown friend or no match only logs an error.
    /// </summary>
    public void DeclineChallenge(string friendID, global::Zenmetor.GameCenterExtensions.ScoreChallenge scoreChallenge)
    {
        List<ScoreChallengeInfo> challenges = null;
        if (_playersChallenges.TryGetValue(friendID, out challenges))
        {
            foreach (var item in challenges)
            {
            }

            ScoreChallengeInfo scoreChallengeInfo = challenges.Find((item) =>
            {
                return item.ScoreChallenge.score.value == scoreChallenge.score.value &&
                    item.ScoreChallenge.issueDate == scoreChallenge.issueDate;
            });

            if (scoreChallengeInfo != null)
            {
                // Decline runs before the reference is cleared because it is called through that
                // reference.
                scoreChallengeInfo.ScoreChallenge.Decline();
                scoreChallengeInfo.ScoreChallenge = null;
                challenges.Remove(scoreChallengeInfo);
            }
            else
            {
                LoggerEndlessChallengeHelper.LogError("Failed decline challenge");
            }
        }
        else
        {
            LoggerEndlessChallengeHelper.LogError("Failed decline challenge");
        }
    }

    /// <summary>
    /// Rebuilds the map from a full platform load. The map is cleared before the result check, so a
    /// failed load or a null list leaves it empty, and the callback still fires with an empty list.
    /// Entries from LoadChallenges or earlier events are discarded here as well, along with their
    /// win and loss counts.
    /// </summary>
    protected override void OnChallengesLoaded(bool result, List<Challenge> challenges)
    {
        IList<ScoreChallenge> scoreChallenges = GetScoreChallengesForSpecificLeaderboard(challenges, _leaderboardID);

        ChallengesDebugInfo(scoreChallenges);

        _playersChallenges.Clear();

        if (result && scoreChallenges != null)
        {
            foreach (ScoreChallenge scoreChallenge in scoreChallenges)
            {
                List<ScoreChallengeInfo> scoreChallengesInfo = null;
                bool b = _playersChallenges.TryGetValue(scoreChallenge.issuingPlayerID, out scoreChallengesInfo);
                if (!b)
                {
                    // A receiving ID that is already a key means records were filed under the
                    // receiver instead of the issuer. This is only logged, and the challenge is
                    // still filed under its issuer.
                    if (_playersChallenges.ContainsKey(scoreChallenge.receivingPlayerID))
                    {
                        LoggerEndlessChallengeHelper.LogError("Issue player not found in list! V = Challenge issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID + " score value = "
                            + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
                    }

                    // A challenge addressed to someone other than the local user is logged but
                    // still kept.
                    if (SocialHelper.LocalUser.id != scoreChallenge.receivingPlayerID)
                    {
                        LoggerEndlessChallengeHelper.LogError("Challenge not mine, split bug!!! Issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID + " score value = "
                            + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
                    }
                    scoreChallengesInfo = new List<ScoreChallengeInfo>();
                    _playersChallenges.Add(scoreChallenge.issuingPlayerID, scoreChallengesInfo);
                }

                // Because the map was just cleared, this can only match a challenge added earlier
                // in this same loop. Two challenges from one issuer with equal issue date and
                // score value therefore share one record, and the later one replaces the earlier
                // one's reference.
                ScoreChallengeInfo scoreChallengeInfo = scoreChallengesInfo.Find((si) =>
                {
                    return (si.ScoreChallenge.issueDate == scoreChallenge.issueDate &&
                        si.ScoreChallenge.score.value == scoreChallenge.score.value);
                });

                if (scoreChallengeInfo == null)
                {
                    // New records take the local user's ID, the issuer's ID and the challenge's
                    // own leaderboard ID, in that order.
                    scoreChallengeInfo = new ScoreChallengeInfo(SocialHelper.LocalUser.id, scoreChallenge.issuingPlayerID, scoreChallenge.score.leaderboardID);
                    scoreChallengesInfo.Add(scoreChallengeInfo);
                }

                scoreChallengeInfo.ScoreChallenge = scoreChallenge;
            }
        }

        // Subscribers receive a freshly flattened list rather than the map's own lists.
        if (_onChallengesLoaded != null)
            _onChallengesLoaded(GetAllChallengesIssuingByFriends());
    }

    /// <summary>
    /// Handles a challenge the local player completed. For a score challenge on this leaderboard it
    /// credits AchievementsManager.WinChallenge and looks up the issuer's list. That lookup feeds
    /// only the diagnostic log, and the map is left unchanged. Any other challenge type or
    /// leaderboard logs an error.
    /// </summary>
    protected override void OnChallengeCompletedLocally(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            Singleton.AchievementsManager.WinChallenge();

            LoggerEndlessChallengeHelper.LogWarning("Challenges. Get challenge. User id " + scoreChallenge.issuingPlayerID + " get challenge in try check");
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            bool b = _playersChallenges.TryGetValue(scoreChallenge.issuingPlayerID, out scoreChallengesInfo);

            if (!b && _playersChallenges.ContainsKey(scoreChallenge.receivingPlayerID))
            {
                LoggerEndlessChallengeHelper.LogError("Challenges. Issue player not found in list! V = CompleteN Challenge issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID
                    + " score value = " + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
            }
        }
        else
        {
            LoggerEndlessChallengeHelper.LogError("C not Score Challenge");
        }
    }

    /// <summary>
    /// Handles a challenge completed on the other side. Unlike the other handlers, it looks the
    /// list up by the receiving player's ID and logs when that key is missing while the issuer is a
    /// key. Nothing in the map changes and no achievement call is made.
    /// </summary>
    protected override void OnChallengeCompletedRemotely(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            bool b = _playersChallenges.TryGetValue(scoreChallenge.receivingPlayerID, out scoreChallengesInfo);

            if (!b && _playersChallenges.ContainsKey(scoreChallenge.issuingPlayerID))
            {
                LoggerEndlessChallengeHelper.LogError("Challenges. Issue player not found in list! V = CompleteR Challenge issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID
                    + " score value = " + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
            }
        }
        else
        {
            LoggerEndlessChallengeHelper.LogError("C not Score Challenge");
        }
    }

    /// <summary>
    /// Adds or refreshes one challenge the player selected, using the same issuer grouping and the
    /// same issue date plus score value matching as a full load. It does not clear the map, so
    /// existing records and their counts stay. Unlike the load path, it does not log challenges
    /// addressed to another user.
    /// </summary>
    protected override void OnChallengeSelected(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            bool b = _playersChallenges.TryGetValue(scoreChallenge.issuingPlayerID, out scoreChallengesInfo);
            if (!b)
            {
                if (_playersChallenges.ContainsKey(scoreChallenge.receivingPlayerID))
                {
                    LoggerEndlessChallengeHelper.LogError("Challenges. Issue player not found in list! V = Select Challenge issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID
                        + " score value = " + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
                }
                scoreChallengesInfo = new List<ScoreChallengeInfo>();
                _playersChallenges.Add(scoreChallenge.issuingPlayerID, scoreChallengesInfo);
            }

            // A match keeps the existing record, with its counts and scores, and only swaps in the
            // new challenge object. For example, a challenge with the same issue date and a score
            // of 5000 updates the record that already holds 5000.
            ScoreChallengeInfo scoreChallengeInfo = scoreChallengesInfo.Find((si) =>
            {
                return (si.ScoreChallenge.issueDate == scoreChallenge.issueDate &&
                    si.ScoreChallenge.score.value == scoreChallenge.score.value);
            });

            if (scoreChallengeInfo == null)
            {
                scoreChallengeInfo = new ScoreChallengeInfo(SocialHelper.LocalUser.id, scoreChallenge.issuingPlayerID, scoreChallenge.score.leaderboardID);
                scoreChallengesInfo.Add(scoreChallengeInfo);
            }

            scoreChallengeInfo.ScoreChallenge = scoreChallenge;
        }
        else
        {
            LoggerEndlessChallengeHelper.LogError("S not Score Challenge");
        }
    }

    /// <summary>
    /// Same upsert as OnChallengeSelected, applied to a newly received challenge; only the error
    /// text differs.
    /// </summary>
    protected override void OnChallengeReceived(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            bool b = _playersChallenges.TryGetValue(scoreChallenge.issuingPlayerID, out scoreChallengesInfo);
            if (!b)
            {
                if (_playersChallenges.ContainsKey(scoreChallenge.receivingPlayerID))
                {
                    LoggerEndlessChallengeHelper.LogError("Challenges. Issue player not found in list! V = Receive Challenge issue player = " + scoreChallenge.issuingPlayerID + " receiving player = " + scoreChallenge.receivingPlayerID
                        + " score value = " + scoreChallenge.score.value + "leaderboard id = " + scoreChallenge.score.leaderboardID);
                }
                scoreChallengesInfo = new List<ScoreChallengeInfo>();
                _playersChallenges.Add(scoreChallenge.issuingPlayerID, scoreChallengesInfo);
            }

            ScoreChallengeInfo scoreChallengeInfo = scoreChallengesInfo.Find((si) =>
            {
                return (si.ScoreChallenge.issueDate == scoreChallenge.issueDate &&
                    si.ScoreChallenge.score.value == scoreChallenge.score.value);
            });

            if (scoreChallengeInfo == null)
            {
                scoreChallengeInfo = new ScoreChallengeInfo(SocialHelper.LocalUser.id, scoreChallenge.issuingPlayerID, scoreChallenge.score.leaderboardID);
                scoreChallengesInfo.Add(scoreChallengeInfo);
            }

            scoreChallengeInfo.ScoreChallenge = scoreChallenge;
        }
        else
        {
            LoggerEndlessChallengeHelper.LogError("NR not Score Challenge");
        }
    }

    /// <summary>
    /// Allows a send only when the new score beats the score last sent to this user on this
    /// leaderboard and the platform supports challenges. With 500 stored, 600 passes and 500 fails.
    /// A user never challenged reads the default 0, so any positive score passes.
    /// </summary>
    public bool CanSendScoreChallengeToPlayer(string userID, long score)
    {
        long previousScore = LoadScoreChallengeToPlayer(userID);
        return ((score > previousScore) && ScoreChallengeHelper.IsChallengesSupported());
    }

    private long LoadScoreChallengeToPlayer(string userID)
    {
        string fileName = string.Format(CHALLENGE_USER_FILE_NAME, _leaderboardID, userID);
        long score = StorageHelper.ReadLong(fileName, 0L);

        LoggerEndlessChallengeHelper.LogDebugFormat("LoadScore. User = {0}, FileName = {1}, Score = {2}", userID, fileName, score);

        return score;
    }

    private void SaveScoreChallengeToPlayer(string userID, long score)
    {
        string fileName = string.Format(CHALLENGE_USER_FILE_NAME, _leaderboardID, userID);

        LoggerEndlessChallengeHelper.LogDebugFormat("SaveScore. User = {0}, FileName = {1}, Score = {2}", userID, fileName, score);

        // Written through StorageManagerCached under the same key that LoadScoreChallengeToPlayer
        // reads through StorageHelper.
        StorageManagerCached.WriteCached(fileName, score);
    }

    /// <summary>
    /// Issues one challenge to all given users, with a leaderboard context from Utils, and reports
    /// the score through the platform extension. It then records the score for each recipient and
    /// sends an analytics event. AchievementsManager.SendChallenge is credited once per call,
    /// however many users userIDs holds.
    /// </summary>
    public void SendScoreChallengeToPlayer(string[] userIDs, long score, string message
        , Action<bool> scoreReportCallback
        , bool challengeToFriend)
    {
        ulong context = Utils.CreatePlayerLeaderboardContext(true);

        Singleton.AchievementsManager.SendChallenge();

        Zenmetor.GameCenterExtensions.IssueChallengeToPlayersAndReportScore(userIDs, score, context, _leaderboardID, message, scoreReportCallback);

        // Stored right after the issue call, without looking at the result scoreReportCallback
        // receives. The next CanSendScoreChallengeToPlayer therefore refuses this score or a lower
        // one whatever that result is.
        foreach (string userID in userIDs)
            SaveScoreChallengeToPlayer(userID, score);
        // The score is cast to int for analytics.
        GameAnalyticsKontagent.SendChallenge(_leaderboardID, (int)score, challengeToFriend);
    }

    /// <summary>
    /// Records a win against the record's friend. It bumps the win count, logs, notifies
    /// _onPlayerWin, resets the stored scores and the wait flag, then declines the platform
    /// challenge. The record stays in its list with ScoreChallenge null, so its wins still add into
    /// GetPlayerWinsCount while IsPlayerHasChallenges no longer counts it.
    /// </summary>
    private void PlayerWinsChallenge(ScoreChallengeInfo scoreChallengeInfo)
    {
        scoreChallengeInfo.AddPlayerWinsCount(1);

        // The record must still hold its challenge on entry: both this log and Decline go through
        // ScoreChallenge, which is cleared last.
        LoggerEndlessChallengeHelper.LogDebug("Player win. Now player wins count = " + scoreChallengeInfo.PlayerWinsCount + " in challenges compared to friend with id = " + scoreChallengeInfo.FriendID
            + " challenge issue player = " + scoreChallengeInfo.ScoreChallenge.issuingPlayerID + " receiving player = " + scoreChallengeInfo.ScoreChallenge.receivingPlayerID
        + " score value = " + scoreChallengeInfo.ScoreChallenge.score.value + "leaderboard id = " + scoreChallengeInfo.ScoreChallenge.score.leaderboardID);

        if (_onPlayerWin != null)
            _onPlayerWin();

        scoreChallengeInfo.PlayerScore = 0;
        scoreChallengeInfo.FriendScore = 0;
        scoreChallengeInfo.IsWaitReplyFriend = false;

        scoreChallengeInfo.ScoreChallenge.Decline();
        scoreChallengeInfo.ScoreChallenge = null;
    }

    /// <summary>
    /// Mirror of PlayerWinsChallenge for a loss: it bumps the loss count and notifies
    /// _onPlayerLose. It applies the same resets, decline and clearing, and needs the same non-null
    /// ScoreChallenge on entry.
    /// </summary>
    private void PlayerLosesChallenge(ScoreChallengeInfo scoreChallengeInfo)
    {
        scoreChallengeInfo.AddPlayerLosesCount(1);

        LoggerEndlessChallengeHelper.LogDebug("Player lose. Now player loses count = " + scoreChallengeInfo.PlayerLosesCount + " in challenges compared to friend with id = " + scoreChallengeInfo.FriendID
            + " challenge issue player = " + scoreChallengeInfo.ScoreChallenge.issuingPlayerID + " receiving player = " + scoreChallengeInfo.ScoreChallenge.receivingPlayerID
        + " score value = " + scoreChallengeInfo.ScoreChallenge.score.value + "leaderboard id = " + scoreChallengeInfo.ScoreChallenge.score.leaderboardID);

        if (_onPlayerLose != null)
            _onPlayerLose();

        scoreChallengeInfo.PlayerScore = 0;
        scoreChallengeInfo.FriendScore = 0;
        scoreChallengeInfo.IsWaitReplyFriend = false;
        scoreChallengeInfo.ScoreChallenge.Decline();
        scoreChallengeInfo.ScoreChallenge = null;
    }

    /// <summary>
    /// Sums the win counts of every record filed under the friend, including records whose
    /// challenge was cleared; records holding 2 and 1 wins give 3. An empty map returns 0 silently,
    /// while a non-empty map without the friend logs a warning and returns 0.
    /// </summary>
    public int GetPlayerWinsCount(string friendID)
    {
        int playersWinsCount = 0;
        if (_playersChallenges.Keys.Count > 0)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            if (_playersChallenges.TryGetValue(friendID, out scoreChallengesInfo))
            {
                foreach (var scoreChallengeInfo in scoreChallengesInfo)
                    playersWinsCount += scoreChallengeInfo.PlayerWinsCount;
            }
            else
            {
                LoggerEndlessChallengeHelper.LogWarning("GetPlayerWinsCount. FriendID = " + friendID);
            }
        }

        return playersWinsCount;
    }

    /// <summary>
    /// Same as GetPlayerWinsCount but sums loss counts.
    /// </summary>
    public int GetPlayerLosesCount(string friendID)
    {
        int playerLosesCount = 0;
        if (_playersChallenges.Keys.Count > 0)
        {
            List<ScoreChallengeInfo> scoreChallengesInfo = null;
            if (_playersChallenges.TryGetValue(friendID, out scoreChallengesInfo))
            {
                foreach (var scoreChallengeInfo in scoreChallengesInfo)
                    playerLosesCount += scoreChallengeInfo.PlayerLosesCount;
            }
            else
            {
                LoggerEndlessChallengeHelper.LogWarning("GetPlayerLosesCount. FriendID = " + friendID);
            }
        }
        return playerLosesCount;
    }

    /// <summary>
    /// Private logger type behind the LoggerEndlessChallengeHelper log calls in this class; its
    /// constructor gives it a name under App.
    /// </summary>
    private class LoggerEndlessChallengeHelper : LoggerSingleton<LoggerEndlessChallengeHelper>
    {
        public LoggerEndlessChallengeHelper()
        {
            SetLoggerName("App.EndlessChallengeHelper");
        }
    }
}
