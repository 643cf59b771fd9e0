/*
 * Decides whether an air stage is complete or failed from counts of major units spawned, alive and
 * destroyed, which AISpawned and AIDied messages keep up to date. Each frame, Update checks the
 * child AIGroupAirPlaneSpawner components and records whether all have finished. Completion needs
 * every spawner finished, no major unit alive, and a destroyed share of at least
 * PercentDestroyAirPlane. A NeedSpawnNewWave message zeroes the counts for the next wave. In
 * arcade mode, the stage fails once the finish-time message arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class AirPlaneConvoyCompleteCondition : StageCompleteFailedCondition
{
	private	List<AIGroupAirPlaneSpawner>	_groupAirPlaneSpawners;
	private	bool							_allSpawnersFinished	=	false;
	private	int								_countSpwnedPlane		=	0;
	private	int								_countAlivePlane		=	0;
	private	int								_countDestroyedPlane	=	0;
	private bool							_isFinishTime			=	false;
	/// <summary>
	/// Share of spawned major units that must be destroyed, from 0 to 1; with 0.5, 3 destroyed out
	/// of 6 passes.
	/// </summary>
	public	float							PercentDestroyAirPlane	=	0.5f;

	private void Awake()
	{
		GameMessenger.Subscribe(GameMessenger.Messages.AISpawned, this);
		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
		GameMessenger.Subscribe(GameMessenger.Messages.NeedSpawnNewWave, this);
		GameMessenger.Subscribe(GameMessenger.Messages.ArcadeFinishTime, this);
        _allSpawnersFinished = false;
        _countSpwnedPlane = 0;
        _countDestroyedPlane = 0;
        _countAlivePlane = 0;
        _groupAirPlaneSpawners = new List<AIGroupAirPlaneSpawner>(transform.GetComponentsInChildren<AIGroupAirPlaneSpawner>());
    }
	
	private void Update()
	{
        // Starts as finished, so a stage with no child spawners counts as finished from its first
        // frame.
        _allSpawnersFinished = true;
        if (_groupAirPlaneSpawners == null || _groupAirPlaneSpawners.Count <= 0)
        {
            return;
        }
		foreach (AIGroupAirPlaneSpawner aggsp in _groupAirPlaneSpawners)
		{
			if (!aggsp.FinishedSpawn())
			{
                _allSpawnersFinished = false;
				break;
			}
		}
	}

	public override bool CompleteCondition
	{
		get
        {
            // With no units spawned at all this is true; otherwise the destroyed share must reach
            // PercentDestroyAirPlane.
            return _allSpawnersFinished && _countAlivePlane <= 0 && (_countSpwnedPlane <= 0 || (_countSpwnedPlane > 0 && (float)_countDestroyedPlane / (float)_countSpwnedPlane >= PercentDestroyAirPlane));
        }
	}
	
	public override bool FailedCondition
	{
		get
        {
            // Three ways to fail: everything is done but too few units were destroyed; outside
            // arcade mode, spawning is still going on and the destroyed share among units already
            // gone is too low, e.g. 1 of 3 is 0.33, below 0.5; or arcade time has run out.
            return _allSpawnersFinished && _countAlivePlane <= 0 && _countSpwnedPlane > 0 && (float)_countDestroyedPlane / (float)_countSpwnedPlane < PercentDestroyAirPlane ||

                   !_allSpawnersFinished && _countSpwnedPlane > 0 && (_countSpwnedPlane - _countAlivePlane > 0 && (float)_countDestroyedPlane / (float)(_countSpwnedPlane - _countAlivePlane) < PercentDestroyAirPlane && GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_ARCADE) || 
			       
                   (GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ARCADE && _isFinishTime);
		}
	}

	private void OnArcadeFinishTime()
	{
		_isFinishTime = true;
	}
	
	private void OnAISpawned(AIBehaviour spawned)
	{
		AIAirPlaneBase ai = spawned as AIAirPlaneBase;

		// Statistics count every bomber and fighter, major or not.
		if (ai as AIAirPlaneBomber != null) {
			GameStatistic.AddValue("all_bombers", 1);
		} else if (ai as AIAirPlaneFighter != null) {
			GameStatistic.AddValue("all_fighters", 1);
		}
        if (ai != null)
        {
            
            // Only major units enter the counts; all others are ignored.
            if (ai.MajorUnit)
            {
                _countSpwnedPlane++;
                _countAlivePlane++;
                return;
            }
        }
        AIParatroop par = spawned as AIParatroop;
        if (par != null && par.MajorUnit)
        {
            _countSpwnedPlane++;
            _countAlivePlane++;
        }
	}
	
	private void OnAIDied(AIBehaviour destroyed)
	{
        AIAirPlaneBase ai = destroyed as AIAirPlaneBase;
        if (ai && ai.MajorUnit)
        {
            // A unit that leaves with health left counts as gone but not destroyed, which lowers
            // the destroyed share.
            if (ai.Health <= 0.0f)
            {
                _countDestroyedPlane++;
            }
            _countAlivePlane--;
            return;
        }
        AIParatroop par = destroyed as AIParatroop;
        if (par && par.MajorUnit)
        {
            if (par.Health <= 0.0f)
            {
                _countDestroyedPlane++;
            }
            _countAlivePlane--;
            return;
        }
	}
		
	private void OnNeedSpawnNewWave()
	{
		// Finished stays false until the next Update recomputes it from the spawners.
		_allSpawnersFinished = false;
		_countSpwnedPlane = 0;
		_countAlivePlane = 0;
		_countDestroyedPlane = 0;
	}
}
