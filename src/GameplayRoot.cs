/*
 * Keeps one scene-wide instance that tracks the state of a running level and exposes it through
 * static members. Awake registers the instance for gameplay messages, and the On-prefixed handlers
 * named after those messages set flags such as level finished, stage failed or player fallen.
 * Update turns those flags into at most one ConditionMet message per condition, and it can report
 * that condition again only after it has stopped holding. Flow changes requested by stages,
 * triggers and vantage points are held in _wantFlow while a cutscene flow is active, then sent
 * when it ends. A post-stage delay counter gates CompleteCondition and ReadyShowReward, and
 * endless mode adds wave counting, spy spawning and accumulated guaranteed rewards.
 */
using UnityEngine;

public class GameplayRoot : MonoBehaviour
{
    /// <summary>
    /// Reason why condition was met
    /// </summary>
    private enum ConditionReportedType
    {
        /// <summary>
        /// NONE means nothing is reported, so Update checks the conditions each frame. Any other
        /// value records which condition was reported, so its ConditionMet is not sent again while
        /// that condition holds.
        /// </summary>
        NONE = 0,
        WIN_CONDITION,
        LEVEL_LOSE_CONDITION,
        LOSE_CONDITION,
        /// <summary>
        /// Used in endless mode when a group of waves is done and its reward can be shown.
        /// </summary>
        NEED_SHOW_REWARD_CONDITION
    }

    /// <summary>
    /// bool value of condition status/bool value whether condition was reported or not
    /// </summary>
    private ConditionReportedType _isConditionMetAndReported;

    /// <summary>
    /// Bool value of level status
    /// </summary>
    private bool  _isLevelFinished;
    
    /// <summary>
    /// need show endless wave reward
    /// </summary>
    private bool _needShowRewardEndless;
    
    /// <summary>
    /// Bool value of stage status
    /// </summary>
    private bool _isStageFailed;

    /// <summary>
    /// Bool value need always stay stationary
    /// </summary>
    private bool _needToStationary;
    
    /// <summary>
    /// Bool value need shooting flow after cutscene
    /// </summary>
    private bool _setFlowFromCutscene;

    /// <summary>
    /// what type of flow need after cutscene
    /// </summary>
    private FlowTypes _wantFlow;

    /// <summary>
    /// With player hp at zero or below, this flag makes LoseCondition true.
    /// </summary>
    private bool _playerFallen;

    private EGamePlayType _gameplayType;

    private bool _ackackMode;

    private ETankTutorial _tankTutorial;

    /// <summary>
    /// One more than the last index received in OnWaveNumberChange. It is compared with
    /// lastShowedWaveReward so each wave number reports its reward once.
    /// </summary>
    private int _endlessModeWavesCount;

    /// <summary>
    /// Seconds of started, unpaused gameplay. Update does not advance it while a cutscene whose
    /// Scipable flag is true is playing.
    /// </summary>
    private float _gameplayTime;
    private bool _isGamePaused;

    /// <summary>
    /// These totals grow through the PlayerAddGuaranteedReward handlers and the spy reward, and
    /// return to zero only in OnClearGuaranteedRewards.
    /// </summary>
    private int _guaranteedEndlessRewardXP;
    private int _guaranteedEndlessRewardSC;
    private int _guaranteedEndlessRewardHC;
    private int _guaranteedEndlessRewardAP;
    /// <summary>
    /// Wave count for which the endless reward was last reported; 0 means none yet.
    /// </summary>
    private int lastShowedWaveReward = 0;
    /// <summary>
    /// Returns false when no instance exists, while many accessors below read Instance directly and
    /// so need a live instance.
    /// </summary>
    public static bool IsLevelFinished
    {
        get { return Exists() && Instance._isLevelFinished; }
    }

    /// <summary>
    /// Only raises a flag. WaveGroupCompleteCondition also needs endless mode, a ready reward,
    /// player hp above zero and a wave newer than the last reported one.
    /// </summary>
    public static void ShowEndlessReward()
    {
        if (Exists())
        {
            Instance._needShowRewardEndless = true;
        }
    }

    public static void HideEndlessReward()
    {
        if (Exists())
        {      
            Instance._needShowRewardEndless = false;
        }
    }

    public static bool NeedToStationary
    {
        get { return Instance._needToStationary; }
        set { Instance._needToStationary = value; }
    }
    
    public static bool PlayerFallen
    {
        get { return Instance._playerFallen; }
        set { Instance._playerFallen = value; }
    }

    public static EGamePlayType GameplayType
    {
        get{ return Instance._gameplayType; }
        // The message goes out after the new value is stored, so receivers that read GameplayType
        // see the new value.
        set { Instance._gameplayType = value; GameMessenger.Send(GameMessenger.Messages.SetTypeGamePlay); }
    }

    public static bool AckAckMode
    {
        get { return Instance._ackackMode; }
        set { Instance._ackackMode = value; }
    }

    public static ETankTutorial TankTutorial
    {
        get { return Instance._tankTutorial; }
        set { Instance._tankTutorial = value; }
    }

    public static int EndlessModeWavesCount
    {
        get
        {
            return Instance._endlessModeWavesCount;
        }
    }

    public static float GameplayTime
    {
        get { return Instance._gameplayTime; }
    }

    public static bool IsGamePaused
    {
        get { return Instance._isGamePaused; }
        private set { Instance._isGamePaused = value; }
    }

    public static int GuaranteedEndlessRewardXP
    {
        get { return Instance._guaranteedEndlessRewardXP; }
    }

    public static int GuaranteedEndlessRewardSC
    {
        get { return Instance._guaranteedEndlessRewardSC; }
    }

    public static int GuaranteedEndlessRewardHC
    {
        get { return Instance._guaranteedEndlessRewardHC; }
    }

    public static int GuaranteedEndlessRewardAP
    {
        get { return Instance._guaranteedEndlessRewardAP; }
    }

    private static GameplayRoot _instance = null;
    
    /// <summary>
    /// _instance holds the most recent component whose Awake ran, and every static member reaches
    /// state through it.
    /// </summary>
    private static GameplayRoot Instance
    {
        get
        {
            return _instance;
        }
    }
    
    void OnDestroy()
    {
        // Clears only if this is still the registered instance, so destroying an older copy leaves
        // a newer one in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static bool Exists()
    {
        return _instance != null;
    }
    /// <summary>
    /// Seconds left before a completed stage counts as complete. Update lowers it while the current
    /// stage's own CompleteCondition holds, and it stops just below zero.
    /// </summary>
    float _curDelay;

    /// <summary>
    /// Seconds left in which the endless multiplier stays frozen after a spawn. It counts down in
    /// Update in endless mode only.
    /// </summary>
    float _timeFreezeMultiplierAfterSpawn; 

    void Awake()
    {
        _instance = this;
        // Registers for the messages that the On-prefixed handlers below are named after.
        GameMessenger.Subscribe(GameMessenger.Messages.LastTrajectoryFinished, this);
        GameMessenger.Subscribe(GameMessenger.Messages.LastStageComplete, this);
        GameMessenger.Subscribe(GameMessenger.Messages.StageFailed, this);
        GameMessenger.Subscribe(GameMessenger.Messages.StageComplete, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerOccupiedVantagePoint, this);
        GameMessenger.Subscribe(GameMessenger.Messages.WaveNumberChange, this);
        GameMessenger.Subscribe(GameMessenger.Messages.SpawnedSpy, this);
        GameMessenger.Subscribe(GameMessenger.Messages.StartCutscenePlayer, this);
        GameMessenger.Subscribe(GameMessenger.Messages.EndCutscenePlayer, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerFinishedRevive, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerStartUsePowerup, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndUsePowerup, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerAddGuaranteedRewardXP, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerAddGuaranteedRewardSC, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerAddGuaranteedRewardHC, this);
        GameMessenger.Subscribe(GameMessenger.Messages.PlayerAddGuaranteedRewardAP, this);
        GameMessenger.Subscribe(GameMessenger.Messages.ClearGuaranteedRewards, this);
        Application.targetFrameRate = 60;

        // Resets the level state so a new instance starts with no condition reported, no cutscene,
        // and zero time and waves.
        _isConditionMetAndReported      = ConditionReportedType.NONE;
        _isStageFailed                  = false;
        _needToStationary               = false;
        _isLevelFinished                = false;
        _playerFallen                   = false;
        _setFlowFromCutscene            = false;
        _wantFlow                       = FlowTypes.NoneFlow;
        _isGameplayInitialized          = false;
        _isGameplayStarted              = false;
        _gameplayTime                   = 0;
        _endlessModeWavesCount          = 0;
        _playingCutscene                = null;
        _airStrikeUse                   = false;
        lastShowedWaveReward = 0;
        _curDelay = 0;
        _timeFreezeMultiplierAfterSpawn = 0;
    }
    void Start()
    {
        // Non-standard modes keep this delay until SetDelayCompleteFailedCondition changes it,
        // because OnStageComplete reloads it only in standard gameplay.
        _curDelay = Singleton.PlayerData.DelayAfterStageComplete;

    }
    void Update()
    {
        // Conditions are checked in priority order: win, then stage failed, then player dead, then
        // endless wave group. A frame in which several hold reports only the first.
        if (_isConditionMetAndReported == ConditionReportedType.NONE)
        {
            if (WinLevelCondition())
            {
                _isConditionMetAndReported = ConditionReportedType.WIN_CONDITION;
                
                // Arcade and endless wins are recorded in the state, but no ConditionMet is sent
                // for them here.
                switch (_gameplayType)
                {
                    case EGamePlayType.GAMEPLAY_ARCADE:
                        break;

                    case EGamePlayType.GAMEPLAY_ENDLESS:
                        break;

                    default:
                        WinLoseConditionDescriptor winConditionMetDescriptor = new WinLoseConditionDescriptor();
                        winConditionMetDescriptor.type = ResultConditionType.MissionWin;
                        GameMessenger.Send(GameMessenger.Messages.ConditionMet, winConditionMetDescriptor);
                        break;
                }
            }
            else if (LoseLevelCondition())
            {
               _isConditionMetAndReported = ConditionReportedType.LEVEL_LOSE_CONDITION;
               WinLoseConditionDescriptor loseConditionMetDescriptor = new WinLoseConditionDescriptor();
               loseConditionMetDescriptor.type = ResultConditionType.MissionFailed;
               GameMessenger.Send(GameMessenger.Messages.ConditionMet, loseConditionMetDescriptor);
            }
            else if (LoseCondition())
            {
                _isConditionMetAndReported = ConditionReportedType.LOSE_CONDITION;
                WinLoseConditionDescriptor loseConditionMetDescriptor = new WinLoseConditionDescriptor();
                loseConditionMetDescriptor.type = ResultConditionType.MissionFailedPlayerDead;
                GameMessenger.Send(GameMessenger.Messages.ConditionMet, loseConditionMetDescriptor);
            }
            else if (WaveGroupCompleteCondition())
            {
                 _isConditionMetAndReported = ConditionReportedType.NEED_SHOW_REWARD_CONDITION;
                 WinLoseConditionDescriptor WaveConditionMetDescriptor = new WinLoseConditionDescriptor();
                 WaveConditionMetDescriptor.type = ResultConditionType.MissionEndlessFinishedWaveGroup;
                 GameMessenger.Send(GameMessenger.Messages.ConditionMet, WaveConditionMetDescriptor);
                // Remembering the wave makes WaveGroupCompleteCondition false until the wave count
                // rises, which lets the branch below return the state to NONE.
                lastShowedWaveReward = _endlessModeWavesCount;
            }
        }
        else if((!LoseCondition() && _isConditionMetAndReported == ConditionReportedType.LOSE_CONDITION)
             || (!WinLevelCondition() && _isConditionMetAndReported == ConditionReportedType.WIN_CONDITION)
             || (!LoseLevelCondition() && _isConditionMetAndReported == ConditionReportedType.LEVEL_LOSE_CONDITION)
             || (!WaveGroupCompleteCondition() && _isConditionMetAndReported == ConditionReportedType.NEED_SHOW_REWARD_CONDITION))
        {
            _isConditionMetAndReported = ConditionReportedType.NONE;
        }

        if (GameInput.GetButtonDown(GameInput.Buttons.Pause))
        {
            PopupManager.CreatePauseMenuPopup();   
        }

        if (!IsGamePaused)
        {
            if (_playingCutscene == null || _playingCutscene.Scipable == false)
            {
                if (_isGameplayStarted)
                {
                    _gameplayTime += Time.deltaTime;
                }
            }
            
        }

        // Example: with a delay of 2, ReadyShowReward turns true after about 1.5 seconds of a
        // completed stage, and CompleteCondition turns true after about 2.
        if (LevelRoot.CurrentStage != null && LevelRoot.CurrentStage.CompleteCondition && _curDelay >= 0)
        {
            _curDelay -= Time.deltaTime;
        }

        // Starting from 0, the first endless frame still counts as frozen, because
        // IsEndlessMultiplierFreeze tests for zero or above.
        if (GameplayType == EGamePlayType.GAMEPLAY_ENDLESS && _timeFreezeMultiplierAfterSpawn >= 0)
        {
            _timeFreezeMultiplierAfterSpawn -= Time.deltaTime;
        }
    }


    /// <summary>
    /// bool value whether stage was done or not
    /// </summary>
    public static bool CompleteCondition
    {
        // A stage without vantage points counts as complete at once, before the null and delay
        // checks. Any other stage must report complete, and _curDelay must have run below zero.
        get
        {
            if (!Exists())
            {
                return false;
            }
            else if(LevelRoot.CurrentStage != null
                && (LevelRoot.CurrentStage.VantagePoints == null
                || LevelRoot.CurrentStage.VantagePoints.Length == 0)) 	// tutorial_4
            {
                return true;
            }
			
            if (LevelRoot.CurrentStage == null)
            {
                return false;
            }
            
            if (LevelRoot.CurrentStage.CompleteCondition == false)
            {
                return false;
            }

            if (Instance._curDelay >= 0)
            {
                return false;
            }

            return true;
        }
    }


    /// <summary>
    /// bool value whether stage was done or not
    /// </summary>
    public static bool ReadyShowReward
    {
        // Makes the same checks as CompleteCondition but passes once _curDelay drops below 0.5, so
        // the reward can show half a second before the stage counts as complete.
        get
        {
            if (!Exists())
            {
                return false;
            }
            else if (LevelRoot.CurrentStage != null
                && (LevelRoot.CurrentStage.VantagePoints == null
                || LevelRoot.CurrentStage.VantagePoints.Length == 0)) 	// tutorial_4
            {
                return true;
            }

            if (LevelRoot.CurrentStage == null)
            {
                return false;
            }

            if (LevelRoot.CurrentStage.CompleteCondition == false)
            {
                return false;
            }

            if (Instance._curDelay >= 0.5f)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// try to determine whether standart win condition was met
    /// BY DEFAULT, only if spawn manager was finished (no enemies, nobody appears) and player is still in a game (has health)
    /// </summary>
    /// <returns>true if win condition was met</returns>
    private bool WinLevelCondition()
    {
        // Needs the level marked finished by the last-trajectory, last-stage or revive handler, no
        // failed stage, and player hp above zero.
        return !_isStageFailed 
            && _isLevelFinished 
            && GameStatistic.GetValueInt("hp_player") > 0;
    }

    private bool LoseLevelCondition()
    {
        return _isStageFailed;
    }

    private bool LoseCondition()
    {
        // Player death needs both the fallen flag and hp at zero or below; low hp alone does not
        // lose the level.
        return _playerFallen && !(GameStatistic.GetValueInt("hp_player") > 0);
    }

    private bool WaveGroupCompleteCondition()
    {
        // All six checks must hold, and the last one keeps a wave number from reporting its reward
        // twice.
        return GameplayType == EGamePlayType.GAMEPLAY_ENDLESS 
            && !_isStageFailed 
            && _needShowRewardEndless
            && ReadyShowReward
            && (GameStatistic.GetValueInt("hp_player") > 0)
            && lastShowedWaveReward < _endlessModeWavesCount;
    }
    
    void OnLastTrajectoryFinished()
    {
        // Ignored while any condition is reported, so this message does not mark the level
        // finished over a reported result.
        if (_isConditionMetAndReported == ConditionReportedType.NONE)
        {
            _isLevelFinished = true;
        }
    }


    /// <summary>
    /// Turn ON level Condition (в нудных случаях)
    /// </summary>
    void OnLastStageComplete()
    {
        if (_isConditionMetAndReported == ConditionReportedType.NONE)
        {
            _isLevelFinished = true;
        }
        // Set whatever the reported state is, so a later revive can still mark the level finished.
        _isLastStageComplete = true;
    }

    public bool _isLastStageComplete = false;
    
    public void OnPlayerFinishedRevive()
    {
        // After a revive on the last stage, clearing the state and marking the level finished lets
        // Update report the win on its next pass if player hp is above zero.
        if (_isLastStageComplete)
        {
            _isConditionMetAndReported = ConditionReportedType.NONE;
            _isLevelFinished = true;
        }
    }

    /// <summary>
    /// Example: receiving 2 sets the wave count to 3 and looks up spy info for wave 3.
    /// </summary>
    void OnWaveNumberChange(int count)
    {
        // A new wave makes WinLevelCondition false until a finish message arrives again.
        _isLevelFinished = false;
        _endlessModeWavesCount = count+1;

        GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
        _spyInfo = Singleton.GameEventsManager.GetSpyInfoByIndexWave(_endlessModeWavesCount);

        // The spy roll runs only when both spy info and event info exist; otherwise _needSpawnSpy
        // keeps its previous value. Example: with an appear probability of 0.3, a roll of 0.2
        // requests a spy if fewer than the per-event maximum have spawned on this wave.
        if (_spyInfo != null && eventInfo != null)
        {
            int countSpyOnWave = 0;
            // TryGetValue leaves 0 when the wave has no entry yet.
            eventInfo.CountSpiesSpawnedOfWaves.TryGetValue(_endlessModeWavesCount, out countSpyOnWave);
            _needSpawnSpy = UnityEngine.Random.Range(0f, 1f) < _spyInfo.AppearProbOnWave &&
                            countSpyOnWave < _spyInfo.MaxSpiesNumberOnWavePerEvent;
        }
    }

    SpyInfo _spyInfo = null;
    bool _needSpawnSpy = false;
    public static bool NeedSpawnSpy
    {
        get { return Instance._needSpawnSpy; }
    }

    /// <summary>
    /// Clears the spawn request and adds the spy's AP reward to the guaranteed total. It then saves
    /// one more spawned spy for the current wave in the event info, which the next roll on that
    /// wave checks against the maximum.
    /// </summary>
    public void OnSpawnedSpy()
    {
        _needSpawnSpy = false;
        if (_spyInfo != null)
        {
            OnPlayerAddGuaranteedRewardAP(_spyInfo.GetRewardAP());
        }

        GameEventInfo eventInfo = EndlessEventHelper.GetCurrentEventInfo();
        if (eventInfo != null)
        {
            int countSpiesSpawnedOfWave = 0;
            eventInfo.CountSpiesSpawnedOfWaves.TryGetValue(_endlessModeWavesCount, out countSpiesSpawnedOfWave);

            eventInfo.CountSpiesSpawnedOfWaves[_endlessModeWavesCount] = countSpiesSpawnedOfWave + 1;
            EndlessEventHelper.SaveEventInfo(eventInfo);
        }
    }

    bool _isGameplayInitialized = false;
    public static bool IsGameplayInitialized
    {
        get { return Instance._isGameplayInitialized; }
        set
        {
            Instance._isGameplayInitialized = true;
            Loading.IAmLoadedLevelAndIAmReady();
        }
    }


    bool _isGameplayStarted = false;
    public static bool IsGameplayStarted
    {
        get { return Exists() && Instance._isGameplayStarted; }
        set
        {
            Instance._isGameplayStarted = true;
            
            // A stage that is already complete at start, such as one without vantage points,
            // begins in the running flow; otherwise shooting starts.
            if (CompleteCondition)
            {
                GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.RunningFlow);
            }
            else
            {
                GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.ShootingFlow);
            }

            // Mission stats are reset, stage start and change messages go out, allies spawn for
            // the current stage, and the level's ambient sound plays if a description is loaded.
            Singleton.AchievementsManager.ResetMissionStats();
            GameMessenger.Send(GameMessenger.Messages.CurrentStageStart);
            GameMessenger.Send(GameMessenger.Messages.CurrentStageChanged);
            AIAllySpawnSystem.SpawnForInitialStage(LevelRoot.CurrentStage);

            if (LevelRoot.LoadedLevelDescription != null)
            {
                Singleton.SoundManager.PlayAmbient(LevelRoot.LoadedLevelDescription.ambientTheme);    
            }
        }
    }
    
    void OnStageFailed()
    {
        _isStageFailed = true;
        // While a cutscene flow is active, the running flow is kept in _wantFlow and sent when the
        // cutscene flow ends.
        if (CanSetFlowNow())
        {
            GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.RunningFlow);
        }
        else
        {
            _wantFlow = FlowTypes.RunningFlow;
        }
    }

    void OnStageComplete()
    {
        // While fewer than two levels have been passed, standard gameplay reports stages as
        // tutorial stages.
        if (Singleton.LevelProgression.PassedLevelsCount < 2 &&  GameplayType == EGamePlayType.GAMEPLAY_STANDART)
        {
            GameAnalytics.TutorialStageComplete(LevelRoot.CurrentStageIndex.ToString());
        }
        else
        {
            GameAnalytics.StageComplete(LevelRoot.CurrentStageIndex.ToString());
        }


		// On the end stage nothing further happens: there is no flow change and no delay reset.
		if (LevelRoot.IsEndStage)
		{
			return;
		}
        
        // Outside standard gameplay, running also waits for ReadyToRun, and a refused request is
        // kept in _wantFlow.
        if (CanSetFlowNow() && ReadyToRun)
        {
            GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.RunningFlow);
        }
        else
        {
            _wantFlow = FlowTypes.RunningFlow;
        }
        // Restarting the delay makes CompleteCondition false again for the new wait, in standard
        // gameplay only.
        if (GameplayType == EGamePlayType.GAMEPLAY_STANDART)
        {
            _curDelay = Singleton.PlayerData.DelayAfterStageComplete;
        }
    }

    bool _readyToRun = false;
    public static bool ReadyToRun
    {
        get
        {
            // Equivalent to standard gameplay, or the stored flag in any other mode.
            return GameplayType == EGamePlayType.GAMEPLAY_STANDART || (GameplayType != EGamePlayType.GAMEPLAY_STANDART
                && Instance._readyToRun);
        }
        set
        {
            Instance._readyToRun = value;
        }
    }

    /// <summary>
    /// Do current stage need running (player not on VP), or not (next stage is end, no more trajectories, e.t.c)
    /// </summary>
    public static bool NeedToRun
    {
        get
        {
            // Running is needed only when a next stage exists, the current one is not the end
            // stage, running is allowed and the stage counts as complete.
            return LevelRoot.CurrentStage && !LevelRoot.IsEndStage && LevelRoot.NextStage != null 
                                          && ReadyToRun && CompleteCondition;
        }
    }

    /// <summary>
    /// If VP is not over yet (we do not reach visina, or trajectory was finished), we must start shooting after run
    /// </summary>
    public static bool NeedToShoot
    {
        get
        {
            // False without a current stage. Otherwise it is true while the stage is neither
            // complete, including its delay, nor failed.
            return LevelRoot.CurrentStage ? (!CompleteCondition && !LevelRoot.CurrentStage.CompleteFailed) : false;
        }
    }
    
    
    /// <summary>
    /// Sends the flow at once, without the deferral that SetFlow_Trigger applies during a cutscene
    /// flow.
    /// </summary>
    public static void SetFlow_Cutscene(FlowTypes newFlow)
    {
        GameMessenger.Send(GameMessenger.Messages.FlowChanged, newFlow);
    }
    CutscenePlayer _playingCutscene = null;
    void OnStartCutscenePlayer(CutscenePlayer cutscene)
    {
        _playingCutscene = cutscene;
    }
    
    /// <summary>
    /// Saves the player's current flow as the one to restore. Flow requests that arrive before the
    /// cutscene flow ends overwrite it, so the last request wins.
    /// </summary>
    public static void StartCutsceneFlow()
    {
        Instance._wantFlow = PlayerRoot.CurrentFlowType;
        Instance._setFlowFromCutscene = true;
        GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.CutsceneFlow);
    }
    
    void OnEndCutscenePlayer(CutscenePlayer cutscene)
    {
        // This handler and EndCutsceneFlow both resend the saved flow, but the cleared flag means
        // only the first of them to run does so.
        if (_setFlowFromCutscene)
        {
            GameMessenger.Send(GameMessenger.Messages.FlowChanged, _wantFlow);
            _setFlowFromCutscene = false;
        }

        _playingCutscene = null;
    }
    
    public static void EndCutsceneFlow()
    {
        if (Instance._setFlowFromCutscene)
        {
            GameMessenger.Send(GameMessenger.Messages.FlowChanged, Instance._wantFlow);
            Instance._setFlowFromCutscene = false;
        }
    }

    public static void SetFlow_Trigger(FlowTypes newFlow)
    {
        if (CanSetFlowNow())
        {
            GameMessenger.Send(GameMessenger.Messages.FlowChanged, newFlow);
        }
        else
        {
            Instance._wantFlow = newFlow;
        }
    }


    void OnPlayerOccupiedVantagePoint(VantagePoint vp)
    {
        // When flows can be set, a vantage point on an already complete stage starts no shooting.
        // During a cutscene flow, shooting is saved unconditionally to run afterwards.
        if (CanSetFlowNow())
        {
            if (!CompleteCondition)
            {
                GameMessenger.Send(GameMessenger.Messages.FlowChanged, FlowTypes.ShootingFlow);
            }
        }
        else
        {
            _wantFlow = FlowTypes.ShootingFlow;
        }
    }

    static bool CanSetFlowNow()
    {
        // False only while a flow set by StartCutsceneFlow is waiting to be restored.
        return !Instance._setFlowFromCutscene;
    }

    public static void PauseGame()
    {
        // The guards make repeated pause or resume calls do nothing.
        if (!IsGamePaused)
        {
            TimeManager.Pause();
            IsGamePaused = true;
            Singleton.SoundManager.PauseSounds();
        }
    }

    public static void ResumeGame()
    {
        if (IsGamePaused)
        {
            TimeManager.Resume();
            IsGamePaused = false;
            Singleton.SoundManager.ResumeSounds();
        }
    }

    private bool _airStrikeUse;
    public static bool AirStrikeUse
    {
        get { return _instance._airStrikeUse; }
    }
    void OnPlayerStartUsePowerup(PowerupBase powerup)
    {
        // Only air strike powerups toggle the flag; other powerups are ignored.
        if (powerup is PowerupAirStrike)
        {
            _airStrikeUse = true;
        }
    }
    void OnPlayerEndUsePowerup(PowerupBase powerup)
    {
        if (powerup is PowerupAirStrike)
        {
            _airStrikeUse = false;
        }
    }

    /// <summary>
    /// The reward handlers only add amounts to running totals; nothing here caps or checks them.
    /// </summary>
    void OnPlayerAddGuaranteedRewardXP(int xpReward)
    {
        _guaranteedEndlessRewardXP += xpReward;
    }

    void OnPlayerAddGuaranteedRewardSC(int scReward)
    {
        _guaranteedEndlessRewardSC += scReward;
    }

    void OnPlayerAddGuaranteedRewardHC(int hcReward)
    {
        _guaranteedEndlessRewardHC += hcReward;
    }

    void OnPlayerAddGuaranteedRewardAP(int apReward)
    {
        _guaranteedEndlessRewardAP += apReward;
    }

    void OnClearGuaranteedRewards()
    {
        _guaranteedEndlessRewardXP = 0;
        _guaranteedEndlessRewardSC = 0;
        _guaranteedEndlessRewardHC = 0;
        _guaranteedEndlessRewardAP = 0;
    }

    /// <summary>
    /// Freezes when the current stage reports complete, or when a player exists and is not in the
    /// shooting flow.
    /// </summary>
    static bool NeedFreezeEndlessMultiplier()
    {
        return (LevelRoot.CurrentStage != null && LevelRoot.CurrentStage.CompleteCondition) || 
            (PlayerRoot.Exist && !(PlayerRoot.CurrentFlowType == FlowTypes.ShootingFlow));
    }

    public static bool IsEndlessMultiplierFreeze()
    {
        if (!Exists())
        {
            return false;
        }

        // The multiplier is also frozen while the post-spawn timer is at zero or above, or when
        // PlayerRoot asks for it.
        return NeedFreezeEndlessMultiplier() || Instance._timeFreezeMultiplierAfterSpawn >= 0 ||
               PlayerRoot.NeedFreezeEndlessMultiplier;
    }

    public static void SetDelayCompleteFailedCondition(float delay)
    {
        if (!Exists())
        {
            return;
        }
        // Replaces the post-stage delay directly. A negative value lets CompleteCondition pass as
        // soon as the stage reports complete.
        Instance._curDelay = delay;
    }

    public static void SetTimeFreezeMultiplierAfterSpawn(float delay)
    {
        if (!Exists())
        {
            return;
        }
        // Example: 1.5 keeps the endless multiplier frozen for about 1.5 seconds of endless
        // gameplay.
        Instance._timeFreezeMultiplierAfterSpawn = delay;
    }
}
