/*
 * Spawns human AI enemies at this object's position and decides which enemy settings it spawns,
 * using the StageRoot on the transform's root. Squad-driven spawners either take squad entries by
 * explicit index or split the squad list into slices across all such spawners. Other types repeat
 * one enemy, resolved from the stage tier, SpawnCount times. The settings and the reachable
 * firepoints are both cached. Each spawned wrapper is positioned, initialised and possibly marked
 * as the spy.
 */
using PaperPlaneTools;
using System;
using UnityEngine;
using System.Collections.Generic;

public class AIHumanSpawner : AISpawnObject {

	public bool AddSpy = false;
    public AIHumanEnemyType EnemyType;
	
	private List<AIConfiguration.SquadData.EnemySetting> _enemySettingsToSpawn;
	public override List<AIConfiguration.SquadData.EnemySetting> EnemySettingsToSpawn {
		get {			
			// Computed on first read from the stage's tier and squad data with no index list, so a
			// squad spawner takes its slice; the ReinitilizeSpawning overloads replace this cache.
			if( _enemySettingsToSpawn == null ){
				var stageRoot = transform.root.GetComponent<StageRoot>();
				_enemySettingsToSpawn = CalcEnemyIDsToSpawn(stageRoot.Info.HumanEnemyTier, stageRoot.SquadData, null);
			}
			return _enemySettingsToSpawn;
		}
	}

	protected List<AIConfiguration.SquadData.EnemySetting> CalcEnemyIDsToSpawn(string tierID, AIConfiguration.SquadData squadData,List<int> squadEnemies){

		List<AIConfiguration.SquadData.EnemySetting> calculatedSettings = new List<AIConfiguration.SquadData.EnemySetting>();

        if( EnemyType == AIHumanEnemyType.BY_SQUAD_SETTING)
        {
            var stageRoot = transform.root.GetComponent<StageRoot>();
            if (stageRoot != null)
            {
				// An explicit index list picks entries directly in list order, and a repeated
				// index adds that entry twice.
				if(squadEnemies != null){
					foreach(var ind in squadEnemies){
						// Writes the idea counts into squadData's own entries before adding them,
						// so the shared squad data is updated too.
						squadData.EnemySettings[ind].MaxAxisIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "axis");
						squadData.EnemySettings[ind].MaxHardIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "hard");
						squadData.EnemySettings[ind].MaxSoftIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "soft");
						calculatedSettings.Add(squadData.EnemySettings[ind]);

					}
				}
				else{
                	var humanSpanwners = new List<AIHumanSpawner>(stageRoot.GetComponentsInChildren<AIHumanSpawner>());
                	humanSpanwners.RemoveAll(s => s.EnemyType != AIHumanEnemyType.BY_SQUAD_SETTING);
                	// Each slice is divider entries long, at least 1, and the last spawner also
                	// takes the remainder. With 7 settings and 3 spawners, divider is 2, giving
                	// indices 0-1, 2-3 and 4-6. With 2 settings and 3 spawners, divider is 1 and
                	// the remainder stays 0.
                	var divider = Mathf.Max(1,squadData.EnemySettings.Length / humanSpanwners.Count);
                	int spawnerIndex = humanSpanwners.IndexOf(this);
                	var residualToLastSpawner = 0;
                	if(spawnerIndex == humanSpanwners.Count - 1 && squadData.EnemySettings.Length / humanSpanwners.Count !=0 )
						residualToLastSpawner = squadData.EnemySettings.Length % humanSpanwners.Count;
					// The upper bound is clamped to the array length. In the 2-settings case the
					// third spawner starts at 2, gets an empty range and spawns nothing.
					for(var ind = spawnerIndex * divider ; ind < Mathf.Min((spawnerIndex + 1)*divider + residualToLastSpawner,squadData.EnemySettings.Length);ind ++){
						squadData.EnemySettings[ind].MaxAxisIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "axis");
						squadData.EnemySettings[ind].MaxHardIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "hard");
						squadData.EnemySettings[ind].MaxSoftIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(squadData.EnemySettings[ind].EnemyID, "soft");
						calculatedSettings.Add(squadData.EnemySettings[ind]);

					}
				}
            }
		}
		else{
			AIConfiguration.EnemyData enemyToSpawn;
			// A null tier, as the two-argument ReinitilizeSpawning passes, or a failed lookup
			// leaves the list empty.
			if(tierID !=null && Singleton.AIConfiguration.ResolveHumanTypeForTier(EnemyType, tierID, out enemyToSpawn))
			{
				AIConfiguration.SquadData.EnemySetting settingToSpawn = new AIConfiguration.SquadData.EnemySetting();
				settingToSpawn.EnemyID = enemyToSpawn.Id;
				// The same settingToSpawn is refreshed and added on each pass, so all SpawnCount
				// entries name one enemy; a SpawnCount of 0 or less adds none.
				for(int i = 0; i < SpawnCount; i++){
					settingToSpawn.MaxAxisIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(enemyToSpawn.Id, "axis");
					settingToSpawn.MaxHardIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(enemyToSpawn.Id, "hard");
					settingToSpawn.MaxSoftIdeas = Singleton.AIConfiguration.GetCountCurrencyIdeasForEnemy(enemyToSpawn.Id, "soft");
					calculatedSettings.Add(settingToSpawn);
				}
			}
		}
		return calculatedSettings;
	}

	private List<AIHumanFirepointPath> _reachableFirepoints;
	
	protected override void Start() {
		base.Start();	
		// Fills the firepoint cache only if ReachableFirepoints has not already done so; both use
		// the same calculation.
		if (_reachableFirepoints == null) {			
			var stageRoot = transform.root.GetComponent<StageRoot>();
			_reachableFirepoints = stageRoot.CalculateReachableFirepoints(transform.position, false);
		}
		Singleton.SoundManager.PlaySound(SoundManager.SOUND_START_STAGE_SPAWNER, transform.position);
	}
	
	
	
	protected override void SpawnPostProcess( AIBehaviour spawnedBehaviour ) {
		
		if( spawnedBehaviour == null ) return;
		
		spawnedBehaviour.transform.position = transform.position;
		var wrapper = spawnedBehaviour as AIHumanBehaviour_Wrapper;
		// The spy flag is cleared before OnSpawn, and the checks below read the wrapper state
		// after OnSpawn has run.
		wrapper.IsSpy = false;
		wrapper.OnSpawn( transform.root.GetComponent<StageRoot>(),this );
		// Bosses, enemies that already hold a fire point, and enemies whose parent spawner is
		// missing or has no reachable firepoints return here and are never made spies.
		if(wrapper.IsBoss || wrapper.CurrentFP != null || wrapper.ParentSpawner == null ||  wrapper.ParentSpawner != null && (wrapper.ParentSpawner.ReachableFirepoints == null || wrapper.ParentSpawner.ReachableFirepoints.Count == 0))
			return;

        // setting spy flag
		if((LevelRoot.LoadedLevelDescription.missionWithSpy && AddSpy && LevelRoot.SpyCounts == 0) || GameplayRoot.NeedSpawnSpy)
		{
			// The AddSpy path needs SpyCounts to be 0, and this increment closes that path
			// afterwards; NeedSpawnSpy alone also leads here whatever the count.
			wrapper.IsSpy = true;
			LevelRoot.SpyCounts ++;
			GameMessenger.Send( GameMessenger.Messages.SpawnedSpy );
			
		}	
	}

    public List<AISpawnRequest> ListAISpawnRequests()
    {
        // Builds one request per cached setting, in the same order, copying weapon, damage
        // multipliers and vulnerabilities, and leaves Initializer null.
        var spawnRequests = new List<AISpawnRequest>(EnemySettingsToSpawn.Count);
        foreach (var es in EnemySettingsToSpawn)
        {
            var spawnReq = new AISpawnRequest();
            spawnReq.EnemyID = es.EnemyID;
            spawnReq.ExplosionDamageMultiply = es.ExplosionDamageMultiply;
            spawnReq.OtherWeaponDamageMultiply = es.OtherWeaponDamageMultiply;
            spawnReq.VulnerabilityWeaponDamageMultiply = es.VulnerabilityWeaponDamageMultiply;
            spawnReq.WeaponID = es.WeaponID;
			spawnReq.FreezeVulnerability = es.FreezeVulnerability;
			spawnReq.StunVulnerability = es.StunVulnerability;
			spawnReq.FlameVulnerability = es.FlameVulnerability;
			spawnReq.AnigravityVulnerability = es.AntiGravityVulnerability;
			spawnReq.PoisonVulnerability = es.PoisonVulnerability;
			spawnReq.PsychoVulnerability = es.PsychoVulnerability;
			spawnReq.RailVulnerability = es.RailVulnerability;
			spawnReq.AntitankVulnerability = es.AntitankVulnerability;
			spawnReq.StandardVulnerability = es.StandardVulnerability;
            spawnReq.Initializer = null;
            spawnRequests.Add(spawnReq);
        }
        return spawnRequests;
    }

    public List<AIHumanFirepointPath> ReachableFirepoints
    {
        get
        {
			// Computed on first use from this spawner's position, then reused.
			if (_reachableFirepoints == null) {			
				var stageRoot = transform.root.GetComponent<StageRoot>();
				_reachableFirepoints = stageRoot.CalculateReachableFirepoints(transform.position, false);
			}
			return _reachableFirepoints;
        }
    }

	public void ReinitilizeSpawning(){
		// Restarts with the cached settings unchanged and passes true, where the three-argument
		// overload passes false.
		RestartSpawn(true);	
	}
	
	public void ReinitilizeSpawning(AIConfiguration.SquadData squadData, List<int> squadPeoples){
		// Only replaces the cached settings, using a null tier, and does not restart spawning.
		_enemySettingsToSpawn = CalcEnemyIDsToSpawn(null, squadData, squadPeoples);
	}

	public void ReinitilizeSpawning(string tierID, AIConfiguration.SquadData squadData, List<int> squadPeoples){
		// Replaces the cache before calling RestartSpawn.
		_enemySettingsToSpawn = CalcEnemyIDsToSpawn(tierID, squadData, squadPeoples);
		RestartSpawn(false);	
	}
	
}
