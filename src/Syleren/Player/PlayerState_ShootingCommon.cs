/*
 * Base for shooting-position states. It converts touch drags into aim rotation, scaled for zoom
 * and scope, and keeps the camera at or above a ground height. It picks camera bindings by pose
 * and cover side. Each CommonCheck_ method tests input or game state, calls Beh.ChangeState when
 * it matches and returns true, so a state's Tick can run them in order and stop at the first true.
 * Transitions out of SCOPE usually enter the next state in NORMAL pose.
 */
using System;
using UnityEngine;
using Syleren.Player;
using Object = UnityEngine.Object;

namespace Syleren.Player
{
	internal abstract class PlayerState_ShootingCommon : PlayerState_Common
	{


		protected void ProcessAimingWithTouch()
		{
			Vector3 touchDelta = GameInput.TouchDelta;

			// Gain is Sensitivity/100 + 0.001; for example, Sensitivity 50 gives 0.501, so a
			// 10-unit drag yaws 5.01. Pitch is negated and scaled by the vertical/horizontal
			// sensitivity ratio.
			float deltaYaw = touchDelta.x * (Singleton.PlayerData.Sensitivity / 100f + 0.001f);
			float deltaPitch = -touchDelta.y * (Singleton.PlayerData.Sensitivity / 100f + 0.001f) * Beh.Params.AimingParameters.SensivityVertical /
				Beh.Params.AimingParameters.SensivityHorizontal;

			if (touchDelta != Vector3.zero)
			{
				// When zoomed in, rotation shrinks in proportion; for example, Fov 30 against a
				// default of 60 halves both deltas.
				if (CameraRoot.Fov < CameraRoot.DefaultFOV)
				{
					deltaYaw = (CameraRoot.Fov / CameraRoot.DefaultFOV) * deltaYaw;
					deltaPitch = (CameraRoot.Fov / CameraRoot.DefaultFOV) * deltaPitch;
				}

				// Scope replaces the zoom-scaled values entirely, using ScopeSensitivity/200 +
				// 0.0005.
				if (Pose == EPose.SCOPE)
				{
					deltaYaw = touchDelta.x * (Singleton.PlayerData.ScopeSensitivity / 200f + 0.0005f);
					deltaPitch = -touchDelta.y * (Singleton.PlayerData.ScopeSensitivity / 200f + 0.0005f) *
						Beh.Params.AimingParameters.SensivityVertical / Beh.Params.AimingParameters.SensivityHorizontal;
				}
					
				Beh.ChangeLookingTransformRotation(deltaYaw, deltaPitch);
			}

			// clamp vert angle
			if (Beh.CameraPositionBind.position.y < Beh.Params.AimingParameters.GroundHeight)
			{

				int clampTimer = 0;
				// Pitches up in fixed steps while the camera is under ground, at most 20 steps. It
				// then pitches back down by the largest part of one step that keeps the camera
				// above ground.
				while (Beh.CameraPositionBind.position.y < Beh.Params.AimingParameters.GroundHeight && clampTimer++ < 20) // restrict inifinte loops
				{
					Beh.ChangeLookingTransformRotation(0f, (Beh.Params.AimingParameters.SensivityVertical * 0.005f));
				}

				Beh.ChangeLookingTransformRotation(0f, CalculateMinVerticalAngleUnderGround((-Beh.Params.AimingParameters.SensivityVertical * 0.005f)));
			}

		}	
		/// <summary>
		/// The offset is applied tentatively and always undone before returning, so the net
		/// rotation is unchanged and the caller applies the result. If the full offset goes under
		/// ground, a bisection over [0, offset] runs to 0.01 precision and returns the largest
		/// tested offset that stayed above ground.
		/// </summary>
		float CalculateMinVerticalAngleUnderGround(float targetAngleOffset)
		{
			Beh.ChangeLookingTransformRotation(0.0f, targetAngleOffset);
			if(Beh.CameraPositionBind.position.y < Beh.Params.AimingParameters.GroundHeight)
			{
				float left = 0.0f, right = targetAngleOffset;
				Beh.ChangeLookingTransformRotation(0.0f, -targetAngleOffset);

				while (Mathf.Abs(right - left) > 0.01f)
				{
					float middle = (left + right) / 2.0f;
					Beh.ChangeLookingTransformRotation(0.0f, middle);
					if (Beh.CameraPositionBind.position.y < Beh.Params.AimingParameters.GroundHeight)
						right = middle;
					else
						left = middle;

					Beh.ChangeLookingTransformRotation(0.0f, -middle);
				}
				return left;
			}

			Beh.ChangeLookingTransformRotation(0.0f, -targetAngleOffset);
			return targetAngleOffset;
		}

		/// <summary>
		/// Standing-right cover selects the Left variant of each binding. Any pose other than the
		/// three listed falls back to ShootingCameraBinding.
		/// </summary>
		protected CameraBinding CameraBindForCurrentPoseAndCoverType(EPose pose, VantagePoint.CoverTypeEnum coverType)
		{
			switch(pose)
			{
			case EPose.SCOPE:
				return (coverType != VantagePoint.CoverTypeEnum.CoverStandingRight)
					? Beh.Params.ScopeShootingCameraBinding : Beh.Params.ScopeShootingLeftCameraBinding;
			case EPose.NORMAL:
				return (coverType != VantagePoint.CoverTypeEnum.CoverStandingRight)
					? Beh.Params.ShootingCameraBinding : Beh.Params.ShootingLeftCameraBinding;
			case EPose.COVER:
				return (coverType != VantagePoint.CoverTypeEnum.CoverStandingRight)
					? Beh.Params.CoverCameraBinding : Beh.Params.CoverLeftCameraBinding;
			}
			return Beh.Params.ShootingCameraBinding;
		}
		/// <summary>
		/// Turns the model, with lag, toward the line from camera position to camera target.
		/// </summary>
		protected void UpdateModelLookByAiming()
		{
			Beh.UpdateModelLookDirection(
				(Beh.CameraTargetBind.position - Beh.CameraPositionBind.position).normalized,
				Beh.Params.AimingParameters.ModelRotationLag);
		}
		protected void UpdateModelLookByVP()
		{
			if(Beh.CurrentVP != null)
			{
				Beh.UpdateModelLookDirection(
					Beh.CurrentVP.transform.forward, 
					Beh.Params.AimingParameters.ModelRotationLag);
			}
		}	
			
		//****************************************************
		//common state logic methods
		//****************************************************
		protected bool CommonCheck_Death()
		{
			// The death state is never entered in SCOPE; scope maps to NORMAL.
			if(!PlayerRoot.IsAlive)
			{
				Beh.ChangeState<State_DEATH>(Pose == EPose.SCOPE ? EPose.NORMAL : Pose);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_Cover()
		{
			// Acts on button release and toggles between COVER and NORMAL by re-entering IDLE.
			if(GameInput.GetButtonUp(GameInput.Buttons.Cover)) 
			{
				if(Pose == EPose.COVER)
				{
					Beh.ChangeState<State_IDLE>(EPose.NORMAL);
				}
				else
				{
					Beh.ChangeState<State_IDLE>(EPose.COVER);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Only reports the finish; DoPreWin performs any state change.
		/// </summary>
		protected bool CommonCheck_Win()
		{
			if(GameplayRoot.IsLevelFinished)
			{
				return true;
			}
			return false;
		}

		protected void DoPreWin()
		{
			// Already in NORMAL means nothing happens. Otherwise the look turns back to default
			// and IDLE is entered in NORMAL.
			if(Pose != EPose.NORMAL)
			{
				Beh.GoToDefaultLookingTransformRotation(5f); //5.0 rad/s is 287 grad/s
				Beh.ChangeState<State_IDLE>(EPose.NORMAL);
			}
		}
			
		/// <summary>
		/// Re-enters the given state type with the scope toggled, passing param through unchanged.
		/// </summary>
		protected bool CommonCheck_Scope<THIS_TYPE>(object param = null) where THIS_TYPE : PlayerState, new()
		{
			if(GameInput.GetButtonDown(GameInput.Buttons.Scope))
			{
				if(Pose == EPose.SCOPE)
				{
					Beh.ChangeState<THIS_TYPE>(EPose.NORMAL, param);
				}
				else
				{
					Beh.ChangeState<THIS_TYPE>(EPose.SCOPE, param);
				}
				return true;
			}
			return false;
		}

		protected bool CommonCheck_Move()
		{
			return CommonCheck_Move(EChangeVPExitType.IDLE);
		}

		/// <summary>
		/// Requires Beh.CurrentVP to be set. Left is tested before Right, each needs a neighbour
		/// vantage point, and the direction flag is true for left.
		/// </summary>
		protected bool CommonCheck_Move(EChangeVPExitType type)
		{
			if(GameInput.GetButtonDown(GameInput.Buttons.Left) && Beh.CurrentVP.LeftVantagePoint != null)
			{
				if(Pose == EPose.SCOPE)
				{
					Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, new ChangeVPParam(type, true));
				}
				else
				{
					Beh.ChangeState<State_CHANGE_VP>(Pose, new ChangeVPParam(type, true));
				}
				return true;
			}
			else if(GameInput.GetButtonDown(GameInput.Buttons.Right) && Beh.CurrentVP.RightVantagePoint != null)
			{
				if(Pose == EPose.SCOPE)
				{
					Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, new ChangeVPParam(type, false));
				}
				else
				{
					Beh.ChangeState<State_CHANGE_VP>(Pose, new ChangeVPParam(type, false));
				}
				return true;
			}
			return false;
		}

		protected bool CommonCheck_ReloadAndAmmo()
		{
			// Reloads on a Reload press with a non-full clip, on an empty clip, or in cover with
			// under a quarter clip; for example, a 30-round clip reloads at 7 or fewer.
			if((GameInput.GetButtonDown(GameInput.Buttons.Reload) && !PlayerWeaponRoot.IsClipFullCurWeapon()) 
				|| PlayerWeaponRoot.IsClipEmptyCurWeapon() 
				||	(Pose == EPose.COVER && (PlayerWeaponRoot.GetBulletsInClipCurWeapon() < (0.25f * PlayerWeaponRoot.GetClipSizeCurWeapon()))))
			{
				Beh.ChangeState<State_RELOAD>(Pose == EPose.SCOPE ? EPose.NORMAL : Pose);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_WeaponSwitch()
		{
			// A switch happens only when the weapon chosen in player data differs from the one in
			// hand.
			if(GameInput.GetButtonDown(GameInput.Buttons.WeaponSlot) || Beh.CheckNeedChangeWeapon())
			{
				if(!PlayerWeaponRoot.IsCurrentWeapon(Singleton.PlayerData.CurrentWeapon))
				{
					Beh.ChangeState<State_WEAPON_SWITCH>(Pose == EPose.SCOPE ? EPose.NORMAL : Pose);
					return true;
				}
			}
			return false;
		}

		protected bool CommonCheck_OpenFire()
		{
			// Blocked while FriendlyFire is set. The tutorial counter grows on every call with
			// Fire held. A railgun goes to the charge state. SCOPE is kept, and every other pose,
			// cover included, becomes NORMAL.
			if(!Beh.FriendlyFire && GameInput.GetButtonPressed(GameInput.Buttons.Fire))
			{
				GameStatistic.AddValue("tut_shootings_count", 1);
				if(PlayerWeaponRoot.CurrentWeaponBehaviour is RailgunWeaponBehaviour)
				{
					if(Pose == EPose.SCOPE)
					{
						Beh.ChangeState<State_SHOOTING_CHARGE>(EPose.SCOPE);
					}
					else
					{
						Beh.ChangeState<State_SHOOTING_CHARGE>(EPose.NORMAL);
					}
				}
				else
				{
					if(Pose == EPose.SCOPE)
					{
						Beh.ChangeState<State_SHOOTING>(EPose.SCOPE);
					}
					else
					{
						Beh.ChangeState<State_SHOOTING>(EPose.NORMAL);
					}
				}


				return true;
			}
			return false;
		}
			
		protected bool CommonCheck_Grenade()
		{
			// Acts on release. With no grenades it opens a store popup whose close callback
			// retries the throw, and returns false so the caller keeps checking.
			if (GameInput.GetButtonUp(GameInput.Buttons.ThrowGrenade))
			{
				if (CanPlayerUseGrenade())
				{
					UseGrenade();
					return true;
				}
				else
				{
					var popup = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindGrenadeShopItems());

					popup.AddOnCloseDelegate(TryUseGrenade);
				}
			}
			return false;
		}

		private bool CanPlayerUseGrenade()
		{
			return Singleton.PlayerData.GrenadesAmount > 0;
		}

		private void TryUseGrenade()
		{
			if (CanPlayerUseGrenade())
			{
				UseGrenade();
			}
		}

		private void UseGrenade()
		{
			Beh.ChangeState<State_GRENADE_THROW>(Pose == EPose.SCOPE ? EPose.NORMAL : Pose);
		}

		protected bool CommonCheck_Stationary()
		{
			// The button or a gameplay request enters stationary idle in NORMAL.
			if(GameInput.GetButtonDown(GameInput.Buttons.StationaryGun) || GameplayRoot.NeedToStationary)
			{
				Beh.ChangeState<State_STATIONARY_IDLE>(EPose.NORMAL);
				return true;
			}
			return false;
		}

		protected bool CommonCheck_Bazooka()
		{
			if (GameInput.GetButtonUp(GameInput.Buttons.Bazooka))
			{
				GameStatistic.AddValue("tut_bazooka_button_down", 1);
				// Either launcher type is enough to proceed. After the store popup closes, the
				// retry checks only the bazooka count.
				if (CanPlayerUseQuadzooka() || CanPlayerUseBazooka())
				{
					UseBazooka();
					return true;
				}
				else
				{
					var popup = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindBazookaShopItems());

					popup.AddOnCloseDelegate(TryUseBazooka);
				}
			}
			return false;
		}

		private bool CanPlayerUseQuadzooka()
		{
			// Usable with owned quadzookas or a trial quadzooka, and only while its clip is not
			// empty.
			return ((Singleton.PlayerData.QuadzookasAmount > 0) || PlayerWeaponRoot.IsUsingTrialWeaponQuadzooka) &&
				!Singleton.PlayerData.QuadzookaWeapon.WeaponClip.IsClipEmpty;
		}

		private bool CanPlayerUseBazooka()
		{
			return Singleton.PlayerData.BazookasAmount > 0;
		}

		private void UseBazooka()
		{
			Beh.ChangeState<State_BAZOOKA_IN>(EPose.NORMAL, new BazookaInParam(false));
		}

		private void TryUseBazooka()
		{
			if (CanPlayerUseBazooka())
			{
				UseBazooka();
			}
		}

	}

}
