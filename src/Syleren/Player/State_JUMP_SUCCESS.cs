/*
 * Plays the successful jump or dodge animation and its sound for the obstacle in the JumpInfo
 * parameter while moving the player forward. The animation callback raises running speed to
 * MaxSpeedForward and sets _finished, after which the next Tick returns to State_RUN.
 */
using UnityEngine;
using Syleren;

namespace Syleren.Player
{
	using JumpInfo = PlayerState_RunningCommon.JumpInfo;
	// ELEMENTARY STATES
	
	//----------------------------------
	// 
	class State_JUMP_SUCCESS : PlayerState_RunningCommon
	{
		// look at the comments in Running.cs
		
		bool _finished;
		ObstacleTrigger _obstacle;
		
		//---------------------------------	
		public State_JUMP_SUCCESS()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			JumpInfo info = (JumpInfo)Param;
			
			_obstacle = info.jumpObstacle;
			// Entering without an obstacle goes straight back to State_RUN.
			if (_obstacle == null)
			{
				Beh.ChangeState<State_RUN>(Pose);
				return;
			}
			
			_finished = false;
			ObstacleTrigger.Reaction reaction = _obstacle.GetObstacleReaction(true);
			
			switch(reaction)
			{
				case ObstacleTrigger.Reaction.Dodge50cm:
				case ObstacleTrigger.Reaction.JumpOver50cm:
					Beh._theModel.DoSuccessJumpBigWall(info.leftHand, delegate{_finished = true; Beh.RunningSpeed = Beh.Params.RunningParameters.MaxSpeedForward;});
					Singleton.SoundManager.PlaySound(SoundManager.PLAYER_JUMP_HIGH_SUCCESS, Beh.transform.position);
					break;
					
				case ObstacleTrigger.Reaction.Dodge25cm:
				case ObstacleTrigger.Reaction.JumpOver25cm:
					Beh._theModel.DoSuccessJumpSmallWall(info.leftHand, delegate{_finished = true; Beh.RunningSpeed = Beh.Params.RunningParameters.MaxSpeedForward;});
					Singleton.SoundManager.PlaySound(SoundManager.PLAYER_JUMP_LOW_SUCCESS, Beh.transform.position);
					break;
					
				// Other reactions play no animation or sound, so the next Tick leaves for
				// State_RUN at once.
				default:
					_finished = true;
					break;
			}
		}
		
		//---------------------------------
		public override void Tick() {
			// Checked before moving, so the player is not moved on the tick the state ends.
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
		}
		
		//---------------------------------
		public override void Exit() {
		}
		public override bool ReadyToChanngeCover { get { return false; } }
	}
}
