/*
 * Credits hard currency from reward sources. Each live instance subscribes to video ad, K-Invite
 * and SponsorPay reward events and passes each reward amount to AddHardCurrency with a source tag
 * and event key. The string-argument methods handle Tapjoy points, PlayHaven purchase requests and
 * custom taps, and showTapjoyPopUp shows the gold notice.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;
using Zenmetor.Localization;
using Zenmetor.Plugins.AAds;


[AddComponentMenu("Helpers/Misc/TapjoyHelper")]
public class TapjoyHelper : MonoBehaviour
{

    /// <summary>
    /// Handlers are added in Awake and removed in OnDestroy, so only live instances receive
    /// these events.
    /// </summary>
    public TapjoyHelper()
    {
    }

    void Awake()
    {
        VideoAds.VideoAdsAwarded += HandleVideoAdsAward;
        KInvite.RewardsReceived += OnKInviteRewardsReceived;
        SponsorPay.RewardsReceived += OnSponsorPayRewardsReceived;
    }

    void OnDestroy()
    {
        VideoAds.VideoAdsAwarded -= HandleVideoAdsAward;
        KInvite.RewardsReceived -= OnKInviteRewardsReceived;
        SponsorPay.RewardsReceived -= OnSponsorPayRewardsReceived;
    }
    
    /// <summary>
    /// Unsuccessful results credit nothing. Each reward is confirmed only after its amount has been
    /// credited, so a throw while crediting leaves it unconfirmed.
    /// </summary>
    private void OnSponsorPayRewardsReceived(object sender, RewardsReceivedEventArgs e)
    {
        if (!e.Successful)
            return;

        foreach (IReward reward in e.Rewards)
        {
            int prize = reward.Amount;
            Singleton.PlayerData.AddHardCurrency(prize, PlayerData.HCSource.SponsorPay, "SponsorPay reward", "CREDIT_SPONSOR_PAY_AWARD");
            reward.Confirm();
        }
    }

	/// <summary>
	/// Same flow as SponsorPay, with a debug log of every call, including unsuccessful ones.
	/// </summary>
	private void OnKInviteRewardsReceived(object sender, RewardsReceivedEventArgs e)
	{
		Debug.Log(String.Format("OnKInviteRewardsReceived({0}, {1})", sender, e));
        if (!e.Successful)
            return;

        foreach (IReward reward in e.Rewards)
        {
            int prize = reward.Amount;
            Singleton.PlayerData.AddHardCurrency(prize, PlayerData.HCSource.KInvite, "K-Invite reward", "CREDIT_KINVITE_AWARD");                
            reward.Confirm();
        }
	}

	/// <summary>
	/// Credits each reward separately, using CREDIT_IN_GAME_AWARD as the event key unless the
	/// network is adcolony or flurry. The popup then shows e.Sum, taken from the event rather than
	/// added up here, and it appears even when the reward list is empty.
	/// </summary>
	private void HandleVideoAdsAward(object sender, VideoAdsAwardEventArgs e)
	{
        int sum = e.Sum;
        foreach (VideoAdsReward reward in e.Rewards)
        {
            string source = String.Format("Video ad: network='{0}', currency='{1}'", reward.Network, reward.Currency);
            string event_key = "CREDIT_IN_GAME_AWARD";
            switch (reward.Network)
            {
                case "adcolony":
                    event_key = "CREDIT_AD_COLONY_AWARD";
                    break;
                case "flurry":
                    event_key = "CREDIT_FLURRY_AWARD";
                    break;
            }
            Singleton.PlayerData.AddHardCurrency(reward.Amount, PlayerData.HCSource.VideoAds, source, event_key);
        }
        // Show Free Credit screen
        PopupManager.CreateGetFreeCreditsScreen(Convert.ToUInt32(sum));
	}

    /// <summary>
    /// info carries a point count as text. Only a positive count is credited, reported to
    /// GameAnalytics, shown in the popup and then cleared with ClearPoints; zero or less changes
    /// nothing.
    /// </summary>
    void onTapjoyPointsReceived(string info)
    {
        int count = Convert.ToInt32 (info);
        Debug.Log("Unity: onTapjoyPointsReceived: " + count);
        if (count > 0)
        {
            Singleton.PlayerData.AddHardCurrency(count, PlayerData.HCSource.Tapjoy, "Tapjoy", "CREDIT_TAPJOY_AWARD");                
            GameAnalytics.TapJoyPointsReceived(count.ToString());
            showTapjoyPopUp(count);
            AAds.Tapjoy.ClearPoints();
        }        
    }

    /// <summary>
    /// One fixed id opens Tapjoy and reports the resolution as a buy; any other id is lowercased
    /// and requested as a consumable purchase.
    /// </summary>
    void onPlayHavenShouldMakePurchase(string info)
    {
        Debug.Log("Unity: onPlayHavenShouldMakePurchase: " + info);
        if(info.Equals("com.zenmetor.tapjoy"))
        {
            AAds.Tapjoy.Launch(false);
            AAds.PlayHaven.ReportResolution(info, 1, "buy");
        }
        else
        {
            Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.RequestPurchase(info.ToLower(), Zenmetor.Plugins.AInAppPurchase.ItemType.consumable, null);
        }
    }

    /// <summary>
    /// Expects at least four pipe-separated fields (request id, placement, x and y) and only logs
    /// them.
    /// </summary>
    void onCustomTap(string info)
    {
        string[] ar_info = info.Split('|');
        string request_id = ar_info[0];
        string placement_name = ar_info[1];
        float location_x = float.Parse(ar_info[2]);
        float location_y = float.Parse(ar_info[3]);            
        Debug.Log("Unity: onCustomTap [" + request_id + "] " + placement_name + " at (" + location_x + "," + location_y + ")");
    }
	
	/// <summary>
	/// Shows an OK popup without a close button, with the amount formatted into the localized gold
	/// message.
	/// </summary>
	public static void showTapjoyPopUp(int reward)
	{
		PopupWindow congratulationsPopUp = PopupManager.CreateOKPopupWindow(Strings.GetString("CONGRATULATIONS!"), 
            Strings.GetStringFormat("You received {0} Gold", new object[]{reward}), null, false);
		congratulationsPopUp.RemoveCloseButton();
	}
}
