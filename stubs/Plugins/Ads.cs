// Stands in for the ad and offer SDKs: the offer wall with its points, banners, interstitial
// placements, video ads, invites, gifting and the achievements portal. Nothing leaves the machine
// and no offer is there. With the VIDEO_AD setting `complete`, the free-credits offers play a video ad
// to its end, and the video network awards it on a later frame (hard currency from "flurry", the
// amount that the game's data names for a Flurry video); else a reward arrives only when a test
// calls Send, Award or AwardPoints.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AAds
{
    public static void Init(string listener) { Debug.Log("[AAds] Init"); }

    public static class Tapjoy
    {
        static string _listener;
        static int _points;

        public static void Init(string listener, string bannerSize) { _listener = listener; Debug.Log("[Tapjoy] Init " + listener + " " + bannerSize); }
        public static void Launch(bool directPlay) { Debug.Log("[Tapjoy] offer wall not shown: no ad network here"); }
        public static void ActionComplete(string actionId) { Debug.Log("[Tapjoy] action complete: " + actionId); }

        /// <summary>A test's call: the player earned points on the offer wall.</summary>
        public static void AwardPoints(int points) { _points += points; }

        /// <summary>Sends the balance to the listener's onTapjoyPointsReceived, as the SDK does.</summary>
        public static void GetPoints()
        {
            GameObject listener = _listener == null ? null : GameObject.Find(_listener);
            if (listener != null)
                listener.SendMessage("onTapjoyPointsReceived", _points.ToString());
        }

        public static void ClearPoints() { _points = 0; }
    }

    public static class Amazon
    {
        public static void Init(string bannerSize) { Debug.Log("[Amazon ads] Init " + bannerSize); }
    }

    public static class ChartBoost
    {
        public static void Init() { Debug.Log("[ChartBoost] Init"); }
    }

    public static class PlayHaven
    {
        public static void Init(string listener) { Debug.Log("[PlayHaven] Init " + listener); }
        public static void ReportResolution(string productId, int quantity, string resolution)
        {
            Debug.Log("[PlayHaven] resolution " + productId + " x" + quantity + ": " + resolution);
        }
    }
}

public static class Advertising
{
    public static void LaunchGetFreeCredits()
    {
        if (Environment.GetEnvironmentVariable("VIDEO_AD") != "complete")
        {
            Debug.Log("[Advertising] free credits: no offer is there");
            return;
        }
        Debug.Log("[Advertising] free credits: a video ad plays to its end");
        SdkEvents.Later(() => Zenmetor.Plugins.AAds.VideoAds.Award(new Zenmetor.Plugins.AAds.VideoAdsReward { Network = "flurry", Currency = "HC", Amount = (int)Singleton.PlayerData.FlurryVideoRewardAmount }));
    }
}

/// <summary>PlayHaven placements, there while the device has a network: each one asks for content, and there is none on this machine.</summary>
public static class PlayHavenHelper
{
    static void Placement(string name) { Debug.Log("[PlayHaven] placement " + name + ": no content"); }

    public static void Init() { Placement("init"); }
    public static void Destroy() { Debug.Log("[PlayHaven] destroyed"); }
    public static bool IsAvailable() { return Application.internetReachability != NetworkReachability.NotReachable; }
    public static void Abort() { Debug.Log("[PlayHaven] abort"); }
    public static void GameLaunch() { Placement("game_launch"); }
    public static void StoreLaunch() { Placement("store_launch"); }
    public static void TutorialStoreEnter() { Placement("tutorial_store_enter"); }
    public static void TutorialEnded() { Placement("tutorial_ended"); }
    public static void EndlessGroupWave() { Placement("endless_group_wave"); }
    public static void MissionWin(string mission) { Placement("mission_win " + mission); }
    public static void MissionFail(string mission) { Placement("mission_fail " + mission); }
    public static void BuyStoreItemClicked(object item) { Placement("buy_store_item " + item); }
    public static void InsufficientFundsClosedInStore() { Placement("insufficient_funds_closed"); }
    public static void MoreGames() { Placement("more_games"); }
}

namespace Zenmetor.Plugins.AAds
{
    public interface IReward
    {
        int Amount { get; }
        string Type { get; }
        void Confirm();
    }

    /// <summary>A reward handed out by a service; it is offered again until confirmed.</summary>
    public class GrantedReward : IReward
    {
        public GrantedReward(int amount, string type) { Amount = amount; Type = type; }
        public int Amount { get; private set; }
        public string Type { get; private set; }
        public bool Confirmed { get; private set; }
        public void Confirm() { Confirmed = true; }
    }

    public class RewardsReceivedEventArgs : EventArgs
    {
        public bool Successful;
        public IList<IReward> Rewards;
    }

    /// <summary>The rewards a service holds for the player. Send is a test's call.</summary>
    public class RewardFeed
    {
        readonly List<GrantedReward> _pending = new List<GrantedReward>();
        public event EventHandler<RewardsReceivedEventArgs> Received;

        public void Send(params GrantedReward[] rewards) { _pending.AddRange(rewards); Raise(rewards); }

        public void Query()
        {
            _pending.RemoveAll(r => r.Confirmed);
            if (_pending.Count > 0) Raise(_pending.ToArray());
        }

        void Raise(GrantedReward[] rewards)
        {
            // Listeners on objects already destroyed (left by an engine world that was reset) are dropped.
            EventHandler<RewardsReceivedEventArgs> h = SdkEvents.Live(ref Received);
            if (h != null) h(null, new RewardsReceivedEventArgs { Successful = true, Rewards = new List<IReward>(rewards) });
        }
    }

    public static class KInvite
    {
        public static readonly RewardFeed Feed = new RewardFeed();
        public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived { add { Feed.Received += value; } remove { Feed.Received -= value; } }
        public static void Init() { Debug.Log("[KInvite] Init"); }
        public static void QueryRewards() { Feed.Query(); }
    }

    public static class SponsorPay
    {
        public static readonly RewardFeed Feed = new RewardFeed();
        public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived { add { Feed.Received += value; } remove { Feed.Received -= value; } }
        public static void Init() { Debug.Log("[SponsorPay] Init"); }
        public static void QueryRewards() { Feed.Query(); }
    }

    public static class Gifting
    {
        public static readonly RewardFeed Feed = new RewardFeed();
        public static event EventHandler<RewardsReceivedEventArgs> RewardsReceived { add { Feed.Received += value; } remove { Feed.Received -= value; } }
        public static bool Supported { get { return false; } }
        public static void Init() { Debug.Log("[Gifting] Init"); }
        public static void Launch() { Debug.Log("[Gifting] not available here"); }
    }

    public class VideoAdsReward
    {
        public string Network;
        public string Currency;
        public int Amount;
    }

    public class VideoAdsAwardEventArgs : EventArgs
    {
        public int Sum;
        public IList<VideoAdsReward> Rewards;
    }

    public static class VideoAds
    {
        public static event EventHandler<VideoAdsAwardEventArgs> VideoAdsAwarded;
        public static void Init() { Debug.Log("[VideoAds] Init"); }

        /// <summary>A test's call: the player watched a video and the networks award these.</summary>
        public static void Award(params VideoAdsReward[] rewards)
        {
            int sum = 0;
            foreach (VideoAdsReward r in rewards) sum += r.Amount;
            EventHandler<VideoAdsAwardEventArgs> h = SdkEvents.Live(ref VideoAdsAwarded);
            if (h != null) h(null, new VideoAdsAwardEventArgs { Sum = sum, Rewards = rewards });
        }
    }

    public static class SessionMFacade
    {
        public static bool Supported { get { return false; } }
        public static void Init() { Debug.Log("[SessionM] Init"); }
        public static void LaunchPortal() { Debug.Log("[SessionM] portal not available here"); }
        public static void LogAction(string action) { Debug.Log("[SessionM] action " + action); }
        public static void ShowAchievement() { Debug.Log("[SessionM] no achievement to show"); }
    }
}

namespace PlayHaven
{
    // PlayHaven's values that the handler delegates in src/PlayHaven carry; no caller reads them.
    public class Error { }
    public class Purchase { }
    public class Reward { }
}
