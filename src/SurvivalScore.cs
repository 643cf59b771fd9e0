/*
 * Keeps the survival-mode score and a combo multiplier level for one session, using tables read
 * from an XML config during Awake. A kill arrives as an UltraKillInfo in OnUltraKill. It works out
 * a combo value from the weapons involved, scores the kill through CalculateScore at the current
 * level, then raises the level through ScoreChange. Update copies the running total into the
 * session record, pays out deferred multi-kill bonuses and lowers the level one step at a time,
 * more slowly for a while after boss damage. A wave change closes out that wave's score and picks
 * a new wave coefficient.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class SurvivalScore : MonoBehaviour
{
  public enum DeathType
  {
    MultiKill,
    Bullet,
    HeadShot,
    GrenadeExplosion,
    BazookaExplosion,
    QuadzookaExploision,
    ArtilleryExploision,
    RailGun,
    PsychoShot,
    FreezeShot,
    GravityShot,
    FireShot,
    XRayShot,
    ElectroShot
  }
  /// <summary>
  /// One scoring rule from the config: a death category and the flat bonus added when a kill
  /// matches it.
  /// </summary>
  class ScoreInfos
  {
    public DeathType type; 
    public float score;
  }
  /// <summary>
  /// Pairs a multiplier level with how many seconds that level lasts before dropping by one.
  /// </summary>
  class MulTimeLimit
  {
    public float coef;
    public float time;
  }

	private List<MulTimeLimit> _mulTimeLimits;
  private List<ComboInfo> _comboInfos;
  private List<SubWaveInfo> _waveInfos;
  private List<WeaponsCapInfo> _weaponsCapInfos;
  private List<EnemiesMultiplierInfo> _enemiesMultiplayerInfos;
  private List<ScoreInfos> _scoreInfos;
  private List<WeaponProcsMessages> _weaponProcsMessages;
  // timers & other params
  private float _timeTextFly = 1f;
  private float _totalScore = 0;
  private float _totalScorePreviousWave = 0;
  private float _oldTotalScore;
  private float _timeDownMultiplayer = 0f;
  private float _timeSlowDownMultiplayer = 0f;
  private float _curMultiplayerLevel = 0f;
  /// <summary>
  /// Starts at 1 and is raised in LoadMulInfos to the largest configured level, then possibly
  /// lowered by the weapon-count cap.
  /// </summary>
  private float _maxMultiplayerLevel = 1;
  private float _waveCoef = 1f;
  private int _lastKilledWeaponId = 0;
  private bool _needApplyMultiKill = false;
  private float _slowBossDecreaseTime = 0f;
  private float _slowBossDecreaseSpeed = 1f;
  /// <summary>
  /// Static, so its value is shared through the static property; Awake clears it so a new session
  /// does not inherit a slow-down.
  /// </summary>
  private static bool _needSlowDecreaseMulLevel = false;

  public static bool NeedSlowDecreaseMulLevel { get { return _needSlowDecreaseMulLevel; } }
  //==
  private void Awake()
	{
    // Captures the session record before this session adds to it, so IsNewSessionHighScore can
    // tell whether it was beaten.
    _oldTotalScore = Singleton.PlayerData.SurvivalScoreForSession;
		_totalScore = 0f;
    _totalScorePreviousWave = 0f;
		_timeDownMultiplayer = 0f;
    _curMultiplayerLevel = 1;
    _maxMultiplayerLevel = 1;
    _needApplyMultiKill = false;
    _lastKilledWeaponId = 0;
    _waveCoef = 1f;
    _timeSlowDownMultiplayer = 0f;
    _slowBossDecreaseTime = 0f;
    _slowBossDecreaseSpeed = 1f;
    _needSlowDecreaseMulLevel = false;
    GameMessenger.Subscribe(GameMessenger.Messages.UltraKill, this);
    GameMessenger.Subscribe(GameMessenger.Messages.MultiKill, this);
    GameMessenger.Subscribe(GameMessenger.Messages.BossGetDamage, this);
    GameMessenger.Subscribe(GameMessenger.Messages.WaveNumberChange, this);
    // The HUD gets its starting level 1 before Loading runs, so it carries the default slow speed
    // of 1 rather than the configured one.
    GameMessenger.Send(GameMessenger.Messages.MulLevelScoreSurvivalChange, new MulLevelHudInfo(_curMultiplayerLevel, _timeDownMultiplayer, string.Empty, _slowBossDecreaseSpeed));
    GameStatistic.SetValue("max_level_combo", 1);
    Loading("Assets/Configs/XML/ScoreAlgorithms.xml");
  }

  private void SetTimeLifeMulLevel()
  {
    foreach (MulTimeLimit item in _mulTimeLimits)
    {
      if (item.coef == _curMultiplayerLevel)
      {
        // Only levels above 1 have entries, since LoadMulInfos drops coef <= 1. With no match the
        // timer is left unchanged. Example: level 3 with time 5 and an event increase of 1.2 gives
        // 6 seconds.
        _timeDownMultiplayer = item.time * Singleton.GameEventsManager.GetMultiplierTimeLimitIncrease();
      }
    }
  }
	
	private void Update()
	{
    // The session record only ever goes up: it is overwritten only when the running total passes
    // it.
    if (_totalScore > Singleton.PlayerData.SurvivalScoreForSession)
    {
      Singleton.PlayerData.SurvivalScoreForSession = (int)_totalScore;
    }
    // multiply multikill
    if (_needApplyMultiKill)
    {
      _needApplyMultiKill = false;
      ApplyMultikill();
    }
    // decrease level multiplayer
    if (_curMultiplayerLevel <= 1f) return;
    if (GameplayRoot.IsEndlessMultiplierFreeze()) return;
    _timeSlowDownMultiplayer -= Time.deltaTime;
    if (_timeSlowDownMultiplayer < 0f)
    {
      _needSlowDecreaseMulLevel = false;
    }
    // While the boss flag is set, the timer runs at _slowBossDecreaseSpeed, for example 0.5 makes
    // a 6-second level last 12 seconds.
    _timeDownMultiplayer -= Time.deltaTime * (_needSlowDecreaseMulLevel ? _slowBossDecreaseSpeed : 1f);
    if (_timeDownMultiplayer <= 0f)
    {
      // Drops exactly one level, then reloads the timer for the new level so the next step down
      // starts a full period.
      --_curMultiplayerLevel;
      SetTimeLifeMulLevel();
      GameMessenger.Send(GameMessenger.Messages.MulLevelScoreSurvivalChange, new MulLevelHudInfo(_curMultiplayerLevel, _timeDownMultiplayer, string.Empty, _slowBossDecreaseSpeed));
    }
	}

  /// <summary>
  /// Tells whether a kill falls into a scoring category, mostly by the last hit's weapon type.
  /// HeadShot instead checks the enemy's own flag, so it can match together with a weapon category.
  /// MultiKill has no case and always yields false, so that rule pays only through ApplyMultikill.
  /// </summary>
  private bool DetectDeathType(DeathType type, UltraKillInfo info)
  {
    switch (type)
    {
      case DeathType.Bullet:
        {
          if (info.LastHitInfo.weaponType == WeaponType.RIFLE || info.LastHitInfo.weaponType == WeaponType.MACHINE_GUN)
            return true;
        } break;
      case DeathType.GrenadeExplosion:
        {
          if (info.LastHitInfo.weaponType == WeaponType.GRENADE)
            return true;
        } break;
      case DeathType.BazookaExplosion:
        {
          if (info.LastHitInfo.weaponType == WeaponType.ROCKET_LAUNCHER)
            return true;
        } break;
      case DeathType.QuadzookaExploision:
        {
          if (info.LastHitInfo.weaponType == WeaponType.QUADZOOKA)
            return true;
        } break;
      case DeathType.ArtilleryExploision:
        {
          if (info.LastHitInfo.weaponType == WeaponType.AIR_STRIKE)
            return true;
        } break;
      case DeathType.HeadShot:
        {
          if (info.KilledEnemy.DeathWithHeadShot)
            return true;
        } break;
      case DeathType.RailGun:
        {
          if (info.LastHitInfo.weaponType == WeaponType.RAILGUN)
            return true;
        } break;
      case DeathType.PsychoShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.PSYCHO)
            return true;
        } break;
      case DeathType.FreezeShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.FREEZE)
            return true;
        } break;
      case DeathType.GravityShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.ANTI_GRAVITY)
            return true;
        } break;
      case DeathType.FireShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.FLAMETHROWER)
            return true;
        } break;
      case DeathType.XRayShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.XRAY)
            return true;
        } break;
      case DeathType.ElectroShot:
        {
          if (info.LastHitInfo.weaponType == WeaponType.TESLA)
            return true;
        } break;
    }
    return false;
  }

  /// <summary>
  /// Returns the message of the first entry for this hit type, or an empty string when none is
  /// configured.
  /// </summary>
  private string GetMessageForWeaponProcs(WeaponHitType type)
  {
    string message = string.Empty;
    WeaponProcsMessages info = _weaponProcsMessages.Find(
      delegate(WeaponProcsMessages mess) 
      {
        return mess.hitType == type;
      }
    );
    if (info != null)
    {
      message = info.message;
    }
    return message;
  }

  private float GetScoreMultplayerForEnemyType(UltraKillInfo info)
  {
    // Strips everything from the first "(" so an instantiated name like "Soldier(Clone)" matches
    // the config id "Soldier".
    string enemyName = info.KilledEnemy.name.Split("(".ToCharArray())[0];
    EnemiesMultiplierInfo mulInfo = _enemiesMultiplayerInfos.Find(
      delegate(EnemiesMultiplierInfo eMul)
      {
        return eMul.enemyType == enemyName;
      }
    );
    if (mulInfo != null)
    {
      return mulInfo.scoreMultiplier;
    }
    // Enemies without a configured entry score at the neutral multiplier 1.
    return 1f;
  }

  /// <summary>
  /// Builds the score as a product. The enemy multiplier scales only the base point of 1, and each
  /// matching rule's bonus is added after it. Example: enemy 2, Bullet 3 and HeadShot 5 give 10.
  /// Wave coef 1.5 makes 15, level 2 makes 30, and event and armor factors of 1 leave 30, rounded
  /// up to a whole number.
  /// </summary>
  private void CalculateScore(UltraKillInfo info, bool colorBlue)
  {
    float score = 1;
    float enemyMulti = GetScoreMultplayerForEnemyType(info);
    score *= enemyMulti;
    foreach (ScoreInfos item in _scoreInfos)
    {
      if (DetectDeathType(item.type, info))
      {
        score += item.score;
      }
    }
    // Uses the level as it stands before this kill's combo, since OnUltraKill calls ScoreChange
    // only afterwards.
    score *= _waveCoef;
    score *= _curMultiplayerLevel;
    float scoreIncrease = Singleton.GameEventsManager.GetScoreIncrease(info);
    score *= scoreIncrease;
    score *= Singleton.PlayerData.CurrentArmor.ScoringBonus;
    if (score > 0)
    {
      int scoreAdd = Mathf.CeilToInt(score);
      _totalScore += scoreAdd;
 			// Screen position as fractions of the camera size, with y raised by 50 pixels so the
 			// text sits above the enemy.
 			float xpos = CameraRoot.UnityCamera.WorldToScreenPoint(info.KilledEnemy.transform.position).x / CameraRoot.UnityCamera.pixelWidth;
    	float ypos = (CameraRoot.UnityCamera.WorldToScreenPoint(info.KilledEnemy.transform.position).y/CameraRoot.UnityCamera.pixelHeight)+(50f/ CameraRoot.UnityCamera.pixelHeight);
      string text = string.Format("+{0}", scoreAdd);
      Color color = Color.white;
      // The increase is truncated, so a factor of 1.8 still shows plain white text with no "(x…)"
      // suffix.
      if ((int)scoreIncrease > 1)
      {
        text = string.Format("+{0} (x{1})", scoreAdd, (int)scoreIncrease);
        color = Color.green;
      }
      // Kills that earned a combo are shown in cyan, which overrides the green event colour.
      HUD_Controller.SetSurvivalArcadeText(text, xpos, ypos, colorBlue ? new Color(0, 0.918f, 1, 1) : color, _timeTextFly);
      GameMessenger.Send(GameMessenger.Messages.ScoreSurvivleChange, new SurvivalHudInfo(_totalScore, _timeTextFly - 0.1f));
    }
  }

  /// <summary>
  /// Applies a combo value. It picks the last combo entry in list order whose level is at or below
  /// the value, adds the value's whole part to the current level (capped at the maximum), restarts
  /// the level timer and adds that entry's bonus score. If no entry qualifies, the level is
  /// untouched and only the timer can be refreshed.
  /// </summary>
  private void ScoreChange(float multiplayer, string message, bool resetTimeMulLevel)
  {
    ComboInfo itemInfo = null;
    if (_comboInfos != null && _comboInfos.Count > 0)
    {
      foreach (ComboInfo item in _comboInfos)
      {
        if (item.level <= multiplayer)
        {
          itemInfo = item;
        }
      }
    }
    if (multiplayer >= 1 && itemInfo != null)
    {
      GameStatistic.AddValue("count_combo", 1);
      // Example: level 2 plus a combo value of 2 gives 4, cut back to the max if it is, say, 3.
      _curMultiplayerLevel += (int)multiplayer;
      if (_curMultiplayerLevel > _maxMultiplayerLevel) _curMultiplayerLevel = _maxMultiplayerLevel;
      if (_curMultiplayerLevel > GameStatistic.GetValueInt("max_level_combo"))
      {
        GameStatistic.SetValue("max_level_combo", Mathf.FloorToInt(_curMultiplayerLevel));
      }
      SetTimeLifeMulLevel();
      // A weapon proc message, when one was found, takes the place of the combo entry's label.
      GameMessenger.Send(GameMessenger.Messages.MulLevelScoreSurvivalChange, new MulLevelHudInfo(_curMultiplayerLevel, _timeDownMultiplayer, Zenmetor.Localization.Strings.GetString((message != string.Empty)?message:itemInfo.label), _slowBossDecreaseSpeed));
      _totalScore += itemInfo.score;
      GameMessenger.Send(GameMessenger.Messages.ScoreSurvivleChange, new SurvivalHudInfo(_totalScore, 0f));
    }
    else if (resetTimeMulLevel)
    {
      SetTimeLifeMulLevel();
      GameMessenger.Send(GameMessenger.Messages.MulLevelScoreSurvivalChange, new MulLevelHudInfo(_curMultiplayerLevel, _timeDownMultiplayer, string.Empty, _slowBossDecreaseSpeed));
    }
  }

  private void OnBossGetDamage()
  {
    // Each boss hit restarts the slow-decay window at its full configured length.
    _timeSlowDownMultiplayer = _slowBossDecreaseTime;
    _needSlowDecreaseMulLevel = true;
  }

  private void OnMultiKill()
  {
    _needApplyMultiKill = true;
  }

  /// <summary>
  /// Pays the MultiKill rule's flat score at screen centre, with no wave, level or armor factor
  /// applied.
  /// </summary>
  private void ApplyMultikill()
  {
    ScoreInfos multi = _scoreInfos.Find(
      delegate (ScoreInfos scr)
      {
        return scr.type == DeathType.MultiKill;
      }
    );
    if (multi != null)
    {
      if (multi.score > 0)
      {
        int scoreAdd = Mathf.CeilToInt(multi.score);
        _totalScore += scoreAdd;
        HUD_Controller.SetSurvivalArcadeText(string.Format("+{0}", scoreAdd), 0.5f, 0.5f, Color.white, _timeTextFly);
        GameMessenger.Send(GameMessenger.Messages.ScoreSurvivleChange, new SurvivalHudInfo(_totalScore, _timeTextFly - 0.1f));
      }
    }
  }

  private void OnUltraKill(UltraKillInfo info)
  {
    if (info == null)
      return;
    
    float multiplayer = 0f;
    string message = string.Empty;
    // The combo value adds up two sources: 1 for killing with a different weapon than the previous
    // kill, and one per extra weapon used on this enemy.
    CalculateKillEnemiesFromDifferentWeaponCombo(info, ref message, ref multiplayer);
    CalculateKillSingleEnemyFromDifferentWeaponCombo(info.KilledEnemy.IdsMultiWeaponKills, ref multiplayer);

    CalculateScore(info, multiplayer > 0);
    if (multiplayer > 0)
    {
      ScoreChange(multiplayer, message, true);
    }

    // Remembers the last weapon that hit this enemy, which the next kill compares against; 0
    // stands for no previous kill.
    if (info.KilledEnemy.IdsMultiWeaponKills != null && info.KilledEnemy.IdsMultiWeaponKills.Count>0) _lastKilledWeaponId = info.KilledEnemy.IdsMultiWeaponKills[info.KilledEnemy .IdsMultiWeaponKills.Count - 1];
  }

  private void CalculateKillEnemiesFromDifferentWeaponCombo(UltraKillInfo info, ref string message, ref float multiplayer)
  {
    List<int> weapons = info.KilledEnemy.IdsMultiWeaponKills;
    // Only a single-weapon kill counts here. Example: last kill ended with weapon 3, this enemy
    // was hit only by weapon 2, so the value gains 1.
    if (weapons != null && weapons.Count == 1 && _lastKilledWeaponId != 0 && _lastKilledWeaponId != weapons[0])
    {
      multiplayer += 1f;
      HUD_Controller.ShowMessage(HUD_Message.MessagePriority.VERY_HIGH, Zenmetor.Localization.Strings.GetString("Weapon-Mix Kill"));
      message = GetMessageForWeaponProcs(info.LastHitInfo.hitType);
    }
  }

  private void CalculateKillSingleEnemyFromDifferentWeaponCombo(List<int> weapons, ref float multiplayer)
  {
    if (weapons != null && weapons.Count > 1)
    {
      // Example: an enemy hit by weapons [1, 4, 2] adds 2 to the combo value.
      multiplayer += weapons.Count - 1;
      HUD_Controller.ShowMessage(HUD_Message.MessagePriority.VERY_HIGH, Zenmetor.Localization.Strings.GetStringFormat("Multi-Weapon Kill", weapons.Count));
    }
  }

  /// <summary>
  /// Sets the wave coefficient from the "wave_number" statistic. It walks entries in list order,
  /// taking each whose level is above the last one taken and strictly below the wave. With levels
  /// 1, 5 and 10, wave 7 ends on level 5's coef. Wave 5 itself still uses level 1's. If nothing
  /// matches, the previous coefficient stays.
  /// </summary>
  private void CalculateWaveCountIndex()
  {
    int currentWaveNumber = GameStatistic.GetValueInt("wave_number");

    int tmpCurWave = -1;
    foreach (SubWaveInfo item in _waveInfos)
    {
      if (item.waveLevel > tmpCurWave && item.waveLevel < currentWaveNumber)
      {
        _waveCoef = item.coef;
        tmpCurWave = Mathf.FloorToInt(item.waveLevel);
      }
    }
    return;
  }

  private void OnWaveNumberChange(int waveNumber)
  {
    // The wave's score is everything gained since the last change; moving the baseline here also
    // resets GetCurrentWaveScore.
    float waveScore = _totalScore - _totalScorePreviousWave;
    _totalScorePreviousWave = _totalScore;
    int waveIndex = waveNumber - 1;

    // Only a wave number beyond the manager's current one is reported as completed, with the
    // finished wave's zero-based index.
    if (waveNumber > Singleton.EndlessManager.CurrentWaveNumber)
    {
      Singleton.EndlessManager.CompleteWave(waveIndex, waveScore);
    }

    int tmpCurWave = -1;
    foreach (SubWaveInfo item in _waveInfos)
    {
      if (item.waveLevel > tmpCurWave && item.waveLevel < waveNumber)
      {
        _waveCoef = item.coef;
        tmpCurWave = Mathf.FloorToInt(item.waveLevel);
      }
    }

    // Runs after the loop above and starts its search over, so whenever its statistic-based pass
    // finds an entry, its coefficient is the one kept.
    CalculateWaveCountIndex();
  }

  private void Loading(string descrPath)
  {
    // Lists are recreated before parsing, so a config that fails to load leaves empty tables
    // rather than null ones for these six.
    _mulTimeLimits = new List<MulTimeLimit>();
    _comboInfos = new List<ComboInfo>();
    _waveInfos = new List<SubWaveInfo>();
    _weaponsCapInfos = new List<WeaponsCapInfo>();
    _enemiesMultiplayerInfos = new List<EnemiesMultiplierInfo>();
    _scoreInfos = new List<ScoreInfos>();

    XmlDocument doc = Utils.LoadXMLConfig("Assets/Configs/XML/SurvivalScoreDescr.xml");
    if (doc != null)
    {
      // Weapon caps are read before the multiplier levels because LoadMulInfos uses them to cap
      // the maximum level.
      XmlNodeList weaponsCapInfos = doc.SelectNodes("SurvivalInfos/WeaponsCapInfos/WeaponsCapInfo");
      LoadWeaponsCapInfos(weaponsCapInfos);

      XmlNodeList waveInfos = doc.SelectNodes("SurvivalInfos/WaveInfos/WaveInfo");
      LoadWaveInfos(waveInfos);

      XmlNode mulInfoNode = doc.SelectSingleNode("SurvivalInfos/MultiplayerInfos");

      if (mulInfoNode!=null)
      {
        // Defaults give a neutral speed of 1 and a zero-length slow window when the attributes are
        // missing.
        _slowBossDecreaseSpeed = XmlHelper.GetFloatAttribute(mulInfoNode, "slowBossDecreaseSpeed", 1f);
        _slowBossDecreaseTime = XmlHelper.GetFloatAttribute(mulInfoNode, "slowBossDecreaseTime", 0f);
      }

      XmlNodeList mulInfos = doc.SelectNodes("SurvivalInfos/MultiplayerInfos/MultiplayerInfo");
      LoadMulInfos(mulInfos);

      XmlNodeList comboInfos = doc.SelectNodes("SurvivalInfos/ComboInfos/ComboInfo");
      LoadComboInfos(comboInfos);

      XmlNodeList weaponProcsMess = doc.SelectNodes("SurvivalInfos/WeaponProcsMessages/WeaponProcsMessage");
      LoadWeaponProcsMessages(weaponProcsMess);

      XmlNodeList enemiesScoreMultiplayerInfos = doc.SelectNodes("SurvivalInfos/enemies/enemy");
      LoadEnemiesScoreMultiplayerInfos(enemiesScoreMultiplayerInfos);

      XmlNodeList scoreInfos = doc.SelectNodes("SurvivalInfos/SurvivalScoreInfos/SurvivalScoreInfo");
      LoadScoreInfos(scoreInfos, ref _scoreInfos);
    }
  }

  private void LoadEnemiesScoreMultiplayerInfos(XmlNodeList enemiesScoreMultiplayerInfos)
  {
    foreach (XmlNode node in enemiesScoreMultiplayerInfos)
    {
      string enemyType = XmlHelper.GetStringAttribute(node, "id");
      float multi = XmlHelper.GetFloatAttribute(node, "scoreMultiplayer", 1f);
      // Entries without an id are skipped; a missing multiplier falls back to 1.
      if (enemyType != string.Empty)
      {
        _enemiesMultiplayerInfos.Add(new EnemiesMultiplierInfo(enemyType, multi));
      }
    }
  }

  private void LoadWeaponsCapInfos(XmlNodeList weaponsCapInfos)
  {
    foreach (XmlNode node in weaponsCapInfos)
    {
      int count = XmlHelper.GetIntAttribute(node, "weapons", -1);
      float multi = XmlHelper.GetFloatAttribute(node, "multiplier", 1f);
      // A missing weapons attribute reads as -1 and is dropped along with zero counts.
      if (count >= 1)
      {
        _weaponsCapInfos.Add(new WeaponsCapInfo(count, multi));
      }
    }
  }

  private void LoadWaveInfos(XmlNodeList waveInfos)
  {
    foreach (XmlNode node in waveInfos)
    {
      int index = XmlHelper.GetIntAttribute(node, "indexWave", -1);
      float coef = XmlHelper.GetFloatAttribute(node, "coefWave", 1f);
      // Waves are numbered from 1; the index is stored as a float to match the wave comparisons.
      if (index >= 1)
      {
        _waveInfos.Add(new SubWaveInfo((float)index, coef));
      }
    }
  }

  private void LoadComboInfos(XmlNodeList comboInfos)
  {
    foreach (XmlNode node in comboInfos)
    {
      int combo = XmlHelper.GetIntAttribute(node, "comboLevel", -1);
      int score = XmlHelper.GetIntAttribute(node, "score", -1);
      string label = XmlHelper.GetStringAttribute(node, "label");
      if (combo >= 1)
      {
        _comboInfos.Add(new ComboInfo((float)combo, label, (float)score));
      }
    }
  }

  private void LoadMulInfos(XmlNodeList mulInfos)
  {
    foreach (XmlNode node in mulInfos)
    {
      int coef = XmlHelper.GetIntAttribute(node, "coef", -1);
      float time = XmlHelper.GetFloatAttribute(node, "time", -1f);
      // Only levels above 1 with a positive duration are kept, and the largest kept coef becomes
      // the maximum level.
      if (coef > 1 && time > 0)
      {
        MulTimeLimit info = new MulTimeLimit();
        info.coef = coef;
        info.time = time;
        _mulTimeLimits.Add(info);
        if (_maxMultiplayerLevel < coef) _maxMultiplayerLevel = coef;
      }
    }

    int enabledWeapons = 0;
    // Counts occupied weapon slots 0 to 4 as the player's data stands when this runs.
    for (int i = 0; i < 5; i++)
    {
      PlayerWeaponData weapon = Singleton.PlayerData.GetWeapon(i);
      if (weapon != null)
      {
        enabledWeapons++;
      }
    }

    foreach (WeaponsCapInfo numweapons in _weaponsCapInfos)
    {
      if (numweapons.weaponCount == enabledWeapons)
      {
        // The first cap entry whose weapon count equals the occupied slots can only lower the
        // maximum. Example: levels up to 8 with three weapons and a cap entry (3, 5) give a
        // maximum of 5.
        if (_maxMultiplayerLevel > numweapons.multiplier) _maxMultiplayerLevel = numweapons.multiplier;
        break;
      }
    }
  }

  private void LoadWeaponProcsMessages(XmlNodeList mulInfos)
  {
    // A fresh list on each call; entries whose type is not listed map to NONE and are skipped, as
    // are entries with an empty message.
    _weaponProcsMessages = new List<WeaponProcsMessages>();
    foreach (XmlNode node in mulInfos)
    {
      string weaponType = XmlHelper.GetStringAttribute(node, "type");
      WeaponHitType hitType = WeaponHitType.NONE;
      switch (weaponType)
      {
      case "railgun":
        hitType = WeaponHitType.RAILGUN;
        break;
      case "psychogun":
        hitType = WeaponHitType.PSYCHO;
        break;
      case "freezer":
        hitType = WeaponHitType.FREEZE;
        break;
      case "antitank":
        hitType = WeaponHitType.ANTI_TANK;
        break;
      case "teslagun":
        hitType = WeaponHitType.TESLA;
        break;
      case "flamethrower":
        hitType = WeaponHitType.FLAMETHROWER;
        break;
      case "antigravity":
        hitType = WeaponHitType.ANTI_GRAVITY;
        break;
      case "xraygun":
        hitType = WeaponHitType.POISON_CLOUD;
        break;
      }
      string message = XmlHelper.GetStringAttribute(node, "message", string.Empty);
      if (hitType!=WeaponHitType.NONE && message != string.Empty)
      {
        WeaponProcsMessages procs = new WeaponProcsMessages();
        procs.hitType = hitType;
        procs.message = message;
        _weaponProcsMessages.Add(procs);
      }
    }
  }

  /// <summary>
  /// Adds one rule per node, duplicates included, and CalculateScore sums every matching one. The
  /// config strings are matched case-sensitively and spelled independently of the enum members. An
  /// unrecognised string leaves the enum's default first member, MultiKill.
  /// </summary>
  private void LoadScoreInfos(XmlNodeList nodes, ref List<ScoreInfos> scoreDescr)
  {
    foreach (XmlNode node in nodes)
    {
      ScoreInfos info = new ScoreInfos();
      switch (node.Attributes["type"].Value)
      {
        case "MultiKill" : 
          {
            info.type = DeathType.MultiKill;
          } break;
        case "Bullet": 
          {
            info.type = DeathType.Bullet;
          } break;
        case "HeadShot": 
          {
            info.type = DeathType.HeadShot;
          } break;
        case "GrenadeExplosion": 
          {
            info.type = DeathType.GrenadeExplosion;
          } break;
        case "BazookaExplosion": 
          {
            info.type = DeathType.BazookaExplosion;
          } break;
        case "QuadzookaExplosion": 
          {
            info.type = DeathType.QuadzookaExploision;
          } break;
        case "ArtilleryExplosion": 
          {
            info.type = DeathType.ArtilleryExploision;
          } break;
        case "RailGun":
          {
            info.type = DeathType.RailGun;
          } break;
        case "PsychoShot":
          {
            info.type = DeathType.PsychoShot;
          } break;
        case "FreezeShot":
          {
            info.type = DeathType.FreezeShot;
          } break;
        case "GravityShot":
          {
            info.type = DeathType.GravityShot;
          } break;
        case "FireShot":
          {
            info.type = DeathType.FireShot;
          } break;
        case "XRayShot":
          {
            info.type = DeathType.XRayShot;
          } break;
        case "ElectroShot":
          {
            info.type = DeathType.ElectroShot;
          } break;
      }
      info.score = XmlHelper.GetIntAttribute(node, "score");
      scoreDescr.Add(info);
    }
  }
  
  public int GetSurvivalScore()
  {
    // Added scores are whole numbers, so flooring only trims any fractional combo bonus.
    return Mathf.FloorToInt(_totalScore);
  }

  public int GetCurrentWaveScore()
  {
    // Points gained since the last wave change, computed from floored totals.
    return Mathf.FloorToInt(_totalScore) - Mathf.FloorToInt(_totalScorePreviousWave);
  }
  
  public bool IsNewSessionHighScore()
  {
    // True once this session's best has passed the record captured in Awake.
    return Singleton.PlayerData.SurvivalScoreForSession > _oldTotalScore;
  }

}

public class UltraKillInfo
{
  /// <summary>
  /// Each member is a distinct bit, so several states can be combined in one int mask.
  /// </summary>
  public enum EnemyState
  {
    DEFAULT = 1 << 0,
    CRAZY = 1 << 1,
    ICE_BLOCK = 1 << 2,
    FLYING = 1 << 3,
    FIRING = 1 << 4,
    POISONED = 1 << 5,
    STUN = 1 << 6,
    ELECTROSHOCK = 1 << 7,
    SURRENDERING = 1 << 8
  }

  /// <summary>
  /// The enemy that died, the state mask and the last hit that landed, as given to the constructor.
  /// </summary>
  public AIBehaviour KilledEnemy;
  public int StatesMask;
  public HitDescriptor LastHitInfo;

  public UltraKillInfo(AIBehaviour enemy, int mask, HitDescriptor hitDescr)
  {
    KilledEnemy = enemy;
    StatesMask = mask;
    LastHitInfo = hitDescr;
  }
}
