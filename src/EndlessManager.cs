/*
 * Keeps the endless mode's wave data and the player's progress through it. On construction it
 * fills eight parallel leaderboard and group-name entries, then loads enemy sets, the sub-wave
 * sequence and the consecutive-wave reward boosts from XML. Next it restores the last unlocked
 * wave and the per-wave and per-group best scores from storage. CompleteWave ties these together:
 * it raises best scores, reports leaderboards and analytics, and unlocks the next wave. Sub-wave
 * lookups follow each entry's resolved goto jump or fall through to the next index, and the tank
 * and boss checks use that path to scan the sub-waves of the current wave.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;

public class EndlessManager
{
    /// <summary>
    /// Wave numbers are grouped five at a time, so integer division by this gives the group index:
    /// waves 0 to 4 are group 0 and wave 7 is group 1.
    /// </summary>
    public const int MAX_WAVES_IN_GROUP = 5;
    
    private const string ENEMIES_CONFIG_NAME = "Assets/Configs/XML/endless_enemy_sets.xml";
    private const string SUBWAVES_CONFIG_NAME = "Assets/Configs/XML/endless_common.xml";
    
    /// <summary>
    /// One enemy entry inside an enemy set; the field initialisers are the values used when the XML
    /// leaves an attribute out.
    /// </summary>
    public class EnemyBaseInfo
    {
        public AIConfiguration.SquadData squadData = new AIConfiguration.SquadData();
        public string hivemind = "default";
        public string tierID = "default";
        public float damageMultiply = 1.0f;
        public float healthMultiply = 1.0f;
    }
    
    public class EnemySetInfo
    {
        public string id;
        public List<EnemyBaseInfo>  enemyBaseInfos;
    }

    /// <summary>
    /// One entry per conseqWaveReward node, read in file order.
    /// </summary>
    public class ConsequentWaveRewardWaveInfo
    {
        public int                  WaveCount           = 0;
        public float                HCBoost             = 1f;
        public float                SCBoost             = 1f;
        public float                XPBoost             = 1f;
        public float                APBoost             = 1f;
    }

    /// <summary>
    /// One step of the sub-wave sequence. GetNextSubWaveIndex moves through these by list index,
    /// jumping to gotoIndex when it is valid.
    /// </summary>
    public class SubWaveInfo
    {
        public string               id                  = string.Empty;
        /// <summary>
        /// Marks the last sub-wave of a wave; HasOnCurrentWave stops its scan after checking an
        /// entry with this set.
        /// </summary>
        public bool                 nextWave            = false;
        public string               enemyID             = "default";
        public string               tankID              = "none";
        public string               gotoID              = string.Empty;
        public bool                 needToRun           = false;
        public float                delayAfterWave      = 0.0f;
        /// <summary>
        /// Filled in after the whole list is parsed; -1 means there is no jump and play falls
        /// through to the next index.
        /// </summary>
        public int                  gotoIndex           = -1;
        public float                timeFreezeAfterSpawn   = 2.0f;
        public string               warningWave         = string.Empty;
        public bool                 showReward          = false;
        /// <summary>
        /// -1 is the value kept when player_cover_health is absent.
        /// </summary>
        public float                playerCoverHealth   = -1.0f;
        
        public int                  firstRewardXP       = 0;
        public int                  secondRewardXP      = 0;
        public int                  firstRewardSC       = 0;
        public int                  secondRewardSC      = 0;
        public int                  firstRewardHC       = 0;
        public int                  secondRewardHC      = 0;
        public int                  firstRewardAP       = 0;
        public int                  secondRewardAP      = 0;
        public string               itemRewardId        = string.Empty;
        public string               waveCompleteTextID  = string.Empty;
    }
    
    public int VisibleWaveGroupsCount { get { return _waveGroupNames.Count; } }
    /// <summary>
    /// With the eight group names added in the constructor, this gives 8 × 5 = 40 waves.
    /// </summary>
    public int VisibleWavesCount { get { return VisibleWaveGroupsCount * MAX_WAVES_IN_GROUP; } }
          
    public string GetWaveGroupName(int waveGroupIndex)
    {
        return _waveGroupNames[waveGroupIndex];
    }
    
    /// <summary>
    /// Indices at or beyond the end of the leaderboard list yield an empty string; CompleteWave
    /// uses that to skip the group report.
    /// </summary>
    public string GetLeaderboardID(int waveGroupIndex)  
    {
        if (waveGroupIndex < _waveGroupLeaderboards.Count)     
            return _waveGroupLeaderboards[waveGroupIndex];          
        return string.Empty;            
    }
    
    /// <summary>
    /// Returns -1 for an unknown ID; otherwise the same group index that GetLeaderboardID maps back
    /// to this ID.
    /// </summary>
    public int GetWaveGroupNumber(string leaderboardID)  
    {
        return _waveGroupLeaderboards.FindIndex(delegate(string l) {return l == leaderboardID;});            
    }
    
    #region Vars
    /// <summary>
    /// Both lists are indexed by wave group and filled in the same order in the constructor, so
    /// entry i of each belongs to group i.
    /// </summary>
    private readonly List<string>   _waveGroupLeaderboards  = new List<string>();
    private readonly List<string>   _waveGroupNames         = new List<string>();
    /// <summary>
    /// HasOnCurrentWave uses this value as the sub-wave list index where its scan starts.
    /// </summary>
    private int                     _currentWaveNumber;
    private int                     _lastWaveNumberUnlocked;
    private List<EnemySetInfo>      _enemiesInfo            = new List<EnemySetInfo>();
    private List<SubWaveInfo>       _subWaveInfos           = new List<SubWaveInfo>();

    private List<ConsequentWaveRewardWaveInfo> _conseqWavesRewardsBoostInfo = new List<ConsequentWaveRewardWaveInfo>();
          
    private int                     _difficultRangeWaves = 0;
    
    /// <summary>
    /// Best scores in memory, keyed by wave number and by group index; every Set call also writes
    /// the value to storage.
    /// </summary>
    private Dictionary<int, float>  _wavesMaxScores         = new Dictionary<int, float>();
    private Dictionary<int, float>  _wavesGroupsMaxScores   = new Dictionary<int, float>();

    /// <summary>
    /// Copies taken by SaveHighScores; the Is...Updated methods compare the live values against
    /// them.
    /// </summary>
    private Dictionary<int, float>  _oldWavesMaxScores          = new Dictionary<int, float>();
    private Dictionary<int, float>  _oldWavesGroupsMaxScores    = new Dictionary<int, float>();
    private float                   _oldSurvivalScore;
    
    private delegate bool Checker(SubWaveInfo subWaveInfo);
    #endregion

    #region Properties
    public int CurrentWaveNumber { get { return _currentWaveNumber; } set { _currentWaveNumber = value; } }
    public int LastWaveNumberUnlocked { get { return _lastWaveNumberUnlocked; } }      
    public List<EnemySetInfo> EnemiesInfo { get { return _enemiesInfo; } }
    public List<SubWaveInfo> SubWaveInfos { get { return _subWaveInfos; } }
    public List<ConsequentWaveRewardWaveInfo> ConseqWavesRewardsInfo { get { return _conseqWavesRewardsBoostInfo; } }
    public int DifficultRangeWaves { get { return _difficultRangeWaves; } }
    #endregion
    
    #region Methods
    /// <summary>
    /// The names and leaderboard IDs are added pairwise in group order; VisibleWaveGroupsCount is
    /// taken from the name list, so the two lists must stay the same length.
    /// </summary>
    public EndlessManager() 
    {
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_1");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_2");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_3");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_4");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_5");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_6");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_7");
        _waveGroupLeaderboards.Add("FLCN_BOARD_LAB_GROUP_8");
        
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Alpha Group"));   
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Bravo Group"));
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Charlie Group"));   
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Delta Group"));  
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Echo Group"));     
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Foxtrot Group"));   
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Golf Group"));    
        _waveGroupNames.Add(Zenmetor.Localization.Strings.GetString("Axis Hotel Group"));                                 
    
        Init();
    }

    void Init()
    {
        // The sub-wave loader and the boost loader both parse the same file, each selecting its
        // own nodes.
        LoadEnemiesConfig(ENEMIES_CONFIG_NAME);
        LoadWavesConfig(SUBWAVES_CONFIG_NAME);
        LoadConseqWavesRewardBoostConfig(SUBWAVES_CONFIG_NAME);
        

        // This has to be read before LoadAllWavesMaxScores, because that method uses it as its
        // loop bound.
        _lastWaveNumberUnlocked = StorageHelper.ReadInt("LastWaveNumber.Complete", 0);

        LoadAllWavesMaxScores();
        LoadAllWavesGroupsMaxScores();

        // On a fresh profile this writes the unlock flag for wave 0; otherwise it changes nothing,
        // since 0 never exceeds the stored last wave.
        UnlockWave(0);
    }

    /// <summary>
    /// If the file fails to load, the method returns before Clear, so any previously loaded sets
    /// stay in place.
    /// </summary>
    void LoadEnemiesConfig(string enemySetsDescrName)
    {
        XmlDocument xmlDoc = null;
        if (null == (xmlDoc = Utils.LoadXMLConfig(enemySetsDescrName)))
            return;

        XmlNodeList enemySetNodeList;
        enemySetNodeList = xmlDoc.SelectNodes("enemySets/enemySet");

        _enemiesInfo.Clear();

        foreach (XmlNode enemySetNode in enemySetNodeList)
        {
            XmlNode idNode = enemySetNode.Attributes.GetNamedItem("id");
            // An enemySet without an id attribute is skipped together with all of its enemies.
            if (null == idNode)
                continue;

            EnemySetInfo enemySetInfo = new EnemySetInfo();
            enemySetInfo.id = idNode.Value;
            enemySetInfo.enemyBaseInfos = new List<EnemyBaseInfo>();

            XmlNodeList enemyNodeList;
            enemyNodeList = enemySetNode.SelectNodes("enemy");
            foreach (XmlNode enemyNode in enemyNodeList)
            {
                EnemyBaseInfo enemyBaseInfo = new EnemyBaseInfo();

                XmlNode hivemindNode = enemyNode.Attributes.GetNamedItem("hivemind");
                if (null != hivemindNode)
                    enemyBaseInfo.hivemind = hivemindNode.Value;
                
                XmlNode tierIDNode = enemyNode.Attributes.GetNamedItem("humanTier");
                if (null != tierIDNode)
                    enemyBaseInfo.tierID = tierIDNode.Value;

                XmlNode enemySquadNode = enemyNode.Attributes.GetNamedItem("squad");
                if (null != enemySquadNode)
                    enemyBaseInfo.squadData = Singleton.AIConfiguration.GetRandomSquadDataForName(enemySquadNode.Value);
                else
                    enemyBaseInfo.squadData = Singleton.AIConfiguration.GetRandomSquadDataForName("default");

                // damageK and healthK default to 1, which leaves damage and health unscaled.
                enemyBaseInfo.damageMultiply = XmlHelper.GetFloatAttribute(enemyNode, "damageK", 1.0f);
                enemyBaseInfo.healthMultiply = XmlHelper.GetFloatAttribute(enemyNode, "healthK", 1.0f);

                enemySetInfo.enemyBaseInfos.Add(enemyBaseInfo);
            }

            _enemiesInfo.Add(enemySetInfo);
        }
    }
    
    void LoadConseqWavesRewardBoostConfig(string ConfigName)
    {
        XmlDocument xmlDoc = null;
        if (null == (xmlDoc = Utils.LoadXMLConfig(ConfigName)))
            return;

        // The list is cleared only after the file loads, so a missing file keeps the earlier
        // entries.
        XmlNodeList conseqWavesRewardsXmlNodes = xmlDoc.SelectNodes("root/conseqWavesRewards/conseqWaveReward");

        _conseqWavesRewardsBoostInfo.Clear();

        foreach (XmlNode conseqWaveRewardXmlNode in conseqWavesRewardsXmlNodes)
        {
            ConsequentWaveRewardWaveInfo conseqWavesReward = new ConsequentWaveRewardWaveInfo();
            conseqWavesReward.WaveCount     = XmlHelper.GetIntAttribute(conseqWaveRewardXmlNode, "wavesCount");
            conseqWavesReward.XPBoost       = XmlHelper.GetIntAttribute(conseqWaveRewardXmlNode, "xp_boost");         
            conseqWavesReward.SCBoost       = XmlHelper.GetIntAttribute(conseqWaveRewardXmlNode, "sc_boost");        
            conseqWavesReward.HCBoost       = XmlHelper.GetIntAttribute(conseqWaveRewardXmlNode, "hc_boost");              
            conseqWavesReward.APBoost       = XmlHelper.GetIntAttribute(conseqWaveRewardXmlNode, "ap_boost");
            _conseqWavesRewardsBoostInfo.Add(conseqWavesReward);
        }
    }

    void LoadWavesConfig(string ConfigName)
    {
        XmlDocument xmlDoc = null;
        if (null == (xmlDoc = Utils.LoadXMLConfig(ConfigName)))
            return;

        XmlNode subWavesNode = xmlDoc.SelectSingleNode("root/subWaves");
        if(subWavesNode != null)
        {
            // The difficult_range_waves attribute is optional: a value that fails to parse resets
            // the range to 0, while a missing attribute keeps the current value.
            XmlNode difficultRangeWavesAttributeNode = subWavesNode.Attributes.GetNamedItem("difficult_range_waves");
            if(difficultRangeWavesAttributeNode != null)
            {
                if(!Int32.TryParse(difficultRangeWavesAttributeNode.Value, out _difficultRangeWaves))
                    _difficultRangeWaves = 0;
            }
        }

        XmlNodeList subWaveNode = xmlDoc.SelectNodes("root/subWaves/subWave");

        // The list is rebuilt from scratch, so list indices always match the order of the subWave
        // nodes in the file.
        _subWaveInfos.Clear();

        foreach (XmlNode waveNode in subWaveNode)
        { 
            SubWaveInfo subWaveInfo = new SubWaveInfo();
            subWaveInfo.id              = XmlHelper.GetStringAttribute(waveNode, "id");
            subWaveInfo.nextWave        = XmlHelper.GetBoolAttribute(waveNode, "next_wave");      
            subWaveInfo.enemyID         = XmlHelper.GetStringAttribute(waveNode, "enemy_id");     
            string tankID = XmlHelper.GetStringAttribute(waveNode, "tank_id", "none");
            // An empty tank_id is normalised to "none", and CheckTankOnWave treats both as meaning
            // no tank.
            subWaveInfo.tankID          = tankID == string.Empty ? "none" : tankID;      
            subWaveInfo.gotoID          = XmlHelper.GetStringAttribute(waveNode, "goto_id");
            subWaveInfo.needToRun       = XmlHelper.GetBoolAttribute(waveNode, "need_to_run");
            subWaveInfo.delayAfterWave  = XmlHelper.GetFloatAttribute(waveNode, "delay_after_wave", 0.0f);
            subWaveInfo.timeFreezeAfterSpawn = XmlHelper.GetFloatAttribute(waveNode, "time_freeze_after_spawn", 2.0f);
            subWaveInfo.warningWave     = XmlHelper.GetStringAttribute(waveNode, "warning_wave");
            subWaveInfo.showReward      = XmlHelper.GetBoolAttribute(waveNode, "show_reward");
            subWaveInfo.playerCoverHealth = XmlHelper.GetFloatAttribute(waveNode, "player_cover_health", -1.0f);
            
            subWaveInfo.firstRewardXP   = XmlHelper.GetIntAttribute(waveNode, "firstRewardXP",  0);        
            subWaveInfo.secondRewardXP  = XmlHelper.GetIntAttribute(waveNode, "secondRewardXP", 0);        
            subWaveInfo.firstRewardSC   = XmlHelper.GetIntAttribute(waveNode, "firstRewardSC",  0);        
            subWaveInfo.secondRewardSC  = XmlHelper.GetIntAttribute(waveNode, "secondRewardSC", 0);        
            subWaveInfo.firstRewardHC   = XmlHelper.GetIntAttribute(waveNode, "firstRewardHC",  0);        
            subWaveInfo.secondRewardHC  = XmlHelper.GetIntAttribute(waveNode, "secondRewardHC", 0);        
            subWaveInfo.firstRewardAP   = XmlHelper.GetIntAttribute(waveNode, "firstRewardAP",  0);        
            subWaveInfo.secondRewardAP  = XmlHelper.GetIntAttribute(waveNode, "secondRewardAP", 0);        
            
            subWaveInfo.itemRewardId    = XmlHelper.GetStringAttribute(waveNode, "itemRewardId");
            subWaveInfo.waveCompleteTextID = XmlHelper.GetStringAttribute(waveNode, "waveCompleteTextID");
              
            _subWaveInfos.Add(subWaveInfo);
        }
        
        // Goto targets are resolved in a second pass so an entry can jump forward to one defined
        // later. FindIndex returns the first entry with a matching id, or -1 when no entry
        // matches, which GetNextSubWaveIndex treats as no jump.
        foreach (SubWaveInfo subWaveInfo in _subWaveInfos)
        {
            if (subWaveInfo.gotoID != string.Empty)
                subWaveInfo.gotoIndex = _subWaveInfos.FindIndex (delegate(SubWaveInfo item) { return item.id == subWaveInfo.gotoID; }); 
        }
    }       
    
    /// <summary>
    /// Only improvements count toward the totals. For example, wave 7 is in group 7 / 5 = 1; if its
    /// best was 120 and 150 is scored, the wave best becomes 150. The 30-point gain is added to
    /// group 1's total and to the overall survival score. Both leaderboards are then reported. A
    /// score at or below the previous best changes no totals.
    /// </summary>
    public void CompleteWave(int waveNumber, float waveScore)
    {                
        float oldWaveScore = GetWaveMaxScore(waveNumber);
        
        int waveGroup = waveNumber / MAX_WAVES_IN_GROUP;
        Singleton.PlayerData.SetWaveGroupIdx(waveGroup);

        if (waveScore > oldWaveScore)
        {
            SetWaveMaxScore(waveNumber, waveScore);
            float waveDifference = waveScore - oldWaveScore;

            float waveGroupScore = GetWaveGroupMaxScore(waveGroup);
            // The group score is a running sum of per-wave gains, so it equals the sum of that
            // group's wave bests as long as the group starts from the stored totals.
            float newWaveGroupScore = waveGroupScore + waveDifference;
            SetWaveGroupMaxScore(waveGroup, newWaveGroupScore);

            Singleton.PlayerData.SurvivalScore += (int)waveDifference;

            string leaderboardID = GetLeaderboardID(waveGroup);
            ulong context = Utils.CreatePlayerLeaderboardContext();
            // Groups with no leaderboard entry skip this report, but the overall board below is
            // still updated.
            if (leaderboardID != string.Empty)
                SocialHelper.ReportLeaderboard(leaderboardID, (int)newWaveGroupScore, context);

            SocialHelper.ReportLeaderboard("FLCN_LAB_DEFENCE", Singleton.PlayerData.SurvivalScore, context);
        }

        // Analytics are sent for any positive score, whether or not it beats the stored best;
        // without a current game event, fixed map and event values are sent.
        if (waveScore > 0)
        {
            GameEvent currentGameEvent = Singleton.GameEventsManager.GetCurrentGameEvent();
            GameAnalyticsKontagent.EndlessWaveScore((currentGameEvent != null) ? currentGameEvent.GameEventMap    : "mapEndless",
                                                    waveScore,
                                                    (currentGameEvent != null),
                                                    (currentGameEvent != null) ? currentGameEvent.GameEventNumber : "0");

            SurvivalScore SS = PlayerRoot.Instance.gameObject.GetComponent<SurvivalScore>();
            if (SS != null)
            {
                GameAnalyticsKontagent.EndlessScore((currentGameEvent != null) ? currentGameEvent.GameEventMap    : "mapEndless",
                                                    SS.GetSurvivalScore(),
                                                    (currentGameEvent != null),
                                                    (currentGameEvent != null) ? currentGameEvent.GameEventNumber : "0");
            }
        }

        // The next wave unlocks whatever the score was, including zero.
        UnlockWave(waveNumber + 1);
    }

    /// <summary>
    /// Call this before a run; the dictionary constructor makes independent copies, so later Set
    /// calls do not alter the snapshot.
    /// </summary>
    public void SaveHighScores()
    {
        _oldSurvivalScore = Singleton.PlayerData.SurvivalScore;
        _oldWavesMaxScores = new Dictionary<int, float>(_wavesMaxScores);
        _oldWavesGroupsMaxScores = new Dictionary<int, float>(_wavesGroupsMaxScores);
    }

    /// <summary>
    /// A group missing from either dictionary counts as 0, so any positive score in a group that
    /// was never played reports as updated.
    /// </summary>
    public bool IsWaveGroupMaxScoreUpdated(int waveGroupNumber)
    {
        float oldScore = 0.0f, newScore = 0.0f;
        _wavesGroupsMaxScores.TryGetValue(waveGroupNumber, out newScore);
        _oldWavesGroupsMaxScores.TryGetValue(waveGroupNumber, out oldScore);
        return newScore > oldScore;
    }

    public bool IsWaveMaxScoreUpdated(int waveNumber)
    {
        float oldScore = 0.0f, newScore = 0.0f;
        _wavesMaxScores.TryGetValue(waveNumber, out newScore);
        _oldWavesMaxScores.TryGetValue(waveNumber, out oldScore);
        return newScore > oldScore;
    }

    public bool IsOverallMaxScoreUpdated()
    {
        return Singleton.PlayerData.SurvivalScore > _oldSurvivalScore;
    }
    
    /// <summary>
    /// Adds one entry for every named group, using 0 when nothing is stored under the group's key.
    /// </summary>
    private void LoadAllWavesGroupsMaxScores()
    {
        _wavesGroupsMaxScores.Clear();
        for(int i = 0; i < _waveGroupNames.Count; i++)
        {
            float score = LoadWaveGroupMaxScore(i);
            _wavesGroupsMaxScores.Add(i, score);
        }
    }

    private float LoadWaveGroupMaxScore(int waveGroupNumber)
    {
        // The key has the form WaveGroup.{index}.MaxScore, matching the one written by
        // SaveWaveGroupMaxScore.
        string key = String.Format("WaveGroup.{0}.MaxScore", waveGroupNumber);
        float score = StorageHelper.ReadFloat(key, 0);
        return score;
    }
    
    private void SaveAllWavesGroupsMaxScores()
    {
        foreach(KeyValuePair<int, float> pair in _wavesGroupsMaxScores)
        {
            SaveWaveGroupMaxScore(pair.Key, pair.Value);
        }
    }

    private void SaveWaveGroupMaxScore(int waveGroupNumber, float score)
    {
        string key = String.Format("WaveGroup.{0}.MaxScore", waveGroupNumber);
        StorageManagerCached.WriteCached(key, score);
    }

    /// <summary>
    /// Returns 0 for a group that has no entry.
    /// </summary>
    public float GetWaveGroupMaxScore(int waveGroupNumber)
    {
        float score = 0;
        _wavesGroupsMaxScores.TryGetValue(waveGroupNumber, out score);
        return score;
    }

    /// <summary>
    /// Inserts or overwrites the entry, then writes it through to storage straight away.
    /// </summary>
    public void SetWaveGroupMaxScore(int waveGroupNumber, float score)
    {
        if(_wavesGroupsMaxScores.ContainsKey(waveGroupNumber))
        {
            _wavesGroupsMaxScores[waveGroupNumber] = score;
        }
        else
        {
            _wavesGroupsMaxScores.Add(waveGroupNumber, score);
        }

        SaveWaveGroupMaxScore(waveGroupNumber, score);
    }

    /// <summary>
    /// Loads wave indices 0 through LastWaveNumberUnlocked - 1; for any other wave, GetWaveMaxScore
    /// returns 0 until SetWaveMaxScore stores a value.
    /// </summary>
    private void LoadAllWavesMaxScores()
    {
        _wavesMaxScores.Clear();
        for(int i = 0; i < LastWaveNumberUnlocked; i++)
        {
            float score = LoadWaveMaxScore(i);
            _wavesMaxScores.Add(i, score);
        }
    }

    private float LoadWaveMaxScore(int waveNumber)
    {
        string key = String.Format("Wave.{0}.MaxScore", waveNumber);
        float score = StorageHelper.ReadFloat(key, 0f);
        return score;
    }

    private void SaveAllWavesMaxScore()
    {
        foreach(KeyValuePair<int, float> pair in _wavesMaxScores)
        {
            SaveWaveMaxScore(pair.Key, pair.Value);
        }
    }

    private void SaveWaveMaxScore(int waveNumber, float score)
    {
        string key = String.Format("Wave.{0}.MaxScore", waveNumber);
        StorageManagerCached.WriteCached(key, score);
    }

    /// <summary>
    /// Returns 0 for a wave that has no entry, which makes any positive first score a record in
    /// CompleteWave.
    /// </summary>
    public float GetWaveMaxScore(int waveNumber)
    {
        float score = 0;
        _wavesMaxScores.TryGetValue(waveNumber, out score);
        return score;
    }

    public void SetWaveMaxScore(int waveNumber, float score)
    {
        if(_wavesMaxScores.ContainsKey(waveNumber))
        {
            _wavesMaxScores[waveNumber] = score;
        }
        else
        {
            _wavesMaxScores.Add(waveNumber, score);
        }

        SaveWaveMaxScore(waveNumber, score);
    }
    
    /// <summary>
    /// Unlike the score methods, this reads storage on every call and keeps no in-memory copy.
    /// </summary>
    public bool IsWaveUnlocked(int waveNumber)
    {
        string key = String.Format("Wave.{0}.Complete", waveNumber);
        bool unlocked = StorageHelper.ReadBool(key, false);
        return unlocked;
    }

    /// <summary>
    /// The flag is written only when it is not already set, and the last-unlocked number only ever
    /// rises. Replaying an early wave therefore never lowers it.
    /// </summary>
    public void UnlockWave(int waveNumber)
    {
        if (!IsWaveUnlocked(waveNumber))
        {
            string key = String.Format("Wave.{0}.Complete", waveNumber);
            StorageManagerCached.WriteCached(key, true);
        }
        
        if (waveNumber > _lastWaveNumberUnlocked)
        {
            _lastWaveNumberUnlocked = waveNumber;
            StorageManagerCached.WriteCached("LastWaveNumber.Complete", _lastWaveNumberUnlocked);
        }
    }    


    bool CheckIndex(int index)
    {
        if (index >= 0 && index < _subWaveInfos.Count)
            return true;
        
        return false; 
    } 
    
    /// <summary>
    /// Follows a valid goto jump, otherwise advances by one, and wraps to 0 past the end. With 5
    /// sub-waves, index 3 with gotoIndex 1 gives 1, index 4 without a jump gives 0, and an invalid
    /// input such as -2 also gives 0.
    /// </summary>
    public int GetNextSubWaveIndex(int index)
    {             
        if (CheckIndex(index))
        {          
            if (CheckIndex(_subWaveInfos[index].gotoIndex))
            {
                index =  _subWaveInfos[index].gotoIndex;
            }
            else
            {
                index++;
            }
        }
        
        if (!CheckIndex(index))
        {
            index = 0;
        }
        
        return index;
    }

    /// <summary>
    /// Walks the sub-waves from CurrentWaveNumber along the same path as GetNextSubWaveIndex. It
    /// returns true as soon as the checker accepts an entry and stops after the first entry flagged
    /// nextWave.
    /// </summary>
    bool HasOnCurrentWave(Checker checker)
    {
        // A starting index at or past the end of the list ends the loop at once and gives false.
        for (int i = _currentWaveNumber; i < _subWaveInfos.Count; i = GetNextSubWaveIndex(i))
        {
            if (checker(_subWaveInfos[i]))
                return true;
            if (_subWaveInfos[i].nextWave)
                break;
        }
        return false;
    }

    /// <summary>
    /// An empty tankID and "none" both mean the sub-wave has no tank.
    /// </summary>
    bool CheckTankOnWave(SubWaveInfo subWaveInfo)
    {
        if (subWaveInfo != null && subWaveInfo.tankID != string.Empty && subWaveInfo.tankID != "none")
            return true;
        return false;
    }

    public bool HasTankOnCurrentWave()
    {
        return HasOnCurrentWave(CheckTankOnWave);
    }

    /// <summary>
    /// Finds the first enemy set whose id matches the sub-wave's enemyID. The sub-wave counts as
    /// having a boss if any squad in that set lists an EnemyBoss enemy; an unknown enemyID gives
    /// false.
    /// </summary>
    bool CheckBossOnWave(SubWaveInfo subWaveInfo)
    {
        if (subWaveInfo != null && subWaveInfo.enemyID != string.Empty)
        {
            EnemySetInfo enemySetInfo = _enemiesInfo.Find(delegate (EnemySetInfo e) { return e.id == subWaveInfo.enemyID; });
            if (enemySetInfo != null)
            {
                foreach (EnemyBaseInfo info in enemySetInfo.enemyBaseInfos)
                {
                    foreach (AIConfiguration.SquadData.EnemySetting setting in info.squadData.EnemySettings)
                    {
                        if (setting.EnemyID == "EnemyBoss")
                            return true;
                    }
                }
            }
        }
        return false;
    }

    public bool HasBossOnCurrentWave()
    {
        return HasOnCurrentWave(CheckBossOnWave);
    }

    #endregion
}
