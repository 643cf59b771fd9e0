/*
 * When a collider whose root object has a PlayerRoot enters this trigger, enables
 * TriggeredSpawnPoint, or this object's own AISpawnObject when none is assigned, which starts that
 * spawner's run.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AISpawnObjectTriggerLauncher : MonoBehaviour 
{
	public AISpawnObject TriggeredSpawnPoint;

	// Use this for initialization
	void Start()
	{
	
	}

	void OnTriggerEnter(Collider other)
	{
		// The root object is checked, so child colliders of the player also count.
		GameObject result = other.gameObject.transform.root.gameObject;

		if (result.GetComponent<PlayerRoot>() != null)
		{
			if (TriggeredSpawnPoint != null)
				TriggeredSpawnPoint.enabled = true;
			else
				gameObject.GetComponent<AISpawnObject>().enabled = true;
		}
	}
}
