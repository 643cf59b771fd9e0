using System;

/// <summary>
/// How the camera aims from a vantage point or a mounted gun: turn limits and start angles in
/// degrees, touch sensitivities, the lowest camera height and how fast the model follows the aim.
/// </summary>
[Serializable]
public class AimingParameters
{
	public float CameraHorizontalAngle = 60f;
	public float CameraVerticalUpAngle = 30f;
	public float CameraVerticalDownAngle = 20f;
	public float InitHorizontalAngle;
	public float InitVerticalUpAngle;
	public float SensivityHorizontal = 1f;
	public float SensivityVertical = 1f;
	public float GroundHeight = 0.3f;
	public float ModelRotationLag = 0.1f;
}
