namespace Syleren.Player
{
	/// <summary>
	/// The player's behaviour in running and shooting flow: the state machine plus what the player
	/// root asks of it from outside.
	/// </summary>
	internal class PlayerBehaviour_MainFlow : PlayerBehaviour_StateMachine
	{
		/// <summary>
		/// The next shooting state switches the weapon.
		/// </summary>
		public void PlayerNeedChangeWeapon()
		{
			_needChangeWeapon = true;
		}

		/// <summary>
		/// Gives the camera the last binding again, gliding back to it.
		/// </summary>
		public void ResetCamera()
		{
			BindCamera(_lastCameraBinding);
		}

		/// <summary>
		/// Puts the camera at once where play starts: at the vantage point when the level begins
		/// with shooting, else behind the running player.
		/// </summary>
		public void SetStartCamera()
		{
			CameraBinding binding = GameplayRoot.NeedToShoot ? Params.ShootingCameraBinding : Params.RunningCameraBinding;
			float time = binding.Positioning.timeInterpolate;
			float fovTime = binding.FOV.timeInterpolate;
			binding.Positioning.timeInterpolate = 0f;
			binding.FOV.timeInterpolate = 0f;
			BindCamera(binding, CameraBorderBounce());
			binding.Positioning.timeInterpolate = time;
			binding.FOV.timeInterpolate = fovTime;
		}
	}
}
