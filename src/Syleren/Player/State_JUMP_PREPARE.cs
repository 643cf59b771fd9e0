/*
 * Plays the lead-in animation before an obstacle given as an ObstacleTrigger parameter, moving the
 * player forward meanwhile and sending NeedDodge every tick. When the animation ends, a positive
 * DodgeTapTime leads to State_JUMP_SUCCESS and otherwise to State_JUMP_FAILURE. Both receive the
 * obstacle and hand side in a JumpInfo.
 */
using UnityEngine;

namespace Syleren.Player
{
	using JumpInfo = PlayerState_RunningCommon.JumpInfo;
	// ELEMENTARY STATES
	
	//----------------------------------
	// 
	class State_JUMP_PREPARE : PlayerState_RunningCommon
	{
		// look at the comments in Running.cs
		
		ObstacleTrigger _obstacle;
		bool _finished;
		bool _leftHand;
		
		//---------------------------------	
		public State_JUMP_PREPARE()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_finished = false;
			// The as-cast yields null for a missing or non-trigger parameter, which sends the
			// player straight back to State_RUN.
			_obstacle = Param as ObstacleTrigger;
			
			if (_obstacle == null)
			{
				Beh.ChangeState<State_RUN>(Pose);
				return;
			}
			
			// detect where the player sits on the left or right
			_leftHand = Vector3.Cross(Beh.transform.forward, Beh.transform.position - _obstacle.transform.position).y > 0;
			
			ObstacleTrigger closestTrigger; // useless currently
			float distance = Utils.ClosestPointToBounds(Beh.transform.position, _obstacle.transform.position, Beh.Params.RunningParameters.PrepareAnimationDistance, out closestTrigger);
			// Closer obstacles play more of the animation. With PrepareAnimationDistance 4, a
			// distance of 1 gives 0.75, and any distance of 4 or more gives 0.
			float animationFactor = Mathf.Clamp01(1f - distance / Beh.Params.RunningParameters.PrepareAnimationDistance);
			
			ObstacleTrigger.Reaction reaction = _obstacle.GetObstacleReaction(true);
			
			// Reactions not listed play no animation, so the preparation finishes at once.
			switch(reaction)
			{
				case ObstacleTrigger.Reaction.Dodge50cm:
				case ObstacleTrigger.Reaction.Hit50cm:
					Beh._theModel.DoPrepareJumpBigWall(_leftHand, animationFactor, delegate{_finished = true;});
					break;

				case ObstacleTrigger.Reaction.Dodge25cm:
				case ObstacleTrigger.Reaction.Hit25cm:
					Beh._theModel.DoPrepareJumpSmallWall(_leftHand, animationFactor, delegate{_finished = true;});
					break;

				default:
					_finished = true;
					break;
			}
		}
		
		//---------------------------------
		public override void Tick() {
		
			JumpInfo jumpParameters;
			jumpParameters.jumpObstacle = _obstacle;
			jumpParameters.leftHand = _leftHand;
			
			// send message to VP
			GameMessenger.Send(GameMessenger.Messages.NeedDodge);
			
			if (_finished)
			{
				if (Beh.DodgeTapTime > 0f)
					Beh.ChangeState<State_JUMP_SUCCESS>(Pose, jumpParameters);
				else
					Beh.ChangeState<State_JUMP_FAILURE>(Pose, jumpParameters);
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
