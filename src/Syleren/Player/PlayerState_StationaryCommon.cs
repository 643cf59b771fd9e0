/*
 * Base for mounted-gun states. It provides touch aiming, death, reload and fire checks that keep
 * the current pose, and exits by leaving or by changing vantage point. Every exit path calls
 * EndStationary, which shows the model again, reinstalls the default weapon and sends the leave
 * message.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;

namespace Syleren.Player
{
	internal abstract class PlayerState_StationaryCommon : PlayerState_Common
	{
		/// <summary>
		/// Set true on each exit path before EndStationary runs.
		/// </summary>
		protected bool _endStationary = true;

		/// <summary>
		/// Uses the axis sensitivities directly, with no user sensitivity, and scope halves the
		/// result. For example, a horizontal sensitivity of 2 and a 10-unit drag give 0.1, or 0.05
		/// in scope.
		/// </summary>
		protected void ProcessAimingWithTouch()
		{
			Vector3 touchDelta = GameInput.TouchDelta;
			
			if(touchDelta != Vector3.zero)
			{
				float deltaYaw = touchDelta.x * Beh.Params.AimingParameters.SensivityHorizontal * 0.005f;
				float deltaPitch = -touchDelta.y * Beh.Params.AimingParameters.SensivityVertical * 0.005f;
				
				if(Pose == EPose.SCOPE)
				{
					deltaYaw /= 2f;
					deltaPitch /= 2f;
				}
				
				Beh.ChangeLookingTransformRotation(deltaYaw, deltaPitch);
			}
		}
			
		//****************************************************
		//common state logic methods
		//****************************************************
		protected bool CommonCheck_Death()
		{
			if(!PlayerRoot.IsAlive)
			{
				Beh.ChangeState<State_STATIONARY_DEATH>(Pose, null, true);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_ReloadAndAmmo()
		{
			// With no weapon or no clip there is nothing to reload, so the check reports no
			// change.
			if(PlayerWeaponRoot.CurrentWeaponBehaviour == null || PlayerWeaponRoot.CurrentWeaponBehaviour.CommonSubWeaponData.WeaponClip == null)
				return false;

			if((GameInput.GetButtonDown(GameInput.Buttons.Reload) && !PlayerWeaponRoot.IsClipFullCurWeapon()) 
				|| PlayerWeaponRoot.IsClipEmptyCurWeapon())
			{
				Beh.ChangeState<State_STATIONARY_RELOAD>(Pose);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_OpenFire()
		{
			if(!Beh.FriendlyFire && GameInput.GetButtonPressed(GameInput.Buttons.Fire))
			{
				Beh.ChangeState<State_STATIONARY_SHOOTING>(Pose);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_LeaveOrNeedToRun()
		{
			// Enters IDLE first, then ends stationary mode, then rebinds the camera.
			// Standing-right cover uses the left shooting binding, as the shooting camera choice
			// does.
			if(GameInput.GetButtonPressed(GameInput.Buttons.Leave) ||
				GameplayRoot.NeedToRun)
			{
				_endStationary = true;
				Beh.ChangeState<State_IDLE>(EPose.NORMAL);
				EndStationary();

				if(Beh.CurrentVP == null || Beh.CurrentVP.CoverType != VantagePoint.CoverTypeEnum.CoverStandingRight)
				{
					Beh.BindCamera(Beh.Params.ShootingCameraBinding, Beh.CameraBorderBounce());
				}
				else
				{
					Beh.BindCamera(Beh.Params.ShootingLeftCameraBinding, Beh.CameraBorderBounce());
				}
				return true;
			}
			return false;
		}

		protected bool StationaryCheck_ChangeVantagePoint()
		{
			// Unlike leaving, stationary mode ends before the state change. Left is tested before
			// Right, and SCOPE becomes NORMAL.
			if(GameInput.GetButtonDown(GameInput.Buttons.Left) && Beh.CurrentVP.LeftVantagePoint != null)
			{
				_endStationary = true;
				EndStationary();

				if(Pose == EPose.SCOPE)
				{
					Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, new ChangeVPParam(EChangeVPExitType.IDLE, true));
				}
				else
				{
					Beh.ChangeState<State_CHANGE_VP>(Pose, new ChangeVPParam(EChangeVPExitType.IDLE, true));
				}
				return true;
			}
			else if(GameInput.GetButtonDown(GameInput.Buttons.Right) && Beh.CurrentVP.RightVantagePoint != null)
			{
				_endStationary = true;
				EndStationary();

				if(Pose == EPose.SCOPE)
				{
					Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, new ChangeVPParam(EChangeVPExitType.IDLE, false));
				}
				else
				{
					Beh.ChangeState<State_CHANGE_VP>(Pose, new ChangeVPParam(EChangeVPExitType.IDLE, false));
				}
				return true;
			}
			return false;
		}

		protected void EndStationary()
		{
			// The model is made visible again only if it exists.
			if(Beh._theModel != null)
			{
				Utils.SetVisibilityForGameObject(Beh._theModel.gameObject, true);
			}
			PlayerWeaponRoot.InstallDefaultWeapon();

			GameMessenger.Send(GameMessenger.Messages.PlayerLeaveStationary);
		}
			
		public override bool IsPlayerAvoidingFight
		{
			// Always true in any stationary state.
			get { return true; }
		}
	}
}
