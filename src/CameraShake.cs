using UnityEngine;

/// <summary>
/// Shakes the game camera when started, fading out over the duration; the shake is weaker the
/// farther the camera is from this object.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float Amplitude = 0.3f;
	public float Duration = 0.5f;
	public float Range = 30f;

	public void StartCameraShake()
	{
		if (!CameraRoot.Exists)
			return;
		float distance = Vector3.Distance(CameraRoot.UnityCamera.transform.position, transform.position);
		float strength = Amplitude * Mathf.Clamp01(1f - distance / Range);
		if (strength > 0f)
			CameraRoot.Shake(strength, Duration);
	}
}
