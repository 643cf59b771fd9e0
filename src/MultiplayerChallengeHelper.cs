/*
 * Tracks score challenges with friends on a single leaderboard, keeping one ScoreChallengeInfo per
 * player ID in _playersChallenges. The base-class callbacks for loaded, selected and received
 * challenges create entries on demand and attach the latest ScoreChallenge.
 * SendScoreChallengeToPlayer records the local score and either settles the challenge at once or
 * marks the entry as waiting for the friend's reply. CheckWinLoseCondition compares scores,
 * updates win or loss counts, fires the matching callback and resets the entry. Lookup methods
 * return defaults for unknown friends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;
using Challenge = Zenmetor.GameCenterExtensions.Challenge;
using ScoreChallenge = Zenmetor.GameCenterExtensions.ScoreChallenge;

public class MultiplayerChallengeHelper:ScoreChallengeHelper
{
    #region Logger

    /// <summary>
    /// Class-wrapper to singleton logger wittout generic.
    /// It statically reference to concrete instantiation of generic singleton template.
    /// </summary>
    private class Logger : LoggerSingleton<MultiplayerChallengeHelper.Logger>
    {
        /// <summary>
        /// The logger name is fixed at construction.
        /// </summary>
        public Logger()
            : base()
        {
            SetLoggerName("App.MultiplayerChallengeHelper");
        }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Keys are friend or issuing-player IDs, and each value holds the scores, wait flag, counts
    /// and current challenge for that friend.
    /// </summary>
    private Dictionary<string, ScoreChallengeInfo> _playersChallenges = new Dictionary<string, ScoreChallengeInfo>();
    private bool _isInited = false;

    #endregion

    #region Contructor

    public MultiplayerChallengeHelper(string leaderboardID)
        : base(leaderboardID)
    {
    }

    #endregion

    #region Public methods

    public override void Init()
    {
        // The flag makes repeated Init calls run base.Init only once.
        if (!_isInited)
        {
            base.Init();
            _isInited = true;
        }
    }

    public void LoadChallenges(List<IUserProfile> friends)
    {
        // Existing entries are discarded, and duplicate friend IDs in the list produce a single
        // entry.
        _playersChallenges.Clear();

        foreach (var friend in friends)
        {
            if (!_playersChallenges.ContainsKey(friend.id))
            {
                ScoreChallengeInfo playerChallenge = new ScoreChallengeInfo(SocialHelper.LocalUser.id, friend.id, _leaderboardID);
                _playersChallenges.Add(friend.id, playerChallenge);
            }
        }
    }

    public void SaveChallenges()
    {
        foreach (var playerChallenge in _playersChallenges)
        {
            playerChallenge.Value.Save();
        }
    }

    protected override void OnChallengesLoaded(bool result, List<Challenge> challenges)
    {
        List<ScoreChallenge> scoreChallenges = GetScoreChallengesForSpecificLeaderboard(challenges, _leaderboardID);
        ScoreChallenge playerChallenge;
        //remove old challs
        foreach (var playerChall in _playersChallenges)
        {
            // This runs whatever the result is: any entry whose friend has no challenge on this
            // leaderboard in the loaded list loses its attached challenge.
            playerChallenge = scoreChallenges.Find(s => s.issuingPlayerID == playerChall.Key);
            if (playerChallenge == null)
            {
                if (playerChall.Value.ScoreChallenge != null)
                {
                    playerChall.Value.ScoreChallenge = null;
                }
            }
        }
        if (result)
        {
            foreach (var scoreChall in scoreChallenges)
            {
                if (scoreChall != null)
                {

                    ScoreChallengeInfo playerChallengeInfo;
                    // A challenge from a player not yet tracked creates a new entry, so the
                    // dictionary can grow beyond the loaded friends.
                    if (!_playersChallenges.TryGetValue(scoreChall.issuingPlayerID, out playerChallengeInfo))
                    {
                        string friendName = scoreChall.issuingPlayerID;

                        playerChallengeInfo = new ScoreChallengeInfo(SocialHelper.LocalUser.id, friendName, scoreChall.score.leaderboardID);
                        _playersChallenges.Add(friendName, playerChallengeInfo);
                    }
                    playerChallengeInfo.ScoreChallenge = scoreChall;
                    
                    if (playerChallengeInfo.IsWaitReplyFriend)
                    {
                        CheckWinLoseCondition(playerChallengeInfo);
                    }
                }
            }
        }

        // The callback is invoked with a new empty list.
        if (_onChallengesLoaded != null)
        {
            _onChallengesLoaded(new List<ScoreChallengeInfo>());           
        }
    
    }

    #endregion

    #region Private methods

    protected override void OnChallengeCompletedLocally(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        // Only score challenges on this helper's leaderboard count as wins.
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            Singleton.AchievementsManager.WinChallenge();
        }
    }

    protected override void OnChallengeCompletedRemotely(Challenge challenge)
    {
    }

    /// <summary>
    /// Selecting a challenge resets the local score to 0, unless a reply from the friend was awaited,
    /// and takes the friend's score as the target to beat.
    /// </summary>
    protected override void OnChallengeSelected(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
                ScoreChallengeInfo playerChallengeInfo = null;
                
                // The entry is created on demand when the issuer is unknown.
                _playersChallenges.TryGetValue(challenge.issuingPlayerID, out playerChallengeInfo);

                if (playerChallengeInfo == null)
                {
                    string friendName2 = challenge.issuingPlayerID;

                    playerChallengeInfo = new ScoreChallengeInfo(SocialHelper.LocalUser.id, friendName2, scoreChallenge.score.leaderboardID);
                    _playersChallenges.Add(friendName2, playerChallengeInfo);
                }
                if (!playerChallengeInfo.IsWaitReplyFriend)
                {
                    playerChallengeInfo.PlayerScore = 0;
                }
                playerChallengeInfo.FriendScore = scoreChallenge.score.value;
                playerChallengeInfo.ScoreChallenge = scoreChallenge;
                if (playerChallengeInfo.IsWaitReplyFriend)
                {
                    CheckWinLoseCondition(playerChallengeInfo);
                }
        }

    }

    protected override void OnChallengeReceived(Challenge challenge)
    {
        ScoreChallenge scoreChallenge = challenge as ScoreChallenge;
        if (scoreChallenge != null && scoreChallenge.score.leaderboardID == _leaderboardID)
        {
            ScoreChallengeInfo temp;
            if (!_playersChallenges.TryGetValue(scoreChallenge.issuingPlayerID, out temp))
            {
                string friendName2 = (challenge).issuingPlayerID;
                temp = new ScoreChallengeInfo(SocialHelper.LocalUser.id, friendName2, scoreChallenge.score.leaderboardID);
                _playersChallenges.Add(friendName2, temp);
            }
            ScoreChallengeInfo playerChallengeInfo = temp;

            // A challenge is treated as new unless the local player is waiting for this friend's
            // reply.
            bool isNewChallenge = !playerChallengeInfo.IsWaitReplyFriend;
            if (playerChallengeInfo.IsWaitReplyFriend)
            {
                byte[] bites = BitConverter.GetBytes(scoreChallenge.scoreContext);
                // When byte 6 of the score context equals 1, the pending exchange is dropped. The
                // old challenge is declined and the wait cleared, so the received challenge starts
                // fresh below. Otherwise the reply is compared at once.
                if (bites[6] == (byte)1)
                {   
                    if (playerChallengeInfo.ScoreChallenge != null)
                    {
                        playerChallengeInfo.ScoreChallenge.Decline();
                        playerChallengeInfo.ScoreChallenge = null;
                    }
                    playerChallengeInfo.IsWaitReplyFriend = false;
                    isNewChallenge = true;
                }
                else
                {
                    playerChallengeInfo.ScoreChallenge = scoreChallenge;
                    CheckWinLoseCondition(playerChallengeInfo);
                }
            }

            if (isNewChallenge)
            {
                // A new challenge resets the local score and takes the friend's score as the
                // target.
                playerChallengeInfo.PlayerScore = 0;
                playerChallengeInfo.FriendScore = scoreChallenge.score.value;
                playerChallengeInfo.ScoreChallenge = scoreChallenge;
            }
        }
        
    }

    public void SendScoreChallengeToPlayer(string userID, long score, string message, Action<bool> scoreReportCallback)
    {
        if (ScoreChallengeHelper.IsChallengesSupported())
        {
            
            Singleton.AchievementsManager.SendChallenge();
            // The indexer throws KeyNotFoundException unless userID already has an entry from
            // loading or a callback.
            ScoreChallengeInfo playerChallenge = _playersChallenges[userID];
            playerChallenge.IsFirstPlayWithFriend = false;
            playerChallenge.PlayerScore = score;
            // If the friend's challenge is already attached, the score is settled now, which
            // clears the wait flag. Otherwise the entry waits for a reply.
            if (playerChallenge.ScoreChallenge != null)
            {
                CheckWinLoseCondition(playerChallenge);
            }
            else
            {
                playerChallenge.IsWaitReplyFriend = true;
            }

            string[] playersIDsList = new string[]{ userID };

            // The context is built after the settle-or-wait step, so it reflects the wait flag as
            // just updated.
            ulong scoreContext = Utils.CreatePlayerLeaderboardContext(playerChallenge.IsWaitReplyFriend);
            Zenmetor.GameCenterExtensions.IssueChallengeToPlayersAndReportScore(playersIDsList, score, scoreContext, _leaderboardID, message, scoreReportCallback);
        }
    }

    /// <summary>
    /// Callers reach this only through CheckWinLoseCondition, which guarantees ScoreChallenge is
    /// non-null before Decline.
    /// </summary>
    private void PlayerWinsChallenge(ScoreChallengeInfo challengeInfo)
    {
        challengeInfo.AddPlayerWinsCount(1);
        if (_onPlayerWin != null)
        {
            _onPlayerWin();
        }
        // The reset clears scores, wait state and the challenge, so the next exchange starts
        // clean.
        challengeInfo.PlayerScore = 0; 
        challengeInfo.FriendScore = 0;
        challengeInfo.IsWaitReplyFriend = false;
        challengeInfo.ScoreChallenge.Decline();
        challengeInfo.ScoreChallenge = null;
        
        
    }

    /// <summary>
    /// Mirrors PlayerWinsChallenge but increments the loss count and fires the lose callback.
    /// </summary>
    private void PlayerLosesChallenge(ScoreChallengeInfo challengeInfo)
    {
        challengeInfo.AddPlayerLosesCount(1);
        if (_onPlayerLose != null)
        {
            _onPlayerLose();
        }
        challengeInfo.PlayerScore = 0; 
        challengeInfo.FriendScore = 0;
        challengeInfo.IsWaitReplyFriend = false;
        challengeInfo.ScoreChallenge.Decline();
        challengeInfo.ScoreChallenge = null;
        
        
    }

    #endregion

    #region Get ChallengeInfo methods

    public int GetPlayerWinsCount(string friendID)
    {

        int wins = 0;
        // An unknown friend or an empty dictionary yields 0.
        if (_playersChallenges.Keys.Count > 0)
        {
            ScoreChallengeInfo temp;
            if (_playersChallenges.TryGetValue(friendID, out temp))
            {
                wins = temp.PlayerWinsCount;
            }
        }

        return wins;
    }

    public int GetPlayerLosesCount(string friendID)
    {
        
        int loses = 0;
        if (_playersChallenges.Keys.Count > 0)
        {
            ScoreChallengeInfo temp;
            if (_playersChallenges.TryGetValue(friendID, out temp))
            {
                loses = temp.PlayerLosesCount;
            }
        }

        return loses;
    }

    public bool IsFirstPlayWithFriend(string friendID)
    {
        
        // Unknown friends yield false.
        bool isFirstPlayWithFriend = false;
        if (_playersChallenges.Keys.Count > 0)
        {
            ScoreChallengeInfo temp;
            if (_playersChallenges.TryGetValue(friendID, out temp))
            {
                isFirstPlayWithFriend = temp.IsFirstPlayWithFriend;
            }
        }
        return isFirstPlayWithFriend;        
    }
    
    public bool IsWaitReplyFromFriend(string friendID)
    {
        // Unknown friends yield false.
        bool IsWaitReplyFromFriend = false;
        if (_playersChallenges.Keys.Count > 0)
        {
            ScoreChallengeInfo temp;
            if (_playersChallenges.TryGetValue(friendID, out temp))
            {
                IsWaitReplyFromFriend = temp.IsWaitReplyFriend;
            }
        }

        return IsWaitReplyFromFriend;
    }

    /// <summary>
    /// Unknown friend IDs are ignored.
    /// </summary>
    public void DontWaitReplyFromFriend(string friendID)
    {
        ScoreChallengeInfo temp;
        if (_playersChallenges.TryGetValue(friendID, out temp))
        {
            temp.IsWaitReplyFriend = false;
        }
    }

    private void CheckWinLoseCondition(ScoreChallengeInfo scoreChallengeInfo)
    {
        if (scoreChallengeInfo.ScoreChallenge != null)
        {
            // A tie counts as a loss: a player score of 100 against a challenge score of 100
            // loses, while 101 wins.
            if (scoreChallengeInfo.PlayerScore <= scoreChallengeInfo.ScoreChallenge.score.value)
                PlayerLosesChallenge(scoreChallengeInfo);
            else
                PlayerWinsChallenge(scoreChallengeInfo);
        }
    }

    #endregion

}
