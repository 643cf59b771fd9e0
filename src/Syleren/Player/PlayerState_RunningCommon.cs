/*
 * Base for running states that compute the next position each frame and clamp it within the level
 * borders. While jumping, the step comes from animation root motion. While running, it comes from
 * running speed plus keyboard or touch strafing. It also provides a death check, and hits other
 * than land mines and decorations are ignored while running.
 */
using UnityEngine;

namespace Syleren.Player
{
	internal abstract class PlayerState_RunningCommon : PlayerState_Common
	{
		/// <summary>
		/// The step length is the root-motion forward offset, not the running speed, so the
		/// animation drives jump distance.
		/// </summary>
		protected void CalculateDesiredPosition_Jumping(Vector3 forwardMoveDirection, out Vector3 desiredPosition)
		{
			Vector3 direction = forwardMoveDirection;
			
			desiredPosition = this.Beh.transform.position + direction * this.Beh.DeltaOffsetRootMotion.z;
			
			Beh.ClampPointWithinBorders(ref desiredPosition);
		}
		
		/// <summary>
		/// The forward and strafe directions are summed then normalized, so a diagonal is no faster
		/// than straight running. For example, forward (0,0,1) plus right (1,0,0) gives
		/// (0.707,0,0.707). If clamping hits a border, the position is recomputed forward-only at
		/// non-strafing speed, but the strafing output keeps its input value.
		/// </summary>
		protected void CalculateDesiredPosition_Running(Vector3 forwardMoveDirection, out Vector3 desiredPosition, out float strafing)
		{
			strafing = GetStrafingByUserInput();
			
			Beh.UpdateRunningSpeed(strafing);
			
			Vector3 direction = (forwardMoveDirection + strafing * Beh.RightMoveDirection(forwardMoveDirection)).normalized;
			
			desiredPosition = this.Beh.transform.position + direction * Beh.RunningSpeed * Time.deltaTime;

			bool intesectedBorders = Beh.ClampPointWithinBorders(ref desiredPosition);
			if(intesectedBorders)
			{
				CalculateDesiredPosition_RunningForwardOnly(forwardMoveDirection, out desiredPosition);
			}

		}
		
		protected void CalculateDesiredPosition_RunningForwardOnly(Vector3 forwardMoveDirection, out Vector3 desiredPosition)
		{
			Beh.UpdateRunningSpeed(0.0f);
			
			desiredPosition = this.Beh.transform.position + forwardMoveDirection * Beh.RunningSpeed * Time.deltaTime;
			
			Beh.ClampPointWithinBorders(ref desiredPosition);
		}

		
		/// <summary>
		/// Priority is the Left button, then the Right button, then a horizontal touch distance
		/// beyond 3 units. Holding both buttons cancels to zero.
		/// </summary>
		private float GetStrafingByUserInput()
		{
			float strafing = 0.0f;
			if(GameInput.GetButtonPressed(GameInput.Buttons.Left))
			{
				strafing = -1.0f;
			}
			else
				if(GameInput.GetButtonPressed(GameInput.Buttons.Right))
				{
					strafing = 1.0f;
				}
				else
					if(Mathf.Abs(GameInput.TouchDistance.x) > 3.0f)
					{
						if(GameInput.TouchDistance.x > 0.0f)
						{
							strafing = 1.0f;
						}
						else
						{
							strafing = - 1.0f;
						}
					}

			if(GameInput.GetButtonPressed(GameInput.Buttons.Left) && 
				GameInput.GetButtonPressed(GameInput.Buttons.Right))
			{
				strafing = 0.0f;
			}
				
			return strafing;
		}
		
		//****************************************************
		//common state logic methods
		//****************************************************
		protected bool CommonCheck_Death()
		{
			if(!PlayerRoot.IsAlive)
			{
				Beh.ChangeState<State_RUN_DEATH>(Pose);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Only land mine and decoration hits reach the shared hit handling; every other hit is
		/// dropped here.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescriptor)
		{
			if (hitDescriptor.projectileOwner != WeaponOwner.LandMine &&
				hitDescriptor.projectileOwner != WeaponOwner.Decoration)
				return;

			base.OnHit(hitDescriptor);
		}

		/// <summary>
		/// Describes a jump: the obstacle being jumped and which hand is used.
		/// </summary>
		public struct JumpInfo
		{
			public ObstacleTrigger jumpObstacle;
			public bool leftHand;
		}
	}

}
