using UnityEngine;

/// <summary>
/// Sub-wave bookkeeping of the endless mode's human spawner. CurrentWaveIndex is the index in
/// EndlessManager.SubWaveInfos of the sub-wave being fought; it is static so the result popups
/// can read it.
/// </summary>
public class AIHumanSpawnerEndless : MonoBehaviour
{
	public static int CurrentWaveIndex;

	AIHumanSpawner _spawner;
	bool _subWaveStarted;
	bool _subWaveCleared;
	float _delay;

	void Start()
	{
		CurrentWaveIndex = Singleton.EndlessManager.CurrentWaveNumber;
		GameStatistic.SetValue("wave_number", CurrentWaveIndex);
		GameStatistic.SetValue("wave_count", 0);
		_spawner = GetComponent<AIHumanSpawner>();
		GameMessenger.Send(GameMessenger.Messages.WaveNumberChange, CurrentWaveIndex);
	}

	/// <summary>
	/// Once play starts, the spawner beside this one spawns the current sub-wave's enemy set. When all of it is
	/// dead, a sub-wave marked nextWave ends a wave (the wave number goes up and is announced, with the reward
	/// popup where the sub-wave shows one); the next sub-wave follows after its delay, and becomes current then.
	/// </summary>
	void Update()
	{
		if (!GameplayRoot.IsGameplayStarted || _spawner == null)
			return;
		EndlessManager manager = Singleton.EndlessManager;
		if (!_subWaveStarted)
		{
			_delay -= Time.deltaTime;
			if (_delay > 0)
				return;
			_subWaveStarted = true;
			if (_subWaveCleared) // the cleared sub-wave stayed current through its delay, for its reward popup
				CurrentWaveIndex = manager.GetNextSubWaveIndex(CurrentWaveIndex);
			_subWaveCleared = false;
			EndlessManager.EnemySetInfo set = manager.EnemiesInfo.Find(e => e.id == manager.SubWaveInfos[CurrentWaveIndex].enemyID);
			EndlessManager.EnemyBaseInfo enemy = set.enemyBaseInfos[UnityEngine.Random.Range(0, set.enemyBaseInfos.Count)];
			System.Collections.Generic.List<int> all = new System.Collections.Generic.List<int>();
			for (int i = 0; i < enemy.squadData.EnemySettings.Length; i++)
				all.Add(i);
			_spawner.ReinitilizeSpawning(enemy.tierID, enemy.squadData, all);
			return;
		}
		if (!_spawner.DestroyedAllSpawned)
			return;
		EndlessManager.SubWaveInfo done = manager.SubWaveInfos[CurrentWaveIndex];
		if (done.nextWave)
		{
			int wave = GameStatistic.GetValueInt("wave_number") + 1;
			GameStatistic.SetValue("wave_number", wave);
			GameStatistic.AddValue("wave_count", 1);
			GameMessenger.Send(GameMessenger.Messages.WaveNumberChange, wave);
			if (done.showReward)
				GameplayRoot.ShowEndlessReward();
		}
		_subWaveCleared = true;
		_delay = done.delayAfterWave;
		_subWaveStarted = false;
	}

	public bool CheckNextWaveHasBoss()
	{
		return CheckNextWave(true);
	}

	public bool CheckNextWaveHasTank()
	{
		return CheckNextWave(false);
	}

	/// <summary>
	/// The manager checks the wave starting at its CurrentWaveNumber, so that number is pointed at
	/// the next wave's first sub-wave for the check and put back after.
	/// </summary>
	private bool CheckNextWave(bool boss)
	{
		EndlessManager manager = Singleton.EndlessManager;
		int savedWaveNumber = manager.CurrentWaveNumber;
		manager.CurrentWaveNumber = NextWaveFirstIndex(manager);
		bool result = boss ? manager.HasBossOnCurrentWave() : manager.HasTankOnCurrentWave();
		manager.CurrentWaveNumber = savedWaveNumber;
		return result;
	}

	/// <summary>
	/// A wave runs from its first sub-wave up to the one marked nextWave; the next wave begins
	/// after that. The walk stops after one pass, in case a goto loop has no nextWave mark.
	/// </summary>
	private int NextWaveFirstIndex(EndlessManager manager)
	{
		int index = CurrentWaveIndex;
		for (int steps = 0; steps < manager.SubWaveInfos.Count && !manager.SubWaveInfos[index].nextWave; steps++)
		{
			index = manager.GetNextSubWaveIndex(index);
		}
		return manager.GetNextSubWaveIndex(index);
	}
}
