/*
 * Drives an AI human's movement toward an assigned firepoint and supplies the hit, surrender and
 * death handling that its states inherit. AIHumanState_AdvanceToFP claims the firepoint in Enter
 * and steers the NavMeshAgent there. On each Tick it measures the remaining path length to pick a
 * Beginning, Middle or Ending phase, and the phase picks a running mode that sets agent speed,
 * crouch and facing. Entering ShootStrafe starts a shooting coroutine on the state machine, and
 * Exit stops it and releases the advance ticket. AIHumanState_Base routes hits by hit type to
 * freeze, psycho, flame, tesla or common handlers, which may switch the state machine to effect,
 * surrender or death states; its PauseWrapper holds coroutine waits while the human is frozen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Localization;
using Syleren.Common;

namespace Syleren.AIHuman
{
	#region States
	class AIHumanState_AdvanceToFP : AIHumanState_Base
	{
		#region Internal enums
		private enum ERunningMode
		{
			Running,
			Crouch,
			ShootStrafe
		}

		private enum EPhase
		{
			Beginning,
			Middle,
			Ending
		}

		private enum EStrafeDirections
		{
			StrafeNone,
			StrafeLeft,
			StrafeRight		
		}
		#endregion

		/// <summary>
		/// Path length measured on the first Tick after the path is ready; Enter resets it to zero
		/// so the next computed length is taken as the starting distance.
		/// </summary>
		private float					_initialPathLength;
		private AIHumanFirePoint_Base	_fpToGo;
		private EAdvanceType			_advanceType;
		private bool					_willShoot;
		private bool					_willReload;

		private ERunningMode	_mode;
		private EStrafeDirections _strafingDir;
		private EPhase			_phase;
		private Coroutine		_shootingCoroutine;

		public AIHumanState_AdvanceToFP( AIHumanFirePoint_Base FP, EAdvanceType advanceType)
		{
			_fpToGo = FP;
			_advanceType = advanceType;
		}	 

		#region Overrides

		public override void Enter()
		{
			// Hands the previous firepoint back to the Hivemind before claiming the new one;
			// re-entering with the same firepoint keeps it claimed.
			if (Beh.CurrentFP != null && Beh.CurrentFP != _fpToGo)
			{
				Beh.Hivemind.ReleaseFirepoint(Beh.CurrentFP);
			}
			Beh.CurrentFP = _fpToGo;
			Beh.ShootingSequencesCounter = 0;
			// The agent is enabled before SetDestination because a disabled NavMeshAgent cannot
			// take a destination.
			Beh.NavAgent.enabled = true;
			Beh.NavAgent.SetDestination(Beh.CurrentFP.transform.position);
			_initialPathLength = 0;

			// Enemies shoot while advancing with the configured probability; allies are forced to
			// shoot.
			_willShoot = UnityEngine.Random.value < Beh.Params.AdvancementParameters.ShootingProbability;
			if ( Beh.Ally )
			{
				_willShoot = true;
			}
			_willReload = false;
			SetMode(ERunningMode.Crouch, EStrafeDirections.StrafeNone);
		}

		public override void Tick()
		{
			NavMeshAgent nav = Beh.NavAgent;
			// While the path is still being computed its corners are not usable, so the whole tick
			// is skipped.
			if (nav.pathPending)
			{
				return;
			}

			// A squared distance under 0.1 means within about 0.32 m; the human is snapped exactly
			// onto the firepoint before switching to the loop state.
			if ((nav.destination - Beh.transform.position).sqrMagnitude < 0.1f)
			{
				// we're in place - go to loop
				Beh.transform.position = _fpToGo.transform.position;
				Beh.StateMachine.ChangeState(new AIHumanState_FirepointLoop());
				return;
			}

			if (Beh.Ally)
			{
				Beh.Model.LookAt(_fpToGo.transform.position, 0.0f);
			}

			float pathLength = Utils.CurveLength(nav.path.corners);

			// Catches the first usable path length; if it reads as zero it is captured again on
			// the next tick.
			if (Mathf.Approximately(_initialPathLength, 0))
			{
				_initialPathLength = pathLength;
			}

			// updates phase and curve direction
			if (pathLength < Beh.Params.AdvancementParameters.EndingPhaseLengthMeters)
			{
				_phase = EPhase.Ending;
				UpdatePhase_Ending(pathLength);
			}
			else if ((_initialPathLength - pathLength ) < Beh.Params.AdvancementParameters.BeginningPhaseLengthMeters)
			{
				_phase = EPhase.Beginning;
				UpdatePhase_Beginning(pathLength);
			}
			else
			{
				_phase = EPhase.Middle;
				UpdatePhase_Middle(pathLength);
			}

			switch (_mode)
			{
				case ERunningMode.Running:
					Beh.NavAgent.speed = Beh.Params.AdvancementParameters.SpeedRunning * Beh.Model.TargetAnimationsSpeed;
					Beh.Crouching(false);
					break;
				case ERunningMode.Crouch:
					Beh.NavAgent.speed = Beh.Params.AdvancementParameters.SpeedCrouch * Beh.Model.TargetAnimationsSpeed;
					Beh.Crouching(true);
					break;
				case ERunningMode.ShootStrafe:
					// Strafing moves at half the strafe speed, e.g. a strafe speed of 4 with
					// animation speed 1 gives an agent speed of 2.
					Beh.NavAgent.speed = Beh.Params.AdvancementParameters.SpeedStrafeLeftRight / 2 * Beh.Model.TargetAnimationsSpeed;
					Beh.Crouching(false);
					break;
			}
		}

		public override void Exit()
		{
			// Runs on every exit, whether the human arrived, was hit into another state or died,
			// so the shooting coroutine never outlives this state.
			Beh.Hivemind.ReleaseAdvanceTicket(Beh);
			if (_shootingCoroutine != null)
			{
				Beh.StateMachine.StopCoroutine(_shootingCoroutine);
				_shootingCoroutine = null;
			}
			Beh.NavAgent.enabled = false;
			Beh.Crouching(false);
		}

		#endregion

		#region Internal methods
		/// <summary>
		/// Starts the animation for the new mode, then records mode and strafe direction.
		/// ShootStrafe with StrafeNone returns early and leaves the mode unchanged.
		/// </summary>
		private void SetMode(ERunningMode new_mode, EStrafeDirections strafing_direction)
		{
			switch (new_mode)
			{
				case ERunningMode.Running:
					Beh.Model.StartRun();
					break;
				case ERunningMode.Crouch:
					Beh.Model.StartCrouch();
					break;
				case ERunningMode.ShootStrafe:
					switch (strafing_direction)
					{
						case EStrafeDirections.StrafeNone:
							return;
						case EStrafeDirections.StrafeLeft:
							Beh.Model.StartStrafeLeft();
							break;
						case EStrafeDirections.StrafeRight:
							Beh.Model.StartStrafeRight();
							break;
					}
					Beh.Model.StartShootingLooped(AIHuman_ShootPoseType.PoseStanding);
					Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseWalk, 0.0f);
					// Each entry into ShootStrafe starts a new shooting coroutine, replacing any previous
					// one; it keeps firing until _mode leaves ShootStrafe, checked after each shot and wait.
					if (_shootingCoroutine != null)
					{
						Beh.StateMachine.StopCoroutine(_shootingCoroutine);
					}
					// StartCoroutine runs ShootingLoop up to its first yield at once, so the first
					// shot fires during this call; the loop's exit test runs after the wait, when
					// _mode already holds ShootStrafe.
					_shootingCoroutine = Beh.StateMachine.StartCoroutine(ShootingLoop());
					break;
			}
			_mode = new_mode;
			_strafingDir = strafing_direction;
		}

		private void UpdatePhase_Beginning(float remainingPath)
		{
			SetMode(ERunningMode.Crouch, EStrafeDirections.StrafeNone);
			Beh.Model.LookAt(Beh.NavAgent.path.corners[1], 0);
		}

		/// <summary>
		/// In this phase Crouch lasts one tick: it moves straight to ShootStrafe when shooting is
		/// wanted and a strafe side is recommended, otherwise to Running.
		/// </summary>
		private void UpdatePhase_Middle(float remainingPath)
		{
			EStrafeDirections recommendedStrafeDir = RecommendedShootStrafeDirection();	

			switch (_mode)
			{
				case ERunningMode.Running:
					if (_willShoot && recommendedStrafeDir != EStrafeDirections.StrafeNone)
					{
						SetMode(ERunningMode.ShootStrafe, recommendedStrafeDir);
					}
					else if (_willReload && remainingPath < _initialPathLength * 0.66f)
					{
						Beh.Model.DoReload();
						_willReload = false;
					}
					Beh.Model.LookAt(Beh.NavAgent.path.corners[1], 0.5f);
					break;
				case ERunningMode.Crouch:
					if (_willShoot && recommendedStrafeDir != EStrafeDirections.StrafeNone)
					{
						SetMode(ERunningMode.ShootStrafe, recommendedStrafeDir);
					}
					else
					{
						SetMode(ERunningMode.Running, EStrafeDirections.StrafeNone);
					}
					Beh.Model.LookAt(Beh.NavAgent.path.corners[1], 0.5f);
					break;

				// Strafing stops as soon as no side is recommended, dropping to Crouch, which
				// becomes Running or ShootStrafe again on the next tick.
				case ERunningMode.ShootStrafe:
					if (recommendedStrafeDir == EStrafeDirections.StrafeNone)
					{
						SetMode(ERunningMode.Crouch, EStrafeDirections.StrafeNone);
					}
					else
					{
						// Faces sideways along the same lateral vector ShootingLoop builds, so the
						// body turns toward the side the shots go.
						float strafeSign = (_strafingDir == EStrafeDirections.StrafeRight) ? 1f : -1f;

							Vector3 dir = (Beh.NavAgent.path.corners[1] - Beh.transform.position).normalized;
							Vector3 norm = strafeSign * Vector3.Cross(dir, Vector3.up);
							Beh.Model.LookAt(Beh.transform.position + norm, 0.5f);
					}
					break;
			}
		}

		private void UpdatePhase_Ending(float remainingPath)
		{
			SetMode(ERunningMode.Crouch, EStrafeDirections.StrafeNone);

			// In the last half metre enemies turn toward the player before settling on the
			// firepoint; allies, or enemies further out, face the next path corner if one exists.
			if (remainingPath < 0.5f && !Beh.Ally)
			{
				Beh.Model.LookAt(PlayerRoot.Position, 0.2f);
			}
			else if (Beh.NavAgent.path.corners.Length > 1)
			{
				Beh.Model.LookAt(Beh.NavAgent.path.corners[1], 0.0f);
			}
		}

		// main loop for shooting
		private IEnumerator ShootingLoop()
		{
			do
			{
				// Rebuilds the travel direction and lateral vector every shot, so the aim follows
				// the path and any change of strafe side.
				float strafeSign = (_strafingDir == EStrafeDirections.StrafeRight) ? 1f : -1f;
				Vector3 dir = (Beh.NavAgent.path.corners[1] - Beh.transform.position).normalized;
				Vector3 norm = strafeSign * Vector3.Cross(dir, Vector3.up);

				// shooting is done in direction of gun dummy plus lateral offset
				// part matching opposite to strafing direction
				Vector3 shootDirection = norm + dir; 
				Ray shootRay = new Ray(Beh.Weapon.FireDummy.position, shootDirection);

				Beh.Weapon.PerformSingleShot(shootRay, Beh.Debuff);
				// Waits one fire interval, e.g. FireRate 4 gives 0.25 s, with freezes holding the
				// wait through PauseWrapper; the do-while means at least one shot is always fired.
				yield return	PauseWrapper(new WaitForSeconds(1f / Beh.Weapon.WeaponData.FireRate));
			}
			while (_mode == ERunningMode.ShootStrafe);
		}

		/// <summary>
		/// Recommends a strafe side only when the path heads toward the player at an angle between
		/// about 53 and 90 degrees; the side depends on which side of the player line the travel
		/// direction falls.
		/// </summary>
		private EStrafeDirections RecommendedShootStrafeDirection()
		{
			Vector3[] corners = Beh.NavAgent.path.corners;

			if (corners == null || corners.Length < 2)
			{
				return EStrafeDirections.StrafeNone;
			}

			EStrafeDirections result = EStrafeDirections.StrafeNone;

			Vector3 myDir = (corners[1] - Beh.transform.position).normalized;
			Vector3 dirToPlayer = (PlayerRoot.Position - Beh.transform.position).normalized;
			Vector3 strafeTargetDir = Vector3.Cross(dirToPlayer, Vector3.up);
			// Example: cos 0.5 (60 degrees) qualifies, cos 0.8 (about 37 degrees) does not, and
			// any negative value (moving away from the player) does not.
			float cosBetweenMeAndPlayer = Vector3.Dot(myDir, dirToPlayer);

			if (Vector3.Dot(myDir, strafeTargetDir) > 0)
			{
				// this is to the right to me and player
				// movement should be performed to left side
				if (cosBetweenMeAndPlayer > 0f && cosBetweenMeAndPlayer < 0.6f) // ~50 degs
					result = EStrafeDirections.StrafeLeft;
			}
			else // to the left - move right
			{
				if (cosBetweenMeAndPlayer > 0f && cosBetweenMeAndPlayer < 0.6f) // ~50 degs
					result = EStrafeDirections.StrafeRight;
			}

			return result;
		}

		public override string DebugString()
		{
			return " " + _advanceType + "\n" + _phase + " " + _mode;
		}

		/// <summary>
		/// Replaces the base hit handling while advancing: allies ignore every hit here, and
		/// enemies ignore hits from other enemy humans.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescr)
		{
			if (Beh.Ally)
				return;

			if ((!Beh.Ally) && (hitDescr.projectileOwner == WeaponOwner.EnemyHuman))
				return;

			// While alive, tesla, psycho and freeze hits, and any hit on a frozen human, go
			// through the base dispatcher instead of the damage scaling below.
			if (Beh.IsAlive && (hitDescr.hitType == WeaponHitType.TESLA || hitDescr.hitType == WeaponHitType.PSYCHO || hitDescr.hitType == WeaponHitType.FREEZE || Beh.Freezed))
			{
				base.OnHit(hitDescr);
				return;
			}

			// Hit types the human is not vulnerable to are scaled by OtherWeaponDamageMultiply,
			// the rest by VulnerabilityWeaponDamageMultiply; explosion damage is never scaled.
			if (hitDescr.hitType == WeaponHitType.FLAMETHROWER && !Beh.FlameVulnerability ||
			    hitDescr.hitType == WeaponHitType.FREEZE && !Beh.FreezeVulnerability ||
			    hitDescr.hitType == WeaponHitType.PSYCHO && !Beh.PsychoVulnerability ||
			    hitDescr.hitType == WeaponHitType.XRAY && !Beh.PoisonVulnerability ||
			    hitDescr.hitType == WeaponHitType.ANTI_GRAVITY && !Beh.AntiGravityVulnerability ||
			    hitDescr.hitType == WeaponHitType.TESLA && !Beh.StunVulnerability ||
			    hitDescr.hitType == WeaponHitType.RAILGUN && !Beh.RailVulnerability ||
			    hitDescr.hitType == WeaponHitType.ANTI_TANK && !Beh.AntitankVulnerability ||
			    hitDescr.hitType == WeaponHitType.COMMON && !Beh.StandardVulnerability)
			{
				hitDescr.damage = !hitDescr.explosion ? Beh.OtherWeaponDamageMultiply * hitDescr.damage : hitDescr.damage;
			}
			else
			{
				hitDescr.damage = !hitDescr.explosion ? Beh.VulnerabilityWeaponDamageMultiply * hitDescr.damage : hitDescr.damage;
			}
							
			if (!Beh.IsAlive)
			{
				if (!hitDescr.explosion)
				{			
					bool notHead = false;
					// notHead is set when any hit collider carries the model's head collider name;
					// a head-shot factor of exactly 1 skips the check.
					if (hitDescr.headShotKoef != 1 && hitDescr.colliders != null && hitDescr.colliders.Length > 0)
					{
						foreach (Collider col in hitDescr.colliders)
						{
							if (col.name == Beh.Model.ColliderHeadName)
							{
								notHead = true;
								break;	
							}
						}
					}
												
					if (notHead && !Beh.IsAlive && hitDescr.projectileOwner == WeaponOwner.Player && !Beh.IsSpy)
					{
						HUD_Controller.ShowMessage(HUD_Message.MessagePriority.LOW, Strings.GetString("Headshot"), 1f);
						Beh.DeathWithHeadShot = true;
					}
				}

				PlayHitEffect(hitDescr);

				// Passes fromRun as true, unlike the base handlers, since the death happens while
				// moving.
				Die(hitDescr, true, CurrentDeathPose);
			}
			else
			{
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_PAIN, Beh.transform.position);
			}

		}
		#endregion
	}

	abstract class AIHumanState_Base : IAIHumanState
	{
		#region Effects state after

		public enum StateTypeAfterEffect
		{
		    ADVANCE_TO_FP,
		    SURRENDER
		}

		#endregion

		protected float			_speedHideCorps			= 0.5f;
		protected float			_timeHideCorps			= 0.5f;
		private bool            _impact;

        protected bool IsImpactInProgress { get { return _impact; } }

        #region super
        protected void SendUltraKill(HitDescriptor hitDescr)
        {            
            // Combo starts at 1 and each active condition adds its ultra-kill code, so several
            // conditions stack into one value.
            int combo = 1;
            if (Beh.Psychosis) combo += (int)AIUltraKillCodes.KILL_FROM_PSYCHO; // Psycho
            if (Beh.Shocking) combo += (int)AIUltraKillCodes.KILL_FROM_SHOCKED; // Tesla
            if (Beh.Firing) combo += (int)AIUltraKillCodes.KILL_FROM_FLAMETHROWER; // Flamethrower
            if (Beh.Flying) combo += (int)AIUltraKillCodes.KILL_FROM_FLY; // Flying
            if (Beh.Freezed) combo += (int)AIUltraKillCodes.KILL_FROM_FREEZE; // Freeze
            if (Beh.Poisoned) combo += (int)AIUltraKillCodes.KILL_FROM_POISON; // XRay - Poison
            if (Beh.Stun) combo += (int)AIUltraKillCodes.KILL_FROM_STUN; // Stuned
			if (Beh.Surrendering) combo += (int)AIUltraKillCodes.KILL_FROM_SURRENDERER; // surrender 
            GameMessenger.Send(GameMessenger.Messages.UltraKill, new UltraKillInfo(Beh, combo, hitDescr));
        }

		protected void Die(HitDescriptor hitDescr, bool fromRun, AIHuman_DeathPoseType deathPose)
        {
            // The ultra-kill message is sent before the state change so it reports the conditions
            // the human had when killed.
            SendUltraKill(hitDescr);
			Beh.StateMachine.ChangeState(new AIHumanState_Death(hitDescr, fromRun, deathPose));
		}
		#endregion

		#region Overrides
		public override void Enter()
		{
		}

		public override void Tick()
		{
		}

		public override void Exit()
		{
		}

		/// <summary>
		/// Enemies surrender only when every living non-ally human allows surrendering, their count
		/// is at most the configured limit, and any tank spawner in the current stage has met its
		/// complete condition.
		/// </summary>
		public override void OnSurrenderRequest()
		{
			if (Beh.Ally)
				return;

			if (!Beh.Params.SurrendererParams.DoSurrendering)
				return;

			if (Beh.Health <= 0)
				return;

			List<AIHumanBehaviour> allAlive = new List<AIHumanBehaviour>(Beh.Hivemind.AllLivingHumans.FindAll((AIHumanBehaviour h) => (!h.Ally && h.Health >= 0)));

			if (allAlive == null)
				return;

			if (allAlive.Find((AIHumanBehaviour h) => !h.Params.SurrendererParams.DoSurrendering) != null)
				return;

			if (allAlive.Count > Beh.Params.SurrendererParams.MaxAliveSurrenderingEnemiesToStartSurrenderer)
				return;

			AITankSpawner tankSpawner =  LevelRoot.CurrentStage.gameObject.GetComponentInChildren<AITankSpawner>();

			if (tankSpawner != null)
			{
				StageCompleteCondition_AISpawnObjectDefault stageC = tankSpawner.GetComponent<StageCompleteCondition_AISpawnObjectDefault>();
				if (stageC != null && !stageC.CompleteCondition)
					return;
			}

			Beh.StateMachine.ChangeState(new AIHumanState_Surrenderer(false));
		}

		private void FreezeHit(HitDescriptor hitDescr)
		{
			if (Beh.IsAlive && hitDescr.freeze)
			{
				Beh.Freeze(hitDescr.freezeDuration, true, hitDescr.weaponType);
			}
		}

		private void PsyHit(HitDescriptor hitDescr)
		{
			if (!Beh.IsAlive)
			{
				Die(hitDescr, false, CurrentDeathPose);
				return;
			}

			// A frozen human ignores psycho effects. Otherwise surrender takes priority over
			// grenade drop, which takes priority over confusion, and each sets Psychosis first.
			if (Beh.Freezed)
				return;

			if (hitDescr.surrender  && Beh.Params.SurrendererParams.DoSurrendering)
			{
				Beh.Psychosis = true;
				Beh.Model.ResetAnimationDelegate();
				Beh.StateMachine.ChangeState(new AIHumanState_Surrenderer(true));
			}
			else if (hitDescr.grenadeDrop)
			{
				Beh.Psychosis = true;
				Beh.StateMachine.ChangeState(new AIHumanState_GrenadeThrow(null, true, hitDescr.killedMessageId));

			}
			else if (hitDescr.confuse)
			{
				Beh.Psychosis = true;
				Beh.Model.ResetAnimationDelegate();
				Beh.StateMachine.ChangeState(new AIHumanState_Psycho(hitDescr.confuseDuration));
			}


		}

		private void LightningHit(HitDescriptor hitDescr)
		{
			if (!Beh.IsAlive)
			{
				Die(hitDescr, false, CurrentDeathPose);
				return;
			}
	
			if (hitDescr.stun || hitDescr.lockdown)
			{
				Beh.StateMachine.ChangeState(new AIHumanState_Stun(hitDescr, GetStateAfterEffect()));
			}
		}

		private void FlamethrowerHit(HitDescriptor hitDescr)
		{
			if (!Beh.IsAlive)
			{
				Die(hitDescr, false, CurrentDeathPose);
			}
			else
			{
				// Immolate or confuse spawns a burn projectile; only confuse switches to the
				// Burning state, and only if the human is not already fire-confused.
				if (hitDescr.fireImmolate || hitDescr.fireConfuse)
				{
					BurningAffector aff = Beh.SpawnBurnProjectile(hitDescr);
				}

				if (hitDescr.fireConfuse && !Beh.FireConfusing)
				{
					Beh.StateMachine.ChangeState(new AIHumanState_Burning(hitDescr, GetStateAfterEffect()));
				}
			}
		}

		private StateTypeAfterEffect GetStateAfterEffect()
		{
			// An exact type check, so only the Surrenderer state returns to surrendering after an
			// effect; every other state returns to advancing.
			if (GetType() == typeof (AIHumanState_Surrenderer))
			{
				return StateTypeAfterEffect.SURRENDER;
			}

			return StateTypeAfterEffect.ADVANCE_TO_FP;
		}

		/// <summary>
		/// Called with the value from GetStateAfterEffect to resume after an effect state, either
		/// advancing back to Beh.CurrentFP as a retreat or surrendering.
		/// </summary>
		protected void FinishedEffect(StateTypeAfterEffect stateTypeAfterEffect)
		{
			switch (stateTypeAfterEffect)
			{
				case StateTypeAfterEffect.ADVANCE_TO_FP:
					Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceRetreat));
					break;
				case StateTypeAfterEffect.SURRENDER:
					Beh.StateMachine.ChangeState(new AIHumanState_Surrenderer(false));
					break;
			}	
		}

		protected void PlayHitEffect(HitDescriptor hitDescr)
		{
			if (hitDescr.weaponType == WeaponType.RAILGUN || hitDescr.weaponType == WeaponType.ANTI_TANK || hitDescr.weaponType == WeaponType.SHOTGUN || hitDescr.criticalStrike)
			{
				EffectsRoot.SpawnHitEffect("HumanRailGunHit", hitDescr);
			}
			else
			{
				EffectsRoot.SpawnHitEffect("Blood", hitDescr);
			}
		}

		public void DeadInIce(HitDescriptor hitDescr)
		{
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_BROKE_ICE, Beh.transform.position);
			Die(hitDescr, false, CurrentDeathPose);
		}

		private void CommonHit(HitDescriptor hitDescr)
		{
			// A frozen human that is no longer alive shatters instead of taking the normal death
			// path.
			if (Beh.Freezed && !Beh.IsAlive)
			{
				DeadInIce(hitDescr);
				return;
			}

			if (!hitDescr.explosion)
			{			
				bool notHead = false;
				if (hitDescr.headShotKoef != 1 && hitDescr.colliders != null && hitDescr.colliders.Length > 0)
				{
					foreach (Collider col in hitDescr.colliders)
					{
						if (col.name == Beh.Model.ColliderHeadName)
						{
							notHead = true;
							break;	
						}
					}
				}
										
				if (notHead && !Beh.IsAlive && hitDescr.projectileOwner == WeaponOwner.Player && !Beh.IsSpy)
				{
					HUD_Controller.ShowMessage(HUD_Message.MessagePriority.LOW, Strings.GetString("Headshot"), 1f);
					Beh.DeathWithHeadShot = true;
				}
			}

			if (!Beh.IsAlive)
			{
				PlayHitEffect(hitDescr);
				Die(hitDescr, false, CurrentDeathPose);
			}
			else
			{
				EffectsRoot.SpawnHitEffect("Blood", hitDescr);
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_PAIN, Beh.transform.position);
				// Only one impact animation runs at a time, and poison cloud damage never triggers
				// one. The end callback clears _impact and resumes shooting, while shooting is
				// stopped right away.
				if (!_impact && hitDescr.hitType != WeaponHitType.POISON_CLOUD)
				{
					bool willImpact;
					Beh.Model.StartImpact(
						delegate
						{
							_impact = false;
							Beh.Weapon.OnAIStartShooting();
						}, CurrentImpactPose, hitDescr.weaponType == WeaponType.RIFLE, out willImpact);
					_impact = willImpact;
					Beh.Weapon.OnShootingEnd();
					// For non-rifle hits _impact is cleared after 0.1 s regardless of the
					// animation, so those hits can interrupt again quickly.
					if(hitDescr.weaponType != WeaponType.RIFLE && _impact)
					{
						Beh.StartCoroutine(ResetImpact(delegate { _impact = false; }, 0.1f));
					}
				}
			}
		}

		private IEnumerator ResetImpact(AIModel.AIAnimationEndedDelegate onEnd, float delay)
		{
			yield return new WaitForSeconds(delay);
			onEnd();
			yield break;
		}

		/// <summary>
		/// Drops friendly fire: allies ignore ally projectiles and enemies ignore enemy human or
		/// tank projectiles. For the living, CanApplyAffector can veto the hit before it is
		/// dispatched by hit type.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescr)
		{
			if (Beh.Ally && hitDescr.projectileOwner == WeaponOwner.Ally)
				return;

			if ((!Beh.Ally) && (hitDescr.projectileOwner == WeaponOwner.EnemyHuman || hitDescr.projectileOwner == WeaponOwner.EnemyTank))
				return;

			if (Beh.IsAlive)
			{
                if (Beh.IsBoss) GameMessenger.Send(GameMessenger.Messages.BossGetDamage);
				if (!Beh.CanApplyAffector(hitDescr.hitType))
					return;
			}

			if (hitDescr.hitType == WeaponHitType.PSYCHO)
			{
				PsyHit(hitDescr);
			}
			else if (hitDescr.hitType == WeaponHitType.FREEZE && Beh.IsAlive)
			{
				FreezeHit(hitDescr);
			}
			else if (hitDescr.hitType == WeaponHitType.FLAMETHROWER)
			{
				FlamethrowerHit(hitDescr);
			}
			else if (hitDescr.hitType == WeaponHitType.TESLA)
			{
				LightningHit(hitDescr);
			}
			else
			{
				CommonHit(hitDescr);
			}
		}

		public override void AntigravityFieldEnter( HitDescriptor hitDescriptor)
		{
			if (Beh.AntiGravityVulnerability)
			{
				// If the human is already flying, the affector start message is sent before the
				// GravityFly state is entered again.
				if (Beh.Flying)
				{
					Beh.MessageAffectorStarted(hitDescriptor.procMessageId);
				}
				Beh.StateMachine.ChangeState(new AIHumanState_GravityFly(hitDescriptor, GetStateAfterEffect()));
			}
		}

		public override AIHuman_DeathPoseType CurrentDeathPose
		{
			get { return AIHuman_DeathPoseType.PoseStanding;}
		}

		public override AIHuman_ImpactPoseType CurrentImpactPose
		{
			get { return AIHuman_ImpactPoseType.PoseNone; }
		}

		public override bool IsValidAITarget
		{
			get { return true; }
		}

		public override string DebugString()
		{
			return ".";
		}
		#endregion

		/// <summary>
		/// Runs the wait on the state machine so a yielding coroutine can wait for it; freezing
		/// holds the wait before and after, e.g. a 0.25 s wait begun while frozen starts only after
		/// thawing.
		/// </summary>
		protected Coroutine PauseWrapper(object instruction)
		{
			return Beh.StateMachine.StartCoroutine(PauseWrapperCoroutine(instruction));
		}

		private System.Collections.IEnumerator PauseWrapperCoroutine(object instruction)
		{
			while (Beh.Freezed)
			{
				yield return null;
			}
			
			yield return instruction;

			while (Beh.Freezed)
			{
				yield return null;
			}
		}
	}
	#endregion
}
