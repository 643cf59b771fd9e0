/*
 * Static entry points for free-gold offers. GetFreeGold picks the launcher by build type,
 * CompleteTutorial reports the tutorial action id read from a build property, and Resume polls
 * Tapjoy points and SponsorPay rewards once mapHasBeenShowed is set. Its logger writes under
 * App.TapjoyManager.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Plugins.AAds;

using Zenmetor.Plugins.AInAppPurchase;

public static class TapjoyManager
{
    public class TapjoyManagerLogger : Zenmetor.Logging.LoggerSingleton<TapjoyManagerLogger> {

        public TapjoyManagerLogger()
        {
            SetLoggerName("App.TapjoyManager");
        }
    }

    private static bool _tapJoyVideoPlaying = false;

    private static bool NeedShowVideoAds
    {
        get 
        { 
            return false;
        }
    }
    public static bool mapHasBeenShowed = false;


    /// <summary>
    /// One specific build type launches Tapjoy directly; every other build uses
    /// Advertising.LaunchGetFreeCredits.
    /// </summary>
    public static void GetFreeGold()
	{
		if(AJavaTools.Properties.GetBuildType() == "samsung")
		{
			AAds.Tapjoy.Launch(true);
		}
		else
		{
			Advertising.LaunchGetFreeCredits();
		}
	}

	public static void CompleteTutorial()
	{
		AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));
	}

    public static void Init()
    {

	}

    public static void UpdateTapjoy()
    {
    }

    /// <summary>
    /// Shows the no-network message only outside a mission.
    /// </summary>
    private static void ShowTapjoyConnectionError()
    {
        if(!Utils.IsInMission)
        {
            PopupManager.CreateOKPopupWindow(Strings.GetString("NO NETWORK CONNECTION"), 
                Strings.GetString("Unable to connect to the server. 3G, Edge or Wi-Fi internet connection is required."), null, false);
        }
    }

    public static bool IsOfferwallOpened()
    {
        return true;
    }

    /// <summary>
    /// Does nothing until mapHasBeenShowed is true, and this class never sets that flag itself.
    /// </summary>
    public static void Resume()
    {
        if (mapHasBeenShowed)
        {
            AAds.Tapjoy.GetPoints();
            SponsorPay.QueryRewards();
        }
    }
}
