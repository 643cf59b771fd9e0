/*
 * In story mode, enables the AISpawner on this object either when the stage owning it starts or,
 * earlier, when the preceding stage completes and the next stage owns it; enabling the spawner
 * starts its run through OnEnable. Both messages are subscribed in Start.
 */
using UnityEngine;

public class AISpawnObjectStartPreviousStageLauncher : MonoBehaviour
{
	// Use this for initialization
	void Start()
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
        
		// The enabled check skips a spawner already started by OnStageComplete, so its run is not
		// restarted.
		if (LevelRoot.CurrentStage.OwnsObject(gameObject) && !gameObject.GetComponent<AISpawner>().enabled)
			gameObject.GetComponent<AISpawner>().enabled = true;
	}
}
