using UnityEngine;

/// <summary>
/// Sub-wave bookkeeping of the endless mode's human spawner. CurrentWaveIndex is the index in
/// EndlessManager.SubWaveInfos of the sub-wave being fought; it is static so the result popups
/// can read it.
/// </summary>
public class AIHumanSpawnerEndless : MonoBehaviour
{
	public static int CurrentWaveIndex;

	void Start()
	{
		CurrentWaveIndex = Singleton.EndlessManager.CurrentWaveNumber;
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
