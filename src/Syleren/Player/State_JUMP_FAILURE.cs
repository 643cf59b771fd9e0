/*
 * Plays the failed-jump animation for the obstacle passed in a JumpInfo and keeps moving the
 * player forward with the jump position calculation. After ContusionEffectDelay seconds it turns
 * on the contusion camera effect and sends the obstacle's damage as a hit once. When the animation
 * callback sets _finished, running speed drops to MinSpeedForward and the next Tick returns to
 * State_RUN.
 */
using UnityEngine;
using Syleren;

namespace Syleren.Player
{
	using JumpInfo = PlayerState_RunningCommon.JumpInfo;
	// ELEMENTARY STATES
	
	//----------------------------------
	// 
	class State_JUMP_FAILURE : PlayerState_RunningCommon
	{
		// look at the comments in Running.cs
		
		private const float ContusionEffectDelay = 0.75f;
		
		bool _finished;
		ObstacleTrigger _obstacle;
		float _contusionDelay;
		
		//---------------------------------	
		public State_JUMP_FAILURE()
		{
		}
		
		//---------------------------------
		public override void Enter() {

			JumpInfo info = (JumpInfo)Param;
			_obstacle = info.jumpObstacle;
			
			if (_obstacle == null) 
			{ 
				// sanity check
				Beh.ChangeState<State_RUN>(Pose);
				return;
			}
			
			_finished = false;
			// Asked with false here, where State_JUMP_PREPARE and State_JUMP_SUCCESS ask with
			// true. Reactions other than the four hit or jump-over cases finish at once, with no
			// animation and no failure sound.
			ObstacleTrigger.Reaction reaction = _obstacle.GetObstacleReaction(false);
			
			switch(reaction)
			{
				case ObstacleTrigger.Reaction.Hit50cm:
				case ObstacleTrigger.Reaction.JumpOver50cm:
					Beh._theModel.DoFailJumpBigWall(info.leftHand, delegate{_finished = true; Beh.RunningSpeed = Beh.Params.RunningParameters.MinSpeedForward;});
					break;
					
				case ObstacleTrigger.Reaction.Hit25cm:
				case ObstacleTrigger.Reaction.JumpOver25cm:
					Beh._theModel.DoFailJumpSmallWall(info.leftHand, delegate{_finished = true; Beh.RunningSpeed = Beh.Params.RunningParameters.MinSpeedForward;});
					break;
					
				default:
					_finished = true;
					break;
			}
			
			_contusionDelay = ContusionEffectDelay;
			
			if (!_finished)
			{	
				Singleton.SoundManager.PlaySound(SoundManager.PLAYER_JUMP_FAILURE, Beh.transform.position);
			}

			GameMessenger.Send(GameMessenger.Messages.PlayerHitsObstacle, _obstacle);
		}
		
		//---------------------------------
		public override void Tick() {
			
			// Leaving on _finished comes before the contusion countdown, so if the animation
			// finishes within 0.75 s the effect and damage never happen.
			if (_finished)
			{
				Beh.ChangeState<State_RUN>(Pose);
				return;
			}
			
			Vector3 direction, desiredPosition;
			
			direction = Beh.CalculateForwardMoveDirection();
			CalculateDesiredPosition_Jumping(direction, out desiredPosition);
			Beh.transform.position = desiredPosition;
			
			Beh.RunningSmoothCameraPosition(0f, direction);
			
			if (_contusionDelay > 0f)
			{
				_contusionDelay -= Time.deltaTime;
				// Fires only on the tick the countdown crosses zero; after that _contusionDelay
				// stays at or below zero and the block is skipped.
				if (_contusionDelay <= 0f)
				{
					CameraRoot.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.Contusion);
					
					DoDamageFromCollision();
				}
			}			
		}

		//---------------------------------
		void DoDamageFromCollision()
		{
					
			// Unity's bool test on the trigger also rejects a destroyed obstacle, and each later
			// guard likewise returns without damage.
			if (!_obstacle) return;

			ObstacleBehaviour obstacle = _obstacle.GetComponent(typeof(ObstacleBehaviour)) as ObstacleBehaviour;
			if (obstacle == null)
				return;
			Transform playerBodyCollider = Beh._theModel.GetBodyCollider();
			if (playerBodyCollider == null)
				return;
			CapsuleCollider playerCollider = playerBodyCollider.GetComponent<CapsuleCollider>();
			if (playerCollider == null)
				return;
			
			HitDescriptor hitDesc = new HitDescriptor();
			hitDesc.projectileOwner = WeaponOwner.Decoration;
			hitDesc.damage = obstacle.Damage;
			hitDesc.position = playerBodyCollider.position;
			hitDesc.obstacle = true;
			
			// The hit goes to the body collider's object and its ancestors; DontRequireReceiver
			// avoids an error when none has an OnHit handler.
			playerCollider.SendMessageUpwards("OnHit", hitDesc, SendMessageOptions.DontRequireReceiver);
		}
		
		//---------------------------------
		public override void Exit() {
		}
		public override bool ReadyToChanngeCover { get { return false; } }
	}
}
