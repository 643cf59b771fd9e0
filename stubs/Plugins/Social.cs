// Stands in for the sign-in, leaderboard and cloud-save services: Google Play Games (sign-in,
// achievements, leaderboards, cloud save and load), Amazon's game services (leaderboards, cloud sync)
// and the Game Center challenge extensions. Nothing leaves the machine. The Google account on this
// device is the DEVICE_ACCOUNT setting (none when unset), or one a test puts in DeviceAccount; the
// game signs it in, and the service answers on a later frame. The service keeps the achievements and
// scores that signed-in players report in a small file beside the save, and answers leaderboard
// queries with those only. The cloud keeps what was saved to it while a player was signed in. When a
// test has another device save to the cloud, a save made here over that copy conflicts with it on the
// next load. Game Center challenges: a friend's challenge arrives only when a test puts it in
// ReceivedChallenges, and none is sent from here; the score that goes with a challenge reaches the
// leaderboard while a player is signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Zenmetor.Plugins.GASocial
{
    // Imported by InventoryShopItem.cs; nothing of it is used.
}

namespace Zenmetor.Plugins.ASocial
{
    public class CloudDataLoadedEventArgs : EventArgs
    {
        readonly byte[] _data;
        public CloudDataLoadedEventArgs(byte[] data) { _data = data; }
        public byte[] GetRawSaveData() { return _data; }
    }

    public class CloudConflictEventArgs : EventArgs
    {
        readonly string _cloudData;
        public CloudConflictEventArgs(string cloudData) { _cloudData = cloudData; }
        public string GetCloudData() { return _cloudData; }
    }

    public class WhispersyncConflictEventArgs : EventArgs
    {
        readonly string _descriptor;
        public WhispersyncConflictEventArgs(string descriptor) { _descriptor = descriptor; }
        public string GetCloudStringDescriptor() { return _descriptor; }
    }

    public class LeaderboardQueryArgs : EventArgs
    {
        public string LeaderboardId;
        public long Score;
        public int Rank;
        public string GetLeaderboardId() { return LeaderboardId; }
        public long GetLeaderboardScore() { return Score; }
        public int GetLeaderboardRank() { return Rank; }
    }

    public class LeaderboardsQueryArgs : EventArgs
    {
        public string LeaderboardId;
        public List<Amazon.LeaderboardData> mRetrievedLeaderboards = new List<Amazon.LeaderboardData>();
        public string GetLeaderboardId() { return LeaderboardId; }
    }

    public class RetrievedLeaderboardScoresArgs : EventArgs
    {
        public List<PlayGameServices.RetrievedTopLeaderboard> mLeaderboards = new List<PlayGameServices.RetrievedTopLeaderboard>();
    }

    public static class PlayGameServices
    {
        public class RetrievedTopLeaderboard
        {
            public string LeaderboardID, PlayerID, PlayerName, Rank, Score;
        }

        /// <summary>A score on a leaderboard, as the service keeps it.</summary>
        public class LeaderboardScore
        {
            public string PlayerID;
            public long Value;
            public ulong Context;
            public DateTime Date;
        }

        /// <summary>The Google account on this device: DEVICE_ACCOUNT (none when unset), or one a test puts here.</summary>
        public static string DeviceAccount = Environment.GetEnvironmentVariable("DEVICE_ACCOUNT");

        static string _cloudDescriptor;
        static byte[] _cloudData;
        // A cloud copy that another device saved and this one has not loaded yet; a save made over it
        // is held back as this device's side of a conflict.
        static bool _cloudFromOtherDevice;
        static string _localDescriptor;
        static byte[] _localData;

        /// <summary>A test's call: another device signed in to the same account saves to the cloud.</summary>
        public static void SaveFromOtherDevice(string descriptor, byte[] data)
        {
            _cloudDescriptor = descriptor;
            _cloudData = (byte[])data.Clone();
            _cloudFromOtherDevice = true;
        }

        public static bool IsSignedIn { get; private set; }

        public static event EventHandler onConnectedToPGSHandler;
        public static event EventHandler onConnectionToPGSFailed;
        public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessHandler;
        public static event EventHandler onCloudLoadNoDataHandler;
        public static event EventHandler onCloudLoadNetworkErrorHandler;
        public static event EventHandler<CloudConflictEventArgs> onCloudConflictHandler;
        public static event EventHandler<CloudDataLoadedEventArgs> onCloudLoadSuccessPostConflictResolutionHandler;
        public static event EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteHandler;
        public static event EventHandler<RetrievedLeaderboardScoresArgs> onLeaderboardScoresRetrievalCompleteNoDataHandler;
        public static event EventHandler onLeaderboardScoresRetrievalFailedHandler;

        public static void Init(bool autoSignIn, bool cloudSave, int cloudSlot) { Debug.Log("[PlayGames] Init"); }

        public static bool IsPlayServicesSupportedOnDevice() { return DeviceAccount != null; }

        /// <summary>Signs the device's account in; the connected or failed event comes on a later frame.</summary>
        public static void SignIn()
        {
            bool signedIn = IsSignedIn = DeviceAccount != null;
            Debug.Log("[PlayGames] sign-in " + (IsSignedIn ? "as " + DeviceAccount : "failed: no account on this device"));
            SdkEvents.Later(delegate
            {
                EventHandler h = signedIn ? SdkEvents.Live(ref onConnectedToPGSHandler) : SdkEvents.Live(ref onConnectionToPGSFailed);
                if (h != null) h(null, EventArgs.Empty);
            });
        }

        // One line per report: kind, player, achievement or board id, value (percent or score), then a score's
        // context and date ticks.
        static string ReportsFile { get { return Path.Combine(Application.persistentDataPath, "play_games.txt"); } }

        static List<string[]> Reports()
        {
            return File.Exists(ReportsFile) ? new List<string>(File.ReadAllLines(ReportsFile)).ConvertAll(l => l.Split('\t')) : new List<string[]>();
        }

        /// <summary>Keeps the signed-in player's report unless the one kept is as high; true when kept.</summary>
        static bool Keep(string kind, string id, double value, params string[] more)
        {
            if (!IsSignedIn) return false;
            List<string[]> reports = Reports();
            string[] kept = reports.Find(r => r[0] == kind && r[1] == DeviceAccount && r[2] == id);
            if (kept != null && double.Parse(kept[3]) >= value) return false;
            reports.Remove(kept);
            string[] report = { kind, DeviceAccount, id, value.ToString() };
            reports.Add(report.Concat(more).ToArray());
            File.WriteAllLines(ReportsFile, reports.ConvertAll(r => string.Join("\t", r)));
            return true;
        }

        /// <summary>The signed-in player's progress (0..1) on an achievement; it starts at none and never goes back.</summary>
        public static void ReportAchievement(string id, float progress)
        {
            if (progress > 0f && Keep("achievement", id, progress))
                Debug.Log("[PlayGames] achievement " + id + " at " + (progress * 100f) + "%");
        }

        /// <summary>The signed-in player's score; the board keeps each player's best.</summary>
        public static void SubmitScore(string leaderboardId, long score, ulong context)
        {
            if (Keep("score", leaderboardId, score, context.ToString(), DateTime.Now.Ticks.ToString()))
                Debug.Log("[PlayGames] score " + score + " on " + leaderboardId);
        }

        /// <summary>Answers on a later frame with the board's scores, best first; none while signed out.</summary>
        public static void LoadScores(string leaderboardId, Action<List<LeaderboardScore>> onLoaded)
        {
            List<LeaderboardScore> scores = new List<LeaderboardScore>();
            if (IsSignedIn)
                foreach (string[] r in Reports().FindAll(r => r[0] == "score" && r[2] == leaderboardId))
                    scores.Add(new LeaderboardScore { PlayerID = r[1], Value = long.Parse(r[3]), Context = ulong.Parse(r[4]), Date = new DateTime(long.Parse(r[5])) });
            scores.Sort((a, b) => b.Value.CompareTo(a.Value));
            SdkEvents.Later(() => onLoaded(scores));
        }

        public static void SaveToCloud(string descriptor, byte[] data)
        {
            if (!IsSignedIn) return;
            if (_cloudFromOtherDevice)
            {
                _localDescriptor = descriptor;
                _localData = (byte[])data.Clone();
                return;
            }
            _cloudDescriptor = descriptor;
            _cloudData = (byte[])data.Clone();
        }

        public static void LoadFromCloud()
        {
            if (!IsSignedIn)
            {
                if (SdkEvents.Live(ref onCloudLoadNetworkErrorHandler) != null) onCloudLoadNetworkErrorHandler(null, EventArgs.Empty);
            }
            else if (_cloudData == null)
            {
                if (SdkEvents.Live(ref onCloudLoadNoDataHandler) != null) onCloudLoadNoDataHandler(null, EventArgs.Empty);
            }
            else if (_localData != null)
            {
                if (SdkEvents.Live(ref onCloudConflictHandler) != null) onCloudConflictHandler(null, new CloudConflictEventArgs(_cloudDescriptor));
            }
            else
            {
                _cloudFromOtherDevice = false;
                if (SdkEvents.Live(ref onCloudLoadSuccessHandler) != null)
                    onCloudLoadSuccessHandler(null, new CloudDataLoadedEventArgs((byte[])_cloudData.Clone()));
            }
        }

        /// <summary>Keeping the cloud copy hands it over; keeping the local one puts it in the cloud.</summary>
        public static void ResolveConflict(bool useCloud)
        {
            Debug.Log("[PlayGames] conflict resolved, keep " + (useCloud ? "cloud " + _cloudDescriptor : "local"));
            if (!useCloud && _localData != null)
            {
                _cloudDescriptor = _localDescriptor;
                _cloudData = _localData;
            }
            _localData = null;
            _cloudFromOtherDevice = false;
            if (useCloud && _cloudData != null && SdkEvents.Live(ref onCloudLoadSuccessPostConflictResolutionHandler) != null)
                onCloudLoadSuccessPostConflictResolutionHandler(null, new CloudDataLoadedEventArgs((byte[])_cloudData.Clone()));
        }
    }

    public static class Amazon
    {
        public class LeaderboardData
        {
            public string mPlayerName;
            public int mRank;
            public long mScore;
        }

        static byte[] _cloudData;

        public static event EventHandler<LeaderboardQueryArgs> LeaderboardQueryRankHandler;
        public static event EventHandler<LeaderboardQueryArgs> LeaderboardQueryScoreHandler;
        public static event EventHandler LeaderboardsRetrievalFailedHandler;
        public static event EventHandler<LeaderboardsQueryArgs> LeaderboardsRetrievedSuccessfullyHandler;
        public static event EventHandler<WhispersyncConflictEventArgs> WhispersyncConflictHandler;

        public static void Sync(string descriptor, byte[] data) { _cloudData = (byte[])data.Clone(); Debug.Log("[Amazon] synced " + descriptor); }
        public static byte[] GetServerData() { return _cloudData; }
        public static void ShowLeaderBoards() { Debug.Log("[Amazon] leaderboards overlay not available here"); }
    }
}

namespace Zenmetor
{
    public static class GameCenterExtensions
    {
        public class Challenge
        {
            public string issuingPlayerID;
            public string receivingPlayerID;
            public DateTime issueDate;
            public bool Declined { get; private set; }
            public void Decline() { Declined = true; }
        }

        public class ChallengeScore
        {
            public string leaderboardID;
            public long value;
        }

        public class ScoreChallenge : Challenge
        {
            public ChallengeScore score;
            public ulong scoreContext;
        }

        /// <summary>The challenges that friends have sent to the signed-in player: none, unless a test puts one here.</summary>
        public static readonly List<Challenge> ReceivedChallenges = new List<Challenge>();

        /// <summary>Answers the received challenges not yet declined; fails while nobody is signed in.</summary>
        public static void LoadReceivedChallenges(Action<bool, List<Challenge>> callback)
        {
            bool signedIn = Plugins.ASocial.PlayGameServices.IsSignedIn;
            callback(signedIn, signedIn ? ReceivedChallenges.FindAll(c => !c.Declined) : new List<Challenge>());
        }

        /// <summary>The score goes to the leaderboard while a player is signed in; the challenge itself is refused here.</summary>
        public static void IssueChallengeToPlayersAndReportScore(string[] playerIDs, long score, ulong context, string leaderboardID, string message, Action<bool> callback)
        {
            bool signedIn = Plugins.ASocial.PlayGameServices.IsSignedIn;
            if (signedIn)
                SocialHelper.ReportLeaderboard(leaderboardID, score, context);
            Debug.Log("[GameCenter] score " + score + " on " + leaderboardID + (signedIn ? " reported" : " not reported: not signed in") + ", challenge to " + string.Join(",", playerIDs) + " not sent");
            if (callback != null) callback(signedIn);
        }
    }
}
