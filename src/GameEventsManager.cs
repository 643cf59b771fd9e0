/*
 * Reads timed game events and their gameplay modifiers from XML configs and turns them into
 * factors for scoring, damage, insta-kill chance, head size, combo time, zombie mode and spy
 * appearances. GameEventsManager loads the events config when constructed. Each GameEvent reads
 * its timing, prizes and attributes, and when it names a modifier id it builds a
 * GameEventModifier, which rereads the modifier config and applies only the matching entry.
 * Gameplay code first calls one of the switch methods to select the current event by server UTC
 * time. It then queries the manager, which forwards to that event's modifier or returns a neutral
 * value (1, false, null or empty) when nothing is selected.
 */
using System.Collections.Generic;
using System;
using Zenmetor.Localization;

using UnityEngine;
using System.Xml;

/// <summary>
/// Holds the values of one modifier entry. Every field starts neutral, so a modifier whose id is
/// never found keeps all multipliers at 1, zombie mode off and no spies.
/// </summary>
public class GameEventModifier
{


    private const string GAME_EVENT_MODIFIERS_CONFIG_NAME = "Assets/Configs/XML/GameEventModifiers.xml";

    float _headShotScore = 1;
    float _tankScore = 1;
    float _combo = 1;
    float _enemiesHeadSize = 1;
    bool _zombieMode;

    /// <summary>
    /// Created up front so the Get loops see an empty list, not null, when Load returns early or no
    /// entry matches. Load swaps in a fresh list for the matching entry.
    /// </summary>
    List<WeaponCategoryModifier> _weaponCategoryModifiers = new List<WeaponCategoryModifier>();
    List<SpyModifier> _spyModifiers;
    /// <summary>
    /// Filled from every axis_plane_table node in the file, whatever the modifier id, and shared
    /// with each spy modifier through Init.
    /// </summary>
    List<AxisPlanesTable> _axisPlanesTables;

    public GameEventModifier()
    {
    }

    /// <summary>
    /// Does nothing for a null or empty id, or when the config fails to load, so the neutral
    /// defaults stay in place.
    /// </summary>
    public void Load(string modifierID)
    {
        if (modifierID == null || modifierID == string.Empty)
        {
            return;
        }
        XmlDocument doc = Utils.LoadXMLConfig(GAME_EVENT_MODIFIERS_CONFIG_NAME);
        if (doc == null)
        {
            return;
        }

        // The axis plane tables are read before the modifier entries because each SpyModifier.Init
        // call below receives the finished list.
        XmlNodeList modifierAxisPlaneTableNodeList = doc.SelectNodes("game_event_modifiers/axis_plane_table");
        if (modifierAxisPlaneTableNodeList != null)
        {
            _axisPlanesTables = new List<AxisPlanesTable>();
            for (int i = 0; i < modifierAxisPlaneTableNodeList.Count; i++)
            {
                AxisPlanesTable It = new AxisPlanesTable();
                It.Load(modifierAxisPlaneTableNodeList[i]);
                _axisPlanesTables.Add(It);

            }
        }

        XmlNodeList modifierNodeList = doc.SelectNodes("game_event_modifiers/game_event_modifier");

        if (modifierNodeList == null)
        {
            return;
        }
        // Only nodes whose id attribute equals modifierID are applied. If several match, each
        // later one overwrites the scalar values and replaces the weapon and spy lists, so the
        // last match wins.
        foreach (XmlNode modifierNode in modifierNodeList)
        {
            string id = XmlHelper.GetStringAttribute(modifierNode, "id");
            if (id == string.Empty || id != modifierID)
            {
                continue;
            }

            // Absent attributes default to 1, or false for zombie. These values leave gameplay
            // unchanged when multiplied in.
            _headShotScore = XmlHelper.GetFloatAttribute(modifierNode, "headshot_score", 1.0f);
            _tankScore = XmlHelper.GetFloatAttribute(modifierNode, "tank_score", 1.0f);
            _combo = XmlHelper.GetFloatAttribute(modifierNode, "combo", 1.0f);
            _zombieMode = XmlHelper.GetBoolAttribute(modifierNode, "zombie", false);
            _enemiesHeadSize = XmlHelper.GetFloatAttribute(modifierNode, "head_shot_size", 1.0f);

            XmlNodeList weaponCategoryModifierNodes = modifierNode.SelectNodes("weapon_category_modifier");
            if (weaponCategoryModifierNodes != null)
            {
                _weaponCategoryModifiers = new List<WeaponCategoryModifier>();
                foreach (XmlNode weaponCategoryModifierNode in weaponCategoryModifierNodes)
                {
                    WeaponCategoryModifier weaponCategoryModifier = new WeaponCategoryModifier();
                    weaponCategoryModifier.Load(weaponCategoryModifierNode);
                    _weaponCategoryModifiers.Add(weaponCategoryModifier);
                }
            }
            XmlNodeList spyModifierNodes = modifierNode.SelectNodes("spy");
            if (spyModifierNodes != null)
            {
                _spyModifiers = new List<SpyModifier>();
                foreach (XmlNode spyModifierNode in spyModifierNodes)
                {
                    SpyModifier spyModifier = new SpyModifier();
                    spyModifier.Load(spyModifierNode);
                    spyModifier.Init(_axisPlanesTables);
                    _spyModifiers.Add(spyModifier);
                }
            }

        }

    }

    /// <summary>
    /// Builds the kill score factor as a product. It includes the headshot factor when the last
    /// hit's headShotKoef is anything but 1, the tank factor when the killed enemy's exact type is
    /// AITankBehaviour_Wrapper, and the Score of each weapon entry matching the hit's weapon type.
    /// Example: headshot 2, tank 1.5 and one matching Score of 2 on a headshot tank kill give 1 × 2
    /// × 1.5 × 2 = 6. A null info returns 1.
    /// </summary>
    public float GetScoreIncrease(UltraKillInfo info)
    {
        if (info == null)
        {
            return 1.0f;
        }

        float result = 1;
        if (info.LastHitInfo.headShotKoef != 1.0f)
        {
            result *= _headShotScore;
        }
        // GetType equality excludes subclasses, so only that exact type receives the tank factor.
        if (info.KilledEnemy.GetType() == typeof(AITankBehaviour_Wrapper))
        {
            result *= _tankScore;
        }

        // This loop expects the list to have been built by Load. If no modifier matched the id,
        // the list stays empty.
        foreach (WeaponCategoryModifier weaponCategoryModifier in _weaponCategoryModifiers)
        {
            if (info.LastHitInfo.weaponType != weaponCategoryModifier.WeaponType )
            {
                continue;
            }
            result *= weaponCategoryModifier.ModifierData.Score;
        }
        return result;
    }


    public float GetEnemiesHeadSize()
    {
        return _enemiesHeadSize;
    }

    /// <summary>
    /// Multiplies the Damage of every weapon entry whose type matches the hit. Two entries for the
    /// same type compound, so 1.5 and 2 give 3. No match, or a null hit, yields 1.
    /// </summary>
    public float GetDamageIncrease(HitDescriptor info)
    {
        if (info == null)
        {
            return 1.0f;
        }

        float result = 1;
        foreach (WeaponCategoryModifier weaponCategoryModifier in _weaponCategoryModifiers)
        {
            if (info.weaponType != weaponCategoryModifier.WeaponType)
            {
                continue;
            }
            result *= weaponCategoryModifier.ModifierData.Damage;
        }
        return result;
    }

    public float GetInstaKillIncrease(WeaponType weaponType)
    {
        float result = 1;
        foreach (WeaponCategoryModifier weaponCategoryModifier in _weaponCategoryModifiers)
        {
            if (weaponType != weaponCategoryModifier.WeaponType)
            {
                continue;
            }
            result *= weaponCategoryModifier.ModifierData.InstaKillChance;
        }
        return result;
    }

    /// <summary>
    /// Returns one line per weapon entry whose Score exceeds 1 and whose type is named below. The
    /// localized text serves as the format, with the score as argument 0 and the upper-cased weapon
    /// name as argument 1.
    /// </summary>
    public List<string> GetScoringBonusInfos()
    {
        List<string> result = new List<string>();
        // If the localized format text comes back empty, no lines are built and the list is
        // returned empty.
        string resourcesString = Strings.GetString("This Weekend Receive a 2x Scoring Bonus using WEAPONTYPE.");
        if (resourcesString != string.Empty)
        {
            for (int i = 0; i < _weaponCategoryModifiers.Count; i++)
            {
                WeaponCategoryModifier weapont = _weaponCategoryModifiers[i];
                string weaponCategoryName = string.Empty;
                switch (weapont.WeaponType)
                {
                case WeaponType.ANTI_GRAVITY:
                {
                    weaponCategoryName = Strings.GetString("Anti-Gravity Rifle").ToUpper();
                }
                break;
                case WeaponType.ANTI_TANK:
                {
                    weaponCategoryName = Strings.GetString("Anti-tank Gun").ToUpper();
                }
                break;
                case WeaponType.MACHINE_GUN:
                {
                    weaponCategoryName = Strings.GetString("MACHINE GUNS").ToUpper();
                }
                break;
                case WeaponType.GRENADE:
                {
                    weaponCategoryName = Strings.GetParticularString("ConsumableName", "GRENADES").ToUpper();
                }
                break;
                case WeaponType.ROCKET_LAUNCHER:
                {
                    weaponCategoryName = Strings.GetParticularString("ConsumableName", "BAZOOKAS").ToUpper();
                }
                break;
                case WeaponType.AIR_STRIKE:
                {
                    weaponCategoryName = Strings.GetParticularString("ConsumableName", "AIR STRIKE").ToUpper();
                }
                break;
                case WeaponType.RIFLE:
                {
                    weaponCategoryName = Strings.GetString("RIFLES").ToUpper();
                }
                break;
                case WeaponType.FREEZE:
                {
                    weaponCategoryName = Strings.GetString("Ice Projector").ToUpper();
                }
                break;
                case WeaponType.QUADZOOKA:
                {
                    weaponCategoryName = Strings.GetString("Quadzooka").ToUpper();
                }
                break;
                case WeaponType.PSYCHO:
                {
                    weaponCategoryName = Strings.GetString("Psychotrope").ToUpper();
                }
                break;
                case WeaponType.RAILGUN:
                {
                    weaponCategoryName = Strings.GetString("Rail Gun").ToUpper();
                }
                break;
                case WeaponType.TESLA:
                {
                    weaponCategoryName = Strings.GetString("Teslacoil").ToUpper();
                }
                break;
                case WeaponType.FLAMETHROWER:
                {
                    weaponCategoryName = Strings.GetString("Dragon's Breath").ToUpper();
                }
                break;
                case WeaponType.SHOTGUN:
                {
                    weaponCategoryName = Strings.GetString("Trench Gun").ToUpper();
                }
                break;
                case WeaponType.XRAY:
                {
                    weaponCategoryName = Strings.GetString("X-Ray Projector").ToUpper();
                }
                break;
                }
                // Types missing from the switch keep an empty name and are skipped. Entries with a
                // Score of 1 or less are skipped as well, so neutral or lowering entries never
                // produce a line.
                if (weaponCategoryName != string.Empty && weapont.ModifierData.Score > 1)
                {
                    result.Add(string.Format(resourcesString, weapont.ModifierData.Score, weaponCategoryName));
                }
            }
        }
        return result;
    }

    public float GetMultiplierTimeLimitIncrease()
    {
        return _combo;
    }

    public bool GetZombieMode()
    {
        return _zombieMode;
    }

    /// <summary>
    /// Returns the spy info of the first spy entry whose range covers indexWave, with MinWave
    /// inclusive and MaxWave exclusive: MinWave 3 and MaxWave 6 cover waves 3, 4 and 5. Overlapping
    /// ranges resolve to the earlier entry. Null means no spy for that wave.
    /// </summary>
    public SpyInfo GetSpyInfoByIndexWave(int indexWave)
    {
        if (_spyModifiers == null || _spyModifiers.Count <= 0)
        {
            return null;
        }
        foreach (SpyModifier spyModifier in _spyModifiers)
        {
            if (spyModifier.MinWave <= indexWave && indexWave < spyModifier.MaxWave )
            {
                return spyModifier.SpyInfo;
            }
        }
        return null;
    }

    public SpyInfo GetFirstSpyInfo()
    {
        if (_spyModifiers == null || _spyModifiers.Count <= 0)
        {
            return null;
        }
        return _spyModifiers[0].SpyInfo;
    }

}

public class GameEvent : BaseTimingInfo
{

    string _gameEventName = null;
    string _gameEventNumber = null;
    string _gameEventMap = null;
    string _leaderboardID = null;

    GameEventModifier _gameEventModifier = null;
    List<GameEventPrize> _gameEventPrizes;

    public string GameEventName { get { return _gameEventName; } }
    public string GameEventNumber { get { return _gameEventNumber; } }
    public string GameEventMap { get { return _gameEventMap; } }
    public string LeaderboardID { get { return _leaderboardID; } }
    public GameEventModifier GameEventModifier { get { return _gameEventModifier; } }
    public List<GameEventPrize> GameEventPrizes { get { return _gameEventPrizes; } }

    public GameEvent() { }

    /// <summary>
    /// Reads the prizes and sorts them by position. It builds a modifier only when modifier_id is
    /// non-empty, leaving it null otherwise, which the manager treats as no modifier. Finally it
    /// copies the name, number, map and leaderboard attributes.
    /// </summary>
    public override void Load(XmlNode gameEventNode)
    {
        base.Load(gameEventNode);
        _gameEventPrizes = new List<GameEventPrize>();

        XmlNodeList gameEventPrizes = gameEventNode.SelectNodes("game_event_prize");
        foreach (XmlNode gameEventPrizeNode in gameEventPrizes)
        {
            GameEventPrize gameEventPrize = new GameEventPrize();
            gameEventPrize.Load(gameEventPrizeNode);
            _gameEventPrizes.Add(gameEventPrize);
        }
        //sort by prize position
        _gameEventPrizes.Sort(delegate(GameEventPrize x, GameEventPrize y)
        {
            // Sorts ascending, so position 1 comes before 2. List.Sort is not stable, so prizes
            // with equal positions may land in any order.
            if (x.PrizePosition < y.PrizePosition) return -1;
            else if (x.PrizePosition > y.PrizePosition) return 1;
            else return 0;
        });

        string gameEventModifierID = XmlHelper.GetStringAttribute(gameEventNode, "modifier_id");
        if (gameEventModifierID != string.Empty)
        {
            // Each event gets its own modifier instance, and that instance's Load rereads the
            // modifier config to find this id.
            _gameEventModifier = new GameEventModifier();
            _gameEventModifier.Load(gameEventModifierID);
        }
        _gameEventName = XmlHelper.GetStringAttribute(gameEventNode, "name_id");
        _gameEventNumber = XmlHelper.GetStringAttribute(gameEventNode, "eventNumber");
        _gameEventMap = XmlHelper.GetStringAttribute(gameEventNode, "eventMap", string.Empty);
        _leaderboardID = XmlHelper.GetStringAttribute(gameEventNode, "leaderboardID");

    }

    public class GameEventPrize
    {
        string item_id = string.Empty;
        float buffPrize = 0;
        float conditionCompleteScores = 0;
        int conditionCompleteWave;
        float conditionCompleteLeader;
        float prize_count = 0;
        /// <summary>
        /// Kept as the raw attribute text and exposed as PrizeID. prizePosition holds the parsed
        /// integer used for sorting.
        /// </summary>
        string prize_position = string.Empty;
        int prizePosition = 0;

        public string PrizeID { get { return prize_position; } }
        public string ItemID { get { return item_id; } }
        public float PrizeCount { get { return prize_count; } }

        public float ConditionCompleteScores { get { return conditionCompleteScores; } }
        public float ConditionCompleteLeader { get { return conditionCompleteLeader; } }
        public int ConditionCompleteWave { get { return conditionCompleteWave; } }
        public int PrizePosition { get { return prizePosition; } }

        public GameEventPrize() { }

        public void Load(XmlNode prizeNode)
        {
            prize_position = XmlHelper.GetStringAttribute(prizeNode, "prize_position", string.Empty);
            item_id = XmlHelper.GetStringAttribute(prizeNode, "item_id", string.Empty);
            prize_count = XmlHelper.GetFloatAttribute(prizeNode, "prize_count", 1);
            buffPrize = XmlHelper.GetFloatAttribute(prizeNode, "buff_prize", 0);
            conditionCompleteScores = XmlHelper.GetFloatAttribute(prizeNode, "condition_complete_score", -1);
            conditionCompleteWave = XmlHelper.GetIntAttribute(prizeNode, "condition_complete_wave", -1);
            conditionCompleteLeader = XmlHelper.GetFloatAttribute(prizeNode, "condition_complete_leader", -1);
            // int.TryParse yields 0 when the text is empty or not a number, so such prizes sort
            // ahead of any positive position; "3" parses to 3.
            int.TryParse(prize_position, out prizePosition);
        }
    }
}

/// <summary>
/// Owns the list of configured events and the one currently selected. All gameplay getters read
/// through the selected event.
/// </summary>
public class GameEventsManager
{

    private const string GAME_EVENTS_CONFIG_NAME = "Assets/Configs/XML/GameEvents.xml";

    List<GameEvent> _gameEvents = null;
    /// <summary>
    /// The selected event, or null when none applies. It is set by the switch methods and cleared
    /// by ClearEventForNormalGameplay.
    /// </summary>
    GameEvent _currentGameEvents = null;

    public GameEventsManager()
    {
        Init();
    }

    /// <summary>
    /// A null or empty path, a failed load or a missing node list returns early and leaves the
    /// current list as it was. Otherwise each game_event node becomes one GameEvent, in file order.
    /// </summary>
    public void Load(string doc)
    {
        if (doc == null || doc == string.Empty)
        {
            return;
        }
        XmlDocument xmlDoc = Utils.LoadXMLConfig(doc);
        if (xmlDoc == null)
        {
            return;
        }

        XmlNodeList gameEventsNodeList = xmlDoc.SelectNodes("game_events/game_event");

        if (gameEventsNodeList == null)
        {
            return;
        }

        _gameEvents = new List<GameEvent>();

        foreach (XmlNode gameEventNode in gameEventsNodeList)
        {
            GameEvent gameEvent = new GameEvent();
            gameEvent.Load(gameEventNode);
            _gameEvents.Add(gameEvent);
        }
    }

    void Init()
    {
        Load(GAME_EVENTS_CONFIG_NAME);
    }

    /// <summary>
    /// Selects by server UTC time with no network or login check. The loop never breaks, so the
    /// last in-range event in config order wins: with events 0 and 2 both in range, event 2 is
    /// chosen. With no match the selection ends null, and with no list loaded it is left unchanged.
    /// </summary>
    public void SwitchCurrentGameEvent()
    {
        if (_gameEvents != null)
        {
            _currentGameEvents = null;
            DateTime currTime = ServerTime.GetCurrentUTCTime();
            for (int i = 0; i < _gameEvents.Count; i++)
            {
                if (_gameEvents[i].IsInTimingRange(currTime))
                {
                    _currentGameEvents = _gameEvents[i];
                }
            }
        }
    }

    /// <summary>
    /// Clears the selection first, so it stays null when the network is unreachable or the player
    /// is not authenticated.
    /// </summary>
    public void SwitchCurrentGameEventForGameplay()
    {
        if (_gameEvents == null)
        {
            return;
        }

        _currentGameEvents = null;
        if (!Utils.IsNetworkReachable() || !SocialHelper.IsPlayerAuthenticated())
        {
            return;
        }
        foreach (GameEvent gameEvent in _gameEvents)
        {
            if (gameEvent.IsInTimingRange(ServerTime.GetCurrentUTCTime()))
            {
                _currentGameEvents = gameEvent;
            }
        }

        // Even an in-range event is dropped when the current event info reports that it has ended.
        GameEventInfo currentEventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (currentEventInfo != null && currentEventInfo.IsEnded)
        {
            _currentGameEvents = null;
        }
    }

    public void ClearEventForNormalGameplay()
    {
        _currentGameEvents = null;
    }

    /// <summary>
    /// True only when the info is non-null, an event named by its NameEvent exists, and that event
    /// is in range at the current server UTC time.
    /// </summary>
    public bool CheckEventActivity(GameEventInfo eventInfo)
    {
        if (eventInfo == null)
        {
            return false;
        }
        GameEvent gameEvent = GetGameEventForName(eventInfo.NameEvent);
        if (gameEvent == null)
        {
            return false;
        }

        if (gameEvent.IsInTimingRange(ServerTime.GetCurrentUTCTime()))
        {
            return true;
        }

        return false;
    }

    public GameEvent GetGameEventForName(string eventName)
    {
        return _gameEvents.Find(delegate(GameEvent evnt)
                {
                    return evnt.GameEventName == eventName;
                });
    }

    public GameEvent GetCurrentGameEvent()
    {
        return _currentGameEvents;
    }

    /// <summary>
    /// This getter and the ones after it return the neutral value when no event is selected or the
    /// selected event has no modifier.
    /// </summary>
    public float GetScoreIncrease(UltraKillInfo info)
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return 1.0f;
        }
        return _currentGameEvents.GameEventModifier.GetScoreIncrease(info);
    }

    public float GetEnemiesHeadSize()
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return 1f;
        }
        return _currentGameEvents.GameEventModifier.GetEnemiesHeadSize();
    }

    public float GetDamageIncrease(HitDescriptor info)
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return 1.0f;
        }
        return _currentGameEvents.GameEventModifier.GetDamageIncrease(info);
    }

    public float GetInstaKillIncrease(WeaponType weaponType)
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return 1.0f;
        }
        return _currentGameEvents.GameEventModifier.GetInstaKillIncrease(weaponType);

    }
    public float GetMultiplierTimeLimitIncrease()
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return 1.0f;
        }

        return _currentGameEvents.GameEventModifier.GetMultiplierTimeLimitIncrease();
    }

    public SpyInfo GetSpyInfoByIndexWave(int indexWave)
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return null;
        }

        return _currentGameEvents.GameEventModifier.GetSpyInfoByIndexWave(indexWave);
    }

    public bool IsZombieModifier()
    {
        if (_currentGameEvents == null || _currentGameEvents.GameEventModifier == null)
        {
            return false;
        }
        return _currentGameEvents.GameEventModifier.GetZombieMode();

    }

    public string GetCurrentEventLeaderboardID()
    {
        string leaderboardID = string.Empty;
        if (_currentGameEvents != null)
        {
            leaderboardID = _currentGameEvents.LeaderboardID;
        }

        return leaderboardID;
    }

    /// <summary>
    /// Looks up by event name instead of the selection, and returns an empty string for an unknown
    /// name.
    /// </summary>
    public string GetEventLeaderboardID(string eventName)
    {
        GameEvent gameEvent = GetGameEventForName(eventName);
        string leaderboardID = string.Empty;
        if (gameEvent != null)
        {
            leaderboardID = gameEvent.LeaderboardID;
        }

        return leaderboardID;
    }

}
