/*
 * Plays the player's death animation and waits. Once the animation has reported back through
 * DoAfterHit and PlayerRoot reports the player alive again, it hands off to State_REVIVE with the
 * same pose and death type.
 */
using UnityEngine;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	//
	class State_DEATH : PlayerState_ShootingCommon
	{
		bool _deathFinished;
		PlayerAnimatedModel.EDeathType _deathType;

		//---------------------------------	
		public State_DEATH()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_deathFinished = false;
			// Sitting cover gives SitDeath, and every other pose or cover gives StayDeath; an
			// explosion death reason then overrides either with RagdollDeath.
			_deathType = (Pose == EPose.COVER && Beh.CurrentVP.CoverType == VantagePoint.CoverTypeEnum.CoverSitting) ? PlayerAnimatedModel.EDeathType.SitDeath : PlayerAnimatedModel.EDeathType.StayDeath;
			// Temporary fix for cutscene!
			if (PlayerRoot.DeathReason != null && PlayerRoot.DeathReason.explosion)
				_deathType = PlayerAnimatedModel.EDeathType.RagdollDeath;
			Beh._theModel.DoDeath(_deathType, DoAfterHit);
			GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
			Beh.NeedFreezeEndlessMultiplier = true;
		}
		
		//---------------------------------
		public override void Tick() {
			if (PlayerRoot.IsAlive)
			{
				if (_deathFinished)
				{
					// The death type travels as the state parameter, which State_REVIVE casts back
					// to EDeathType.
					Beh.ChangeState<State_REVIVE>(Pose, _deathType);
				}
			}
		}

		//---------------------------------
		void DoAfterHit()
		{
			_deathFinished = true;
			GameplayRoot.PlayerFallen = true;
		}
		//---------------------------------	
		public override void Exit() {
		}
		public override bool ReadyToChanngeCover { get { return false; } }
	}
}
