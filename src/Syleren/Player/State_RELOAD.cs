/*
 * Runs the reload animation for the weapon's ReloadTime with the scope pushed for the whole state,
 * then goes to State_DISTORT or State_IDLE once it finishes. Win, death, move, weapon-switch and
 * cover checks take priority and can end it first.
 */
using UnityEngine;

namespace Syleren.Player
{
	// ELEMENTARY STATES
	
	//----------------------------------
	//
	class State_RELOAD : PlayerState_ShootingCommon
	{
		bool _reloadSequenceFinished;
		
		//---------------------------------	
		public State_RELOAD()
		{
		}
		
		//---------------------------------
		public override void Enter() {
			_reloadSequenceFinished = false;
			// Paired with the PopScope call in Exit.
			PushScope();
			Beh.FriendlyFire = false;
	
			Beh._theModel.DoReload(delegate{_reloadSequenceFinished = true;},
				CoverTypeForCurrentPose,
				PlayerWeaponRoot.CurrentWeaponBehaviour.ReloadTime);
			GameMessenger.Send(GameMessenger.Messages.PlayerStartReloadWeapon);
	
		}
		
		//---------------------------------
		public override void Tick() {

			bool haveWin = CommonCheck_Win();

			
			if (!haveWin)
			{
				ProcessAimingWithTouch();
			}
	

			if (Pose == EPose.COVER)
			{
				UpdateModelLookByVP();
			}
			else
			{
		
				UpdateModelLookByAiming();
			}
			
			if (haveWin)
			{
				DoPreWin();
			}
			else if (CommonCheck_Death())
			{
			}
			else if (CommonCheck_Move())
			{
			}
			else if(CommonCheck_WeaponSwitch())
			{
			}
			else if(CommonCheck_Cover())
			{
				// prevents exit for one frame
			}
			else if (_reloadSequenceFinished)
			{
				// Distort follows only for a non-automatic weapon that has distort, outside cover;
				// every other case returns to idle.
				if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsAutomatic || Pose == EPose.COVER || !PlayerWeaponRoot.CurrentWeaponBehaviour.HasDistort)
				{
					Beh.ChangeState<State_IDLE>(Pose);
				}
				else
				{
					Beh.ChangeState<State_DISTORT>(Pose);
				}
			}
	
		}

		//---------------------------------	
		public override void Exit() {
			PopScope();
			// Reports false when the state was left before the reload callback fired.
			GameMessenger.Send(GameMessenger.Messages.PlayerCompleteReloadWeapon, _reloadSequenceFinished);
		}
		
		public override bool ReadyToChanngeCover { get { return true; } }
	}
}
