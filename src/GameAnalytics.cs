/*
 * Builds and sends analytics events, one public method per kind of game event, with no state kept
 * between calls. Each method picks four event-specific values and passes them to FillAddInfo,
 * which creates a fresh dictionary with a fixed key layout. That layout also holds the mission
 * name and a snapshot of the player's currencies, XP and grenades. Some methods then replace
 * chosen keys with their own values, so those writes must come after FillAddInfo returns. The
 * finished dictionary goes to FlurryCache.LogEvent under a fixed event name.
 */
using UnityEngine;
using System.Collections.Generic;
using static AStats;

public static class GameAnalytics
{
    /// <summary>
    /// Creates the shared payload with ten keys in a fixed order. The four arguments land in info,
    /// eventValue, externalRef and info1, and info2 to info6 come from current game state. Because
    /// Add throws on a key that already exists, every key is written exactly once here, and callers
    /// must use the indexer to replace a value afterwards.
    /// </summary>
    static private void FillAddInfo(out Dictionary<string, object> eventParams, object info, object eventValue,
					object externalRef,	object info1)
    {
        // A new dictionary is made on each call, so one event's overwrites never carry into the
        // next event.
        eventParams = new Dictionary<string, object>();
        // fill
        eventParams.Add("info", info);
        eventParams.Add("eventValue", eventValue);
        eventParams.Add("externalRef", externalRef);
        eventParams.Add("info1", info1);
        // info2 to info6 are read at the moment of the call, so they show the player's state when
        // the event fires, not at the start of the mission.
        eventParams.Add("info2", MissionID());
        eventParams.Add("info3", Singleton.PlayerData.SoftCurrency);
        eventParams.Add("info4", Singleton.PlayerData.HardCurrency);
        eventParams.Add("info5", Singleton.PlayerData.XP);
        eventParams.Add("info6", Singleton.PlayerData.GrenadesAmount);
    }

    /// <summary>
    /// Reads the mission name from GameStatistic under the "mission_name" key, as a string.
    /// </summary>
    static private string MissionID()
    {
        return GameStatistic.GetValueString("mission_name");
    }

    /// <summary>
    /// Sends the player's total stars as info, the primary and secondary weapon ids as eventValue
    /// and externalRef, and the reward with an "SC" suffix as info1. For example, a reward of 250
    /// becomes "250SC".
    /// </summary>
    public static void MissionCompleted(object reward, float time, int starsReward)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
			Singleton.LevelProgression.GetStarsCount(),
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            reward.ToString() + "SC");

        // Replaces the XP snapshot with the stars earned in this mission, so this event carries no
        // XP value.
        eventParams["info5"] = starsReward;

        FlurryCache.LogEvent("MISSION_COMPLETED", eventParams);
    }
	
	/// <summary>
	/// Puts the mission name in info, then reuses four snapshot keys for mission results. Only
	/// info6, the grenade count, keeps its snapshot value.
	/// </summary>
	public static void MissionCompletedRewards(object reward, float time, int starsReward, int alliesLost)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo( out eventParams,
			MissionID(),
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            reward.ToString() + "SC");

        // The mission name already set in info2 by FillAddInfo is replaced here; the name stays
        // available through info.
        eventParams["info2"] = starsReward;
        eventParams["info3"] = time;
        // info4 holds the total star count across levels, in contrast to info2, which holds the
        // stars from this mission only.
        eventParams["info4"] = Singleton.LevelProgression.GetStarsCount();
        eventParams["info5"] = alliesLost;

        FlurryCache.LogEvent("MISSION_COMPLETED_REWARDS", eventParams);
    }

    /// <summary>
    /// Records the player level along with both weapon ids; info1 is empty because no extra detail
    /// exists at mission start.
    /// </summary>
    public static void MissionStarted()
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            string.Empty);

        FlurryCache.LogEvent("MISSION_STARTED", eventParams);
    }

    public static void MissionFailed(string reasonFailed)
    {
        Dictionary<string, object> eventParams;
        string missionName = "unknown";
        // Falls back to "unknown" when the current stage has no debug name, so info never carries
        // null for the mission.
        if (LevelRoot.CurrentStage.DebugName != null)
        {
            missionName = LevelRoot.CurrentStage.DebugName;
        }
        FillAddInfo(out eventParams,
            missionName,
             Singleton.PlayerData.PrimaryWeapon.NameId,
             Singleton.PlayerData.SecondaryWeapon.NameId,
            reasonFailed);
        // info1 is set after the fill from the "dead" statistic, so the value sent under that key
        // comes from GameStatistic.
        eventParams["info1"] = GameStatistic.GetValueString("dead");
        FlurryCache.LogEvent("MISSION_FAILED", eventParams);
    }

    /// <summary>
    /// The tutorial methods here and below share one layout: empty info, both weapon ids, and the
    /// state or stage id in info1.
    /// </summary>
    public static void TutorialStateActivated(string state)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            string.Empty,
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            state);

        FlurryCache.LogEvent("TUTORIAL_STATE_ACTIVATED", eventParams);
    }

    public static void TutorialStateDeactivated(string state)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            string.Empty,
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            state);

        FlurryCache.LogEvent("TUTORIAL_STATE_DEACTIVATED", eventParams);
    }

    public static void TutorialStageComplete(string stageId)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            string.Empty,
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            stageId);

        FlurryCache.LogEvent("TUTORIAL_STAGE_COMPLETE", eventParams);
    }

    public static void StageComplete(string stageId)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            string.Empty,
            Singleton.PlayerData.PrimaryWeapon.NameId,
            Singleton.PlayerData.SecondaryWeapon.NameId,
            stageId);

        FlurryCache.LogEvent("STAGE_COMPLETE", eventParams);
    }

    public static void ReviveUsed()
    {
        Dictionary<string, object> eventParams;
        string missionName = "unknown";
        // The same "unknown" fallback as in MissionFailed. Here the name goes into info1, because
        // info holds the player level.
        if (LevelRoot.CurrentStage.DebugName != null)
        {
            missionName = LevelRoot.CurrentStage.DebugName;
        }
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
             Singleton.PlayerData.PrimaryWeapon.NameId,
             Singleton.PlayerData.SecondaryWeapon.NameId,
           missionName);

        FlurryCache.LogEvent("REVIVE_USED", eventParams);
    }

    public static void ConsumableUsed(string itemName, string itemClass)
    {
        Dictionary<string, object> eventParams;
        // The mission id appears twice in this event: once as eventValue, passed here, and once as
        // info2, filled by FillAddInfo.
        FillAddInfo(out eventParams,
            itemName,
            MissionID(),
            itemClass,
            Singleton.PlayerData.Level);

        FlurryCache.LogEvent("CONSUMABLE_USED", eventParams);
    }

    public static void WeaponRecommended(string itemName, bool purchased, object itemPrice)
    {
        Dictionary<string, object> eventParams;
        // The purchase flag is sent as the integer 1 or 0 rather than as a bool.
        FillAddInfo(out eventParams,
            itemName,
            purchased ? 1 : 0,
            string.Empty,
            itemPrice);

        FlurryCache.LogEvent("WEAPON_RECOMMENDED", eventParams);
    }

	/// <summary>
	/// Sends the current XP as info. The same value also goes into info5 from the snapshot.
	/// </summary>
	public static void LevelAchieved()
	{
		Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.XP,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("LEVEL_ACHIEVED", eventParams);
	}
	
	
    /// <summary>
    /// Records a store filter change as the new filter id in info and the previous one in
    /// eventValue.
    /// </summary>
    public static void StoreFilter(string currentFilterID, string previousFilterID)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            currentFilterID,
            previousFilterID,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("STORE_FILTER", eventParams);
    }

    public static void StoreStats(string weaponString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            weaponString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("STORE_STATS", eventParams);
    }

    public static void StoreCompareBuy(string weaponString, string compWeaponString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            weaponString,
            compWeaponString,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("STORE_COMPARE_BUY", eventParams);
    }

    public static void AddCurrency(string screen)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            screen,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("ADD_CURRENCY", eventParams);
    }	
	
    /// <summary>
    /// The earned amount is a float in eventValue, next to the player level in info. SCEarned below
    /// uses the same layout.
    /// </summary>
    public static void HCEarned(float hardCurrencyString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
            hardCurrencyString,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("HC_EARNED", eventParams);
    }

    public static void SCEarned(float softCurrencyString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
            softCurrencyString,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("SC_EARNED", eventParams);
    }

    public static void GetFreeButtonPressed(string currentStoreTabName)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            currentStoreTabName,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("GETFREE_BUTTON_PRESSED", eventParams);
    }

    public static void InGameStoreConsumableClicked(string consumableString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            consumableString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("INGAME_STORE_CONSUMABLE_CLICKED", eventParams);
    }

    /// <summary>
    /// Only the item's id is recorded; the other fields of the shop item are not sent.
    /// </summary>
    public static void InGameStoreConsumablePurchased(InventoryShopItem item)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            item.id,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("INGAME_STORE_CONSUMABLE_PURCHASED", eventParams);
    }	
	
    public static void InGameStoreConsumableIAP(string price, string amount, string iapName, string currencyName, string consumableString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            price,
            amount,
            iapName,
            currencyName);
        // The soft currency snapshot in info3 is replaced by the consumable name, because the four
        // fill slots already hold price, amount, IAP name and currency name.
        eventParams["info3"] = consumableString;

        FlurryCache.LogEvent("INGAME_STORE_CONSUMABLE_IAP", eventParams);
    }

    public static void HCReceived(string hardCurrencyString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            hardCurrencyString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("HC_RECEIVED", eventParams);
    }
    /// <summary>
    /// Forwards to the two-argument overload with an empty string as the extra parameter.
    /// </summary>
    public static void TutorialStepT(string tutorialStepString)
    {
        TutorialStepT(tutorialStepString, string.Empty);

    }
    public static void TutorialStepT(string tutorialStepString, string param)
    {

        // The step point is mapped to an event string through TutorialSteps before logging, so
        // info holds the mapped value and not the raw argument.
        tutorialStepString = TutorialSteps.GetEventForPoint(tutorialStepString);
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            tutorialStepString,
            param,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("TUTORIAL_STEP", eventParams);
    }

    public static void FirstStepAfterTutorial(string tutorialStepString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            tutorialStepString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("FIRST_STEP_AFTER_TUTORIAL", eventParams);
    }
    public static void SecondStepAfterTutorial(string tutorialStepString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            tutorialStepString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("SECOND_STEP_AFTER_TUTORIAL", eventParams);
    }
    public static void ThirdStepAfterTutorial(string tutorialStepString)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            tutorialStepString,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("THIRD_STEP_AFTER_TUTORIAL", eventParams);
    }
    /// <summary>
    /// The points-received methods for TapJoy, AdColony and FlurryAds have the same shape; only the
    /// event name differs.
    /// </summary>
    public static void TapJoyPointsReceived(string pointReceived)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            pointReceived,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("TAPJOY_POINTS_RECEIVED", eventParams);
    }

    public static void AdColonyPointsReceived(string pointReceived)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            pointReceived,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("ADCOLONY_POINTS_RECEIVED", eventParams);
    }
	
	public static void FlurryAdsPointsReceived(string pointReceived)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            pointReceived,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("FLURRYADS_POINTS_RECEIVED", eventParams);
    }

    /// <summary>
    /// Stores price, amount, item name and currency type in the four fill slots. IAPFailed uses the
    /// same order, so the two events can be compared key by key.
    /// </summary>
    public static void IAPBuyClicked(string price, int amount, string itemName, string typeCurrency)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            price,
            amount,
            itemName,
            typeCurrency);

        FlurryCache.LogEvent("IAP_BUY_CLICKED", eventParams);
    }

    public static void IAPCompleted(CurrencyShopItem item, float deltaTime)
    {
        Dictionary<string, object> eventParams;
        // The shop item's amount is cast to int, which drops any fractional part; for example, 2.9
        // is sent as 2.
        FillAddInfo(out eventParams,
            item.GetPriceAsString(),
            (int)item.amount,
            item.productId,
            item.currency);
        // Replaces the grenade count with the elapsed purchase time.
        eventParams["info6"] = deltaTime;

        FlurryCache.LogEvent("IAP_COMPLETED", eventParams);
    }

    /// <summary>
    /// Reason codes for IAPFailed. They are logged by name through ToString, so renaming a member
    /// changes the logged text.
    /// </summary>
    public enum IAPFailedType
    {
        ResumeTimeoutFailed,
        ParentialSettingsOn,
        Other
    }

    public static void IAPFailed(string price, int amount, string itemName, string typeCurrency, float deltaTime, IAPFailedType reason)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            price,
            amount,
            itemName,
            typeCurrency);
        // info5 (XP) and info6 (grenades) are replaced with the failure reason name and the
        // elapsed time.
        eventParams["info5"] = reason.ToString();
        eventParams["info6"] = deltaTime;

        FlurryCache.LogEvent("IAP_FAILED", eventParams);
    }

    /// <summary>
    /// The argument order differs from IAPBuyClicked: level first, then item name, amount and
    /// price.
    /// </summary>
    public static void IAPPurchaseCanceled(string itemName, int amount, string price)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
            itemName,
            amount,
            price);

        FlurryCache.LogEvent("IAP_PURCHASE_CANCELED", eventParams);
    }

    /// <summary>
    /// Sends only the snapshot keys; all four event-specific slots are empty strings.
    /// </summary>
    public static void GameRestarted()
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("GAME_RESTARTED", eventParams);
    }

    /// <summary>
    /// Endless mode records the primary turret id instead of the weapons, and the stored arcade
    /// score as a string.
    /// </summary>
    public static void EndlessMissionStarted()
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            Singleton.PlayerData.Level,
            Singleton.PlayerData.PrimaryTurret.NameId,
            Singleton.PlayerData.ArcadeScore.ToString(),
            string.Empty);

        FlurryCache.LogEvent("ENDLESS_MISSION_STARTED", eventParams);
    }

    public static void EndlessMissionEnded(int score, int waveCompleted, bool highScore)
    {
        Dictionary<string, object> eventParams;
        // The high-score flag is sent as the integer 1 or 0, the turret id as eventValue, and the
        // score and completed wave count in the next two slots.
        FillAddInfo(out eventParams,
            highScore ? 1 : 0,
            Singleton.PlayerData.PrimaryTurret.NameId,
            score,
            waveCompleted);
        // The mission name in info2 is replaced with the stored arcade score, which is sent as a
        // number here, unlike the string sent at mission start.
        eventParams["info2"] = Singleton.PlayerData.ArcadeScore;
        FlurryCache.LogEvent("ENDLESS_MISSION_ENDED", eventParams);
    }

    /// <summary>
    /// The four store purchase methods pass name, price, class and power straight through; only the
    /// event name tells currency type and durability apart.
    /// </summary>
    public static void StoreHCConsumablePurchased(string itemName, string itemPrice, string itemClass, string itemPower)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            itemName, itemPrice, itemClass, itemPower);

        FlurryCache.LogEvent("STORE_HC_CONSUMABLE_PURCHASED", eventParams);
    }

    public static void StoreSCConsumablePurchased(string itemName, string itemPrice, string itemClass, string itemPower)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            itemName, itemPrice, itemClass, itemPower);

        FlurryCache.LogEvent("STORE_SC_CONSUMABLE_PURCHASED", eventParams);
    }

    public static void StoreHCDurablePurchased(string itemName, string itemPrice, string itemClass, string itemPower)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            itemName, itemPrice, itemClass, itemPower);

        FlurryCache.LogEvent("STORE_HC_DURABLE_PURCHASED", eventParams);
    }

    public static void StoreSCDurablePurchased(string itemName, string itemPrice, string itemClass, string itemPower)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            itemName, itemPrice, itemClass, itemPower);

        FlurryCache.LogEvent("STORE_SC_DURABLE_PURCHASED", eventParams);
    }

    /// <summary>
    /// The device token is sent under info with the rest left empty, although the snapshot keys are
    /// still attached.
    /// </summary>
    public static void LogPushNotifications(string deviceToken)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            deviceToken,
            string.Empty,
            string.Empty,
            string.Empty);

        FlurryCache.LogEvent("FCN_PUSH_TOKEN", eventParams);
    }

    public static void CampaignUnlockedStars(string nameCampaign, int id)
    {
        Dictionary<string, object> eventParams;
        // For a star unlock, the literal "Stars" marks the unlock kind and info1 is 0, because no
        // currency was spent.
        FillAddInfo(out eventParams,
            nameCampaign,
            id,
            "Stars",
            0);
        // The soft currency snapshot in info3 is replaced with the player's total stars at unlock
        // time. CampaignUnlockedHC does the same.
        eventParams["info3"] = Singleton.LevelProgression.GetStarsCount();
        FlurryCache.LogEvent("CAMPAIGN_UNLOCKED", eventParams);
    }

    /// <summary>
    /// Same layout as the star unlock, but the kind is "HC" and info1 holds the hard currency
    /// spent.
    /// </summary>
    public static void CampaignUnlockedHC(string nameCampaign, int id, int amountSpentHC)
    {
        Dictionary<string, object> eventParams;
        FillAddInfo(out eventParams,
            nameCampaign,
            id,
            "HC",
            amountSpentHC);
        eventParams["info3"] = Singleton.LevelProgression.GetStarsCount();

        FlurryCache.LogEvent("CAMPAIGN_UNLOCKED_FOR_MONEY", eventParams);
    }

    public static void TapReviveScreen(Vector3 posTap, Vector3 posRelease)
    {
        Dictionary<string, object> eventParams;
        // Only the x and y of the tap and release positions are sent; z is dropped. Each float is
        // turned into text with ToString, so the decimal separator follows the current culture.
        FillAddInfo(out eventParams,
            posTap.x.ToString(),
            posTap.y.ToString(),
            posRelease.x.ToString(),
            posRelease.y.ToString());
        FlurryCache.LogEvent("TAP_REVIVE_SCREEN", eventParams);
    }
}
