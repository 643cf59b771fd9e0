/*
 * Spins a loading indicator by -30 degrees about its local forward axis every 0.2 seconds of real
 * time. The timer restarts each time the object is enabled.
 */
using UnityEngine;

public class LoadingRotation : MonoBehaviour
{
	private float delta;
	private float deltaThreshold = 0.2f;
	
	// Update is called once per frame
	void Update()
	{
		delta += Singleton.RealTimeDelta;
		if (delta > deltaThreshold)
		{
			transform.RotateAroundLocal(Vector3.forward, -30 * Mathf.PI / 180f);
			// Subtracting keeps the leftover time. For example, 0.25 accumulated leaves 0.05
			// toward the next step.
			delta -= deltaThreshold;
		}
	}

	private void OnEnable()
	{
		delta = 0;
	}
}
