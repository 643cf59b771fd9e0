/*
 * Spawns a configured list of enemies at this object's position, one entry at a time with delays,
 * and tracks which of them are still alive. The component disables itself in Awake; a launcher
 * enabling it or a call to RestartSpawn starts the run, OnEnable clears the alive list and starts
 * SpawnCoroutine and the AIDied subscription, and OnDisable stops both. Start removes spawners
 * whose difficulty does not match the stage. Subclasses supply the enemy list and a post-spawn
 * hook, and DestroyedAllSpawned reports when the run is over.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class AISpawnObject : AISpawner
{
	// Visible settings
	public SpawnerDifficulty UseForDifficulty;
	
	public int SpawnCount;

	public float DelayBetweenSpawns;

	public float DelayBeforeStart;
	
	public abstract List<AIConfiguration.SquadData.EnemySetting> EnemySettingsToSpawn { get; }

	// Internal settings
	protected int _alreadySpawnedCount;
    
    public AIBehaviour[] AliveEnemies
    {
        get { return _aliveEnemies.ToArray(); }
    }
    
	private List<AIBehaviour> _aliveEnemies;
	
	private bool _restarted = false;

	protected virtual void Awake()
	{
		// Any spawner whose object name contains "Ally" is removed at once and never spawns.
		if (name.Contains("Ally"))
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		_aliveEnemies = new List<AIBehaviour>();

		// A default completion condition is added only when no StageCompleteFailedCondition
		// component is already present.
		if (gameObject.GetComponent<StageCompleteFailedCondition>() == null)
			gameObject.AddComponent<StageCompleteCondition_AISpawnObjectDefault>();

		// RESERVING
		enabled = false;

		_alreadySpawnedCount = 0;
	}

	protected virtual void Start()
	{
		StageRoot parentStageRoot = transform.root.GetComponent<StageRoot>();
		// Without a StageRoot at the root, or during design-time autorun, only NORMAL spawners
		// survive; otherwise a spawner survives only if it matches the stage's SpawnersDifficulty,
		// e.g. a HARD spawner in a NORMAL stage is destroyed.
		if (LevelRoot.IsDesignTimeAutorun || parentStageRoot == null)
		{
			if (UseForDifficulty != SpawnerDifficulty.NORMAL)
			{
				Destroy(gameObject);
				return;
			}
		}
		else if (UseForDifficulty != parentStageRoot.Info.SpawnersDifficulty)
		{
			Destroy(gameObject);
			return;
		}

		// START
		_alreadySpawnedCount = 0;
	}

	// called by AISpawnObjectStartStageLauncher or AISpawnObjectStartPreviousStageLauncher
	private void OnEnable()
	{
		// Entries left from an earlier run are dropped before spawning starts again.
		if (_aliveEnemies.Count > 0) { _aliveEnemies.Clear(); }

		EnableSpawner();
	}

	private void OnDisable()
	{
		StopSpawner();
	}

	// things that must be done when spawn start
	protected virtual void EnableSpawner()
	{
		// Stopping first keeps a single SpawnCoroutine running when this is called again, as from
		// RestartSpawn.
		StopCoroutine("SpawnCoroutine");
		StartCoroutine("SpawnCoroutine");

		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
	}

	// things that must be done when spawn stop
	protected virtual void StopSpawner()
	{
		StopCoroutine("SpawnCoroutine");

		GameMessenger.Subscribe(GameMessenger.Messages.AIDied, this);
		GameMessenger.Unsubscribe(GameMessenger.Messages.AIDied, this);
	}

	/// <summary>
	/// Rewinds to the first entry without clearing the alive list; with restarted true, entries
	/// marked CannotBeRespawned are skipped.
	/// </summary>
	public void RestartSpawn(bool restarted)
	{
		_alreadySpawnedCount = 0;
		_restarted = restarted;
		EnableSpawner();
	}

	private IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds( DelayBeforeStart );

		// main spawn
		while (_alreadySpawnedCount < EnemySettingsToSpawn.Count)
		{
			// Skipped entries advance at once, without waiting DelayBetweenSpawns.
			if(_restarted && EnemySettingsToSpawn[_alreadySpawnedCount].CannotBeRespawned)
			{
				_alreadySpawnedCount++;
			}
			else
			{
				// do spawning
				AISpawnRequest spawnRequest = new AISpawnRequest();
					
				spawnRequest.EnemyID = EnemySettingsToSpawn[_alreadySpawnedCount].EnemyID;

				spawnRequest.DamageMultiply = EnemySettingsToSpawn[_alreadySpawnedCount].DamageMultiply;

				spawnRequest.HealthMultiply = EnemySettingsToSpawn[_alreadySpawnedCount].HealthMultiply;

				spawnRequest.ExplosionDamageMultiply = EnemySettingsToSpawn[_alreadySpawnedCount].ExplosionDamageMultiply;

				spawnRequest.OtherWeaponDamageMultiply = EnemySettingsToSpawn[_alreadySpawnedCount].OtherWeaponDamageMultiply;

				spawnRequest.VulnerabilityWeaponDamageMultiply = EnemySettingsToSpawn[_alreadySpawnedCount].VulnerabilityWeaponDamageMultiply;

				spawnRequest.WeaponID = EnemySettingsToSpawn[_alreadySpawnedCount].WeaponID;

				spawnRequest.FreezeVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].FreezeVulnerability;

				spawnRequest.FlameVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].FlameVulnerability;

				spawnRequest.AnigravityVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].AntiGravityVulnerability;

				spawnRequest.PoisonVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].PoisonVulnerability;

				spawnRequest.PsychoVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].PsychoVulnerability;

				spawnRequest.StunVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].StunVulnerability;

				spawnRequest.RailVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].RailVulnerability;

				spawnRequest.AntitankVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].AntitankVulnerability;

				spawnRequest.StandardVulnerability = EnemySettingsToSpawn[_alreadySpawnedCount].StandardVulnerability;
				
				// The request carries the entry's enemy, weapon, damage and health multipliers and
				// all vulnerabilities.
				AIBehaviour spawnedBehaviour = AIFactory.Spawn(spawnRequest);
				
				// add enemy
				if (spawnedBehaviour != null)
				{
					spawnedBehaviour.MaxAxisIdeas = EnemySettingsToSpawn[_alreadySpawnedCount].MaxAxisIdeas;

					spawnedBehaviour.MaxHardIdeas = EnemySettingsToSpawn[_alreadySpawnedCount].MaxHardIdeas;

					spawnedBehaviour.MaxSoftIdeas = EnemySettingsToSpawn[_alreadySpawnedCount].MaxSoftIdeas;

					spawnedBehaviour.transform.position = transform.position;
					
					_aliveEnemies.Add(spawnedBehaviour);
					
					SpawnPostProcess(spawnedBehaviour);
					
					_alreadySpawnedCount++;
				}
				
				yield return new WaitForSeconds(DelayBetweenSpawns);
			}
		}
	}

	protected virtual void OnAIDied(AIBehaviour beh)
	{
		// Enemies not in the list are ignored by Remove.
		_aliveEnemies.Remove(beh);
	}

	public bool DestroyedAllSpawned
	{
		get
		{
			// && binds tighter than ||: true when there is no list, or when every entry has been
			// processed, skipped ones included, and no tracked enemy is alive; e.g. 3 entries,
			// count 3 and 1 alive gives false.
			if (EnemySettingsToSpawn == null
                || EnemySettingsToSpawn.Count == _alreadySpawnedCount && _aliveEnemies.Count == 0)
				return true;

			return false;
		}
	}

	protected abstract void SpawnPostProcess(AIBehaviour SpawnedBehaviour);
}
