using System;

/// <summary>
/// How the player runs between stages: forward speeds (the lower one while strafing), how fast the model turns,
/// at what distances an obstacle ahead warns and starts the jump animation, and how far
/// from the run path the player may stray.
/// </summary>
[Serializable]
public class RunningParameters
{
	public float MinSpeedForward = 3f;
	public float MaxSpeedForward = 6f;
	public float Acceleration = 2f;
	public float ModelRotationLag = 0.1f;
	public float ShowDodgeTipDistance = 8f;
	public float PrepareAnimationDistance = 3f;
	public float BordersHalfWidth = 3f;
}
