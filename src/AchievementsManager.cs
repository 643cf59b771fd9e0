/*
 * Tracks player combat and progression counters and turns them into achievement progress values
 * between 0 and 1. Those values go to two sinks: SocialHelper.ReportAchievementProgress and the
 * SessionMFacade.LogAction plugin call. Gameplay event methods bump per-level counters.
 * AcumulatePerLevelStatistics then folds those counters into lifetime totals and saves them,
 * SessionMStats folds the same values into a separate set of _s counters, and ResetMissionStats
 * clears them for the next level. A few counters skip the per-level stage and are written to
 * storage as soon as they change. Each progress value is a count divided by a tier threshold and
 * clamped, so 37 kills against a 100-kill tier gives 0.37.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain class with no base type, so instances are created with new and all counters live on the
/// instance. Two instances would keep separate in-memory counts while reading and writing the same
/// storage keys.
/// </summary>
public class AchievementsManager
{
    /// <summary>
    /// Saved lifetime totals are loaded first, so a new instance resumes stored progress. The
    /// per-level counters, the _s counters and loggedAchievements are not loaded and start empty or
    /// at 0.
    /// </summary>
    public AchievementsManager()
    {
        LoadSave();

        // These IDs may be logged through TriggerSessionM more than once. TriggerSessionM keeps
        // them out of loggedAchievements and, for most of them, zeroes a matching _s counter after
        // logging, so the next unlock needs a full threshold again.
        repeatable.Add(KILLING_SPREE_ACHIEVEMENT);
        repeatable.Add(LEGEND_ACHIEVEMENT);
        repeatable.Add(ROOKIE_ACHIEVEMENT);
        repeatable.Add(BULLS_EYE_ACHIEVEMENT);
        repeatable.Add(ONE_AT_A_TIME_ACHIEVEMENT);
        repeatable.Add(AUTO_ASSAULT_ACHIEVEMENT);
        repeatable.Add(DESTRUCTION_ACHIEVEMENT);
        repeatable.Add(WHAT_A_WASTE_OF_AMMO_ACHIEVEMENT);
        repeatable.Add(I_LOVE_EXPLOSIONS_ACHIEVEMENT);
        repeatable.Add(PRECISION_COUNTS_ACHIEVEMENT);
        repeatable.Add(KABOOM_ACHIEVEMENT);
        // Added as a literal with no matching field. TriggerSessionM has no reset branch for it,
        // and no method in this class reports it.
        repeatable.Add("FLCN_ACHIEVE_IAP");
    }

    /// <summary>
    /// Zeroes only the per-level counters; lifetime totals and _s counters keep their values.
    /// Running this before AcumulatePerLevelStatistics or SessionMStats throws away that level's
    /// counts. Skipping it between levels makes the next accumulation add the old level a second
    /// time.
    /// </summary>
    public void ResetMissionStats()
    {
        _enemiesKilledPerLevel = 0;
        _3killInARowPerLevel = 0;
        _5killInARowPerLevel = 0;
        _destroyedCoversPerLevel = 0;
        _headshotsPerLevel = 0;
        _killedEnemiesWithSingleShotRiflePerLevel = 0;
        _killedEnemiesWithAutomaticWeaponPerLevel = 0;
        _killedEnemiesWithGrenadesPerLevel = 0;
        _killedEnemiesWithBazookasPerLevel = 0;
        _killedEnemiesWithSniperRiflePerLevel = 0;
        _killedEnemiesWithQuadzookasPerLevel = 0;
        _killedSnipersWithSniperRiflePerLevel = 0;
        _blowupWeaponriesPerLevel = 0;
        _takeDownPlanesPerLevel = 0;
    }

     /// <summary>
     /// Achievement IDs. The string value, not the field name, is what reaches SocialHelper and
     /// SessionMFacade, and several names differ from their values: MATER_BLASTER_ACHIEVEMENT holds
     /// the MASTER_BLASTER ID and SUPERMACY holds the SUPREMACY ID. LEGENDARY_ACHIEVEMENT and
     /// LEGEND_ACHIEVEMENT are two separate IDs. These are mutable static fields. TriggerSessionM
     /// compares them with ==, which compares string contents.
     /// </summary>
     static string FIRST_BLOOD_ACHIEVEMENT                               = "FLCN_ACHIEVE_FIRST_BLOOD";
     static string ROOKIE_ACHIEVEMENT                                    = "FLCN_ACHIEVE_ACHIEVE_ROOKIE";
     static string COMMANDO_ACHIEVEMENT                                  = "FLCN_ACHIEVE_ACHIEVE_COMMANDO";
     static string GRIM_REAPER_ACHIEVEMENT                               = "FLCN_ACHIEVE_ACHIEVE_GRIM_REAPER";
     static string KILLING_SPREE_ACHIEVEMENT                             = "FLCN_ACHIEVE_KILLING_SPREE";
     static string LEGENDARY_ACHIEVEMENT                                 = "FLCN_ACHIEVE_LEGENDARY";
     static string I_SEE_YOU_ACHIEVEMENT                                 = "FLCN_ACHIEVE_I_SEE_YOU";
     static string NOWHERE_TO_HIDE_ACHIEVEMENT                           = "FLCN_ACHIEVE_NOWHERE_TO_HIDE";
     static string BAPTISM_BY_FIRE_ACHIEVEMENT                           = "FLCN_ACHIEVE_BAPTISM_BY_FIRE";
     static string MISSION_ACCOMPLIESHED_ACHIEVEMENT                     = "FLCN_ACHIEVE_MISSION_ACCOMPLISHED";
     static string SUCCESSFUL_OPERATION_ACHIEVEMENT                      = "FLCN_ACHIEVE_SUCCESSFUL_OPERATION";
     static string EXPERIENCED_SOLDIER_ACHIEVEMENT                       = "FLCN_ACHIEVE_EXPERIENCED_SOLDIER";
     static string SEASONED_VETERAN_ACHIEVEMENT                          = "FLCN_ACHIEVE_SEASONED_VETERAN";
     static string WAR_HERO_ACHIEVEMENT                                  = "FLCN_ACHIEVE_WAR_HERO";
     static string BULLS_EYE_ACHIEVEMENT                                 = "FLCN_ACHIEVE_ACHIEVE_BULLS_EYE";
     static string SKULL_SMASHER_ACHIEVEMENT                             = "FLCN_ACHIEVE_ACHIEVE_SKULL_SMASHER";
     static string HEAD_HUNTER_ACHIEVEMENT                               = "FLCN_ACHIEVE_HEAD_HUNTER";
     static string ONE_AT_A_TIME_ACHIEVEMENT                             = "FLCN_ACHIEVE_ONE_AT_A_TIME";
     static string SLOW_BUT_DEADLY_ACHIEVEMENT                           = "FLCN_ACHIEVE_SLOW_BUT_DEADLY";
     static string SINGLE_ACTION_PROFESSIONAL_ACHIEVEMENT                = "FLCN_ACHIEVE_SINGLE_ACTION_PROFESSIONAL";
     static string AUTO_ASSAULT_ACHIEVEMENT                              = "FLCN_ACHIEVE_AUTO_ASSAULT";
     static string ASSAULT_SPECIALIST_ACHIEVEMENT                        = "FLCN_ACHIEVE_ASSAULT_SPECIALIST";
     static string PRAY_AND_SPRAY_ACHIEVEMENT                            = "FLCN_ACHIEVE_PRAY_AND_SPRAY";
     static string DESTRUCTION_ACHIEVEMENT                               = "FLCN_ACHIEVE_DESTRUCTION";
     static string CARNAGE_ACHIEVEMENT                                   = "FLCN_ACHIEVE_CARNAGE";
     static string WHAT_A_WASTE_OF_AMMO_ACHIEVEMENT                      = "FLCN_ACHIEVE_WHAT_A_WASTE_OF_AMMO";
     static string I_LOVE_BIG_GUNS_ACHIEVEMENT                           = "FLCN_ACHIEVE_I_LOVE_BIG_GUNS";
     static string THIS_IS_MY_BOOMSTICK_ACHIEVEMENT                      = "FLCN_ACHIEVE_THIS_IS_MY_BOOMSTICK";
     static string I_LOVE_EXPLOSIONS_ACHIEVEMENT                         = "FLCN_ACHIEVE_I_LOVE_EXPLOSIONS";
     static string QUAD_THE_FUN_ACHIEVEMENT                              = "FLCN_ACHIEVE_QUAD_THE_FUN";
     static string DEMOLISHER_ACHIEVEMENT                                = "FLCN_ACHIEVE_DEMOLISHER";
     static string DEMOLITION_ACHIEVEMENT                                = "FLCN_ACHIEVE_DEMOLITON";
     static string PRECISION_COUNTS_ACHIEVEMENT                          = "FLCN_ACHIEVE_PRECISION_COUNTS";
     static string HATS_OFF_ACHIEVEMENT                                  = "FLCN_ACHIEVE_HATS_OFF";
     static string KING_OF_SNIPERS_ACHIEVEMENT                           = "FLCN_ACHIEVE_KING_OF_THE_SNIPERS";
     static string MY_GUN_IS_BIGGER_THAN_YOURS_ACHIEVEMENT               = "FLCN_ACHIEVE_MY_GUN_IS_BIGGER_THAN_YOURS";
     static string SNIPER_ASSASIN_ACHIEVEMENT                            = "FLCN_ACHIEVE_SNIPER_ASSASIN";
     static string KABOOM_ACHIEVEMENT                                    = "FLCN_ACHIEVE_KABOOM";
     static string MATER_BLASTER_ACHIEVEMENT                             = "FLCN_ACHIEVE_MASTER_BLASTER";
     static string NOT_ON_MY_WATCH_ACHIEVEMENT                           = "FLCN_ACHIEVE_NOT_ON_MY_WATCH";
     static string FLYING_DOWN_TO_THE_GROUND_ACHIEVEMENT                 = "FLCN_ACHIEVE_FLYING_DOWN_TO_THE_GROUND";
     static string ITS_RAINING_PLANES_ACHIEVEMENT                        = "FLCN_ACHIEVE_ITS_RAINING_PLANES";
     static string ACE_OF_THE_BASE_ACHIEVEMENT                           = "FLCN_ACHIEVE_ACE_OF_THE_BASE";
     static string LIBERATOR_ACHIEVEMENT                                 = "FLCN_ACHIEVE_LIBERATOR";
     static string BEACH_STORMER_ACHIEVEMENT                             = "FLCN_ACHIEVE_BEACH_STORMER";
     static string KING_OF_THE_BEACH_ACHIEVEMENT                         = "FLCN_ACHIEVE_KING_OF_THE_BEACH";
     static string ANNIHILATOR_ACHIEVEMENT                               = "FLCN_ACHIEVE_ANNIHILATOR";
     static string FRONTLINE_COMMANDO_ACHIEVEMENT                        = "FLCN_ACHIEVE_FRONTLINE_COMMANDO";
     static string BACK_FROM_THE_DEAD_ACHIEVEMENT                        = "FLCN_ACHIEVE_BACK_FROM_THE_DEAD";
     static string I_LOVE_NURSES_ACHIEVEMENT                             = "FLCN_ACHIEVE_I_LOVE_NURSES";
     static string LAZARUS_ACHIEVEMENT                                   = "FLCN_ACHIEVE_LAZARUS";
     static string BASIC_FIRST_AID_ACHIEVEMENT                           = "FLCN_ACHIEVE_BASIC_FIRST_AID";
     static string COMBAT_MEDIC_ACHIEVEMENT                              = "FLCN_ACHIEVE_COMBAT_MEDIC";
     static string DOCTOR_OF_WAR_ACHIEVEMENT                             = "FLCN_ACHIEVE_DOCTOR_OF_WAR";
     static string HIGH_FIVE_ACHIEVEMENT                                 = "FLCN_ACHIEVE_HIGH_FIVE";
     static string WEAPON_MONGER_ACHIEVEMENT                             = "FLCN_ACHIEVE_WEAPON_MONGER";
     static string DUTY_CALLS_ACHIEVEMENT                                = "FLCN_ACHIEVE_DUTY_CALLS";
     static string ABOVE_AND_BEYOND_ACHIEVEMENT                          = "FLCN_ACHIEVE_ABOVE_AND_BEYOND";
     static string PROBLEM_SOLVER_ACHIEVEMENT                            = "FLCN_ACHIEVE_PROBLEM_SOLVER";
     static string SILVER_STAR_ACHIEVEMENT                               = "FLCN_ACHIEVE_SILVER_STAR";
     static string MAN_OF_WAR_ACHIEVEMENT                                = "FLCN_ACHIEVE_MAN_OF_WAR";
     static string LEGEND_ACHIEVEMENT                                    = "FLCN_ACHIEVE_LEGEND";
     static string THROW_DOWN_THE_GAUNTLET                               = "FLCN_ACHIEVE_THROW_DOWN_THE_GAUNTLET";
     static string UPPER_HAND                                            = "FLCN_ACHIEVE_UPPER_HAND";
     static string SUPERIORITY                                           = "FLCN_ACHIEVE_SUPERIORITY";
     static string SUPERMACY                                             = "FLCN_ACHIEVE_SUPREMACY";
     static string MASTERY                                               = "FLCN_ACHIEVE_MASTERY";
     static string JUST_GETTING_STARTED                                  = "FLCN_ACHIEVE_JUST_GETTING_STARTED";
     static string PERSISTENCE                                           = "FLCN_ACHIEVE_PERSISTENCE";
     static string UNRELENTING                                           = "FLCN_ACHIEVE_UNRELENTING";
     static string OMNIPOTENT                                            = "FLCN_ACHIEVE_OMNIPOTENT";
     static string BUREAU_FAN                                            = "FLCN_ACHIEVE_BUREAU_FAN";
     static string RESILIENT                                             = "FLCN_ACHIEVE_RESILIENT";
     static string BULLET_PROOF                                          = "FLCN_ACHIEVE_BULLETPROOF";
     static string GETTING_STARTED                                       = "FLCN_ACHIEVE_GETTING_STARTED";
     static string END_OF_THE_LINE                                       = "FLCN_ACHIEVE_END_OF_THE_LINE";
     static string EUREKA                                                = "FLCN_ACHIEVE_EUREKA";
     static string ON_THE_ROCKS                                          = "FLCN_ACHIEVE_ON_THE_ROCKS";
     static string DISMANTLED                                            = "FLCN_ACHIEVE_DISMANTLED";
     static string SHOCKWAVE                                             = "FLCN_ACHIEVE_SHOCKWAVE";
     static string DOMINATION                                            = "FLCN_ACHIEVE_DOMINATION";
     static string MADNESS                                               = "FLCN_ACHIEVE_MADNESS";
     static string CONTAGION                                             = "FLCN_ACHIEVE_CONTAGION";
     static string ROASTED                                               = "FLCN_ACHIEVE_ROASTED";


    /// <summary>
    /// Per-level counters. C# field defaults start them at 0, event methods increment them during a
    /// level, and they feed both AcumulatePerLevelStatistics and SessionMStats before
    /// ResetMissionStats clears them.
    /// </summary>
    int _enemiesKilledPerLevel;
    int _3killInARowPerLevel;
    int _5killInARowPerLevel;
    int _destroyedCoversPerLevel;
    int _headshotsPerLevel;
    int _killedEnemiesWithSingleShotRiflePerLevel;
    int _killedEnemiesWithAutomaticWeaponPerLevel;
    int _killedEnemiesWithGrenadesPerLevel;
    int _killedEnemiesWithBazookasPerLevel;
    int _killedEnemiesWithSniperRiflePerLevel;
    int _killedEnemiesWithQuadzookasPerLevel;
    int _killedSnipersWithSniperRiflePerLevel;
    int _blowupWeaponriesPerLevel;
    int _takeDownPlanesPerLevel;

    /// <summary>
    /// Lifetime totals restored by LoadSave. AquireNoCheckingConnection and
    /// TriggerAchievementsUnlocked use them as numerators. Collected weapons and stars are written
    /// to storage by their own methods as they change, as well as by Save.
    /// </summary>
    int _collectedWeapons       = 0;
    int _gainedStarts           = 0;
    int _surviveMissions        = 0;
    int _killedEnemies          = 0;
    int _3killsInARow           = 0;
    int _5killsInARow           = 0;
    int _destroyedCovers        = 0;
    int _headshots              = 0;
    /// <summary>
    /// The weapon-kill totals have no event method of their own. They only grow through
    /// AcumulatePerLevelStatistics, so kills from a level that is never accumulated never reach
    /// them.
    /// </summary>
    int _killedEnemiesWithSingleShotRifle = 0;
    int _killedEnemiesWithAutomaticWeapons = 0;
    int _killedEnemiesWithGrenades = 0;
    int _killedEnemiesWithBazookas = 0;
    int _killedEnemiesWithSniperRifle = 0;
    int _killedEnemiesWithQuadzookas = 0;
    int    _killedSnipersWithSniperRifle = 0;
    /// <summary>
    /// _revivesUsed and _medkitsUsed are persisted only by ReviveUsed and MedkitUsed, because Save
    /// leaves them out. _campaignsCompleted is loaded and saved, but no method in this class
    /// changes it.
    /// </summary>
    int    _blowupWeaponries;
    int    _takeDownPlanes;
    int    _revivesUsed;
    int    _medkitsUsed;
    int    _campaignsCompleted;

    /// <summary>
    /// Each of these three is written to storage immediately by the method that changes it, and
    /// again by Save.
    /// </summary>
    int    _winChallengeCount;
    int    _passedWavesLabDefence;
    int    _collectedBureauWeapons;

    /// <summary>
    /// Effect counters that no per-level counter feeds. Their event methods increment the lifetime
    /// value directly, and the value reaches storage only when Save next runs.
    /// </summary>
    int    _freezedEnemies;
    int    _destroyedTanksWithAntitank;
    int    _electrocutedEnemies;
    int    _obliteratedWithRailgunEnemies;
    int    _confusedEnemies;
    int    _poisonedEnemies;
    int    _torchedEnemies;

    //Session M
    // will use the same stats as achieves when no name collision.
    bool _precacheAchievements = false;
    /// <summary>
    /// Parallel counters filled by SessionMStats. TriggerAchievementsUnlocked reads them only for
    /// the lowest tier of each repeatable series, and TriggerSessionM zeroes them after logging.
    /// LoadSave and Save do not cover them, so they restart at 0 with each new instance.
    /// </summary>
    int _s5killsInARow,_s3killsInARow;
    int    _skilledEnemies;
    int    _sheadshots;
    int _skilledEnemiesWithSingleShotRifle = 0;
    int _skilledEnemiesWithAutomaticWeapons = 0;
    int _skilledEnemiesWithGrenades = 0;
    int _skilledEnemiesWithBazookas = 0;
    int _skilledEnemiesWithQuadzookas = 0;
    int    _skilledEnemiesWithSniperRifle;
    int    _sblowupWeaponries;
    /// <summary>
    /// Filled by the constructor. TriggerSessionM checks it with List.Contains, which scans
    /// linearly and compares strings by value.
    /// </summary>
    public List<string> repeatable = new List<string>();
    /// <summary>
    /// IDs from outside repeatable that TriggerSessionM has already logged; membership blocks any
    /// further log of that ID. Save and LoadSave do not include it, so a new instance can log the
    /// same IDs again.
    /// </summary>
    public List<string> loggedAchievements = new List<string>();
    /// <summary>
    /// Sends every lifetime tier to SocialHelper in one pass, so each call resends values even when
    /// no count has changed. Each ratio casts the counter to float before dividing; without the
    /// cast, 37 kills / 100 would be integer 0 instead of 0.37. Clamp caps the value at 1, so 2000
    /// kills sends 1 for all four kill tiers. Per-level kills appear here only after
    /// AcumulatePerLevelStatistics. Mission tiers read Singleton.LevelProgression.PassedLevelsCount
    /// instead of a field.
    /// </summary>
    void AquireNoCheckingConnection()
    {
        //first kill
        ReportProgress(FIRST_BLOOD_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 1, 0.0f, 1.0f));
        //atleast 100 kills
        ReportProgress(ROOKIE_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 100, 0.0f, 1.0f));
        //atleast 500 kills
        ReportProgress(COMMANDO_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 500, 0.0f, 1.0f));
        //atleast 1500
        ReportProgress(GRIM_REAPER_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 1500, 0.0f, 1.0f));
        //3 kills in a row
        ReportProgress(KILLING_SPREE_ACHIEVEMENT, Mathf.Clamp((float)_3killsInARow / 1, 0.0f, 1.0f));
        //5 kills in a row
        ReportProgress(LEGENDARY_ACHIEVEMENT, Mathf.Clamp((float)_5killsInARow / 1, 0.0f, 1.0f));
        //destroyed 50 covers
        ReportProgress(I_SEE_YOU_ACHIEVEMENT, Mathf.Clamp((float)_destroyedCovers / 50, 0.0f, 1.0f));
        //destroyed 250 covers
        ReportProgress(NOWHERE_TO_HIDE_ACHIEVEMENT, Mathf.Clamp((float)_destroyedCovers / 250, 0.0f, 1.0f));
        //play 1 mission
        ReportProgress(BAPTISM_BY_FIRE_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 1, 0.0f, 1.0f));
        //play 25 missions
        ReportProgress(MISSION_ACCOMPLIESHED_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 25, 0.0f, 1.0f));
        //play 50 missions
        ReportProgress(SUCCESSFUL_OPERATION_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 50, 0.0f, 1.0f));
        //play 75 missions
        ReportProgress(EXPERIENCED_SOLDIER_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 75, 0.0f, 1.0f));
        //play 100 missions
        ReportProgress(SEASONED_VETERAN_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 100, 0.0f, 1.0f));
        //play 151 missions
        ReportProgress(WAR_HERO_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 151, 0.0f, 1.0f));

        //50 hs
        ReportProgress(BULLS_EYE_ACHIEVEMENT, Mathf.Clamp((float)_headshots / 50, 0.0f, 1.0f));
        //250 hs
        ReportProgress(SKULL_SMASHER_ACHIEVEMENT, Mathf.Clamp((float)_headshots / 250, 0.0f, 1.0f));
        //500 hs
        ReportProgress(HEAD_HUNTER_ACHIEVEMENT, Mathf.Clamp((float)_headshots / 500, 0.0f, 1.0f));
        //25 kills with single shot rifle
        ReportProgress(ONE_AT_A_TIME_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSingleShotRifle / 25, 0.0f, 1.0f));
        //100 kills with single shot rifle
        ReportProgress(SLOW_BUT_DEADLY_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSingleShotRifle / 100, 0.0f, 1.0f));
        //250 kills with single shot rifle
        ReportProgress(SINGLE_ACTION_PROFESSIONAL_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSingleShotRifle / 250, 0.0f, 1.0f));
        //50 kills with automatic weapons
        ReportProgress(AUTO_ASSAULT_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithAutomaticWeapons / 50, 0.0f, 1.0f));
        //200 kills with automatic weapons
        ReportProgress(ASSAULT_SPECIALIST_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithAutomaticWeapons / 200, 0.0f, 1.0f));
        //500 kills with automatic weapons
        ReportProgress(PRAY_AND_SPRAY_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithAutomaticWeapons / 500, 0.0f, 1.0f));
        //25 kills with grenade
        ReportProgress(DESTRUCTION_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithGrenades / 25, 0.0f, 1.0f));
        //75 kills with grenade
        ReportProgress(DEMOLITION_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithGrenades / 75, 0.0f, 1.0f));
        //150 kills with grenade
        ReportProgress(CARNAGE_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithGrenades / 150, 0.0f, 1.0f));
        //25 kills with bazookas
        ReportProgress(WHAT_A_WASTE_OF_AMMO_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithBazookas / 25, 0.0f, 1.0f));
        //50 kills with bazookas
        ReportProgress(I_LOVE_BIG_GUNS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithBazookas / 50, 0.0f, 1.0f));
        //75 kills with bazookas
        ReportProgress(THIS_IS_MY_BOOMSTICK_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithBazookas / 75, 0.0f, 1.0f));
        //25 kills with quadzooka
        ReportProgress(I_LOVE_EXPLOSIONS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithQuadzookas / 25, 0.0f, 1.0f));
        //50 kills with quadzooka
        ReportProgress(QUAD_THE_FUN_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithQuadzookas / 50, 0.0f, 1.0f));
        //75 kills with quadzooka
        ReportProgress(DEMOLISHER_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithQuadzookas / 75, 0.0f, 1.0f));
        //25 kills with sniper
        ReportProgress(PRECISION_COUNTS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSniperRifle / 25, 0.0f, 1.0f));
        //75 kills with sniper
        ReportProgress(HATS_OFF_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSniperRifle / 75, 0.0f, 1.0f));
        //150 kills with sniper
        ReportProgress(KING_OF_SNIPERS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSniperRifle / 150, 0.0f, 1.0f));
        //10 kills of snipers using a sniper rifle
        ReportProgress(MY_GUN_IS_BIGGER_THAN_YOURS_ACHIEVEMENT, Mathf.Clamp((float)_killedSnipersWithSniperRifle / 10, 0.0f, 1.0f));
        //25 kills of snipers using a sniper rifle
        ReportProgress(SNIPER_ASSASIN_ACHIEVEMENT, Mathf.Clamp((float)_killedSnipersWithSniperRifle / 25, 0.0f, 1.0f));
        //destroy 5 weaponries
        ReportProgress(KABOOM_ACHIEVEMENT, Mathf.Clamp((float)_blowupWeaponries / 5, 0.0f, 1.0f));
        //destory 25 weaponries
        ReportProgress(MATER_BLASTER_ACHIEVEMENT, Mathf.Clamp((float)_blowupWeaponries / 25, 0.0f, 1.0f));
        //25 planes kills
        ReportProgress(NOT_ON_MY_WATCH_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 25, 0.0f, 1.0f));
        //75 planes kills
        ReportProgress(FLYING_DOWN_TO_THE_GROUND_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 75, 0.0f, 1.0f));
        //150 planes kills
        ReportProgress(ITS_RAINING_PLANES_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 150, 0.0f, 1.0f));
        //500 planes kills
        ReportProgress(ACE_OF_THE_BASE_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 500, 0.0f, 1.0f));
        //back from dead
        ReportProgress(BACK_FROM_THE_DEAD_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 1, 0.0f, 1.0f));
        //10 revives
        ReportProgress(I_LOVE_NURSES_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 10, 0.0f, 1.0f));
        //25 revives
        ReportProgress(LAZARUS_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 25, 0.0f, 1.0f));
        //3 medkits
        ReportProgress(BASIC_FIRST_AID_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 3, 0.0f, 1.0f));
        //25 medkits
        ReportProgress(COMBAT_MEDIC_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 25, 0.0f, 1.0f));
        //100 medkits
        ReportProgress(DOCTOR_OF_WAR_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 100, 0.0f, 1.0f));
        //collect 5 weapons
        ReportProgress(HIGH_FIVE_ACHIEVEMENT, Mathf.Clamp((float)_collectedWeapons / 5, 0.0f, 1.0f));
        //collect 12 weapons
        ReportProgress(WEAPON_MONGER_ACHIEVEMENT, Mathf.Clamp((float)_collectedWeapons / 12, 0.0f, 1.0f));
        //collect 5 bureau weapons
        ReportProgress(BUREAU_FAN, Mathf.Clamp((float)_collectedBureauWeapons / 5, 0.0f, 1.0f));
        //75 stars
        ReportProgress(DUTY_CALLS_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 75, 0.0f, 1.0f));
        //150 stars
        ReportProgress(ABOVE_AND_BEYOND_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 150, 0.0f, 1.0f));
        //225 stars
        ReportProgress(PROBLEM_SOLVER_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 225, 0.0f, 1.0f));
        //300 stars
        ReportProgress(SILVER_STAR_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 300, 0.0f, 1.0f));
        //375 stars
        ReportProgress(MAN_OF_WAR_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 375, 0.0f, 1.0f));
        //453 stars
        ReportProgress(LEGEND_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 453, 0.0f, 1.0f));
        //win lab defence one wave
        ReportProgress(JUST_GETTING_STARTED, Mathf.Clamp01((float)_passedWavesLabDefence / 1));
        //win lab defence 100 waves
        ReportProgress(PERSISTENCE, Mathf.Clamp01((float)_passedWavesLabDefence / 100));
        //win lab defence 1000 waves
        ReportProgress(UNRELENTING, Mathf.Clamp01((float)_passedWavesLabDefence / 1000));
        //win lab defence 5000 waves
        ReportProgress(OMNIPOTENT, Mathf.Clamp01((float)_passedWavesLabDefence / 5000));
        //kill 50 tanks with anti tank
        ReportProgress(DISMANTLED, Mathf.Clamp01((float)_destroyedTanksWithAntitank / 50));
        //freez 50 enemies with ice grenade
        ReportProgress(ON_THE_ROCKS, Mathf.Clamp01((float)_freezedEnemies / 50));
        //kill 50 enemies with taser grenade
        ReportProgress(SHOCKWAVE, Mathf.Clamp01((float)_electrocutedEnemies / 50));
        //confuse 50 enemies
        ReportProgress(MADNESS, Mathf.Clamp01((float)_confusedEnemies / 50));
        //poison 50 enemies
        ReportProgress(CONTAGION, Mathf.Clamp01((float)_poisonedEnemies / 50));
        //torch 50 enemies
        ReportProgress(ROASTED, Mathf.Clamp01((float)_torchedEnemies / 50));
        //kill 50 enemies with railgun
        ReportProgress(DOMINATION, Mathf.Clamp01((float)_obliteratedWithRailgunEnemies / 50));

    }

    /// <summary>
    /// AquireNoCheckingConnection runs inside the callback handed to
    /// SocialHelper.LoginAchievements, not directly in this method's body, so the reports happen
    /// whenever SocialHelper invokes that callback.
    /// </summary>
    public void Aquire()
    {
        SocialHelper.LoginAchievements(delegate
        {
            AquireNoCheckingConnection();
        });
    }


    /// <summary>
    /// Adds each per-level counter into its lifetime total. The method is not idempotent: two calls
    /// without ResetMissionStats between them add the same level twice, so 12 level kills would
    /// raise a total of 100 to 124. Effect counters such as _freezedEnemies are not touched here.
    /// </summary>
    public void AcumulatePerLevelStatistics()
    {
        _killedEnemies          += _enemiesKilledPerLevel;
        _3killsInARow           += _3killInARowPerLevel;
        _5killsInARow           += _5killInARowPerLevel;
        _destroyedCovers        += _destroyedCoversPerLevel;
        _headshots              += _headshotsPerLevel;
        _killedEnemiesWithSingleShotRifle   += _killedEnemiesWithSingleShotRiflePerLevel;
        _killedEnemiesWithAutomaticWeapons  += _killedEnemiesWithAutomaticWeaponPerLevel;
        _killedEnemiesWithGrenades          += _killedEnemiesWithGrenadesPerLevel;
        _killedEnemiesWithBazookas          += _killedEnemiesWithBazookasPerLevel;
        _killedEnemiesWithSniperRifle       += _killedEnemiesWithSniperRiflePerLevel;
        _blowupWeaponries                   += _blowupWeaponriesPerLevel;
        _takeDownPlanes                     += _takeDownPlanesPerLevel;
        _killedSnipersWithSniperRifle       += _killedSnipersWithSniperRiflePerLevel;
        _killedEnemiesWithQuadzookas       += _killedEnemiesWithQuadzookasPerLevel;
        // Save runs after every addition, so the stored totals include this level. It also writes
        // effect counters changed since the last save.
        Save();
    }

    /// <summary>
    /// Adds the same per-level values into the _s counters, independent of
    /// AcumulatePerLevelStatistics. Both need the per-level values intact, so both must run before
    /// ResetMissionStats. Destroyed covers, planes and snipers killed with a sniper rifle have no
    /// _s counter.
    /// </summary>
    public void SessionMStats() {
        #region SESSIONM ACHIEVEMENTS
        _s3killsInARow += _3killInARowPerLevel;
        _s5killsInARow += _5killInARowPerLevel;
        _skilledEnemies += _enemiesKilledPerLevel;
        _sheadshots += _headshotsPerLevel;
        _skilledEnemiesWithSingleShotRifle += _killedEnemiesWithSingleShotRiflePerLevel;
        _skilledEnemiesWithAutomaticWeapons += _killedEnemiesWithAutomaticWeaponPerLevel;
        _skilledEnemiesWithGrenades += _killedEnemiesWithGrenadesPerLevel;
        _skilledEnemiesWithBazookas += _killedEnemiesWithBazookasPerLevel;
        _skilledEnemiesWithQuadzookas += _killedEnemiesWithQuadzookasPerLevel;
        _skilledEnemiesWithSniperRifle += _killedEnemiesWithSniperRiflePerLevel;
        _sblowupWeaponries += _blowupWeaponriesPerLevel;
        #endregion

    }

    /// <summary>
    /// Writes every lifetime total through StorageManagerCached.WriteCached except revives and
    /// medkits, which their own methods write. The keys must match LoadSave exactly, including
    /// spellings such as "Achievements.automaticWeponKills" and "Achievements.gainedStars".
    /// Renaming a key on one side alone makes existing saves load 0 for that count.
    /// </summary>
    public void Save()
    {
        StorageManagerCached.WriteCached("Achievements.collectedWeapons",           _collectedWeapons);
        StorageManagerCached.WriteCached("Achievements.gainedStars",                _gainedStarts);
        StorageManagerCached.WriteCached("Achievements.killedEnemies",              _killedEnemies);
        StorageManagerCached.WriteCached("Achievements.destroyedCovers",            _destroyedCovers);
        StorageManagerCached.WriteCached("Achievements.headshots",                  _headshots);
        StorageManagerCached.WriteCached("Achievements.singleShotRifleKills",       _killedEnemiesWithSingleShotRifle);
        StorageManagerCached.WriteCached("Achievements.automaticWeponKills",        _killedEnemiesWithAutomaticWeapons);
        StorageManagerCached.WriteCached("Achievements.grenadeKills",               _killedEnemiesWithGrenades);
        StorageManagerCached.WriteCached("Achievements.bazookaKills",               _killedEnemiesWithBazookas);
        StorageManagerCached.WriteCached("Achievements.sniperRifleKills",           _killedEnemiesWithSniperRifle);
        StorageManagerCached.WriteCached("Achievements.quadzookaKills",             _killedEnemiesWithQuadzookas);
        StorageManagerCached.WriteCached("Achievements.killedSnipersWithSniperRifle", _killedSnipersWithSniperRifle);
        StorageManagerCached.WriteCached("Achievements.blowupWeaponries",           _blowupWeaponries);
        StorageManagerCached.WriteCached("Achievements.takedownPlanes",             _takeDownPlanes);
        StorageManagerCached.WriteCached("Achievements.campaignsCompleted",         _campaignsCompleted);
        StorageManagerCached.WriteCached("Achievements.winChallengeCount",          _winChallengeCount);
        StorageManagerCached.WriteCached("Achievements.passedWavesLabDefence",      _passedWavesLabDefence);
        StorageManagerCached.WriteCached("Achievements.collectedBureauWeapons",     _collectedBureauWeapons);
        StorageManagerCached.WriteCached("Achievements.freezedEnemies",             _freezedEnemies);
        StorageManagerCached.WriteCached("Achievements.destroyedTanksWithAntitank", _destroyedTanksWithAntitank);
        StorageManagerCached.WriteCached("Achievements.electrocutedEnemies",        _electrocutedEnemies);
        StorageManagerCached.WriteCached("Achievements.obliteratedWithRailgunEnemies", _obliteratedWithRailgunEnemies);
        StorageManagerCached.WriteCached("Achievements.confusedEnemies",            _confusedEnemies);
        StorageManagerCached.WriteCached("Achievements.poisonedEnemies",            _poisonedEnemies);
        StorageManagerCached.WriteCached("Achievements.torchedEnemies",             _torchedEnemies);
    }

    /// <summary>
    /// Reads each key through StorageHelper.ReadInt with 0 as the default, so a missing key starts
    /// that total at 0. It overwrites the in-memory totals, so effect counters changed since the
    /// last Save are replaced by their stored values. Per-level counters and _s counters are left
    /// unchanged.
    /// </summary>
    public void LoadSave()
    {
        _collectedWeapons           = StorageHelper.ReadInt("Achievements.collectedWeapons",          0);
        _gainedStarts               = StorageHelper.ReadInt("Achievements.gainedStars",               0);
        _killedEnemies              = StorageHelper.ReadInt("Achievements.killedEnemies",             0);
        _destroyedCovers            = StorageHelper.ReadInt("Achievements.destroyedCovers",           0);
        _headshots                  = StorageHelper.ReadInt("Achievements.headshots",                 0);
        _killedEnemiesWithSingleShotRifle  = StorageHelper.ReadInt("Achievements.singleShotRifleKills",      0);
        _killedEnemiesWithAutomaticWeapons = StorageHelper.ReadInt("Achievements.automaticWeponKills",       0);
        _killedEnemiesWithGrenades         = StorageHelper.ReadInt("Achievements.grenadeKills",              0);
        _killedEnemiesWithBazookas         = StorageHelper.ReadInt("Achievements.bazookaKills",              0);
        _killedEnemiesWithSniperRifle      = StorageHelper.ReadInt("Achievements.sniperRifleKills",          0);
        _killedEnemiesWithQuadzookas      = StorageHelper.ReadInt("Achievements.quadzookaKills",            0);
        _killedSnipersWithSniperRifle      = StorageHelper.ReadInt("Achievements.killedSnipersWithSniperRifle", 0);
        _blowupWeaponries           = StorageHelper.ReadInt("Achievements.blowupWeaponries",          0);
        _takeDownPlanes             = StorageHelper.ReadInt("Achievements.takedownPlanes",            0);
        // Save does not write this key or the medkit key; only ReviveUsed and MedkitUsed do.
        _revivesUsed                = StorageHelper.ReadInt("Achievements.revivesUsed",               0);

        _medkitsUsed                = StorageHelper.ReadInt("Achievements.medkitsUsed",               0);
        _campaignsCompleted         = StorageHelper.ReadInt("Achievements.campaignsCompleted",        0);
        _winChallengeCount          = StorageHelper.ReadInt("Achievements.winChallengeCount",         0);

        _passedWavesLabDefence      = StorageHelper.ReadInt("Achievements.passedWavesLabDefence",     0);
        _collectedBureauWeapons     = StorageHelper.ReadInt("Achievements.collectedBureauWeapons",    0);


        _freezedEnemies             = StorageHelper.ReadInt("Achievements.freezedEnemies",    0);
        _destroyedTanksWithAntitank = StorageHelper.ReadInt("Achievements.destroyedTanksWithAntitank", 0);
        _electrocutedEnemies        = StorageHelper.ReadInt("Achievements.electrocutedEnemies",    0);
        _obliteratedWithRailgunEnemies = StorageHelper.ReadInt("Achievements.obliteratedWithRailgunEnemies", 0);
        _confusedEnemies            = StorageHelper.ReadInt("Achievements.confusedEnemies",    0);
        _poisonedEnemies            = StorageHelper.ReadInt("Achievements.poisonedEnemies",    0);
        _torchedEnemies             = StorageHelper.ReadInt("Achievements.torchedEnemies",    0);
    }

    /// <summary>
    /// Every call adds one to the general per-level kill count, then at most one weapon counter by
    /// type. Types outside the five checked branches add to the general count only. For example, a
    /// RIFLE kill with playerIsSniper true raises _enemiesKilledPerLevel and
    /// _killedEnemiesWithSniperRiflePerLevel by one each.
    /// </summary>
    public void EnemyKilled(WeaponType playerWeaponType, bool playerIsSniper)
    {
        _enemiesKilledPerLevel += 1;
        if (playerWeaponType == WeaponType.MACHINE_GUN)
        {
            _killedEnemiesWithAutomaticWeaponPerLevel++;
        }
        else if (playerWeaponType == WeaponType.QUADZOOKA)
        {
            _killedEnemiesWithQuadzookasPerLevel++;
        }
        else if (playerWeaponType == WeaponType.ROCKET_LAUNCHER)
        {
            _killedEnemiesWithBazookasPerLevel++;
        }
        else if (playerWeaponType == WeaponType.GRENADE)
        {
            _killedEnemiesWithGrenadesPerLevel++;
        }
        else if (playerWeaponType == WeaponType.RIFLE)
        {
            // RIFLE kills are split by the flag: true counts toward the sniper tiers, false toward
            // the single-shot rifle tiers, and never both.
            if (playerIsSniper)
            {
                _killedEnemiesWithSniperRiflePerLevel++;
            }
            else
            {
                _killedEnemiesWithSingleShotRiflePerLevel++;
            }
        }
    }
    

    /// <summary>
    /// Reports full progress for THROW_DOWN_THE_GAUNTLET on every call, inside the login callback.
    /// No counter is kept, so each call sends 1 again.
    /// </summary>
    public void SendChallenge()
    {
        SocialHelper.LoginAchievements(delegate
        {
            ReportProgress(THROW_DOWN_THE_GAUNTLET, 1);
        });
    }
    /// <summary>
    /// The count is stored before any report is queued, so it persists even if no callback ever
    /// runs. UPPER_HAND gets 1 on every win and the other tiers get fractions. After 250 wins,
    /// SUPERIORITY gets 1 (2.5 clamped), SUPERMACY 0.25 and MASTERY 0.05. Each report goes through
    /// its own LoginAchievements call.
    /// </summary>
    public void WinChallenge()
    {
        _winChallengeCount++;

        StorageManagerCached.WriteCached("Achievements.winChallengeCount", _winChallengeCount);

        ReportProgressLoginRequire(UPPER_HAND, 1);
        ReportProgressLoginRequire(SUPERIORITY, Mathf.Clamp01((float)_winChallengeCount / 100));
        ReportProgressLoginRequire(SUPERMACY, Mathf.Clamp01((float)_winChallengeCount / 1000));
        ReportProgressLoginRequire(MASTERY, Mathf.Clamp01((float)_winChallengeCount / 5000));
    }
    /// <summary>
    /// Only counts and stores the wave. The four lab-defence tiers are reported later from this
    /// total by AquireNoCheckingConnection and TriggerAchievementsUnlocked.
    /// </summary>
    public void PassWaveLabDefence()
    {
        _passedWavesLabDefence++;
        StorageManagerCached.WriteCached("Achievements.passedWavesLabDefence", _passedWavesLabDefence);
    }

    /// <summary>
    /// RESILIENT is reported on every call and BULLET_PROOF only when fullfield is true. No counter
    /// is kept, so repeat calls resend 1.
    /// </summary>
    public void ArmorUpgrade(bool fullfield)
    {
        ReportProgressLoginRequire(RESILIENT,1);
        if (fullfield)
        {
            ReportProgressLoginRequire(BULLET_PROOF, 1);
        }
    }

    /// <summary>
    /// Same pattern as ArmorUpgrade: GETTING_STARTED on every call, END_OF_THE_LINE only when
    /// fullfield is true.
    /// </summary>
    public void BureauWeaponUpgrade(bool fullfield)
    {
        ReportProgressLoginRequire(GETTING_STARTED, 1);
        if (fullfield)
        {
            ReportProgressLoginRequire(END_OF_THE_LINE, 1);
        }
    }

    /// <summary>
    /// Reports EUREKA as complete on every call, through the login wrapper.
    /// </summary>
    public void ScientificBreakthrough()
    {
        ReportProgressLoginRequire(EUREKA, 1);
    }

    /// <summary>
    /// Feeds ON_THE_ROCKS at 50. Like the other effect counters, it bypasses the per-level stage,
    /// and a LoadSave before the next Save replaces it with the stored value.
    /// </summary>
    public void FreezeEnemy()
    {
        _freezedEnemies++;
    }
    /// <summary>
    /// Feeds DOMINATION at 50.
    /// </summary>
    public void Obliterate()
    {
        _obliteratedWithRailgunEnemies++;
    }
    /// <summary>
    /// Feeds SHOCKWAVE at 50.
    /// </summary>
    public void Electrocute()
    {
        _electrocutedEnemies++;
    }
    /// <summary>
    /// Feeds MADNESS at 50.
    /// </summary>
    public void ConfuseEnemy()
    {
        _confusedEnemies++;
    }
    /// <summary>
    /// Feeds CONTAGION at 50.
    /// </summary>
    public void PoisonEnemy()
    {
        _poisonedEnemies++;
    }
    /// <summary>
    /// Feeds ROASTED at 50.
    /// </summary>
    public void TorchEnemy()
    {
        _torchedEnemies++;
    }
    /// <summary>
    /// Each call counts one streak. The KILLING_SPREE tier divides by 1, so a single streak reaches
    /// full progress once it has been accumulated.
    /// </summary>
    public void Killed3InARow()
    {
        _3killInARowPerLevel++;
    }
    /// <summary>
    /// Feeds LEGENDARY_ACHIEVEMENT through the lifetime total and through _s5killsInARow. Its
    /// threshold is also 1.
    /// </summary>
    public void Killed5InARow()
    {
        _5killInARowPerLevel++;
    }
    /// <summary>
    /// Feeds I_SEE_YOU at 50 and NOWHERE_TO_HIDE at 250 through the lifetime total only, since
    /// there is no _s counter for covers.
    /// </summary>
    public void DestroyedCover()
    {
        _destroyedCoversPerLevel++;
    }
    /// <summary>
    /// The lowest tier, BULLS_EYE, reads _sheadshots in TriggerAchievementsUnlocked. The 250 and
    /// 500 tiers read the lifetime total.
    /// </summary>
    public void Headshot()
    {
        _headshotsPerLevel++;
    }

    /// <summary>
    /// Every destroyed weaponry counts toward the per-level total. An ANTI_TANK hit also goes
    /// straight into the lifetime tank counter, so those kills count even if the level is never
    /// accumulated.
    /// </summary>
    public void DestroyedWeaponry(HitDescriptor hitDescr)
    {
        _blowupWeaponriesPerLevel++;
        if (hitDescr.weaponType == WeaponType.ANTI_TANK)
        {
            _destroyedTanksWithAntitank++;
        }
    }

    /// <summary>
    /// Feeds the 25, 75, 150 and 500 plane tiers through the lifetime total only.
    /// </summary>
    public void PlaneTakeDown()
    {
        _takeDownPlanesPerLevel++;
    }

    /// <summary>
    /// Writes immediately with WriteCachedNoDirty, the only write path for this key in this class.
    /// </summary>
    public void ReviveUsed()
    {
        _revivesUsed++;
        StorageManagerCached.WriteCachedNoDirty("Achievements.revivesUsed", _revivesUsed);
    }
    /// <summary>
    /// Same pattern as ReviveUsed. The total feeds the medkit tiers at 3, 25 and 100.
    /// </summary>
    public void MedkitUsed()
    {
        _medkitsUsed++;
        StorageManagerCached.WriteCachedNoDirty("Achievements.medkitsUsed", _medkitsUsed);
    }
    /// <summary>
    /// Every call counts toward the general weapon total. A bureau weapon also raises the bureau
    /// total, so one bureau pickup moves both HIGH_FIVE and BUREAU_FAN. Both totals are written
    /// immediately.
    /// </summary>
    public void CollectWeapon(bool bureau)
    {
        _collectedWeapons++;
        StorageManagerCached.WriteCached("Achievements.collectedWeapons", _collectedWeapons);
        if (bureau)
        {
            _collectedBureauWeapons++;
            StorageManagerCached.WriteCached("Achievements.collectedBureauWeapons", _collectedBureauWeapons);
        }
    }
    /// <summary>
    /// EnemyKilled never touches this counter, so this method is its only source.
    /// </summary>
    public void KilledSniperWithSniperRifle()
    {
        _killedSnipersWithSniperRiflePerLevel++;
    }
    /// <summary>
    /// Adds the given number of stars and stores the total at once. For example, 70 plus 10 gives
    /// 80, which reports DUTY_CALLS at 1 (80/75 clamped) and ABOVE_AND_BEYOND at about 0.53. A
    /// negative argument lowers the total, and Clamp keeps the ratios at 0 or above.
    /// </summary>
    public void GainedStarts(int stars)
    {
        _gainedStarts += stars;
        StorageManagerCached.WriteCached("Achievements.gainedStars", _gainedStarts);
    }

    /// <summary>
    /// Each campaign value is reported only when it clamps to 1, so only completion is ever sent. A
    /// value of 0.8 sends nothing, while 1.3 sends 1. Unlike AquireNoCheckingConnection, no partial
    /// progress leaves this method.
    /// </summary>
    void CampaignsPassedNoCheckingConnection(float first, float second, float third, float four, float five)
    {
        if (Mathf.Clamp(first, 0.0f, 1.0f) >= 1)
        {
            ReportProgress(LIBERATOR_ACHIEVEMENT, Mathf.Clamp(first, 0.0f, 1.0f));
        }
        if (Mathf.Clamp(second, 0.0f, 1.0f) >= 1)
        {
            ReportProgress(BEACH_STORMER_ACHIEVEMENT, Mathf.Clamp(second, 0.0f, 1.0f));
        }
        if (Mathf.Clamp(third, 0.0f, 1.0f) >= 1)
        {
            ReportProgress(KING_OF_THE_BEACH_ACHIEVEMENT, Mathf.Clamp(third, 0.0f, 1.0f));
        }
        if (Mathf.Clamp(four, 0.0f, 1.0f) >= 1)
        {
            ReportProgress(ANNIHILATOR_ACHIEVEMENT, Mathf.Clamp(four, 0.0f, 1.0f));
        }
        if (Mathf.Clamp(five, 0.0f, 1.0f) >= 1)
        {
            ReportProgress(FRONTLINE_COMMANDO_ACHIEVEMENT, Mathf.Clamp(five, 0.0f, 1.0f));
        }
    }

    /// <summary>
    /// The five arguments are captured by the callback, so the values reported are the ones passed
    /// at call time.
    /// </summary>
    public void CampaignsPassed(float first, float second, float third, float four, float five)
    {
        SocialHelper.LoginAchievements(delegate
        {
            CampaignsPassedNoCheckingConnection(first, second, third, four, five);
        });
    }


    /// <summary>
    /// Forwards the call directly, with no login wrapper. The wrapped paths call it from inside
    /// LoginAchievements callbacks. Every caller in this class passes a value already in 0..1.
    /// </summary>
    public void ReportProgress(string id, float percentage)
    {
        SocialHelper.ReportAchievementProgress(id, percentage);
    }

    /// <summary>
    /// Sends the clamped campaign values to TriggerSessionM, which acts only on exactly 1, so
    /// partial campaigns are ignored. These IDs are not in repeatable, so each is logged at most
    /// once per instance.
    /// </summary>
    public void TriggerCampaignsPassed(float first, float second, float third, float four, float five)
    {
        #region SESSIONM ACHIEVEMENTS
        TriggerSessionM(LIBERATOR_ACHIEVEMENT, Mathf.Clamp(first, 0.0f, 1.0f));
        TriggerSessionM(BEACH_STORMER_ACHIEVEMENT, Mathf.Clamp(second, 0.0f, 1.0f));
        TriggerSessionM(KING_OF_THE_BEACH_ACHIEVEMENT, Mathf.Clamp(third, 0.0f, 1.0f));
        TriggerSessionM(ANNIHILATOR_ACHIEVEMENT, Mathf.Clamp(four, 0.0f, 1.0f));
        TriggerSessionM(FRONTLINE_COMMANDO_ACHIEVEMENT, Mathf.Clamp(five, 0.0f, 1.0f));
        #endregion
    }

    /// <summary>
    /// Covers the same tiers as AquireNoCheckingConnection, but routes them to TriggerSessionM. The
    /// lowest tier of each repeatable series reads an _s counter, while the higher tiers and the
    /// one-shot IDs read lifetime totals. For example, ROOKIE fires when _skilledEnemies reaches
    /// 100, which then resets to 0, so 60 more kills give 0.6 and nothing fires. COMMANDO reads
    /// _killedEnemies and is logged only once.
    /// </summary>
    public void TriggerAchievementsUnlocked() {

        #region SESSIONM ACHIEVEMENTS

        // FIRST_BLOOD reads the lifetime total and is not in repeatable, so it is logged once and
        // then blocked by loggedAchievements.
        TriggerSessionM(FIRST_BLOOD_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 1, 0.0f, 1.0f));
            TriggerSessionM(ROOKIE_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemies / 100, 0.0f, 1.0f));
            TriggerSessionM(COMMANDO_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 500, 0.0f, 1.0f));
            TriggerSessionM(GRIM_REAPER_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemies / 1500, 0.0f, 1.0f));
            // KILLING_SPREE divides by 1, so each accumulated 3-kill streak fires it, and the
            // reset in TriggerSessionM requires a new streak before it fires again.
            TriggerSessionM(KILLING_SPREE_ACHIEVEMENT, Mathf.Clamp((float)_s3killsInARow / 1, 0.0f, 1.0f));
            TriggerSessionM(LEGENDARY_ACHIEVEMENT, Mathf.Clamp((float)_s5killsInARow / 1, 0.0f, 1.0f));
            TriggerSessionM(I_SEE_YOU_ACHIEVEMENT, Mathf.Clamp((float)_destroyedCovers / 50, 0.0f, 1.0f));
            TriggerSessionM(NOWHERE_TO_HIDE_ACHIEVEMENT, Mathf.Clamp((float)_destroyedCovers / 250, 0.0f, 1.0f));
            TriggerSessionM(BAPTISM_BY_FIRE_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 1, 0.0f, 1.0f));
            TriggerSessionM(MISSION_ACCOMPLIESHED_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 25, 0.0f, 1.0f));
            TriggerSessionM(SUCCESSFUL_OPERATION_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 50, 0.0f, 1.0f));
            TriggerSessionM(EXPERIENCED_SOLDIER_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 75, 0.0f, 1.0f));
            TriggerSessionM(SEASONED_VETERAN_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 100, 0.0f, 1.0f));
            TriggerSessionM(WAR_HERO_ACHIEVEMENT, Mathf.Clamp((float)Singleton.LevelProgression.PassedLevelsCount / 151, 0.0f, 1.0f));
            TriggerSessionM(BULLS_EYE_ACHIEVEMENT, Mathf.Clamp((float)_sheadshots / 50, 0.0f, 1.0f));
            TriggerSessionM(SKULL_SMASHER_ACHIEVEMENT, Mathf.Clamp((float)_headshots / 250, 0.0f, 1.0f));
            TriggerSessionM(HEAD_HUNTER_ACHIEVEMENT, Mathf.Clamp((float)_headshots / 500, 0.0f, 1.0f));
            TriggerSessionM(ONE_AT_A_TIME_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithSingleShotRifle / 25, 0.0f, 1.0f));
            TriggerSessionM(SLOW_BUT_DEADLY_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSingleShotRifle / 100, 0.0f, 1.0f));
            TriggerSessionM(SINGLE_ACTION_PROFESSIONAL_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSingleShotRifle / 250, 0.0f, 1.0f));
            TriggerSessionM(AUTO_ASSAULT_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithAutomaticWeapons / 50, 0.0f, 1.0f));
            TriggerSessionM(ASSAULT_SPECIALIST_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithAutomaticWeapons / 200, 0.0f, 1.0f));
            TriggerSessionM(PRAY_AND_SPRAY_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithAutomaticWeapons / 500, 0.0f, 1.0f));
            TriggerSessionM(DESTRUCTION_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithGrenades / 25, 0.0f, 1.0f));
            TriggerSessionM(DEMOLITION_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithGrenades / 75, 0.0f, 1.0f));
            TriggerSessionM(CARNAGE_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithGrenades / 150, 0.0f, 1.0f));
            TriggerSessionM(WHAT_A_WASTE_OF_AMMO_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithBazookas / 25, 0.0f, 1.0f));
            TriggerSessionM(I_LOVE_BIG_GUNS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithBazookas / 50, 0.0f, 1.0f));
            TriggerSessionM(THIS_IS_MY_BOOMSTICK_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithBazookas / 75, 0.0f, 1.0f));
            TriggerSessionM(I_LOVE_EXPLOSIONS_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithQuadzookas / 25, 0.0f, 1.0f));
            TriggerSessionM(QUAD_THE_FUN_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithQuadzookas / 50, 0.0f, 1.0f));
            TriggerSessionM(DEMOLISHER_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithQuadzookas / 75, 0.0f, 1.0f));
            TriggerSessionM(PRECISION_COUNTS_ACHIEVEMENT, Mathf.Clamp((float)_skilledEnemiesWithSniperRifle / 25, 0.0f, 1.0f));
            TriggerSessionM(HATS_OFF_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSniperRifle / 75, 0.0f, 1.0f));
            TriggerSessionM(KING_OF_SNIPERS_ACHIEVEMENT, Mathf.Clamp((float)_killedEnemiesWithSniperRifle / 150, 0.0f, 1.0f));
            TriggerSessionM(MY_GUN_IS_BIGGER_THAN_YOURS_ACHIEVEMENT, Mathf.Clamp((float)_killedSnipersWithSniperRifle / 10, 0.0f, 1.0f));
            TriggerSessionM(SNIPER_ASSASIN_ACHIEVEMENT, Mathf.Clamp((float)_killedSnipersWithSniperRifle / 25, 0.0f, 1.0f));
            // KABOOM reads _sblowupWeaponries, so after each log it needs five more weaponries
            // destroyed since the last reset. MATER_BLASTER reads the lifetime total.
            TriggerSessionM(KABOOM_ACHIEVEMENT, Mathf.Clamp((float)_sblowupWeaponries / 5, 0.0f, 1.0f));
            TriggerSessionM(MATER_BLASTER_ACHIEVEMENT, Mathf.Clamp((float)_blowupWeaponries / 25, 0.0f, 1.0f));
            TriggerSessionM(NOT_ON_MY_WATCH_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 25, 0.0f, 1.0f));
            TriggerSessionM(FLYING_DOWN_TO_THE_GROUND_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 75, 0.0f, 1.0f));
            TriggerSessionM(ITS_RAINING_PLANES_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 150, 0.0f, 1.0f));
            TriggerSessionM(ACE_OF_THE_BASE_ACHIEVEMENT, Mathf.Clamp((float)_takeDownPlanes / 500, 0.0f, 1.0f));
            TriggerSessionM(BACK_FROM_THE_DEAD_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 1, 0.0f, 1.0f));
            TriggerSessionM(I_LOVE_NURSES_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 10, 0.0f, 1.0f));
            TriggerSessionM(LAZARUS_ACHIEVEMENT, Mathf.Clamp((float)_revivesUsed / 25, 0.0f, 1.0f));
            TriggerSessionM(BASIC_FIRST_AID_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 3, 0.0f, 1.0f));
            TriggerSessionM(COMBAT_MEDIC_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 25, 0.0f, 1.0f));
            TriggerSessionM(DOCTOR_OF_WAR_ACHIEVEMENT, Mathf.Clamp((float)_medkitsUsed / 100, 0.0f, 1.0f));
            TriggerSessionM(HIGH_FIVE_ACHIEVEMENT, Mathf.Clamp((float)_collectedWeapons / 5, 0.0f, 1.0f));
            TriggerSessionM(WEAPON_MONGER_ACHIEVEMENT, Mathf.Clamp((float)_collectedWeapons / 12, 0.0f, 1.0f));
            TriggerSessionM(BUREAU_FAN, Mathf.Clamp((float)_collectedBureauWeapons / 5, 0.0f, 1.0f));
            TriggerSessionM(DUTY_CALLS_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 75, 0.0f, 1.0f));
            TriggerSessionM(ABOVE_AND_BEYOND_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 150, 0.0f, 1.0f));
            TriggerSessionM(PROBLEM_SOLVER_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 225, 0.0f, 1.0f));
            TriggerSessionM(SILVER_STAR_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 300, 0.0f, 1.0f));
            TriggerSessionM(MAN_OF_WAR_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 375, 0.0f, 1.0f));
            // LEGEND_ACHIEVEMENT is in repeatable but reads the lifetime star total, which is
            // never reset, so every call after 453 stars logs it again.
            TriggerSessionM(LEGEND_ACHIEVEMENT, Mathf.Clamp((float)_gainedStarts / 453, 0.0f, 1.0f));
            TriggerSessionM(JUST_GETTING_STARTED, Mathf.Clamp01((float)_passedWavesLabDefence / 1));
            TriggerSessionM(PERSISTENCE, Mathf.Clamp01((float)_passedWavesLabDefence / 100));
            TriggerSessionM(UNRELENTING, Mathf.Clamp01((float)_passedWavesLabDefence / 1000));
            TriggerSessionM(OMNIPOTENT, Mathf.Clamp01((float)_passedWavesLabDefence / 5000));
            TriggerSessionM(DISMANTLED, Mathf.Clamp01((float)_destroyedTanksWithAntitank / 50));
            TriggerSessionM(ON_THE_ROCKS, Mathf.Clamp01((float)_freezedEnemies / 50));
            TriggerSessionM(SHOCKWAVE, Mathf.Clamp01((float)_electrocutedEnemies / 50));
            TriggerSessionM(MADNESS, Mathf.Clamp01((float)_confusedEnemies / 50));
            TriggerSessionM(CONTAGION, Mathf.Clamp01((float)_poisonedEnemies / 50));
            TriggerSessionM(ROASTED, Mathf.Clamp01((float)_torchedEnemies / 50));
            TriggerSessionM(DOMINATION, Mathf.Clamp01((float)_obliteratedWithRailgunEnemies / 50));
        #endregion

    }

    // Trigger Session M achievement
    public void TriggerSessionM(string achievementID, float percentage) {
        // All three conditions must hold: the plugin reports support, the ID is not already
        // logged, and progress is exactly complete. Clamped ratios at or over their threshold
        // become exactly 1.0f, and 1.0f * 100 equals 100f, while 0.99 gives 99 and is skipped.
        if (Zenmetor.Plugins.AAds.SessionMFacade.Supported && !loggedAchievements.Contains(achievementID) && (percentage * 100) == 100f) {
            // The action is logged before the bookkeeping below, so the log happens whichever
            // branch follows.
            Zenmetor.Plugins.AAds.SessionMFacade.LogAction(achievementID);

            // One-shot IDs are recorded so they never log again on this instance. Repeatable IDs
            // stay unrecorded and reset a counter instead.
            if (!repeatable.Contains(achievementID)) {
                loggedAchievements.Add(achievementID);
            }
            else {
                // The matched branch zeroes one _s counter, so that ID needs a full threshold
                // again. For example, KABOOM needs five new weaponries after _sblowupWeaponries
                // returns to 0. Repeatable IDs with no branch here, such as the literal added in
                // the constructor, reset nothing.
                if (achievementID == KILLING_SPREE_ACHIEVEMENT) {
                    _s3killsInARow = 0;
                }
                else if (achievementID == LEGEND_ACHIEVEMENT) {
                    _s5killsInARow = 0;
                }
                else if (achievementID == ROOKIE_ACHIEVEMENT) {
                    _skilledEnemies = 0;
                }
                else if (achievementID == BULLS_EYE_ACHIEVEMENT) {
                    _sheadshots = 0;
                }
                else if (achievementID == ONE_AT_A_TIME_ACHIEVEMENT) {
                    _skilledEnemiesWithSingleShotRifle = 0;
                }
                else if (achievementID == AUTO_ASSAULT_ACHIEVEMENT) {
                    _skilledEnemiesWithAutomaticWeapons = 0;
                }
                else if (achievementID == DESTRUCTION_ACHIEVEMENT) {
                    _skilledEnemiesWithGrenades = 0;
                }
                else if (achievementID == WHAT_A_WASTE_OF_AMMO_ACHIEVEMENT) {
                    _skilledEnemiesWithBazookas = 0;
                }
                else if (achievementID == I_LOVE_EXPLOSIONS_ACHIEVEMENT) {
                    _skilledEnemiesWithQuadzookas = 0;
                }
                else if (achievementID == PRECISION_COUNTS_ACHIEVEMENT) {
                    _skilledEnemiesWithSniperRifle = 0;
                }
                else if (achievementID == KABOOM_ACHIEVEMENT) {
                    _sblowupWeaponries = 0;
                }


            }
        }        
    }

    /// <summary>
    /// Wraps a single ReportProgress in a LoginAchievements callback, with the id and percentage
    /// captured at call time. Each call makes its own login request, which is why WinChallenge
    /// issues four of them.
    /// </summary>
    public void ReportProgressLoginRequire(string id, float percentage)
    {
        SocialHelper.LoginAchievements(delegate
        {
            ReportProgress(id, percentage);
        });
    }

}
