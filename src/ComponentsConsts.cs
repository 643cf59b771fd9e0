/*
 * Holds fixed configuration values that other code reads by name: a base address, credential and
 * identifier strings grouped by name prefix, two page addresses, leaderboard identifiers, the
 * names of XML configuration files, and a list that gathers the event leaderboard identifiers in
 * number order. Nothing here computes anything. Most members are compile-time constants. Only the
 * file-name array and the event list are built at runtime, by static field initializers that run
 * before either field is first read; reading a const does not trigger them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The class has only const and static members, so callers use the class name and never need an
/// instance. Const values are copied into the calling code when it compiles, so every assembly that
/// reads one must be rebuilt to see a changed value.
/// </summary>
public class ComponentsConsts {
	/// <summary>
	/// Fixed base address; because it is a const, using a different address for another build means
	/// editing this literal and recompiling, not setting a value at runtime.
	/// </summary>
	public const string FLCN_BASE_UPDATE_URL = "http://updates.example/FLCN-live";
		
	/// <summary>
	/// Credential-style strings follow, grouped by the prefix of each name; they are plain strings
	/// and nothing in this class checks their format, so a wrong value only shows up where the
	/// consuming code uses it.
	/// </summary>
	public const string FLCN_FLURRY_ID = "YOUR_FLURRY_API_KEY";
	/// <summary>
	/// Unlike its neighbours, this value contains spaces and parentheses, so any code that
	/// compares, stores or encodes it must keep those characters intact.
	/// </summary>
	public const string FLCN_FLURRY_AD_SPACE_NAME = "Frontline Commando D-Day (iOS) Ad Space 1";
	public const string FLCN_TAPJOY_APP_ID = "YOUR_TAPJOY_APP_ID";
	public const string FLCN_TAPJOY_APP_SECRET = "YOUR_TAPJOY_APP_SECRET";
	public const string TUTORIAL_COMPLETE_TAPJOY_ACTION_ID = "";
	public const string FLCN_KONTAGENT_API_KEY = "YOUR_KONTAGENT_API_KEY";
	public const string FLCN_PLAYHAVEN_APP_TOKEN = "YOUR_PLAYHAVEN_APP_TOKEN";
	public const string FLCN_PLAYHAVEN_SECRET_CODE = "YOUR_PLAYHAVEN_SECRET";
	public const string MAT_ZENMETOR_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";
	public const string MAT_FLCN_APP_KEY = "YOUR_MAT_APP_KEY";
	
	public const string URBANAIRSHIP_KEY = "YOUR_URBANAIRSHIP_KEY";
	public const string URBANAIRSHIP_SECRET = "YOUR_URBANAIRSHIP_SECRET";
	public const string URBANAIRSHIP_MASTER = "YOUR_URBANAIRSHIP_MASTER_SECRET";
	
	/// <summary>
	/// Page addresses kept as whole literals with their query strings included, so changing one
	/// parameter means editing the full string.
	/// </summary>
	public const string RATE_ME_URL = "http://rate.example/gcs/iphone/iphone.jsp?t=flcn&src=flcn&p=android&page=review";
	public const string PRIVACY_TERMS_URL = "http://www.publisher.example/legal";	
	
	/// <summary>
	/// Leaderboard identifiers: code refers to the constant names, but the string values are what
	/// gets matched, and names and values do not always follow the same pattern, so trace a board
	/// by its value.
	/// </summary>
	public const string LEADERBOARD_STARS = "FLCN_BOARD_STARS";
	public const string LEADERBOARD_XP = "FLCN_BOARD_XP";
	public const string LEADERBOARD_LAB_DEFENCE = "FLCN_LAB_DEFENCE";
	public const string LEADERBOARD_LAB_CHALLENGES = "FLCN_BOARD_CHALLENGES";
	/// <summary>
	/// Eight numbered group boards, each its own constant; this class gathers no list of them,
	/// unlike the event boards below, so code that needs all eight must name each one.
	/// </summary>
	public const string LEADERBOARD_LAB_GROUP_1 = "FLCN_BOARD_LAB_GROUP_1";
	public const string LEADERBOARD_LAB_GROUP_2 = "FLCN_BOARD_LAB_GROUP_2";
	public const string LEADERBOARD_LAB_GROUP_3 = "FLCN_BOARD_LAB_GROUP_3";
	public const string LEADERBOARD_LAB_GROUP_4 = "FLCN_BOARD_LAB_GROUP_4";
	public const string LEADERBOARD_LAB_GROUP_5 = "FLCN_BOARD_LAB_GROUP_5";
	public const string LEADERBOARD_LAB_GROUP_6 = "FLCN_BOARD_LAB_GROUP_6";
	public const string LEADERBOARD_LAB_GROUP_7 = "FLCN_BOARD_LAB_GROUP_7";
	public const string LEADERBOARD_LAB_GROUP_8 = "FLCN_BOARD_LAB_GROUP_8";
	/// <summary>
	/// Fifty-two numbered event boards; each value carries a LAB_ segment that the constant name
	/// leaves out, e.g. LEADERBOARD_EVENT_7 holds FLCN_BOARD_LAB_EVENT_7. A new board added here
	/// also needs an entry in EventLeaderboardIDs, or code that walks that list will not see it.
	/// </summary>
	public const string LEADERBOARD_EVENT_1 = "FLCN_BOARD_LAB_EVENT_1";
	public const string LEADERBOARD_EVENT_2 = "FLCN_BOARD_LAB_EVENT_2";
	public const string LEADERBOARD_EVENT_3 = "FLCN_BOARD_LAB_EVENT_3";
	public const string LEADERBOARD_EVENT_4 = "FLCN_BOARD_LAB_EVENT_4";
	public const string LEADERBOARD_EVENT_5 = "FLCN_BOARD_LAB_EVENT_5";
	public const string LEADERBOARD_EVENT_6 = "FLCN_BOARD_LAB_EVENT_6";
	public const string LEADERBOARD_EVENT_7 = "FLCN_BOARD_LAB_EVENT_7";
	public const string LEADERBOARD_EVENT_8 = "FLCN_BOARD_LAB_EVENT_8";
	public const string LEADERBOARD_EVENT_9 = "FLCN_BOARD_LAB_EVENT_9";
	public const string LEADERBOARD_EVENT_10 = "FLCN_BOARD_LAB_EVENT_10";
	public const string LEADERBOARD_EVENT_11 = "FLCN_BOARD_LAB_EVENT_11";
	public const string LEADERBOARD_EVENT_12 = "FLCN_BOARD_LAB_EVENT_12";
	public const string LEADERBOARD_EVENT_13 = "FLCN_BOARD_LAB_EVENT_13";
	public const string LEADERBOARD_EVENT_14 = "FLCN_BOARD_LAB_EVENT_14";
	public const string LEADERBOARD_EVENT_15 = "FLCN_BOARD_LAB_EVENT_15";
	public const string LEADERBOARD_EVENT_16 = "FLCN_BOARD_LAB_EVENT_16";
	public const string LEADERBOARD_EVENT_17 = "FLCN_BOARD_LAB_EVENT_17";
	public const string LEADERBOARD_EVENT_18 = "FLCN_BOARD_LAB_EVENT_18";
	public const string LEADERBOARD_EVENT_19 = "FLCN_BOARD_LAB_EVENT_19";
	public const string LEADERBOARD_EVENT_20 = "FLCN_BOARD_LAB_EVENT_20";
	public const string LEADERBOARD_EVENT_21 = "FLCN_BOARD_LAB_EVENT_21";
	public const string LEADERBOARD_EVENT_22 = "FLCN_BOARD_LAB_EVENT_22";
	public const string LEADERBOARD_EVENT_23 = "FLCN_BOARD_LAB_EVENT_23";
	public const string LEADERBOARD_EVENT_24 = "FLCN_BOARD_LAB_EVENT_24";
	public const string LEADERBOARD_EVENT_25 = "FLCN_BOARD_LAB_EVENT_25";
	public const string LEADERBOARD_EVENT_26 = "FLCN_BOARD_LAB_EVENT_26";
	public const string LEADERBOARD_EVENT_27 = "FLCN_BOARD_LAB_EVENT_27";
	public const string LEADERBOARD_EVENT_28 = "FLCN_BOARD_LAB_EVENT_28";
	public const string LEADERBOARD_EVENT_29 = "FLCN_BOARD_LAB_EVENT_29";
	public const string LEADERBOARD_EVENT_30 = "FLCN_BOARD_LAB_EVENT_30";
	public const string LEADERBOARD_EVENT_31 = "FLCN_BOARD_LAB_EVENT_31";
	public const string LEADERBOARD_EVENT_32 = "FLCN_BOARD_LAB_EVENT_32";
	public const string LEADERBOARD_EVENT_33 = "FLCN_BOARD_LAB_EVENT_33";
	public const string LEADERBOARD_EVENT_34 = "FLCN_BOARD_LAB_EVENT_34";
	public const string LEADERBOARD_EVENT_35 = "FLCN_BOARD_LAB_EVENT_35";
	public const string LEADERBOARD_EVENT_36 = "FLCN_BOARD_LAB_EVENT_36";
	public const string LEADERBOARD_EVENT_37 = "FLCN_BOARD_LAB_EVENT_37";
	public const string LEADERBOARD_EVENT_38 = "FLCN_BOARD_LAB_EVENT_38";
	public const string LEADERBOARD_EVENT_39 = "FLCN_BOARD_LAB_EVENT_39";
	public const string LEADERBOARD_EVENT_40 = "FLCN_BOARD_LAB_EVENT_40";
	public const string LEADERBOARD_EVENT_41 = "FLCN_BOARD_LAB_EVENT_41";
	public const string LEADERBOARD_EVENT_42 = "FLCN_BOARD_LAB_EVENT_42";
	public const string LEADERBOARD_EVENT_43 = "FLCN_BOARD_LAB_EVENT_43";
	public const string LEADERBOARD_EVENT_44 = "FLCN_BOARD_LAB_EVENT_44";
	public const string LEADERBOARD_EVENT_45 = "FLCN_BOARD_LAB_EVENT_45";
	public const string LEADERBOARD_EVENT_46 = "FLCN_BOARD_LAB_EVENT_46";
	public const string LEADERBOARD_EVENT_47 = "FLCN_BOARD_LAB_EVENT_47";
	public const string LEADERBOARD_EVENT_48 = "FLCN_BOARD_LAB_EVENT_48";
	public const string LEADERBOARD_EVENT_49 = "FLCN_BOARD_LAB_EVENT_49";
	public const string LEADERBOARD_EVENT_50 = "FLCN_BOARD_LAB_EVENT_50";
	public const string LEADERBOARD_EVENT_51 = "FLCN_BOARD_LAB_EVENT_51";
	public const string LEADERBOARD_EVENT_52 = "FLCN_BOARD_LAB_EVENT_52";
	
	/// <summary>
	/// The last two credential groups follow the same rule as those above: compile-time strings
	/// read by name, with nothing in this class tying an identifier to its matching secret.
	/// </summary>
	public const string ADCOLONY_APPID = "YOUR_ADCOLONY_APP_ID";
	public const string ADCOLONY_SECRET = "YOUR_ADCOLONY_SECRET";	
	public const string ADCOLONY_ZONEID = "YOUR_ADCOLONY_ZONE_ID";
	
	public const string CHARTBOOST_APPID = "YOUR_CHARTBOOST_APP_ID";
	public const string CHARTBOOST_SIGNATURE = "YOUR_CHARTBOOST_SIGNATURE";

    /// <summary>
    /// Names of the XML files treated as custom configuration, 36 in all, given as bare file names
    /// with no folder, so the code that loads them decides where they live. The field is public,
    /// static and not readonly, so any code can replace the whole array or overwrite a single entry
    /// at runtime, and every later reader sees the change. An array cannot grow, so adding a file
    /// means editing this initializer or assigning a new array. Names start with both upper- and
    /// lower-case letters; on a case-sensitive file system a lookup must match this casing exactly.
    /// Each Override file sits directly after the file whose name it extends, e.g. Stores.xml then
    /// StoresOverride.xml.
    /// </summary>
    public static string[] CustomConfigsFileList = new string[] {
                                                                    "AIHumanShootingParameters.xml", 
                                                                    "AIHumanWeaponGroups.xml", 
                                                                    "Armor.xml",
                                                                    "campaigns_descr.xml", 
                                                                    "cutscene_animsequences_desc.xml",
                                                                    "cutscenes_descr.xml", 
                                                                    "DailyBonus.xml",
                                                                    "endless_common.xml", 
                                                                    "endless_enemy_sets.xml", 
                                                                    "endless_recommend_items.xml", 
                                                                    "Enemies.xml",
                                                                    "GameEventModifiers.xml", 
                                                                    "GameEvents.xml", 
                                                                    "Hivemind.xml", 
                                                                    "killed_messages.xml", 
                                                                    "landmine_descr.xml",
                                                                    "levels_descr.xml", 
                                                                    "LocalNotifications.xml",
                                                                    "Miscellaneous.xml",
                                                                    "mistery_box.xml",
                                                                    "mistery_boxOverride.xml", 
                                                                    "Player.xml", 
                                                                    "ScoreAlgorithms.xml", 
                                                                    "seasonal_armor.xml", 
                                                                    "seasonal_content.xml",
                                                                    "Sounds.xml", 
                                                                    "spyMissionsConfig.xml", 
                                                                    "stars_rewards.xml", 
                                                                    "Stores.xml",
                                                                    "StoresOverride.xml", 
                                                                    "SurvivalScoreDescr.xml",
                                                                    "tanks_descr.xml", 
                                                                    "Test_custom_config.xml", 
                                                                    "Upgrades.xml",
                                                                    "UpgradesOverride.xml", 
                                                                    "Weapons.xml"
                                                                };
	
	/// <summary>
	/// Here readonly fixes only the field's reference; Add, Remove or Clear still change the one
	/// shared list for every reader. Entries run in number order, so EventLeaderboardIDs[0] is
	/// LEADERBOARD_EVENT_1 and EventLeaderboardIDs[51] is LEADERBOARD_EVENT_52, giving a Count of
	/// 52; in general index i holds event i + 1. Code that turns an event number into an identifier
	/// through this list must subtract one, and an event number above 52 falls outside the list. A
	/// new event constant is left out until it is appended here, and inserting one mid-list would
	/// shift the index of every later event.
	/// </summary>
	public static readonly List<string> EventLeaderboardIDs = new List<string>() {
																			LEADERBOARD_EVENT_1,
																			LEADERBOARD_EVENT_2,
																			LEADERBOARD_EVENT_3,
																			LEADERBOARD_EVENT_4,
																			LEADERBOARD_EVENT_5,
																			LEADERBOARD_EVENT_6,
																			LEADERBOARD_EVENT_7,
																			LEADERBOARD_EVENT_8,
																			LEADERBOARD_EVENT_9,
																			LEADERBOARD_EVENT_10,
																			LEADERBOARD_EVENT_11,
																			LEADERBOARD_EVENT_12,
																			LEADERBOARD_EVENT_13,
																			LEADERBOARD_EVENT_14,
																			LEADERBOARD_EVENT_15,
																			LEADERBOARD_EVENT_16,
																			LEADERBOARD_EVENT_17,
																			LEADERBOARD_EVENT_18,
																			LEADERBOARD_EVENT_19,
																			LEADERBOARD_EVENT_20,
																			LEADERBOARD_EVENT_21,
																			LEADERBOARD_EVENT_22,
																			LEADERBOARD_EVENT_23,
							                                                LEADERBOARD_EVENT_24,
																			LEADERBOARD_EVENT_25,
																			LEADERBOARD_EVENT_26,
																			LEADERBOARD_EVENT_27,
																			LEADERBOARD_EVENT_28,
																			LEADERBOARD_EVENT_29,
																			LEADERBOARD_EVENT_30,
																			LEADERBOARD_EVENT_31,
																			LEADERBOARD_EVENT_32,
																			LEADERBOARD_EVENT_33,
																			LEADERBOARD_EVENT_34,
																			LEADERBOARD_EVENT_35,
																			LEADERBOARD_EVENT_36,
																			LEADERBOARD_EVENT_37,
																			LEADERBOARD_EVENT_38,
																			LEADERBOARD_EVENT_39,
																			LEADERBOARD_EVENT_40,
																			LEADERBOARD_EVENT_41,
																			LEADERBOARD_EVENT_42,
																			LEADERBOARD_EVENT_43,
																			LEADERBOARD_EVENT_44,
																			LEADERBOARD_EVENT_45,
																			LEADERBOARD_EVENT_46,
																			LEADERBOARD_EVENT_47,
																			LEADERBOARD_EVENT_48,
																			LEADERBOARD_EVENT_49,
																			LEADERBOARD_EVENT_50,
																			LEADERBOARD_EVENT_51,
																			LEADERBOARD_EVENT_52																
																		  };
}
