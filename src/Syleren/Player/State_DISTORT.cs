/*
 * Runs the weapon's distort animation for its DistortTime while aiming and look updates stay live,
 * then returns to State_IDLE. Win, death, move, cover and weapon-switch checks can end it early,
 * and Exit reports whether the sequence completed.
 */
using UnityEngine;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	//
	class State_DISTORT : PlayerState_ShootingCommon
	{
		bool _reloadSequenceFinished;
		
		//---------------------------------	
		public State_DISTORT()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_reloadSequenceFinished = false;
			// Paired with the PopScope call in Exit.
			PushScope();
			Beh.FriendlyFire = false;
			Beh._theModel.DoDistort( Pose == EPose.SCOPE ,delegate
			{
				_reloadSequenceFinished = true;
			},
			CoverTypeForCurrentPose,
			PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType,
			PlayerWeaponRoot.CurrentWeaponBehaviour.DistortTime);
			GameMessenger.Send(GameMessenger.Messages.PlayerStartDistortWeapon);
	
		}
		
		//---------------------------------
		public override void Tick() {

			bool haveWin = CommonCheck_Win();

			
			if (!haveWin)
			{
				ProcessAimingWithTouch();
			}
			
			UpdateModelLookByAiming();
			
			// The completion flag is tested before the win check, so a finished distort goes to
			// idle even on the tick a win is detected.
			if (_reloadSequenceFinished)
			{
				Beh.ChangeState<State_IDLE>(Pose);
			}
			else if (haveWin)
			{
				DoPreWin();
			}

			else if(CommonCheck_Death())
			{
			}
			else if (CommonCheck_Move())
			{
			}
			else if(CommonCheck_Cover())
			{
			}
			else if(CommonCheck_WeaponSwitch())
			{
			}
	
		}

		//---------------------------------	
		public override void Exit() {
			PopScope();
			// The flag is false when another check ended the state before the animation callback
			// fired.
			GameMessenger.Send(GameMessenger.Messages.PlayerCompleteDistortWeapon, _reloadSequenceFinished);
		}
		public override bool ReadyToChanngeCover { get { return true; } }
	}
}
