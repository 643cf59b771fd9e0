/*
 * Default shooting state that starts the idle or scope-idle animation, binds the camera for the
 * current pose and cover, and eases the player onto the vantage point's target position over the
 * first ticks. Each Tick runs aiming and look updates, then tries the common checks in a fixed
 * priority and stops at the first one that returns true. Only when none fires does it count down
 * to a random special idle animation, whose stop callback restarts the idle loop.
 */
using System;
using UnityEngine;
using Syleren.Messaging;

namespace Syleren.Player
{
	class State_IDLE : PlayerState_ShootingCommon
	{
		Vector3 _targetPos;
		Vector3 _startPos;
		float _time;
		float _speed = 10f;
		
		float _randomIdleTime;
		
		bool _idelSpecialStoped;
		bool _idelSpecial;
		
		public State_IDLE()
		{
		}
		
		public override void Enter() {

			
			if (Pose != EPose.SCOPE)
			{	
				Beh._theModel.StartIdle(CoverTypeForCurrentPose); 
			}
			else 
			{ 
				Beh._theModel.StartScopeIdle();
			}

			CameraBinding binding = CameraBindForCurrentPoseAndCoverType(Pose, Beh.CurrentVP.CoverType);
			Beh.BindCamera(binding, Beh.CameraBorderBounce( (Pose == EPose.COVER && Beh.CurrentVP.CameraBorderBounce)));
			
			
			_targetPos = Beh._theModel.GetTargtePosition(Beh.CurrentVP, (Pose == EPose.COVER));
			_startPos = Beh.transform.position;
			// Overrides the field's initial 10. At 20 per second and a 60 fps frame of about
			// 0.0167 s, _time grows by about 0.33 per tick, so the Lerp in Tick reaches the target
			// in about three ticks; Vector3.Lerp clamps values above 1.
			_speed = 20f;
			_time = 0f;
			
			if (PlayerWeaponRoot.IsUsingTrialWeapon)
			{

				// The trial-weapon hint is shown only when no start cutscene will play and only
				// while the trial_weapon_hint statistic is 0. The statistic is set to 1
				// afterwards, so the hint appears once per stored statistic.
				if (!SylerenQualityRenderSettings.AllowedStartCutscenes ||
					(LevelRoot.LoadedLevelDescription.levelStartInfo.CutscenePrefab == String.Empty))
				{
					if (GameStatistic.GetValueInt("trial_weapon_hint") == 0)
					{					
						String msg = String.Empty;
						if (PlayerWeaponRoot.IsUsingTopSecretWeapon || PlayerWeaponRoot.IsUsingTrialWeaponQuadzooka)
						{
							msg = Zenmetor.Localization.Strings.GetStringFormat("{0} Prototype Field-Test Commencing", 
											PlayerWeaponRoot.TrialWeaponName);
						}
						else
						{
							msg = Zenmetor.Localization.Strings.GetStringFormat("Use {0} for free in this mission", 
											PlayerWeaponRoot.TrialWeaponName);
						}

						HUD_Controller.ShowTutorialMessage(msg, 5f);
					}
					GameStatistic.SetValue("trial_weapon_hint", 1);
				}
			}
			
			_randomIdleTime = UnityEngine.Random.Range(Beh._theModel.SpecialIdleDelayMin, Beh._theModel.SpecialIdleDelayMax);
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
			
			if (_time < 1f)
			{
				_time += _speed * Time.deltaTime;
				Beh.transform.position = Vector3.Lerp(_startPos, _targetPos, _time); 
			}
			
			/// Friendly fire enabled only in air or running poses
			if (Pose != EPose.COVER)
			{
				Beh.FriendlyFire = Beh.IsAimingFriend();
			}
			else
			{
				Beh.FriendlyFire = false;
			}
			
			// NeedToRun is checked before the win check, so a required run takes precedence over
			// everything else in this state.
			if (GameplayRoot.NeedToRun)
			{
				Beh.ChangeState<State_RUN_START>(EPose.NORMAL);
				return;
			}		

			else if (haveWin)
			{
				DoPreWin();
				return;
			}
			
			else if (CommonCheck_Death())
			{
				return;
			}
			else if (CommonCheck_Move())
			{
				return;
			}
			else if(CommonCheck_Cover())
			{
				return;
			}
			else if(CommonCheck_Scope<State_IDLE>())
			{
				return;
			}
			else if(CommonCheck_ReloadAndAmmo())
			{
				return;
			}
			else if(CommonCheck_WeaponSwitch())
			{
				return;
			}
			else if(CommonCheck_OpenFire())	
			{
				return;
			}
			else if(CommonCheck_Grenade())	
			{
				return;
			}
			else if(CommonCheck_Stationary())	
			{
				return;
			}	
			else if(CommonCheck_Bazooka())	
			{
				return;
			}
			
			//Идл анимация
			 if (Pose != EPose.SCOPE) 
			 {
				if (!_idelSpecial)
				{
					_randomIdleTime-=Time.deltaTime;
					// When GetSpecialIdleType returns NONE, the timer stays negative and the type
					// is looked up again every tick.
					if (_randomIdleTime < 0)
					{
						PlayerAnimatedModel.ESpecialIdleType type = GetSpecialIdleType();
						if (type != PlayerAnimatedModel.ESpecialIdleType.NONE)
						{
							_idelSpecial = true; 
							Beh._theModel.DoSpecialIdle(type,delegate{_idelSpecialStoped = true;});
						}
					}
				}
			}
			
			if (_idelSpecialStoped)
			{
				_idelSpecial = false;
				_idelSpecialStoped = false;
				// Draws a fresh delay between SpecialIdleDelayMin and SpecialIdleDelayMax before
				// the next special idle.
				_randomIdleTime = UnityEngine.Random.Range(Beh._theModel.SpecialIdleDelayMin, Beh._theModel.SpecialIdleDelayMax);
				Beh._theModel.StartIdle(CoverTypeForCurrentPose); 
			}
			
			
		
		}
		
		//---------------------------------
		public override void Exit() {
		}
		
		PlayerAnimatedModel.ESpecialIdleType GetSpecialIdleType()
		{
			if (Pose == EPose.COVER )
			{
				switch(Beh.CurrentVP.CoverType)
				{
					case VantagePoint.CoverTypeEnum.CoverSitting:
						return PlayerAnimatedModel.ESpecialIdleType.SIT_SPECIAL;
					case VantagePoint.CoverTypeEnum.CoverStandingLeft:
						return PlayerAnimatedModel.ESpecialIdleType.LEFT_SPECIAL;
					case VantagePoint.CoverTypeEnum.CoverStandingRight:
						return PlayerAnimatedModel.ESpecialIdleType.RIGHT_SPECIAL;
					case VantagePoint.CoverTypeEnum.CoverNone:
						return PlayerAnimatedModel.ESpecialIdleType.STAY_SPECIAL;
				}
			}
			else
			{
				return PlayerAnimatedModel.ESpecialIdleType.STAY_SPECIAL;
			}
			// Reached only in cover with a cover type outside the four cases above.
			return PlayerAnimatedModel.ESpecialIdleType.NONE;
		}
		public override bool ReadyToChanngeCover { get { return true; } }
	}

}
