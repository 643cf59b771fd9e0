using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene root of a mission. Holds the stages in play order, the level's run path and all vantage
/// points by id, follows which stage is current and announces when a stage completes or fails.
/// The description of the mission is the one handed over by the loading screen, or else the
/// one named like the loaded scene.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public StageRoot[] Stages;
	public Trajectory RunDirectionTrajectory;
	public bool DesignTimeAutorun;

	static LevelRoot _instance;
	static LevelBuilderUtility.LevelDescription _loadedLevelDescription;

	int _currentStageIndex;
	VantagePoint[] _vantagePoints;
	bool _readySent;
	bool _completeSent;
	bool _failedSent;
	int _spyCounts;

	void Awake()
	{
		_instance = this;
		if (Stages == null || Stages.Length == 0)
		{
			List<StageRoot> stages = new List<StageRoot>((StageRoot[])FindObjectsOfType(typeof(StageRoot)));
			stages.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			Stages = stages.ToArray();
		}
		List<VantagePoint> points = new List<VantagePoint>((VantagePoint[])FindObjectsOfType(typeof(VantagePoint)));
		points.Sort((a, b) => a.id.CompareTo(b.id));
		_vantagePoints = points.ToArray();
		if (RunDirectionTrajectory == null)
			RunDirectionTrajectory = GetComponentInChildren<Trajectory>();
		if (_loadedLevelDescription == null)
			_loadedLevelDescription = LevelBuilderUtility.GetLevelDescriptionByName(Application.loadedLevelName);

		// Design-time markers drop what only the editor needs before play begins.
		foreach (DesignDummy dummy in (DesignDummy[])FindObjectsOfType(typeof(DesignDummy)))
			dummy.Process();

		// The level's start cutscene, where the device allows one, goes under the first stage, whose start launches it.
		if (_loadedLevelDescription != null && _loadedLevelDescription.levelStartInfo.CutscenePrefab != string.Empty
			&& SylerenQualityRenderSettings.AllowedStartCutscenes && Stages.Length > 0)
			Utils.LoadAndInstantiateAssetByPath(_loadedLevelDescription.levelStartInfo.CutscenePrefab).transform.parent = Stages[0].transform;
	}

	void Start()
	{
		if (_loadedLevelDescription != null && GameplayRoot.Exists())
		{
			LevelBuilderUtility.GamePlayDescription gameplay = _loadedLevelDescription.gamePlayDescription;
			GameplayRoot.GameplayType = gameplay.type;
			GameplayRoot.AckAckMode = gameplay.ackackMode;
			GameplayRoot.TankTutorial = gameplay.tankTutorial;
			Singleton.SoundManager.PlayMusic(_loadedLevelDescription.musicTheme);
		}
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerReachedVantagePoint, this);
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerOccupiedVantagePoint, this);
	}

	void OnDestroy()
	{
		GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerReachedVantagePoint, this);
		GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerOccupiedVantagePoint, this);
		if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Completion and failure of the current stage are each announced once.
	/// </summary>
	void Update()
	{
		// Once every object of the level has started, the hiveminds read their periods, the loading screen may go
		// and play begins.
		if (!_readySent)
		{
			_readySent = true;
			GameMessenger.Send(GameMessenger.Messages.Init_LevelRootReady);
			if (GameplayRoot.Exists())
			{
				GameplayRoot.IsGameplayInitialized = true;
				GameplayRoot.IsGameplayStarted = true;
			}
		}
		StageRoot stage = CurrentStage;
		if (stage == null)
			return;
		if (!_completeSent && stage.CompleteCondition)
		{
			_completeSent = true;
			GameMessenger.Send(GameMessenger.Messages.StageComplete);
			// The endless mode's waves go on after its stage is cleared: its end is the player's death, not this stage.
			if (IsEndStage && GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_ENDLESS)
				GameMessenger.Send(GameMessenger.Messages.LastStageComplete);
		}
		else if (!_failedSent && !_completeSent && stage.CompleteFailed)
		{
			_failedSent = true;
			GameMessenger.Send(GameMessenger.Messages.StageFailed);
		}
	}

	/// <summary>
	/// Reaching (as the run ends in a slide) or taking a vantage point of a later stage makes that stage the
	/// current one, so that the player takes it to shoot.
	/// </summary>
	void OnPlayerReachedVantagePoint(VantagePoint vp)
	{
		OnPlayerOccupiedVantagePoint(vp);
	}

	void OnPlayerOccupiedVantagePoint(VantagePoint vp)
	{
		if (vp == null)
			return;
		StageRoot owner = vp.transform.root.GetComponent<StageRoot>();
		int index = GetStageIndex(owner);
		if (index <= _currentStageIndex)
			return;
		_currentStageIndex = index;
		_completeSent = false;
		_failedSent = false;
		GameMessenger.Send(GameMessenger.Messages.CurrentStageChanged);
		GameMessenger.Send(GameMessenger.Messages.CurrentStageStart);
	}

	static StageRoot StageAt(int index)
	{
		if (_instance == null || index < 0 || index >= _instance.Stages.Length)
			return null;
		return _instance.Stages[index];
	}

	public static LevelBuilderUtility.LevelDescription LoadedLevelDescription
	{
		get { return _loadedLevelDescription; }
		set { _loadedLevelDescription = value; }
	}

	public static bool IsDesignTimeAutorun
	{
		get { return _instance != null && _instance.DesignTimeAutorun; }
	}

	public static int CurrentStageIndex
	{
		get { return _instance == null ? -1 : _instance._currentStageIndex; }
	}

	public static StageRoot CurrentStage { get { return StageAt(CurrentStageIndex); } }

	public static StageRoot NextStage { get { return StageAt(CurrentStageIndex + 1); } }

	public static StageRoot PreviousStage { get { return StageAt(CurrentStageIndex - 1); } }

	public static bool IsEndStage
	{
		get { return _instance != null && _instance._currentStageIndex >= _instance.Stages.Length - 1; }
	}

	/// <summary>
	/// The first stage after the current one that has a vantage point to run to.
	/// </summary>
	public static StageRoot NextStageWithVantagePoint
	{
		get
		{
			for (int i = CurrentStageIndex + 1; StageAt(i) != null; i++)
				if (StageAt(i).GeneralVantagePoint != null)
					return StageAt(i);
			return null;
		}
	}

	public static int GetStageIndex(StageRoot stage)
	{
		return _instance == null || stage == null ? -1 : System.Array.IndexOf(_instance.Stages, stage);
	}

	public static VantagePoint GetVantagePointByIdx(int idx)
	{
		if (_instance == null || idx < 0 || idx >= _instance._vantagePoints.Length)
			return null;
		return _instance._vantagePoints[idx];
	}

	public static VantagePoint GetNearestVantagePoint(Vector3 position)
	{
		VantagePoint nearest = null;
		float best = float.MaxValue;
		if (_instance != null)
			foreach (VantagePoint vp in _instance._vantagePoints)
			{
				float d = (vp.transform.position - position).sqrMagnitude;
				if (d < best)
				{
					best = d;
					nearest = vp;
				}
			}
		return nearest;
	}

	public static RecapLayout RecapLayout
	{
		get { return _loadedLevelDescription == null ? RecapLayout.Default : _loadedLevelDescription.recapLayout; }
	}

	public static Trajectory RunDirection
	{
		get { return _instance == null ? null : _instance.RunDirectionTrajectory; }
	}

	public static int SpyCounts
	{
		get { return _instance == null ? 0 : _instance._spyCounts; }
		set { if (_instance != null) _instance._spyCounts = value; }
	}
}
