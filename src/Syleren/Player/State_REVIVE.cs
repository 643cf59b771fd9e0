/*
 * Plays the revive animation that matches the death type from State_DEATH and the current cover,
 * then returns to State_IDLE. The callback clears GameplayRoot.PlayerFallen, and Exit announces
 * the finished revive and unfreezes the endless multiplier that State_DEATH froze.
 */
using UnityEngine;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	//
	class State_REVIVE : PlayerState_ShootingCommon
	{
		bool _reviveFinished;
		
		//---------------------------------	
		public State_REVIVE()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_reviveFinished = false;
			// This is an unboxing cast, so the parameter must be an EDeathType, which is how
			// State_DEATH passes it.
			PlayerAnimatedModel.EDeathType type = (PlayerAnimatedModel.EDeathType)Param;
			// TO PLAYER MODEL
			Beh._theModel.DoRevive( type , GetReviveType() , delegate 
			{
				_reviveFinished = true;
				GameplayRoot.PlayerFallen = false;
			});
			
			Beh.NeedFreezeEndlessMultiplier = true;
		}
		
		//---------------------------------
		public override void Tick() {
			if (_reviveFinished)
			{
				Beh.ChangeState<State_IDLE>(Pose);
			}
		}
		
		//---------------------------------
		public override void Exit()
		{
			GameMessenger.Send(GameMessenger.Messages.PlayerFinishedRevive);
			Beh.NeedFreezeEndlessMultiplier = false;
		}
		
		PlayerAnimatedModel.EReviveType GetReviveType()
		{
			// Any pose other than cover, and any cover type outside the three listed, uses
			// STAY_REVIVE.
			if (Pose != EPose.COVER)
			{
				return PlayerAnimatedModel.EReviveType.STAY_REVIVE;
			}
			
			switch(Beh.CurrentVP.CoverType)
			{
				case VantagePoint.CoverTypeEnum.CoverSitting:
					return PlayerAnimatedModel.EReviveType.SIT_REVIVE;
				case VantagePoint.CoverTypeEnum.CoverStandingLeft:
					return PlayerAnimatedModel.EReviveType.LEFT_REVIVE;
				case VantagePoint.CoverTypeEnum.CoverStandingRight:
					return PlayerAnimatedModel.EReviveType.RIGHT_REVIVE;
				default:
					return PlayerAnimatedModel.EReviveType.STAY_REVIVE;
			}
		}

		
		public override bool ReadyToChanngeCover { get { return false; } }
	}
}
