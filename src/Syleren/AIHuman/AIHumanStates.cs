/*
 * Defines three AI human states, each driven by the state machine through Enter, repeated Tick and
 * Exit, with OnHit routing incoming damage. Burning makes a human either stand and burn or run to
 * random reachable spots until the immolate time runs out, then pauses and hands over through
 * FinishedEffect. Charge walks toward a target transform in alternating walk and stand phases,
 * shooting in bursts and reloading, and ends by throwing a grenade and switching to
 * AIHumanState_AdvanceToFP. Death releases every hivemind ticket, picks a ragdoll or death
 * animation from the hit, records kill statistics, and later turns the body into a snapshot or
 * clears it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Syleren.AIHuman
{
	/// <summary>
	/// Burning state entered with the hit that set the human on fire; its fireImmolateDuration sets
	/// how long the running lasts.
	/// </summary>
	internal class AIHumanState_Burning: AIHumanState_Base
	{
		private HitDescriptor _hitDescriptor;
		private float _currentBurningTime;
		private Vector3 _currentTarget = Vector3.zero;
		/// <summary>
		/// Chance, from 0 to 1, that Enter picks the standing burn animation over running.
		/// </summary>
		private float rateStayBurning = 0.5f;

		/// <summary>
		/// Static, so it counts standing burners across every burning human; Enter only lets a
		/// human stand while fewer than 2 are doing so.
		/// </summary>
		private static int _countBurning = 0;
		/// <summary>
		/// False while the standing burn animation plays; its callback sets it back to true, and
		/// Tick reacts to that change.
		/// </summary>
		private bool _canMove = true;
		private bool _lastCanMove;
		/// <summary>
		/// Makes RandomMotion start the WaitAndMoveToFirePoint coroutine once, though the
		/// expired-timer branch runs every Tick.
		/// </summary>
		private bool _waitForFirePointStarted = false;

		private AIHumanState_Base.StateTypeAfterEffect _stateTypeAfterEffect;

		public AIHumanState_Burning(HitDescriptor hitDescr, StateTypeAfterEffect stateTypeAfterEffect)
		{
			_hitDescriptor = hitDescr;
			_stateTypeAfterEffect = stateTypeAfterEffect;
		}
		
		/// <summary>
		/// Tries up to 301 random points and keeps the first one the nav agent can reach by a
		/// straight nav-mesh raycast; if none passes, the last point tried is returned anyway. Each
		/// point is a random offset in -1..1 along the human's forward and right axes, scaled by
		/// the agent height. Example: height 2 and a draw of (0.5, -1) gives a point 1 unit ahead
		/// and 2 units to the left.
		/// </summary>
		private Vector3 FindNextTarget(Vector3 currentPosition)
		{
			Vector3 res = Vector3.zero;
			NavMeshHit hit;
			float min = -1.0f;
			float max = 1.0f;
			bool fail_find_target = true;
			float agent_height = Beh.NavAgent.height;
			int count = 0;
			do
			{
				count++;
				Vector2 target = new Vector2(Random.Range(min, max), Random.Range(min, max));
				Vector3 direction = Beh.transform.forward * target.x + Beh.transform.right * target.y;
				Vector3 next_target = Beh.transform.position + direction * agent_height;
				// NavMeshAgent.Raycast returns true when something blocks the straight path, so
				// true means try again.
				fail_find_target = Beh.NavAgent.Raycast(next_target, out hit);
				res = next_target;
				if (fail_find_target) {
					fail_find_target = count <= 300;
				}
			}
			while(fail_find_target);
			return res;
		}
		
		public override void Enter()
		{
			float rnd = Random.Range(0.0f, 1.0f);
			// Both the 50% roll and a free slot under the shared limit of 2 are needed to stand;
			// otherwise the human runs at once.
			if (rnd < rateStayBurning && _countBurning < 2)
			{
				{
					_canMove = false;
					_countBurning++;
					// The callback fires when the standing animation ends and frees the shared
					// slot; Tick then turns the nav agent back on.
					Beh.Model.DoBurningStay(delegate() {
						_canMove = true;
						_countBurning--;
					});
					Beh.NavAgent.enabled = false;
				}
			}
			else
			{
				Beh.NavAgent.enabled = true;
				_currentTarget = FindNextTarget(Beh.transform.position);
				Beh.NavAgent.SetDestination(_currentTarget);
				Beh.Model.StartRunAwayFromFire();
			}
			
			Beh.FireConfusing = true;
			_currentBurningTime = _hitDescriptor.fireImmolateDuration;

			// Tick compares this with _canMove to catch the moment the standing burn ends.
			_lastCanMove = _canMove;
		}
		
		public override void Exit()
		{
			Beh.FireConfusing = false;
			Beh.Hivemind.ReleaseAdvanceTicket(Beh);
			Beh.NavAgent.enabled = false;
		}
		
		/// <summary>
		/// Counts down the burn time, restarts running once a standing burn has ended, and drives
		/// RandomMotion while the human is alive and able to move. Otherwise it stops and disables
		/// the nav agent, stopping first only while it is enabled.
		/// </summary>
		public override void Tick()
		{
			_currentBurningTime -= Time.deltaTime;
			if(_canMove && _canMove != _lastCanMove)
			{
				_lastCanMove = _canMove;
				Beh.NavAgent.enabled = true;
				_currentTarget = FindNextTarget(Beh.transform.position);
				Beh.NavAgent.SetDestination(_currentTarget);
				Beh.Model.StartRunAwayFromFire();
			}
			if (Beh.IsAlive && _canMove)
			{
				// Reaction strength is 0.5 plus the health percentage.
				Beh.Model.ShowBurningReaction(0.5f + Beh.HealthPercentage);
				RandomMotion();
			}
			else
			{
				if (Beh.NavAgent.enabled)
				{
					Beh.NavAgent.Stop();
				}
				Beh.NavAgent.enabled = false;
			}
		}
		 
		/// <summary>
		/// Plays the psycho animation, waits the given seconds through PauseWrapper, then leaves
		/// the state by way of FinishedEffect with the effect type passed to the constructor.
		/// </summary>
		private IEnumerator WaitAndMoveToFirePoint(float time, AIHumanFirePoint_Base firePoint, EAdvanceType advanceType)
		{
			Beh.Model.DoPsycho(null);
		
			yield return PauseWrapper(new WaitForSeconds(time));
			FinishedEffect(_stateTypeAfterEffect);
		}

		/// <summary>
		/// Scales non-explosive damage by the flame multiplier when a flamethrower hits a human
		/// that is not flame-vulnerable, and by the vulnerability multiplier for every other case;
		/// explosion damage is kept as is.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescr)
		{
			if(hitDescr.weaponType == WeaponType.FLAMETHROWER && !Beh.FlameVulnerability)
			{
				hitDescr.damage = !hitDescr.explosion ? Beh.OtherWeaponDamageMultiply * hitDescr.damage : hitDescr.damage;
			}
			else
			{
				hitDescr.damage = !hitDescr.explosion ? Beh.VulnerabilityWeaponDamageMultiply * hitDescr.damage : hitDescr.damage;
			}
			
			// Flamethrower hits skip base handling here; Die is called only when the human is
			// already not alive.
			if (hitDescr.weaponType == WeaponType.FLAMETHROWER)
			{
				if (!Beh.IsAlive)
				{
					Die(hitDescr, false, CurrentDeathPose);
				}
			}
			else
			{
				base.OnHit(hitDescr);
			}
		}
		
		public override string DebugString()
		{
			return "\nBurningState";
		}
		
		/// <summary>
		/// Shows the fly animation while a path is being computed. Once the burn time has run out
		/// it stops the agent and either schedules the hand-over (when a current fire point exists)
		/// or plays psycho. Before then it keeps running, facing the steering target, and picks a
		/// new random target on arrival.
		/// </summary>
		private void RandomMotion()
		{
			if (!Beh.NavAgent.pathPending)
			{
				if (_currentBurningTime <= 0)
				{
					// This branch is reached on every Tick after the time runs out; the coroutine
					// is started only on the first of those Ticks.
					Beh.NavAgent.Stop();
					EAdvanceType EAdvanceType = EAdvanceType.AdvanceAny;
					AIHumanFirePoint_Base newFP = Beh.CurrentFP;
					if (newFP != null)
					{
						if (!_waitForFirePointStarted)
						{
							_waitForFirePointStarted = true;
							Beh.StateMachine.StartCoroutine(WaitAndMoveToFirePoint(1.5f, newFP, EAdvanceType));
						}
					}
					else
					{
						Beh.Model.DoPsycho(null);
					}
				}
				else
				{
					Beh.Model.StartRunAwayFromFire();
					Beh.Model.LookAt(Beh.NavAgent.steeringTarget, 0.1f);
					// Arrival means within 0.1 units, since 0.01 is the squared distance.
					if ((Beh.NavAgent.destination - Beh.transform.position).sqrMagnitude < 0.01f)
					{
						_currentTarget = FindNextTarget(Beh.transform.position);
						Beh.NavAgent.SetDestination(_currentTarget);
					}
				}
			}
			else
			{
				Beh.Model.StartFly();
			}
		}
		/// <summary>
		/// Same flow as RandomMotion, except that once the time runs out it asks the hivemind for
		/// an advance fire point and starts the coroutine each time one is returned. It also turns
		/// faster (1.0) and picks the next target around the old target instead of the current
		/// position.
		/// </summary>
		private void RandomMotion1()
		{
			if (!Beh.NavAgent.pathPending)
			{
				if (_currentBurningTime <= 0)
				{
					Beh.NavAgent.Stop();
					EAdvanceType EAdvanceType = EAdvanceType.AdvanceAny;
					AIHumanFirePoint_Base newFP = Beh.Hivemind.RetrieveAdvanceFirepoint(Beh, out EAdvanceType, false);
					if (newFP != null)
					{
						{
							Beh.StateMachine.StartCoroutine(WaitAndMoveToFirePoint(1.5f, newFP, EAdvanceType));
						}
					}
					else
					{
						Beh.Model.DoPsycho(null);
					}
				}
				else
				{
					Beh.Model.StartRunAwayFromFire();
					Beh.Model.LookAt(Beh.NavAgent.steeringTarget, 1.0f);
					if ((Beh.NavAgent.destination - Beh.transform.position).sqrMagnitude < 0.01f)
					{
						_currentTarget = FindNextTarget(_currentTarget);
						Beh.NavAgent.SetDestination(_currentTarget);
					}
				}
			}
			else
			{
				Beh.Model.StartFly();
			}
		}
	}
	
	/// <summary>
	/// Charge state run from a hivemind ChargeInfo: the human closes on info.target_transform in
	/// walk and stand phases while a separate action (idle, shoot, reload) runs on top. Once within
	/// 1.1 times the charge distance, it throws a grenade.
	/// </summary>
	internal class AIHumanState_Charge : AIHumanState_Base
	{
		private enum EPhase
		{
			Unknown,
			Init,
			Walk,
			Stand,
			FinalBlow,
			FinalBlowGrenade,
		}
		
		private enum EAction
		{
			Idle,
			Shoot,
			Reload,
		}
		
		private AIHumanHivemind.ChargeInfo _info;
		/// <summary>
		/// Kept so Exit can stop a burst that is still running.
		/// </summary>
		private Coroutine _shootingCoroutine;
		
		private EPhase _currentPhase;
		private EAction _currentAction;
		
		/// <summary>
		/// Time spent in the current phase; RunPhase resets it, and Tick compares it with
		/// _phaseLengthDesired.
		/// </summary>
		private float _phaseTimer;
		private float _phaseLengthDesired;

		/// <summary>
		/// Queue of aim points for one burst, filled by RunAction and used up from the front by
		/// ShootingLoop.
		/// </summary>
		private List<Vector3> _shootPoints;
		private float _idlePeriodLength = 0.0f;
		/// <summary>
		/// Time spent idle since the last action; a new burst starts when it passes
		/// _idlePeriodLength.
		/// </summary>
		private float _idleTimer;
		
		/// <summary>
		/// Bursts fired since the last reload; once it reaches ShootingSequencesPerReload, the next
		/// idle turns into a reload.
		/// </summary>
		private int _shootSessionsCountSinceReload;
		private AIHuman_ImpactPoseType _currentImpactPose;
		/// <summary>
		/// Signed angle to the steering target used for the walk pose; only values under 10 degrees
		/// are taken up while walking.
		/// </summary>
		private float _angle = 0.0f;
		private ControlledGrenade _grenade;

		public AIHumanState_Charge(AIHumanHivemind.ChargeInfo info)
		{
			_info = info;
			_shootPoints = new List<Vector3>();
		}

		/// <summary>
		/// Subscribes to PlayerRevive so OnPlayerRevive can drop the charge; Exit unsubscribes.
		/// Init starts the stand-up animation, and its callback starts Walk.
		/// </summary>
		public override void Enter()
		{
			GameMessenger.Subscribe(GameMessenger.Messages.PlayerRevive, this);
			RunPhase(EPhase.Init);
			RunAction(EAction.Idle);
			Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_CHARGE, Beh.transform.position);
		}

		private void OnPlayerRevive()
		{
			Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceAny));
		}

		public override AIHuman_ImpactPoseType CurrentImpactPose
		{
			get { return _currentImpactPose; }
		}

		/// <summary>
		/// Each frame it faces the player, advances the timers and runs the current phase. While an
		/// impact is playing it calls RunPhase(Stand) again each frame, so the stand timer keeps
		/// restarting until the impact ends.
		/// </summary>
		public override void Tick()
		{
			Beh.Model.LookAt(PlayerRoot.Position, 0.2f);
			
			_phaseTimer += Time.deltaTime;
			if(_currentAction == EAction.Idle)
			{
				_idleTimer += Time.deltaTime;
			}
			
			if(IsImpactInProgress)
			{
				RunPhase(EPhase.Stand);
			}
			else
			{
				switch(_currentPhase)
				{
				case EPhase.Walk:

					if(Mathf.Abs(_angle) >= 10)
					{
						// The sign comes from the z difference alone, so the walk pose angle is
						// only refreshed once the steering direction is within 10 degrees of
						// forward.
						float currentAngle = Vector3.Angle(Beh.transform.forward, Beh.NavAgent.steeringTarget - Beh.transform.position) * Mathf.Sign(Beh.NavAgent.steeringTarget.z - Beh.transform.position.z);
						if(Mathf.Abs(currentAngle) < 10)
						{
							_angle = currentAngle;
							Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseWalk, _angle);
						}
					}
					
					// Being within 1.1 times DistanceToPlayer takes priority over arrival and the
					// phase timer and starts the grenade throw.
					if(Vector3.Distance(Beh.transform.position, _info.target_transform.position) < Beh.Params.ChargeParameters.DistanceToPlayer * 1.1f)
					{
						RunPhase(EPhase.FinalBlowGrenade);
					}
					else if(Vector3.SqrMagnitude(Beh.transform.position - Beh.NavAgent.destination) < 0.04f || _phaseTimer > _phaseLengthDesired)
					{
						RunPhase(EPhase.Stand);
					}
					else if(_currentAction == EAction.Idle)
					{
						if(_shootSessionsCountSinceReload >= Beh.Params.ChargeParameters.ShootingSequencesPerReload)
						{
							RunAction(EAction.Reload);
						}
						else if(_idleTimer > _idlePeriodLength)
						{
							RunAction(EAction.Shoot);
						}
					}
					
					// Ties walk speed to the animation speed so movement matches the walk cycle.
					Beh.NavAgent.speed = Beh.Params.ChargeParameters.WalkSpeed * Beh.Model.TargetAnimationsSpeed;
					break;
					
				case EPhase.Stand:

					// Stand lasts a random interval and then starts another walk leg, which sets a
					// fresh destination.
					if(_phaseTimer > _phaseLengthDesired)
					{
						RunPhase(EPhase.Walk);
						break;
					}

					if(_currentAction == EAction.Idle)
					{
						if(_shootSessionsCountSinceReload >= Beh.Params.ChargeParameters.ShootingSequencesPerReload)
						{
							RunAction(EAction.Reload);
						}
						else if(_idleTimer > _idlePeriodLength)
						{
							RunAction(EAction.Shoot);
						}
					}
					
					break;
					
				// Final blow keeps firing after every idle period of zero; the nav agent is
				// switched off on arrival within 0.2 units.
				case EPhase.FinalBlow:

					if(Vector3.SqrMagnitude(Beh.transform.position - Beh.NavAgent.destination) < 0.04f)
					{
						Beh.NavAgent.enabled = false;
						Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding, 0);
					}
					
					if(_currentAction == EAction.Idle && _idleTimer > _idlePeriodLength)
					{
						RunAction(EAction.Shoot);
					}
					break;
				}
			}
			
			Beh.UpdateSpeechTiming();
		}
		
		/// <summary>
		/// Gives back the charge ticket and stops any burst still running, so ShootingLoop never
		/// touches a state that has been left.
		/// </summary>
		public override void Exit()
		{
			GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerRevive, this);
			Beh.Hivemind.ReleaseChargeTicket(Beh);
			Beh.NavAgent.enabled = false;
			if (_shootingCoroutine != null) Beh.StateMachine.StopCoroutine(_shootingCoroutine);
		}
		
		/// <summary>
		/// Sets the pose, timers and navigation for a phase, then records it as current and resets
		/// the phase timer. The destination lies DistanceToPlayer from the target along the line
		/// toward the human. Example: target at the origin, human at (10,0,0), distance 4 gives
		/// (4,0,0).
		/// </summary>
		private void RunPhase(EPhase phase)
		{
			switch(phase)
			{
			case EPhase.Init:
				
				_currentImpactPose = AIHuman_ImpactPoseType.PoseNone;
				float lengthIgnored;
				// The animation length is not needed; Walk starts from the callback when the
				// stand-up finishes.
				Beh.Model.DoCoverSitToShootingPose(AIHuman_ShootPoseType.PoseStanding, () => RunPhase(EPhase.Walk), out lengthIgnored);
				break;
			
			case EPhase.Walk:
			
				_currentImpactPose = AIHuman_ImpactPoseType.PoseStanding;

				_idlePeriodLength = Random.Range(Beh.Params.ChargeParameters.MinIdlePeriodWalk, Beh.Params.ChargeParameters.MaxIdlePeriodWalk);
				_phaseLengthDesired = Random.Range(Beh.Params.ChargeParameters.WalkIntervalMin, Beh.Params.ChargeParameters.WalkIntervalMax);
				_angle = Vector3.Angle(Beh.transform.forward, Beh.NavAgent.steeringTarget - Beh.transform.position) * Mathf.Sign(Beh.NavAgent.steeringTarget.z - Beh.transform.position.z);
				Beh.NavAgent.enabled = true;
				Beh.NavAgent.destination = _info.target_transform.position + Beh.Params.ChargeParameters.DistanceToPlayer * Vector3.Normalize(Beh.transform.position - _info.target_transform.position);
				Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseWalk, _angle);
				break;
			
			case EPhase.FinalBlow:

				_currentImpactPose = AIHuman_ImpactPoseType.PoseStanding;

				_idlePeriodLength = 0.0f;
				Beh.NavAgent.enabled = true;
				Beh.NavAgent.destination = _info.target_transform.position + Beh.Params.ChargeParameters.DistanceToPlayer * Vector3.Normalize(Beh.transform.position - _info.target_transform.position);
				Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseWalk, 0);
				break;
			
			case EPhase.FinalBlowGrenade:
				
				_currentImpactPose = AIHuman_ImpactPoseType.PoseNone;
				
				Beh.NavAgent.enabled = false;
				
				CreateAndBindGrenade();
				
				// The nested callbacks run in order: the throw animation reaches its release
				// point, the grenade launches, and the end animation then switches the state to
				// AIHumanState_AdvanceToFP.
				Beh.Model.DoGrenadeThrowStart(partOfMovementHuman:false, partOfMovementAllyHuman:false, notifyDelegate:() => {
					LaunchGrenade();
					Beh.Model.DoGrenadeThrowEnd(partOfMovementHuman:false, partOfMovementAllyHuman:false, notifyDelegate:
					() => {
						Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceAny));
					});
				});
				
				break;
			
			case EPhase.Stand:
			
				_currentImpactPose = AIHuman_ImpactPoseType.PoseStanding;

				_idlePeriodLength = Random.Range(Beh.Params.ChargeParameters.MinIdlePeriodStand, Beh.Params.ChargeParameters.MaxIdlePeriodStand);
				_phaseLengthDesired = Random.Range(Beh.Params.ChargeParameters.StandIntervalMin, Beh.Params.ChargeParameters.StandIntervalMax);
				Beh.NavAgent.enabled = false;
				// During an impact the impact animation keeps playing instead of the standing
				// idle.
				if(!IsImpactInProgress)
				{
					Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding, 0);
				}
				break;
			}
			
			_currentPhase = phase;
			_phaseTimer = 0.0f;
		}
		
		/// <summary>
		/// Starts an action and resets the idle timer. Shoot counts a burst and fills the aim queue
		/// from the hivemind, falling back to the target's head bone so the queue is never empty
		/// when ShootingLoop starts. Reload clears the count and returns to Idle when the reload
		/// animation ends.
		/// </summary>
		private void RunAction(EAction action)
		{
			switch(action)
			{
			case EAction.Shoot:
				
				_shootSessionsCountSinceReload++;
				
				_shootPoints.Clear();
				_shootPoints.AddRange(Beh.Hivemind.RetrieveShootingPoints(Beh, withTicket:false, forceShootPlayer:false));
				if(_shootPoints.Count == 0)
				{
						Transform enemyHead = Utils.FindTransform(_info.target_transform.root, "Bip001 Head");
						_shootPoints.Add(enemyHead.position);
				}
				
				_shootingCoroutine = Beh.StateMachine.StartCoroutine(ShootingLoop());
				
				break;
			
			case EAction.Reload:
			
				_shootSessionsCountSinceReload = 0;
				
				StartIdleAnimation();
				Beh.Model.DoReload(()=>RunAction(EAction.Idle));
				
				break;
			
			case EAction.Idle:

				StartIdleAnimation();
				
				break;
			}

			_idleTimer = 0.0f;
			
			_currentAction = action;
		}
		
		/// <summary>
		/// Has no case for the other phases, so in those the current animation is left alone.
		/// </summary>
		private void StartIdleAnimation()
		{
			switch(_currentPhase)
			{
				case EPhase.Stand:
					Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding, 0);
					break;
				
				case EPhase.Walk:
					Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseWalk, 0);
					break;
			}
		}
		
		/// <summary>
		/// Fires one shot per queued point, removing each point after its shot. Between shots it
		/// waits a random 0.5 to 1.5 times the weapon period; at FireRate 10 that is 0.05 to 0.15
		/// s. During an impact it waits a frame without firing. It goes back to Idle when the queue
		/// runs out, unless the grenade phase has begun.
		/// </summary>
		private IEnumerator ShootingLoop()
		{
			do
			{
				if(!IsImpactInProgress)
				{
					Vector3 shootDirection = _shootPoints[0] - Beh.Weapon.FireDummy.position;
					Ray shootRay = new Ray(Beh.Weapon.FireDummy.position, shootDirection);
					// In the final blow only the player layer is hit; other phases use the mask
					// 65535.
					int mask = _currentPhase == EPhase.FinalBlow? 1 << Const.PlayerLayer : 65535;
					Beh.Weapon.PerformSingleShot(shootRay, Beh.Debuff, string.Empty, mask);
					_shootPoints.RemoveAt(0);

					yield return PauseWrapper(new WaitForSeconds((1.0f/Beh.Weapon.WeaponData.FireRate) * (0.5f + Random.value)));
				}
				else
				{
					yield return PauseWrapper(null);
				}
			}
			while(_shootPoints.Count > 0 && _currentPhase != EPhase.FinalBlowGrenade);

			if(_currentPhase != EPhase.FinalBlowGrenade)
			RunAction(EAction.Idle);
		}

		/// <summary>
		/// Loads the charge grenade prefab, instantiates it through ProjectileFactory and binds it
		/// to the model's grenade dummy so it follows the hand until LaunchGrenade fires it.
		/// </summary>
		private void CreateAndBindGrenade()
		{
			Object res = Utils.LoadAssetByPath("Assets/Resources/Prefabs/Weapons/EnemyGrenadeForCharge.prefab");
			GameObject grenadePrefab = res as GameObject;
			ControlledGrenade controlledGrenade = grenadePrefab.GetComponent<ControlledGrenade>();
			_grenade = ProjectileFactory.InstantiateProjectile(controlledGrenade) as ControlledGrenade;
			_grenade.BindTo(Beh.Model.GrenadeBindDummy);
		}

		private Vector3 CurrentTargetPosition
		{
			// Uses the player's current vehicle point when one exists, and the player rotation
			// transform otherwise.
			get { return PlayerRoot.CurrentVP != null ? PlayerRoot.CurrentVP.transform.position : PlayerRoot.RotationTransform.position; }
		}

		/// <summary>
		/// Aims the grenade 0.4 units short of the target, on the thrower's side. The offset
		/// direction is flattened, with y forced to 0.02 before normalizing. Both damage and range
		/// pairs take the grenade's own values.
		/// </summary>
		private void LaunchGrenade()
		{
			Vector3 target = CurrentTargetPosition;
			SerializableProjectileLaunchParameters param = new SerializableProjectileLaunchParameters();
			param.StartPosition = _grenade.transform.position;
			Vector3 direction = _grenade.transform.position - target;
			direction.y = 0.02f;
			direction.Normalize();
			param.Damage1 = _grenade.Damage;
			param.Damage2 = _grenade.Damage;
			param.Range1 = _grenade.Range;
			param.Range2 = _grenade.Range;
			param.EndPosition = target + 0.4f * direction;
			param.Owner = Beh.Ally? WeaponOwner.Ally : WeaponOwner.Player;
			param.PowerExplosion = 30000;
			param.PlayerVP = PlayerRoot.CurrentVP;
			_grenade.Fire(param);
			// With a vehicle point present, the flying grenade also gets a marker there.
			if (PlayerRoot.CurrentVP != null)
			{
				PlayerRoot.CurrentVP.AddGrenadeMarkerTransform(_grenade.transform);
			}
		}

		public override string DebugString()
		{
			return "\n" + _currentPhase + " " + _currentAction;
		}
		
		/// <summary>
		/// Psycho hits that would confuse or force surrender are ignored during a charge; all other
		/// hits go through base handling.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescr)
		{
			if(hitDescr.weaponType == WeaponType.PSYCHO && (hitDescr.confuse || hitDescr.surrender))
			{
				return;
			}
			
			base.OnHit(hitDescr);
		}
	}
	
	
	/// <summary>
	/// Death state built from the killing hit, whether the human was running, and the death pose.
	/// _finished marks when the body may be turned into a snapshot or cleared.
	/// </summary>
	internal class AIHumanState_Death: AIHumanState_Base
	{
		private Rigidbody _ragdoll;
		private HitDescriptor _hitDescriptor;
		private bool _fromRun;
		/// <summary>
		/// Seconds left before the ragdoll is switched off; set from the model by SwitchRagdoll.
		/// </summary>
		private float _ragdollTime;
		private bool _finished;
		private bool _snapshotCreated;
		private AIHuman_DeathPoseType _pose;
		
		/// <summary>
		/// Time since the body finished, used in endless gameplay to move the corpse away and clear
		/// it.
		/// </summary>
		private float _hideTime = 0;
		
		public AIHumanState_Death(HitDescriptor hitDescriptor, bool fromRun, AIHuman_DeathPoseType pose)
		{
			_hitDescriptor = hitDescriptor;
			_fromRun = fromRun;
			_pose = pose;
		}
		
		/// <summary>
		/// Announces the death and gives back every hivemind ticket and the fire point. It then
		/// picks how the body goes: frozen and tesla kills hide the model at once, the fly pose
		/// skips the animation, and a ready ragdoll takes physics in this order: explosion,
		/// knockback, shotgun, headshot or killed while running. Kill statistics are recorded last,
		/// and the death animation plays only when nothing above set playDeathAnima to false.
		/// </summary>
		public override void Enter()
		{
			_hideTime = 0;
			
			_finished = false;
			_snapshotCreated = false;
			GameMessenger.Send(GameMessenger.Messages.AIDied, Beh);
			Beh.Hivemind.ReleaseShootingTicket(Beh);
			Beh.Hivemind.ReleaseFirepoint(Beh.CurrentFP);
			Beh.Hivemind.ReleaseAdvanceTicket(Beh);
			Beh.Hivemind.ReleaseChargeTicket(Beh);
			Beh.Hivemind.ReleaseGrenadeTicket(Beh);
			Beh.Hivemind.ReleaseStationaryGunTicket(Beh);
			Beh.StopAffectors();
			
			if (_hitDescriptor.projectileOwner == WeaponOwner.Ally && !Beh.Ally)
			{
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_ALLY_KILL_ENEMY, _hitDescriptor.sourcePosition);
			}
			
			bool ragdoll = Beh.Model.IsRagdollInited;
			bool headshot = false;
			bool playDeathAnima = true;
			if (Beh.Freezed)
			{
				if (Beh.Armor != null)
				{
					Beh.LosingArmor(_hitDescriptor);
				}
				Beh.Model.Visible = false;
				Beh.Model.UnfreezeAnimations();
				Beh.Weapon.SwitchPhysics(true);
				ragdoll = false;
				playDeathAnima = false;
				_finished = true;
				EffectsRoot.SpawnHitEffect("ICE", _hitDescriptor);
			}
			else
			{
				Singleton.SoundManager.PlaySound(Beh.DeathSound, Beh.transform.position);
			}
			
			if (_hitDescriptor.teslaExplosion)
			{
				if (Beh.Armor != null)
				{
					Beh.LosingArmor(_hitDescriptor);
				}
				Beh.Weapon.SwitchPhysics(true);
				Beh.Model.Visible = false;
				ragdoll = false;
				playDeathAnima = false;
				_finished = true;
			}

			if (_pose == AIHuman_DeathPoseType.PoseFly)
			{
				playDeathAnima = false;
				_finished = true;
			}
			
			// A headshot means any hit collider has the model's head collider name.
			if (_hitDescriptor.colliders != null && _hitDescriptor.colliders.Length > 0)
			{
				foreach (Collider col in _hitDescriptor.colliders)
				{
					if (col.name == Beh.Model.ColliderHeadName)
					{
						headshot = true;
						break;
					}
				}
			}
			if (ragdoll)
			{
				if (_hitDescriptor.explosion)
				{
					// Pieces break off only while fewer than 2 destructible models exist; the
					// ragdoll is used either way.
					if (AIAnimatedModel_Human.DestructibleModelCount < 2)
					{
					Beh.Model.DetachSomePieces(_hitDescriptor);
					}
					SwitchRagdoll(true);
					playDeathAnima = false;
					_ragdoll = Beh.Model.transform.GetComponentInChildren<Rigidbody>();
					_ragdoll.AddExplosionForce(_hitDescriptor.powerExplosion, _hitDescriptor.sourcePosition, 10f, 5f);
				}
				else if (_hitDescriptor.knockback)
				{
					SwitchRagdoll(true);
					playDeathAnima = false;
					_ragdoll = Beh.Model.transform.GetComponentInChildren<Rigidbody>();
					// The explosion radius grows with the shot distance: 3 times it here, 5 times
					// for the shotgun. A hit from 4 units away gives a radius of 12 here and 20
					// for the shotgun.
					float force = (_hitDescriptor.position - _hitDescriptor.sourcePosition).magnitude * 3;
					_ragdoll.AddExplosionForce(_hitDescriptor.powerExplosion, _hitDescriptor.sourcePosition, force, 3.5f);
				}
				else if (_hitDescriptor.weaponType == WeaponType.SHOTGUN)
				{
					SwitchRagdoll(true);
					playDeathAnima = false;
					_ragdoll = Beh.Model.transform.GetComponentInChildren<Rigidbody>();
					float force = (_hitDescriptor.position - _hitDescriptor.sourcePosition).magnitude * 5;
					_ragdoll.AddExplosionForce(_hitDescriptor.powerExplosion, _hitDescriptor.sourcePosition, force, 5.0f);				
				}
				else if (headshot || _fromRun)
				{
					SwitchRagdoll(true);
					playDeathAnima = false;
					_ragdoll = Beh.Model.transform.GetComponentInChildren<Rigidbody>();
					// Headshots and deaths while running get an impulse of 100 along the shot
					// direction instead of an explosion force.
					_ragdoll.AddForce((_hitDescriptor.position - _hitDescriptor.sourcePosition).normalized * 100, ForceMode.Impulse);
				}

				if (Beh.Armor != null && Beh.Freezed)
				{
					Beh.Armor.EnablePhysics(true);
				}
			}

			if (!Beh.Ally)
			{
				if (_hitDescriptor.weaponType == WeaponType.MACHINE_GUN)
				{
					GameStatistic.AddValue("killed_with_machinegun", 1);
				}
				if (_hitDescriptor.weaponType == WeaponType.RIFLE || _hitDescriptor.weaponType == WeaponType.ANTI_TANK)
				{
					GameStatistic.AddValue("killed_with_rifle", 1);
				}
				if (_hitDescriptor.weaponType == WeaponType.STATIONARY_BROWING)
				{
					GameStatistic.AddValue("killed_with_stationary", 1);
				}
				if (_hitDescriptor.weaponType == WeaponType.ROCKET_LAUNCHER || _hitDescriptor.weaponType == WeaponType.QUADZOOKA)
				{
					GameStatistic.AddValue("killed_with_rocketlauncher", 1);
				}
				if (_hitDescriptor.weaponType == WeaponType.GRENADE)
				{
					GameStatistic.AddValue("killed_with_grenade", 1);
				}
				if (_hitDescriptor.weaponType == WeaponType.AIR_STRIKE)
				{
					GameStatistic.AddValue("killed_with_airstrike", 1);
				}
				if (Beh.IsBoss)
				{
					GameStatistic.AddValue("killed_bosses", 1);
				}
				// Only one of these three counters is raised: explosion kills first, then
				// headshots, then plain kills.
				if (_hitDescriptor.explosion)
				{
					GameStatistic.AddValue("killed_enemies_using_explosions", 1);
				}
				else if (headshot)
				{
					Singleton.AchievementsManager.Headshot();
					GameStatistic.AddValue("killed_human_enemies_headshots", 1);					
				}
				else
				{
					GameStatistic.AddValue("killed_human_enemies", 1);
				}
				
				Singleton.AchievementsManager.EnemyKilled(_hitDescriptor.weaponType, _hitDescriptor.tag != null && _hitDescriptor.tag.Contains("sniper"));
				if(_hitDescriptor.weaponType == WeaponType.RAILGUN && _hitDescriptor.fullCharge)
				{
					Singleton.AchievementsManager.Obliterate();
				}
				
				if(Beh.Weapon != null && Beh.Weapon.WeaponData.ScopeModel != null && _hitDescriptor.tag != null && _hitDescriptor.tag.Contains("sniper"))
				{
					Singleton.AchievementsManager.KilledSniperWithSniperRifle();
				}
			}
			else
			{
				GameStatistic.AddValue("killed_allies", 1);
			}

			if (Beh.IsSpy)
			{
				HUD_Controller.SetSpyTransform(null);
			}
			
			if(Beh.IsBoss)
			{
				HUD_Controller.SetBossTransform(null);
			}
			
			if (playDeathAnima)
			{
				DropWeapon();

				// Poison cloud and x-ray kills use the x-ray death animation; both callbacks mark
				// the body finished when the animation ends.
				if (_hitDescriptor.hitType == WeaponHitType.POISON_CLOUD || _hitDescriptor.xray)
				{
					Beh.Model.DoXrayDeath(_pose, delegate() { _finished = true; });
				}
				else
				{
					Beh.Model.DoDeath(_pose, delegate() { _finished = true; });
				}
			}
		}
		
		/// <summary>
		/// Enabling reads the ragdoll duration from the model; disabling zeroes it so the Tick
		/// countdown stops.
		/// </summary>
		private void SwitchRagdoll(bool enable)
		{
			_ragdollTime = enable? Beh.Model.RagdollTime : 0.0f;
			Beh.Model.SwitchRagdoll(enable);
			Beh.Weapon.SwitchPhysics(enable);
		}

		private void DropWeapon()
		{
			Beh.Weapon.SwitchPhysics(true);
		}
		
		/// <summary>
		/// Counts down the ragdoll, turning it off and marking the body finished when time is up.
		/// The countdown only runs when a ragdoll body was found. Once finished, a visible model is
		/// swapped for a snapshot at most once.
		/// </summary>
		public override void Tick()
		{
			if (_ragdollTime > 0.0f && _ragdoll != null)
			{
				_ragdollTime -= Time.deltaTime;
				if (_ragdollTime <= 0.0f)
				{
					SwitchRagdoll(false);
					_finished = true;
				}
			}
			if (_finished && !_snapshotCreated)
			{
				if(SylerenQualityRenderSettings.UseDeadBodiesSnapshot)
				{
					if(Beh.Model.Visible)
					{
						_snapshotCreated = true;
						Beh.Model.CreateSnapshot();
						if(Beh.Armor != null)
						{
							Beh.Armor.BindTo(null);
						}
						Beh.Model.Visible = false;
					}
				}
			}
			
			// In endless gameplay the corpse is moved along the line from the camera ray origin to
			// the aiming bone. The move reaches full _speedHideCorps after the first second, and
			// the corpse is cleared once _timeHideCorps has passed.
			if(_finished && GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
			{
				_hideTime += Time.deltaTime;					
				float delta_z = _speedHideCorps * Mathf.Clamp01(_hideTime);					
				Vector3 tempvec = (Beh.Model.AimingBonePosition - CameraRoot.ScreenCenterRay.origin).normalized;
				Beh.Model.MoveSnapshot(tempvec * delta_z);
				if (_hideTime >= _timeHideCorps)
					Beh.ClearCorpse();
            }
		}
		
		/// <summary>
		/// Puts the model back as it was before death: destroys any snapshot, makes the model
		/// visible, turns the ragdoll off and rebinds the weapon to the "Dummy_weap" transform.
		/// </summary>
		public override void Exit()
		{
			if(SylerenQualityRenderSettings.UseDeadBodiesSnapshot)
			{
				if(_snapshotCreated)
				{
					Beh.Model.DestroySnapshot();
				}
			}
			if(!Beh.Model.Visible)
			{
				Beh.Model.Visible = true;
			}
			SwitchRagdoll(false);
			Beh.Weapon.BindTo(Utils.FindTransform(Beh.Model.transform.root, "Dummy_weap"));
		}
		
		/// <summary>
		/// Dead humans ignore further hits.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescr)
		{
		}
		
		public override void OnSurrenderRequest()
		{
		}
		
		/// <summary>
		/// Dead humans are never offered as AI targets.
		/// </summary>
		public override bool IsValidAITarget
		{
			get
			{
				return false;
			}
		}
		
	}
}
