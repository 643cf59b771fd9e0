/*
 * Enables the AISpawner on this object in story mode, as soon as the preceding stage completes if
 * the next stage owns the object, or otherwise when its own stage starts; the spawner's OnEnable
 * then begins spawning. Subscriptions are made in Awake.
 */
using UnityEngine;

public class AISpawnObjectStartStageLauncher : MonoBehaviour
{
	void Awake()
	{
		GameMessenger.Subscribe(GameMessenger.Messages.CurrentStageStart, this);
		GameMessenger.Subscribe(GameMessenger.Messages.StageComplete, this);
    }

	private void OnStageComplete()
	{
        if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_STORY)
            return;
        
		if (LevelRoot.NextStage != null && LevelRoot.NextStage.OwnsObject(gameObject))
			gameObject.GetComponent<AISpawner>().enabled = true;
	}

	private void OnCurrentStageStart()
	{
        if (GameplayRoot.GameplayType != EGamePlayType.GAMEPLAY_STORY)
            return;
        
		// A spawner enabled earlier by OnStageComplete is left alone here.
		if (LevelRoot.CurrentStage.OwnsObject(gameObject) && !gameObject.GetComponent<AISpawner>().enabled)
			gameObject.GetComponent<AISpawner>().enabled = true;
	}
}
