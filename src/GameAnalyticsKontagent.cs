/*
 * Turns game happenings (currency earned or spent, in-app purchase steps, mission start, fail and
 * completion, level ups, store actions, endless-mode scores and upgrade-node purchases) into
 * Kontagent.LogEvent calls. Each logging method builds the same shape: an event name, up to three
 * string slots, a nullable level that is usually the clamped mission id, a nullable value, and a
 * string dictionary. Every dictionary except the one built in ABTesting carries the A/B variant.
 * All of them go through the private LogEvent, which puts underscores in place of spaces in the
 * name and the three slots before forwarding. Context is read from global game state at the moment
 * of each call, so the methods can be called in any order. The only state this class writes is a
 * cached survival-score component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJSON;
using Zenmetor.ABTesting;
using Zenmetor.DynamicContentPipeline;

public class GameAnalyticsKontagent
{
    static Dictionary<string, int> _campaignIDForActivationIDBetaTest;
    static Dictionary<string, int> _campaignIDForActivationIDSoftlaunch;

    /// <summary>
    /// Backing field for _survivalScoreManager. It starts null and is filled lazily on first use;
    /// it is never cleared here, so once a component is found it is reused by every later
    /// MissionFailed and MissionCompleted call.
    /// </summary>
    static SurvivalScore _survivalScore = null;

    /// <summary>
    /// A null argument comes back as null, so optional slots stay empty. Any other string has each
    /// space swapped for an underscore, e.g. "ab testing not intialized" becomes
    /// "ab_testing_not_intialized".
    /// </summary>
    static string FixParam(string eventParam) { return eventParam == null ? null : eventParam.Replace(' ', '_'); }

    /// <summary>
    /// Single funnel to Kontagent. Only the event name and the three string slots are passed
    /// through FixParam. Dictionary keys and values go out as given, so keys such as "abtesting
    /// variant" keep their space. level, val and data are forwarded unchanged, nulls included.
    /// </summary>
    static void LogEvent(string eventName, string st1, string st2, string st3, int? level, int? val, Dictionary<string, string> data)
    {
        eventName = FixParam(eventName);
        st1 = FixParam(st1);
        st2 = FixParam(st2);
        st3 = FixParam(st3);

        Kontagent.LogEvent(eventName, st1, st2, st3, level, val, data);
    }

    /// <summary>
    /// Reads the stored mission id and caps it at 255, so 300 is sent as 255 while 42 stays 42.
    /// There is no lower bound, so a stored negative number passes through unchanged.
    /// </summary>
    static int MissionID()
    {
        int missionId = GameStatistic.GetValueInt("kontagent_mission_id");
        return (missionId <= 255) ? missionId : 255;
    }

	/// <summary>
	/// Maps a "row,column" string to a single index, (row-1)*3+column, for rows 1 to 7 and columns
	/// 1 to 3. For example, "3,2" gives 2*3+2 = 8. Only these exact strings match: "3, 2" with a
	/// space, an unknown row, or null all fall through and leave the result 0.
	/// </summary>
	static int PositionID(string position)
	{
		int positionID = 0;
		switch(position)
		{
		case "1,1":
			positionID = 1;
			break;
		case "1,2":
			positionID = 2;
			break;
		case "1,3":
			positionID = 3;
			break;
		case "2,1":
			positionID = 4;
			break;
		case "2,2":
			positionID = 5;
			break;
		case "2,3":
			positionID = 6;
			break;
		case "3,1":
			positionID = 7;
			break;
		case "3,2":
			positionID = 8;
			break;
		case "3,3":
			positionID = 9;
			break;
		case "4,1":
			positionID = 10;
			break;
		case "4,2":
			positionID = 11;
			break;
		case "4,3":
			positionID = 12;
			break;
		case "5,1":
			positionID = 13;
			break;
		case "5,2":
			positionID = 14;
			break;
		case "5,3":
			positionID = 15;
			break;
		case "6,1":
			positionID = 16;
			break;
		case "6,2":
			positionID = 17;
			break;
		case "6,3":
			positionID = 18;
			break;
		case "7,1":
			positionID = 19;
			break;
		case "7,2":
			positionID = 20;
			break;
		case "7,3":
			positionID = 21;
			break;
		}

		return positionID;
	}

	/// <summary>
	/// Shortens the eight lab-group keys to "GROUP_n" and the lab-defence key to "OVERALL". Any
	/// other value, null included, matches no case and is returned exactly as passed in.
	/// </summary>
	static string GetChallengeName (string challenge)
	{
		switch (challenge)
		{
		case "FLCN_BOARD_LAB_GROUP_1":
			challenge = "GROUP_1";
			break;
		case "FLCN_BOARD_LAB_GROUP_2":
			challenge = "GROUP_2";
			break;
		case "FLCN_BOARD_LAB_GROUP_3":
			challenge = "GROUP_3";
			break;
		case "FLCN_BOARD_LAB_GROUP_4":
			challenge = "GROUP_4";
			break;
		case "FLCN_BOARD_LAB_GROUP_5":
			challenge = "GROUP_5";
			break;
		case "FLCN_BOARD_LAB_GROUP_6":
			challenge = "GROUP_6";
			break;
		case "FLCN_BOARD_LAB_GROUP_7":
			challenge = "GROUP_7";
			break;
		case "FLCN_BOARD_LAB_GROUP_8":
			challenge = "GROUP_8";
			break;
		case "FLCN_LAB_DEFENCE":
			challenge = "OVERALL";
			break;
		}

		return challenge;
	}

    /// <summary>
    /// Returns whatever string GameStatistic holds under "mission_name" and passes it on to the
    /// data dictionaries without checking it.
    /// </summary>
    static string MissionName()
    { return GameStatistic.GetValueString("mission_name"); }

	/// <summary>
	/// Falls back to a fixed placeholder text while DynamicContent has no A/B resolution yet. Once
	/// a resolution exists, its VariantId is returned as is.
	/// </summary>
	static string ABTestingVariant()
	{
		string variantId = "ab testing not intialized";
		ABTestingResolution r = DynamicContent.ABTestingResolution;
		if (r != null)
		{
			variantId = r.VariantId;
		}
		return variantId;
	}

	/// <summary>
	/// Formats the highest unlocked endless wave as a plain decimal string, e.g. 12 becomes "12",
	/// for the "max_endless_wave" data entry.
	/// </summary>
	static string LastEndlessWave()
	{ return string.Format("{0}", Singleton.EndlessManager.LastWaveNumberUnlocked); }

	/// <summary>
	/// Slot indices 0 to 4 are reported under the keys slot1 to slot5 by the callers. A slot with
	/// no weapon data reports the word "empty" rather than null.
	/// </summary>
	static string WeaponIDInSlot(int slotID)
	{
		PlayerWeaponData weaponPlayerData = Singleton.PlayerData.GetWeapon(slotID);
		return (weaponPlayerData == null) ? "empty" : weaponPlayerData.NameId;
	}

	/// <summary>
	/// Reports "GAMEPLAY" only when a GameplayRoot exists and gameplay has started. Everything
	/// else, including a root that exists but has not started yet, is labelled "STORE".
	/// </summary>
	static string GetNameStateInGame()
	{
		bool isInGameplay = (GameplayRoot.Exists() && GameplayRoot.IsGameplayStarted);
		return isInGameplay ? "GAMEPLAY" : "STORE";
	}

	/// <summary>
	/// Returns the item price in whole US cents. Outside a T-Store build, defaultPrice is treated
	/// as dollars: 4.99 becomes 499, and RoundToInt absorbs float error such as 498.9999. In a
	/// T-Store build the local price is first translated through the table below.
	/// </summary>
	public static int GetItemPriceUSD(CurrencyShopItem item)
	{
		if (AJavaTools.Properties.IsBuildTStore()) {

			// The table is rebuilt on every call and holds six exact price points. Only a
			// defaultPrice equal to one of these keys finds a dollar amount.
			Dictionary<decimal, decimal> tstoreUSDPrices = new Dictionary<decimal, decimal>();
			decimal res = 0;
			tstoreUSDPrices.Add(5900, 4.99M);
			tstoreUSDPrices.Add(11700, 9.99M);
			tstoreUSDPrices.Add(23400, 19.99M);
			tstoreUSDPrices.Add(35100, 29.99M);
			tstoreUSDPrices.Add(58500,49.99M);
			tstoreUSDPrices.Add(116900, 99.99M);

			// On a miss, TryGetValue leaves res at 0, so an unlisted T-Store price is reported as
			// 0 cents. A hit such as 11700 gives 9.99 and then 999.
			tstoreUSDPrices.TryGetValue(item.defaultPrice.Value , out res);
			return Mathf.RoundToInt(100 * decimal.ToSingle(res));
		}
		return Mathf.RoundToInt(100 * decimal.ToSingle(item.defaultPrice.Value));
	}


    /* EARN SINK */
    public static void EarnedSC(int amount)
    {
        // Source events log positive amounts, with the currency in the second string slot and the
        // clamped mission id as level. EarnedSC(50) on mission 7 sends "Source", "SINK_SOURCE",
        // "SC", level 7, value 50.
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "SC";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    /// <summary>
    /// Same layout as EarnedSC. Only the resource label differs, marking hard currency that came
    /// from a purchase. The Tapjoy, AdColony and Flurry variants below differ from it in the same
    /// way.
    /// </summary>
    public static void RecievedHC(int amount)
    {
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "HC_IAP";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void EarnedHC(int amount)
    {
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "HC_GAME";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void TapjoyHC(int amount)
    {
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "HC_TAPJOY";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void AdColonyHC(int amount)
    {
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "HC_ADCOLONY";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void FlurryAdsHC(int amount)
    {
        string eventName = "Source";
        string resourceType = "SINK_SOURCE";
        string resource = "HC_FLURRYADS";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void SinkSC(int amount, string itemName)
    {
        string eventName = "Sink";
        string resourceType = "SINK_SOURCE";
        string resource = "SC";
        int? level = MissionID();
        // Sinks negate the amount, so SinkSC(30, "Medkit") logs value -30 and the two directions
        // can be summed into a net figure. The item name goes only into the data dictionary.
        int? value = -amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
            {"item", itemName}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

    /// <summary>
    /// Hard-currency version of SinkSC: the amount is again negated and the item is placed in the
    /// data dictionary.
    /// </summary>
    public static void SinkHC(int amount, string itemName)
    {
        string eventName = "Sink";
        string resourceType = "SINK_SOURCE";
        string resource = "HC";
        int? level = MissionID();
        int? value = -amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
            {"item", itemName}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

	/// <summary>
	/// Unlike SinkSC and SinkHC, the event name comes from the caller and the amount is sent
	/// without a sign change. Any negation has to be done by the caller. The caller's type fills
	/// the third string slot.
	/// </summary>
	public static void SinkAP(int amount, string itemName, string type, string sink_source)
    {
		// Both branches send the same event. The only difference is that the "item" data entry is
		// added only when an item name is present.
		if(itemName != null)
		{
        	string eventName = sink_source;
        	string resourceType = "SINK_SOURCE";
        	string resource = "AP";
			string subType = type;
        	int? level = MissionID();
        	int? value = amount;
        	Dictionary<string, string> data = new Dictionary<string, string>(){
            	{"mission_name", MissionName()},
            	{"abtesting variant", ABTestingVariant()},
            	{"item", itemName}
        	};

        	LogEvent(eventName, resourceType, resource, subType, level, value, data);
		}else{
			string eventName = sink_source;
			string resourceType = "SINK_SOURCE";
			string resource = "AP";
			string subType = type;
			int? level = MissionID();
			int? value = amount;
			Dictionary<string, string> data = new Dictionary<string, string>(){
				{"mission_name", MissionName()},
				{"abtesting variant", ABTestingVariant()}
			};

			LogEvent(eventName, resourceType, resource, subType, level, value, data);
		}
    }

    /// <summary>
    /// Grenade receipts use "ANTI_TANK" instead of "SINK_SOURCE" as the category and log a positive
    /// amount. UsedGrenades below negates it.
    /// </summary>
    public static void RecievedGrenades(int amount)
    {
        string eventName = "Source";
        string resourceType = "ANTI_TANK";
        string resource = "Grenades";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

    public static void UsedGrenades(int amount)
    {
        string eventName = "Sink";
        string resourceType = "ANTI_TANK";
        string resource = "Grenades";
        int? level = MissionID();
        int? value = -amount;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    /* SHOP  */
    public static void AddCurrency(string screenName, bool iapClicked)
    {
        // The event name records the player's choice, "IAP_CLICKED" or "EXIT", and the screen goes
        // into the second slot. No value is sent.
        string itemName = iapClicked ? "IAP_CLICKED" : "EXIT";
        string st1 = "ADD_CURRENCY";
        string st2 = screenName;
        int? level = MissionID();
        int? val = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(itemName, st1, st2, null, level, val, data);
    }

    public static void IAP_BuyClicked(CurrencyShopItem item)
    {
        // The product name becomes the event name, and the value is its price in cents from
        // GetItemPriceUSD. The cancelled and failed variants below use the same layout with a
        // different resource label.
        string eventName = item.Name;
        string resourceType = "Economy";
        string resource = "IAP_CLICKED";
        int? level = MissionID();
        int? value = GetItemPriceUSD(item);
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void IAP_PurchasedCancelled(CurrencyShopItem item)
    {
        string eventName = item.Name;
        string resourceType = "Economy";
        string resource = "IAP_CANCELLED";
        int? level = MissionID();
        int? value = GetItemPriceUSD(item);
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

    public static void IAP_Failed(CurrencyShopItem item)
    {
        string eventName = item.Name;
        string resourceType = "Economy";
        string resource = "IAP_FAILED";
        int? level = MissionID();
        int? value = GetItemPriceUSD(item);
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void IAP_Completed(CurrencyShopItem item)
    {
        // Revenue is reported to Kontagent only on devices that Integrity does not flag as
        // jailbroken. The IAP_SUCCESS event below is logged in both cases. GetItemPriceUSD is
        // evaluated twice, once here and once for the event value.
        if (!Integrity.IsJailbroken ())
        {
            Kontagent.RevenueTracking (GetItemPriceUSD (item));
        }
        string eventName = item.Name;
        string resourceType = "Economy";
        string resource = "IAP_SUCCESS";
        int? level = MissionID();
        int? value = GetItemPriceUSD(item);
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
            {"place", GetNameStateInGame()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void IAP_Completed(CurrencyShopItem item, decimal itemPrice)
    {
    	// The cast drops any fraction, so 499 stays 499 and 4.99 becomes 4. This overload uses the
    	// caller's price as given for both revenue and the event value, instead of converting
    	// through GetItemPriceUSD.
    	int priceValue = (int)itemPrice;
		if (!Integrity.IsJailbroken ())
		{
			Kontagent.RevenueTracking (priceValue);
		}
		string eventName = item.Name;
		string resourceType = "Economy";
		string resource = "IAP_SUCCESS";
		int? level = MissionID();
		int? value = priceValue;
		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"mission_name", MissionName()},
			{"abtesting variant", ABTestingVariant()},
			{"place", GetNameStateInGame()}
		};

		LogEvent(eventName, resourceType, resource, null, level, value, data);
	}

    public static void Monetization(int price)
    {
        // Generic transaction event: the price goes into value exactly as passed, with no unit
        // conversion.
        string eventName = "monetization_transaction";
        string resourceType = "Monetization";
        string resource = "Transaction";
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

    public static void HCConsumablePurchased(string itemName, string categoryName, int price)
    {
        // Item name as event, purchase kind in the first slot, current game state (GAMEPLAY or
        // STORE) in the second, and category in the third. The SC, HC durable and SC durable
        // variants below follow the same layout.
        string eventName = itemName;
        string resourceType = "HC_CONSUMABLE_PURCHASED";
        string resource = GetNameStateInGame();
        string st3 = categoryName;
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, st3, level, value, data);
    }

    public static void SCConsumablePurchased(string itemName, string categoryName, int price)
    {
        string eventName = itemName;
        string resourceType = "SC_CONSUMABLE_PURCHASED";
        string resource = GetNameStateInGame();
        string st3 = categoryName;
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, st3, level, value, data);
    }

    public static void HCDurablePurchased(string itemName, string categoryName, int price)
    {
        string eventName = itemName;
        string resourceType = "HC_DURABLE_PURCHASED";
        string resource = GetNameStateInGame();
        string st3 = categoryName;
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, st3, level, value, data);
    }

    public static void SCDurablePurchased(string itemName, string categoryName, int price)
    {
        string eventName = itemName;
        string resourceType = "SC_DURABLE_PURCHASED";
        string resource = GetNameStateInGame();
        string st3 = categoryName;
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, st3, level, value, data);
    }

    /* WEAPONS */
    //Здесь отправляется itemName и цена в валюте, а также была ли покупка.
    public static void WeaponRecommended(string itemName, int price, bool purchased)
    {
        // The flag becomes the second slot, "PURCHASED" or "NOT_PURCHASED", so both outcomes of a
        // recommendation share one event name.
        string eventName = itemName;
        string resourceType = "WEAPON_RECOMMENDED";
        string resource = purchased ? "PURCHASED" : "NOT_PURCHASED";
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }


    public static void CampaingUnlocked(string compaingName, int price, bool stars_HC)
    {
        string eventName = compaingName;
        string resourceType = "CAMPAIGN_UNLOCKED";
        // A true flag is logged as "STARS" and false as "HC", naming how the campaign was paid
        // for.
        string resource = stars_HC ? "STARS": "HC";
        int? level = MissionID();
        int? value = price;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);

    }

    public static void StoreCompareBuy(string itemName)
    {
        // Only the name and the fixed category are sent. The resource slot and the value are left
        // null. StoreFilter below does the same for filter names.
        string eventName = itemName;
        string resourceType = "STORE_COMPARE_BUY";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void StoreFilter(string filterName)
    {
        string eventName = filterName;
        string resourceType = "STORE_FILTER";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void MissionStarted()
    {
        // The mission start snapshots the equipped loadout in five slot entries, so failures and
        // completions can be matched to it. It carries no mission_name entry.
        string eventName = "STARTED";
        string resourceType = "MISSION_STARTED";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
            {"slot1", WeaponIDInSlot(0)},
            {"slot2", WeaponIDInSlot(1)},
            {"slot3", WeaponIDInSlot(2)},
            {"slot4", WeaponIDInSlot(3)},
            {"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void SaveLoadFail(string saveFileName, Exception e)
    {
        // The save file name is the event name, and the exception text goes into the data
        // dictionary through e.ToString(), which includes the type, message and stack trace. The
        // exception argument must not be null.
        string eventName = saveFileName;
        string resourceType = "SAVE_FILE_LOAD_FAIL";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
            {"exception", e.ToString()}

        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }


    public static void MissionFailed(string reason, bool HaveChanceToProceed)
    {
        string deadReason = "Other";
        // Only the reason "dead" is refined: it becomes the stored "dead" statistic if one exists,
        // otherwise "Other". Every other reason is logged unchanged.
        if (reason == "dead")
        {
            if (GameStatistic.GetValue("dead") != null)
            {
				deadReason = GameStatistic.GetValueString("dead");
            }
            reason = deadReason;
        }

        string eventName = "MISSION_FAILED";

        // The category is "MISSION_FAILED" when the player may still continue, or
        // "MISSION_FAILED_AND_EXITED" otherwise. It is sent in the first string slot, while the
        // reason is sent as the event name.
        if (!HaveChanceToProceed)
        {
            eventName = "MISSION_FAILED_AND_EXITED";
        }


        // Score stays null for non-endless missions, so no value is sent. Endless missions send 0
        // when no survival-score component is found, otherwise the current wave score.
        int? score = null;

        if (LevelRoot.LoadedLevelDescription.gamePlayDescription.type == EGamePlayType.GAMEPLAY_ENDLESS)
        {
            score = 0;
            if (_survivalScoreManager != null)
            {
                score = _survivalScoreManager.GetCurrentWaveScore();
            }
        }

        string eventName1 = reason;
        string resourceType = eventName;
        string resource = null;
        int? level = MissionID();
        int? value = score;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
            {"slot1", WeaponIDInSlot(0)},
            {"slot2", WeaponIDInSlot(1)},
            {"slot3", WeaponIDInSlot(2)},
            {"slot4", WeaponIDInSlot(3)},
            {"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName1, resourceType, resource, null, level, value, data);
    }

    /// <summary>
    /// Looks the component up on the player object only while the cached reference is null. A
    /// failed lookup is retried on the next access. PlayerRoot.Instance must exist whenever this is
    /// read.
    /// </summary>
    static SurvivalScore _survivalScoreManager {
        get {if (_survivalScore == null) _survivalScore = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>(); return _survivalScore;}
    }

    public static void MissionCompleted(bool secondaryGoalAchieved, bool targetTimeAchieved, float targetTime)
    {
        int score = 0;
        // Regular missions report the star count as the value. Endless missions report the current
        // wave score, or 0 if no survival-score component is found.
        if (LevelRoot.LoadedLevelDescription.gamePlayDescription.type != EGamePlayType.GAMEPLAY_ENDLESS)
        {
            score = Singleton.LevelProgression.GetStarsCount();
        }
        else
        {
            if (_survivalScoreManager != null)
                score = _survivalScoreManager.GetCurrentWaveScore();
        }
        string eventName = "COMPLETED";
        string resourceType = "MISSION_COMPLETED";
        string resource = null;
        int? level = MissionID();
        int? value = score;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
            {"secondary goal achieved", secondaryGoalAchieved.ToString()},
            {"target time achieved", targetTimeAchieved.ToString()},
            {"target time", targetTime.ToString()},
            {"slot1", WeaponIDInSlot(0)},
            {"slot2", WeaponIDInSlot(1)},
            {"slot3", WeaponIDInSlot(2)},
            {"slot4", WeaponIDInSlot(3)},
            {"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void StarsDistribution(bool replay, int starsRecieved)
    {
        // Builds names such as "1_STAR", "3_STARS" or "0_STARS", with the singular form only for
        // exactly one. The count is also sent as value, and the second slot tells a first run from
        // a replay.
        string eventName = starsRecieved + (starsRecieved == 1 ? "_STAR" : "_STARS");
        string resourceType = "STARS_DISTRIBUTION";
        string resource = replay ? "REPLAY" : "FIRST";
        int? level = MissionID();
        int? value = starsRecieved;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

	static public void ToutorialStepCompleted(string stepName)
	{
		// The step name is translated by TutorialSteps before logging, so the event name is
		// whatever that mapping returns for the step.
		string eventName = TutorialSteps.GetEventForPoint (stepName);
		string resourceType =  "TUTORIAL_STEP_COMPLETED";
		string resource = null;
		int? level = MissionID();
		int? value = null;
		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

		LogEvent(eventName, resourceType, resource, null, level, value, data);
	}


    /* LEVEL UPS */
    public static void LevelUpDistribution()
    {
        // Fixed increment for level 1: the level slot is 1 and the value is +1, with no resource
        // slots.
        string eventName = "LEVEL_UP_DISTRIBUTION";
        string resourceType = "LEVEL_UP_DISTRIBUTION";
        int? level = 1;
        int? value = 1;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, null, null, level, value, data);
    }

    public static void LevelUp()
    {
        // The player's current level, as text, becomes the event name, e.g. level 7 gives "7". The
        // level slot still carries the mission id.
        int lvl = Singleton.PlayerData.Level;
        string eventName = lvl.ToString();
        string resourceType = "LEVEL_UP";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    /// <summary>
    /// Sends -1 for the level passed in, the opposite sign to the +1 sent by LevelUpDistribution
    /// and LevelUpDistributionAchieved under the same event name.
    /// </summary>
    public static void LevelUpDistributionPrevious(int level)
    {
        string eventName = "LEVEL_UP_DISTRIBUTION";
        string resourceType = "LEVEL_UP_DISTRIBUTION";
        int? level1 = level;
        int? value = -1;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, null, null, level1, value, data);
    }

    /// <summary>
    /// Sends +1 for the player's current level, read at call time, rather than for a level passed
    /// in.
    /// </summary>
    public static void LevelUpDistributionAchieved()
    {
        string eventName = "LEVEL_UP_DISTRIBUTION";
        string resourceType = "LEVEL_UP_DISTRIBUTION";
        int? level = Singleton.PlayerData.Level;
        int? value = 1;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, null, null, level, value, data);
    }
    /* END GAMEPLAY EVENTS */

	public static void ConsumableUsed(string itemName)
	{
		// Records the consumable's name under the in-mission action category, with no value.
		string eventName = itemName;
		string resourceType =  "IN_MISSION_ACTION";
		string resource = null;
		int? level = MissionID();
		int? value = null;
		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

		LogEvent(eventName, resourceType, resource, null, level, value, data);
	}


	public static void GameRestarted() {
		string eventName = "RESTARTED";
		string resourceType =  "GAME";
		// The second slot tells whether the restart happened during gameplay or from the store.
		string resource = GetNameStateInGame();
		int? level = MissionID();
		int? value = null ;
		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void PushNotifications(string deviceToken)
    {
        // The device token is sent only inside the data dictionary under "id". The event name is
        // the fixed "ID".
        string eventName = "ID";
        string resourceType = "PUSH_TOKEN";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
            {"id",  deviceToken}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void ABTesting(string randomID)
    {
        // The variant id itself becomes the event name, after underscore replacement in LogEvent.
        // The data dictionary carries the caller's random id and, unlike every other method here,
        // no "abtesting variant" entry.
        string eventName = ABTestingVariant();
        string resourceType = "AB_TESTING";
        string resource = null;
        int? level = MissionID();
        int? value = null;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"ab_testing_RandomID", randomID}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    /* AXIS PLANS */
    public static void RecievedAxisPlans(int amountAP, string sourceType)
	{
		// The caller's source type becomes the event name, and the amount received is sent as a
		// positive value.
		string eventName = sourceType;
		string resourceType =  "AXIS_PLANS";
		string resource = "RECEIVED";
		int? level = MissionID();
		int? value = amountAP;
		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

		LogEvent(eventName, resourceType, resource, null, level, value, data);

	}

	/* SPY MISSION */
	public static void SpyMissionStarted()
	{

		// Marks the start of a spy mission with no value. SpyMissionCompleted below adds the
		// result and the hard-currency amount.
		string eventName = "STARTED";
		string resourceType =  "SPY_MISSION";
		string resource = null;
		int? level = MissionID();
		int? value = null;

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

    public static void SpyMissionCompleted(string result, int amountHC)
    {
        // The result string is the event name, "FINISHED" is the resource, and the hard-currency
        // amount is the value.
        string eventName = result;
        string resourceType = "SPY_MISSION";
        string resource = "FINISHED";
        int? level = MissionID();
        int? value = amountHC;
        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
    }

	public static void WeaponEquipped(string weaponSlot, string itemName)
	{
		// The weapon slot goes into the third string slot, and the second slot is always "STORE"
		// whatever the current game state.
		string eventName = itemName;
		string resourceType =  "WEAPON_EQUIPPED";
		string resource = "STORE";
		string subType = weaponSlot;
		int? level = MissionID();
		int? value = null;

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, subType, level, value, data);

    }

    public static void RecievedMysteryBoxReward(string itemName, string crateName, int amount)
    {
        // The crate name is placed in the third string slot and the reward amount in value.
        string eventName = itemName;
        string resourceType = "CRATE_RESULT";
        string resource = "STORE";
        string place = crateName;
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>() {
        {"mission_name", MissionName()},
        {"abtesting variant", ABTestingVariant()}
    };

        LogEvent(eventName, resourceType, resource, place, level, value, data);
    }

    /// <summary>
    /// Adds the highest unlocked endless wave to the data dictionary, which the HC and SC durable
    /// purchase events do not include.
    /// </summary>
    public static void APDurablePurchased(string itemName, string categoryName, int price)
    {
        string eventName = itemName;
        string resourceType = "AP_DURABLE_PURCHASED";
        string resource = "STORE";
        string place = categoryName;
        int? level = MissionID();
        int? value = price;

        Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()},
			{"max_endless_wave",LastEndlessWave()}
        };

        LogEvent(eventName, resourceType, resource, place, level, value, data);
    }

	public static void ItemUnlocked(string itemName)
	{
		// The loadout snapshot and the maximum endless wave are attached, but mission_name is not.
		string eventName = itemName;
		string resourceType =  "ITEM_UNLOCKED";
		string resource = "GAMEPLAY";
		int? level = MissionID();
		int? value = null;

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
			{"max_endless_wave",LastEndlessWave()},
			{"slot1", WeaponIDInSlot(0)},
			{"slot2", WeaponIDInSlot(1)},
			{"slot3", WeaponIDInSlot(2)},
			{"slot4", WeaponIDInSlot(3)},
			{"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, null, level, value, data);
		}

	public static void EventPrizeWon(string itemName, string typePrizeString, string eventNumber)
	{
		// The prize type goes into the third slot and the caller's event number into the data
		// dictionary. The value is left null.
		string eventName = itemName;
		string resourceType =  "PRIZE_WON";
		string resource = "EVENT";
		string subType = typePrizeString;
		int? level = MissionID();
		int? value = null;

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
			{"eventNumber", eventNumber},
			{"slot1", WeaponIDInSlot(0)},
			{"slot2", WeaponIDInSlot(1)},
			{"slot3", WeaponIDInSlot(2)},
			{"slot4", WeaponIDInSlot(3)},
			{"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, subType, level, value, data);
		}

	public static void EndlessWaveScore(string mapName, float score, bool eventTrue, string eventNumber)
	{
		string eventName = mapName;
		string resourceType =  "SCORE";
		string resource = "WAVE";
		string subType = eventTrue ? "EVENT" : "BASE_DEFENSE" ;
		// Score is divided by 20000 as a float and then truncated, so 45000.7 gives 2.25 and then
		// 2, while the level local is 45000. The call below passes them positionally as value
		// first, then level, so LogEvent receives 2 in its level parameter and 45000 in its val
		// parameter.
		int? value = (int)(score / 20000);
		int? level = (int)(score);

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
			{"eventNumber", eventNumber},
			{"slot1", WeaponIDInSlot(0)},
			{"slot2", WeaponIDInSlot(1)},
			{"slot3", WeaponIDInSlot(2)},
			{"slot4", WeaponIDInSlot(3)},
			{"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, subType, value, level, data);
		}

	/// <summary>
	/// Identical to EndlessWaveScore, including the argument order, except that the second slot is
	/// "CONSEQUTIVE" instead of "WAVE".
	/// </summary>
	public static void EndlessScore(string mapName, float score, bool eventTrue, string eventNumber)
	{
		string eventName = mapName;
		string resourceType =  "SCORE";
		string resource = "CONSEQUTIVE";
		string subType = eventTrue ? "EVENT" : "BASE_DEFENSE" ;
		int? value = (int)(score / 20000);
		int? level = (int)(score);

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"abtesting variant", ABTestingVariant()},
			{"eventNumber", eventNumber},
			{"slot1", WeaponIDInSlot(0)},
			{"slot2", WeaponIDInSlot(1)},
			{"slot3", WeaponIDInSlot(2)},
			{"slot4", WeaponIDInSlot(3)},
			{"slot5", WeaponIDInSlot(4)}
        };

        LogEvent(eventName, resourceType, resource, subType, value, level, data);
	}

	public static void APConsumablePurchased(string itemName, string categoryName, int price)
	{
		// Store consumables bought with Axis Plans use the same layout as APDurablePurchased, but
		// without the endless-wave entry.
		string eventName = itemName;
		string resourceType = "AP_CONSUMABLE_PURCHASED";
		string resource = "STORE";
		string place = categoryName;
		int? level = MissionID();
		int? value = price;

		Dictionary<string, string> data = new Dictionary<string, string>(){
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, resource, place, level, value, data);
	}

	public static void RecievedDailyBonusReward(string itemName, int amount)
    {
        // Only the reward name, the category and the amount are sent. Both resource slots are
        // null.
        string eventName = itemName;
        string resourceType = "DAILY_BONUS";
        int? level = MissionID();
        int? value = amount;
        Dictionary<string, string> data = new Dictionary<string, string>() {
            {"mission_name", MissionName()},
            {"abtesting variant", ABTestingVariant()}
        };

        LogEvent(eventName, resourceType, null, null, level, value, data);
}

	/// <summary>
	/// The mission id goes into the level slot and the node position is kept as text in the data
	/// dictionary. Compare the WithPointPosition variant, which encodes the position as the level
	/// instead.
	/// </summary>
	public static void SuccessPurchasedUpgradeNodeWithMissionID(string itemName, string pointType, int amount, string pointPosition)
	{
		string eventName = itemName;
		string resourceType = "UPGRADE_NODE";
		string resource = "SUCCESS";
		string place = pointType;
		int? level = MissionID();
		int? value = amount;

		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()},
			{"position", pointPosition},
			{"max_endless_wave",LastEndlessWave()}
        };

        LogEvent(eventName, resourceType, resource, place, level, value, data);

	}

	public static void SuccessPurchasedUpgradeNodeWithPointPosition(string itemName, string pointType, int amount, string pointPosition)
	{
		string eventName = itemName;
		string resourceType = "UPGRADE_NODE";
		string resource = "SUCCESS";
		string place = pointType;
		// The level slot carries the grid index from PositionID, e.g. "2,3" gives 6, and an
		// unrecognised position gives 0. The raw position string is not added to the data
		// dictionary here.
		int? level = PositionID(pointPosition);
		int? value = amount;

		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()},
			{"max_endless_wave",LastEndlessWave()}
		};

		LogEvent(eventName, resourceType, resource, place, level, value, data);

	}

	/// <summary>
	/// Failure counterpart of SuccessPurchasedUpgradeNodeWithMissionID, with the third slot fixed
	/// to "BREAKTHROUGH" instead of a caller-given type.
	/// </summary>
	public static void FailPurchasedUpgradeNodeWithMissionID(string itemName, int amount, string pointPosition)
	{
		string eventName = itemName;
		string resourceType = "UPGRADE_NODE";
		string resource = "FAIL";
		string place = "BREAKTHROUGH";
		int? level = MissionID();
		int? value = amount;

		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()},
			{"position", pointPosition},
			{"max_endless_wave",LastEndlessWave()}
		};

		LogEvent(eventName, resourceType, resource, place, level, value, data);

	}

	/// <summary>
	/// Failure counterpart that uses the position index as the level. Like its success twin, it
	/// drops the raw position string.
	/// </summary>
	public static void FailPurchasedUpgradeNodeWithPointPosition(string itemName, int amount, string pointPosition)
	{
		string eventName = itemName;
		string resourceType = "UPGRADE_NODE";
		string resource = "FAIL";
		string place = "BREAKTHROUGH";
		int? level = PositionID(pointPosition);
		int? value = amount;

		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()},
			{"max_endless_wave",LastEndlessWave()}

		};

		LogEvent(eventName, resourceType, resource, place, level, value, data);

	}

	public static void SendChallenge(string challengeName, int score, bool tofriend)
	{
		// Lab keys are shortened by GetChallengeName, e.g. FLCN_BOARD_LAB_GROUP_3 becomes GROUP_3.
		// Unknown names pass through unchanged. The third slot records whether the challenge was
		// sent to a friend or globally.
		challengeName = GetChallengeName (challengeName);
		string eventName = challengeName;
		string resourceType = "CHALLENGE";
		string resource = "SEND";
		string place = tofriend ? "FRIEND" : "GLOBAL" ;
		int? level = MissionID();
		int? value = score;
		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()}

		};

		LogEvent(eventName, resourceType, resource, place, level, value, data);

	}

	public static void Event60Minutes()
	{
		// Fixed marker event with no value and only the variant in its data.
		string itemName = "Event_60";
		string resourceType = "Event60";
		string resource = null;
		int? level = MissionID();
		int? value = null;
		Dictionary<string, string> data = new Dictionary<string, string>(){
			{"abtesting variant", ABTestingVariant()}
		};

		LogEvent(itemName, resourceType, resource, null, level, value, data);

	}

}
