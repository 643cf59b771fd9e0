using UnityEngine;

/// <summary>
/// Tuning of the player: aiming and running, and the camera binding of each pose, the "Left"
/// ones for covers standing on the right.
/// </summary>
public class PlayerBehaviour_Parameters : MonoBehaviour
{
	public AimingParameters AimingParameters = new AimingParameters();
	public RunningParameters RunningParameters = new RunningParameters();

	public CameraBinding RunningCameraBinding = new CameraBinding();
	public CameraBinding ChangeVPCameraBinding = new CameraBinding();
	public CameraBinding ShootingCameraBinding = new CameraBinding();
	public CameraBinding ShootingLeftCameraBinding = new CameraBinding();
	public CameraBinding CoverCameraBinding = new CameraBinding();
	public CameraBinding CoverLeftCameraBinding = new CameraBinding();
	public CameraBinding ScopeShootingCameraBinding = new CameraBinding();
	public CameraBinding ScopeShootingLeftCameraBinding = new CameraBinding();
}
