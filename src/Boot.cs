using UnityEngine;

/// <summary>
/// The boot scene's script: starts the session once, then goes on to the maps scene.
/// </summary>
public class Boot : MonoBehaviour
{
	void Start()
	{
		ComponentsSingleton.CreateOnceAndStartSession();
		// The played-time tracker lasts for the whole run, from the boot on.
		MobileAppTrackingManager.Init();
		// No intro video plays here, so what waits for its end runs at once.
		ComponentsSingleton.ExecuteOnceAfterVideo();
		Loading.LoadScene("maps", false);
	}
}
