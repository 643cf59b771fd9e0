/*
 * Drops units from a moving carrier as it travels. Each SpawnedObjs entry gives an enemy ID, a
 * random count range, an optional bonus crate and a health value. Start rolls each entry's count,
 * builds a pool with one slot per unit holding that unit's entry index, and picks a distance
 * before the first drop. While gameplay runs and the carrier's AIBehaviour is alive, Update drops
 * one unit each time the object has moved past the current gap from the last drop point, then
 * rolls a new gap. Spawn draws and removes a random slot from the pool, so kinds come out in
 * random order until every rolled unit has dropped.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One kind of dropped unit; Start fills in spawnCount.
/// </summary>
public class SpawnedBaseObj {
	public string enemyID;
	public int spawnCount = 0;
    public BonusCrate bonus;
    /// <summary>
    /// Integer Random.Range excludes the max, so these defaults give 6 or 7 units.
    /// </summary>
    public int minSpawnCount = 6;
    public int maxSpawnCount = 8;
	public float health = 1.0f;
}


public class AIParatroopSpawner : AISpawner
{
	public List<SpawnedBaseObj> SpawnedObjs;
    private AIBehaviour _plane;
	public	float	MinDistanceStartSpawn = 100.0f;
	public	float	MaxDistanceStartSpawn = 140.0f;
	
	public	float	MinDistanceSpawn = 15.0f;
	public	float	MaxDistanceSpawn = 25.0f;
	
	private bool startedSpawn = false;
	
	private	float	_distanceStartSpawn = 100.0f;
	private	float	_distanceSpawn = 100.0f;
	
	private	Vector3	oldSpawnPos = Vector3.zero;

    private int _spawnCount = 10, _curSpawnCount = 0;

	/// <summary>
	/// Units without a bonus crate; exposed as MaxSpawnCount and CurSpawnCount.
	/// </summary>
	private	int	_spawnCountPeople = 0;
	private int _curSpawnCountPeople = 0;

    public int MaxSpawnCount { get { return _spawnCountPeople; } }
    public int CurSpawnCount { get { return _curSpawnCountPeople; } }

	/// <summary>
	/// One slot for each unit still to drop, holding its SpawnedObjs index.
	/// </summary>
	List<int> indexes;

    private void Awake()
    {
        // The list is replaced here, so entries have to be added between Awake and Start;
        // otherwise Start returns early and nothing drops.
        SpawnedObjs = new List<SpawnedBaseObj>();
        _plane = null;
    }

	private void Start()
	{
		if (SpawnedObjs == null || SpawnedObjs.Count <= 0)
		{
			return;
		}
        _spawnCount = 0;
        _curSpawnCount = 0;
		_spawnCountPeople = 0;
		_curSpawnCountPeople = 0;
		oldSpawnPos = transform.position;
		foreach (SpawnedBaseObj st in SpawnedObjs)
		{
            // Rolls the count and adds it to the total in one step; bonus entries count toward the
            // total but not toward people.
            _spawnCount += st.spawnCount = Random.Range(st.minSpawnCount, st.maxSpawnCount);
			if (st.bonus == null) {
				_spawnCountPeople += st.spawnCount;
			}
		}
		int i = 0;
		int total = SpawnedObjs[i].spawnCount;
		indexes = new List<int>();
		// Expands the counts into slots: counts 2 and 3 give 0,0,1,1,1. The while loop moves i
		// past entries with a zero count until j is below the running total.
		for (int j = 0; j < _spawnCount; j++)
		{
			if (i >= 0 && i < SpawnedObjs.Count)
			{
				while (j >= total)
				{
					i += 1;
					total += SpawnedObjs[i].spawnCount;
				}
			}
			if (j < total)
			{
				indexes.Add(i);
			}
		}
		_distanceStartSpawn = Random.Range(MinDistanceStartSpawn, MaxDistanceStartSpawn);

        _plane = GetComponent<AIBehaviour>();
	}

	private void Update()
	{
		if (!GameplayRoot.IsGameplayStarted)
		{
			return;
		}
        if (_plane == null || !_plane.IsAlive)
        {
            return;
        }
		if (_curSpawnCount >= _spawnCount)
        {
			return;
		}

		if (!startedSpawn)
        {
			// Straight-line distance from where the spawner stood at Start, and after that from
			// the last drop point.
			if ((oldSpawnPos - transform.position).magnitude > _distanceStartSpawn)
            {
				startedSpawn = true;
				oldSpawnPos = transform.position;
				Spawn();
				_distanceSpawn = Random.Range(MinDistanceSpawn, MaxDistanceSpawn);
			}
		}
		else
		{
			if ((oldSpawnPos - transform.position).magnitude > _distanceSpawn)
            {
				oldSpawnPos = transform.position;
				Spawn();
				_distanceSpawn = Random.Range(MinDistanceSpawn, MaxDistanceSpawn);
			}
		}
	}
	
	private void Spawn()
	{
		if (indexes.Count <= 0 || SpawnedObjs.Count <= 0)
		{
			return;
		}
		AISpawnRequest req = new AISpawnRequest();
		int found = Random.Range(0, indexes.Count);
		if (indexes[found] < SpawnedObjs.Count)
        {
			req.EnemyID = SpawnedObjs[indexes[found]].enemyID;
			AIBehaviour behav = AIFactory.Spawn(req);
			// Units appear 2 units below the carrier and 15 along world forward, parented to the
			// current stage.
			behav.transform.position = transform.position + Vector3.down * 2.0f + Vector3.forward * 15.0f;
			behav.MaxHealth = SpawnedObjs[indexes[found]].health;
			behav.transform.parent = LevelRoot.CurrentStage.transform;

            AIParatroop para = behav as AIParatroop;
            // A bomb crate arms the unit's explosion with Param2 as damage and Param1 as range;
            // otherwise the explosion is cleared, so a body hit produces no blast.
            if (SpawnedObjs[indexes[found]].bonus != null && SpawnedObjs[indexes[found]].bonus.Type == BonusCrateType.BombCrate)
            {
                para.ExploisionMinDamage = SpawnedObjs[indexes[found]].bonus.Param2;
                para.ExploisionMaxDamage = SpawnedObjs[indexes[found]].bonus.Param2;
                para.ExploisionMinRange = SpawnedObjs[indexes[found]].bonus.Param1;
                para.ExploisionMaxRange = SpawnedObjs[indexes[found]].bonus.Param1;
            }
            else
            {
                para.ExploisionMinDamage = 0.0f;
                para.ExploisionMaxDamage = 0.0f;
                para.ExploisionMinRange = 0.0f;
                para.ExploisionMaxRange = 0.0f;
                para.TotalDestroyExplosion = null;
            }
            para.bonus = SpawnedObjs[indexes[found]].bonus;
            para.EnemyID = req.EnemyID;

			if (para != null && para.animation != null) {
				para.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}

			_curSpawnCount++;
			if (para.bonus == null) {
				_curSpawnCountPeople++;
			}

			if (req.EnemyID == "EnemyParatroop") {
				GameStatistic.AddValue("all_paratroops", 1);
			}

			// Removing the slot makes each rolled unit drop exactly once.
			indexes.RemoveAt(found);
		}
	}
}
