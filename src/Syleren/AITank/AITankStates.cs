/*
 * Concrete tank states: idle, rotate in place, start, cruise and end a move, fire the gun or
 * machine gun, and death. The timed states count down their timeout in Tick. On timeout or when
 * their job is done, they call ChangeStateByScipt so the tank's script picks the next state.
 * Movement states shift Beh.transform along its forward axis and mirror the speed on the track
 * model. The shared OnHit ignores friendly and PSYCHO hits and switches to Death once health is at
 * or below zero.
 */
using UnityEngine;

namespace Syleren.AITank
{
	internal abstract class AITankState_Base : IAITankState
	{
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
		/// Health is only read here, not reduced. An ally tank ignores Ally projectiles, an enemy
		/// tank ignores EnemyHuman ones, and PSYCHO hits never count.
		/// </summary>
		public override void OnHit( HitDescriptor hitDescr )
		{
			if( Beh.Ally && hitDescr.projectileOwner == WeaponOwner.Ally )
				return;
			
			if( !Beh.Ally && hitDescr.projectileOwner == WeaponOwner.EnemyHuman )
				return;
			
			if( hitDescr.weaponType == WeaponType.PSYCHO )
				return;
			
			if( Beh.Health <= 0 )
			{
				Beh.Model.SetTrackSpeed( 0, 0 );
				Beh.StateMachine.ChangeState( new AITankState_Death( hitDescr ) );
			}
		}
		
		public override string DebugString()
		{
			return ".";
		}
	}
	
	internal class AITankState_Death : AITankState_Base
	{
		public AITankState_Death( HitDescriptor hitDescriptor )
		{
			_hitDescriptor = hitDescriptor;
		}
			
		/// <summary>
		/// Death has no Tick, so the tank stays in this state; Enter only silences the tank, counts
		/// tutorial deaths and broadcasts UltraKill.
		/// </summary>
		public override void Enter()
		{
			Beh.StopSounds();
			if ( Beh.TutorialTank )
				GameStatistic.AddValue( "tut_tank_death", 1 );
				
			GameMessenger.Send( GameMessenger.Messages.UltraKill, new UltraKillInfo( Beh, 1, _hitDescriptor ) );
		}	
		
		/// <summary>
		/// Empty so that further hits cannot start a second Death state.
		/// </summary>
		public override void OnHit( HitDescriptor hitDescr )
		{
		}
		
		private HitDescriptor _hitDescriptor;
	}
	
	
	
	internal class AITankState_EndMove : AITankState_Base
	{
		public AITankState_EndMove( Vector3 target, float timeOut, bool moveForward )
		{
			_targetPos = target;
			_timeOut = timeOut;
			_moveForward = moveForward;
		}
		
		/// <summary>
		/// Brakes from Beh.Speed at twice that rate, so the stop takes half a second: with Speed 4
		/// the deceleration is 8 and the tank coasts 1 unit.
		/// </summary>
		public override void Enter()
		{
			_currentSpeed = Beh.Speed;
			_acceleration = 2.0f * Beh.Speed;
			Beh.Model.DoEndMove();			
			
			Vector3 tankToTargetDir = _targetPos - Beh.transform.position;
			// A backward request becomes forward when the target lies ahead (positive dot
			// product); Move and StartMove use the same check.
			if( !_moveForward )
			{
				float f = Vector3.Dot( Beh.transform.forward, tankToTargetDir.normalized );
				if( f > 0.0f )
					_moveForward = true;
			}
			
			Beh.StopTreadsSound();			
		}
	
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			_currentSpeed -= Time.deltaTime * _acceleration;
			if( _currentSpeed < 0.0f )
			{
				Beh.Model.SetTrackSpeed( 0.0f, 0.0f );
				Beh.ChangeStateByScipt();
				return;
			}
			
			float currentSpeed = ( _moveForward ? 1.0f : -1.0f ) * _currentSpeed;	
			Beh.transform.position += currentSpeed * Beh.transform.forward * Time.deltaTime;
			Beh.Model.SetTrackSpeed( currentSpeed, currentSpeed );
		}
		
		public override void Exit()
		{
		}		
		
		/// <summary>
		/// The initial value is replaced in Enter.
		/// </summary>
		private float _acceleration = 5.0f;
		
		private bool _moveForward = true;
		private Vector3 _targetPos;
		private float _timeOut;
		private float _currentSpeed;
	}
	
	internal class AITankState_GunFire : AITankState_Base
	{
		public AITankState_GunFire( float timeOut, float shotWaitTime, string target )
		{
			_timeOut = timeOut;
			_shotWaitTime = shotWaitTime;
			_target = target;
		}
		
		/// <summary>
		/// Without a gun or a target point, control goes back to the script straight from Enter, so
		/// Tick never runs.
		/// </summary>
		public override void Enter()
		{
			if( !Beh.HasGun() )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			bool found = Beh.GetTargetPoint( _target, ref _targetPos );
			if( !found )
			{
				Beh.ChangeStateByScipt();
				return;
			}

			_amming = true;
			// The callback clears _amming once the turret faces the target, and the shot delay
			// only starts counting after that.
			Beh.Model.DoTowerLookAtTarget( _targetPos, delegate()
			{
			    _amming = false;
			});
					
			// The player's vantage point gets a shot marker only for "Player" targets; Exit
			// removes it, also when the state ends by timeout.
			if( PlayerRoot.CurrentVP != null && _target == "Player" )
			{
				_playerVP = PlayerRoot.CurrentVP;
				_playerVP.AddTankShotMarker();
			}
		}
	
		public override void Tick()
		{
			// The timeout keeps running while aiming, so timeOut 2, shotWaitTime 1 and a 1.5 s
			// turret turn end the state at 2 s with no shot.
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			if( _amming )
				return;
			
			_shotWaitTime -= Time.deltaTime;
			if( _shotWaitTime > 0.0f )
				return;
			
			Beh.BarrelShoot( _targetPos, _playerVP );
			Beh.ChangeStateByScipt();		
		}
		
		public override void Exit()
		{
			if( _playerVP != null )
				_playerVP.RemoveTankShotMarker();
		}
		
		private Vector3 _targetPos = Vector3.zero;
		private float _timeOut = 2.0f;
		private float _shotWaitTime = 1.0f;
		
		private string _target = string.Empty;
		
		private bool _amming;
		
		private VantagePoint _playerVP;
	}
	
	
	internal class AITankState_Idle : AITankState_Base
	{
		public AITankState_Idle( float timeOut )
		{
			_timeOut = timeOut;
		}
		
		public override void Enter()
		{
			Beh.Model.SetTrackSpeed( 0, 0 );
			Beh.Model.DoIdle();
		
			if ( Beh.TutorialTank )
				GameStatistic.AddValue( "tut_tank_idle_count", 1 );
		}
			
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
				Beh.ChangeStateByScipt();
		}
		
		public override void Exit()
		{
		}		
		
		private float _timeOut = 2.0f;
	}
	
	internal class AITankState_MachineGunFire : AITankState_Base
	{
		public AITankState_MachineGunFire( float timeOut, float shotWaitTime, string target )
		{
			_timeOut = timeOut;
			_target = target;
		}
		
		public override void Enter()
		{
			if( !Beh.HasMachineGun() )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			bool found = Beh.GetTargetPoint( _target, ref _targetPos );
			if( !found )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			ChangeTarget();
		}
	
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			// While MachinegunLackTarget reports true, firing stops; it resumes on the first tick
			// that returns false.
			if( Beh.Model.MachinegunLackTarget( _targetPos ) )
			{
				_fire = false;
				Beh.StopFireMachineGun();
				return;
			}
			
			if( !_fire )
			{
				_fire = true;
				Beh.FireMachineGun();
			}
				
			// A new aim point is picked each time the previous turn finishes, so the gun keeps
			// sweeping around the target until timeout.
			if( !_amming )
			{
				ChangeTarget();
			}
		}
		
		public override void Exit()
		{
			Beh.StopFireMachineGun();
		}
		
		private void ChangeTarget()
		{
			_amming = true;
			
			Vector3 dir = _targetPos + Beh.Model.BarrelTransform.position;
			// v is horizontal and perpendicular to dir, unit length unless dir is vertical. Its
			// sign depends on which side of dir gunDir lies in the horizontal plane, and a random
			// vertical offset in [-0.5, 0.5] is added before aiming at _targetPos + v.
			Vector3 v = Vector3.Cross( dir.normalized, Vector3.up );
			Vector3 gunDir = Beh.Model.MachinegunDirectionRight;
			gunDir.y = 0.0f;
			
			dir.y = 0.0f;
			float f = Vector3.Dot( Vector3.Cross( gunDir, dir ), Vector3.up );
			if( f > 0.0f )	
				v = -1.0f * v;
			else
				v = 1.0f * v;
			
			v += Vector3.up * Random.Range( -0.5f, 0.5f );
			Beh.Model.DoMachinegunLookAtTarget( _targetPos + v, delegate()
			{
		     	 _amming = false;
		    });			
		}
		
		private Vector3 _targetPos = Vector3.zero;
		private float _timeOut = 2.0f;

		private string _target = string.Empty;

		private bool _amming;
		private bool _fire;
	}
	
	internal class AITankState_Move : AITankState_Base
	{
		public AITankState_Move( Vector3 target, float timeOut, bool moveForward, bool lookAtTarget )
		{
			_targetPos = target;
			_timeOut = timeOut;
			_moveForward = moveForward;
			_lookAtTarget = lookAtTarget;
		}
		
		public override void Enter()
		{
			// Body speed stays at Beh.Speed for the whole move; only the heading changes, through
			// RotateTankToTarget.
			_currentSpeed = Beh.Speed;
			_yawSpeed = Beh.TankSpeedYaw;
			
			Vector3 tankToTargetDir = _targetPos - Beh.transform.position;
			if( !_moveForward )
			{
				float f = Vector3.Dot( Beh.transform.forward, tankToTargetDir.normalized );
				if( f > 0.0f )
					_moveForward = true;
			}
		}
	
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			float leftSpeedMultiplier = 0.0f;
			float rightSpeedMultiplier = 0.0f;
				
			bool isArrivedToRotateAngle = Beh.RotateTankToTarget( _targetPos, _yawSpeed, _moveForward, _lookAtTarget, ref leftSpeedMultiplier, ref rightSpeedMultiplier );
			
			Vector3 tankToTargetDir = _targetPos - Beh.transform.position;
			float d1 = Vector3.Dot( tankToTargetDir, Beh.transform.forward );
			
			// When RotateTankToTarget returns true, forward speed drops to 80 percent and each
			// track gets 0.8 or 1.2 of it by its multiplier's sign; otherwise both tracks match
			// the body speed.
			float currentSpeed = ( isArrivedToRotateAngle ? 0.8f : 1.0f ) * ( _moveForward ? 1.0f : -1.0f ) * _currentSpeed;			
			Beh.transform.position += currentSpeed * Beh.transform.forward * Time.deltaTime;
			Beh.Model.SetTrackSpeed( ( isArrivedToRotateAngle ? ( leftSpeedMultiplier < 0.0f ? 0.8f : 1.2f ) : 1.0f ) * currentSpeed,
							( isArrivedToRotateAngle ? ( rightSpeedMultiplier > 0.0f ? 0.8f : 1.2f ) : 1.0f ) * currentSpeed );
			tankToTargetDir = _targetPos - Beh.transform.position;
			float d2 = Vector3.Dot( tankToTargetDir, Beh.transform.forward );
			
			// Ends within 1 unit of the target (height included) or once the target's projection
			// on forward changes sign, meaning it was passed: d1 0.3 then d2 -0.2 ends the move.
			if( ( tankToTargetDir.sqrMagnitude < 1.0f ) || ( ( d2 < 0.0f && d1 > 0.0f ) || ( d2 > 0.0f && d1 < 0.0f ) ) )
			{
				Beh.ChangeStateByScipt();
			}
		}		
		
		public override void Exit()
		{
		}
		
		private Vector3 _targetPos;
		private float _timeOut;
		private float _currentSpeed;
		private float _yawSpeed = 50.0f;
		
		private bool _moveForward = true;
		private bool _lookAtTarget;
	}
	
	internal class AITankState_Rotation : AITankState_Base
	{
		public AITankState_Rotation( Vector3 target, float timeOut, bool moveBack, bool lookAtTarget )
		{
			_targetPos = target;
			_timeOut = timeOut;
			_moveBack = moveBack;
			_lookAtTarget = lookAtTarget;
		}
		
		public override void Enter()
		{
			Vector3 tankToTargetDir = _targetPos - Beh.transform.position;
			tankToTargetDir.y = 0.0f;
			// The starting angle between the facing (reversed for moveBack) and the flattened
			// direction to the target decides when to decelerate.
			_lastAngle = Mathf.Abs( Vector3.Angle( _moveBack ? Beh.transform.forward * -1.0f : Beh.transform.forward, tankToTargetDir.normalized ) );
			
			// The 100 and 50 field defaults remain only when Beh.Model is null.
			if( Beh != null && Beh.Model != null )
			{
				_yawAcceleration = Beh.TankAccelerationYaw;
				_yawSpeedMax = Beh.TankSpeedYawMax;
			}
				
			Beh.StartTreadsSound();
		}
	
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			// Yaw speed ramps up until the angle falls below _angleStop (2), then ramps down,
			// clamped to [0, _yawSpeedMax]; with 100 and 50 it hits the maximum after 0.5 s.
			float acceleration = _yawAcceleration;
			if( _lastAngle < _angleStop )
				acceleration = -1.0f * _yawAcceleration;
			
			_yawSpeed += Time.deltaTime * acceleration;
			if( _yawSpeed > _yawSpeedMax )
				_yawSpeed = _yawSpeedMax;
			if( _yawSpeed < 0.0f )
				_yawSpeed = 0.0f;
			
			float leftSpeedMultiplier = 0.0f;
			
			// _lastAngle is passed by ref, so the call can update the angle that the next tick's
			// deceleration check reads.
			bool isArrivedToRotateAngle = Beh.RotateTankToTarget( _targetPos, _yawSpeed, _moveBack, _lookAtTarget, ref leftSpeedMultiplier, ref _lastAngle);

			// Tracks turn in opposite directions so the tank spins in place, at a speed scaled
			// from 0 to Beh.Speed by the yaw-speed fraction.
			float currentSpeed = ( _yawSpeed / _yawSpeedMax ) * Beh.Speed;
			Beh.Model.SetTrackSpeed( ( leftSpeedMultiplier > 0.0f ? 1.0f : -1.0f ) * currentSpeed, ( leftSpeedMultiplier < 0.0f ? 1.0f : -1.0f ) * currentSpeed );
			
			// Ends when the rotate call returns false or the yaw speed has decayed to zero,
			// stopping the tracks first.
			if( !isArrivedToRotateAngle || Mathf.Approximately( _yawSpeed, 0.0f ) )
			{
				Beh.Model.SetTrackSpeed( 0.0f, 0.0f );
				Beh.ChangeStateByScipt();
			}
		}		
		
		public override void Exit()
		{
			Beh.StopTreadsSound();
		}
		
		private Vector3 _targetPos;
		
		private float _timeOut;
		private float _yawSpeed;
		
		private float _yawSpeedMax = 50.0f;
		private float _yawAcceleration = 100.0f;
		private float _angleStop = 2.0f;
		
		private bool _moveBack;
		private float _lastAngle;
		
		private bool _lookAtTarget;
	}
	
	internal class AITankState_StartMove : AITankState_Base
	{
		public AITankState_StartMove( Vector3 target, float timeOut, bool moveForward, bool lookAtTarget )
		{
			_targetPos = target;
			_timeOut = timeOut;
			_moveForward = moveForward;
			_lookAtTarget = lookAtTarget;
		}
		
		/// <summary>
		/// Speed ramps from 0 at Beh.Speed per second, so full speed comes after 1 s; with Speed 5,
		/// a 0.02 s frame adds 0.1.
		/// </summary>
		public override void Enter()
		{
			_currentSpeed = 0.0f;
			_acceleration = Beh.Speed;
			Vector3 tankToTargetDir = _targetPos - Beh.transform.position;
			if( !_moveForward )
			{
				float f = Vector3.Dot( Beh.transform.forward, tankToTargetDir.normalized );
				if( f > 0.0f )
					_moveForward = true;
			}
			
			// Without lookAtTarget the turret returns to idle; its completion callback does
			// nothing.
			if( !_lookAtTarget )
			{
				Beh.Model.DoTowerIdle( delegate()
				{
				});
			}
			
			Beh.Model.DoStartMove();
			// The treads sound starts here; EndMove stops it.
			Beh.StartTreadsSound();
		}
	
		public override void Tick()
		{
			_timeOut -= Time.deltaTime;
			if( _timeOut < 0.0f )
			{
				Beh.ChangeStateByScipt();
				return;
			}
			
			// Steering starts only once the tank is moving, that is from the second tick on.
			if( _currentSpeed > 0.0f )
			{
				float leftSpeedMultiplier = 0.0f;
				float rightSpeedMultiplier = 0.0f;
				Beh.RotateTankToTarget( _targetPos, _yawSpeed, _moveForward, _lookAtTarget, ref leftSpeedMultiplier, ref rightSpeedMultiplier );
			}
			
			_currentSpeed += Time.deltaTime * _acceleration;
			
			bool b = false;
			// On reaching full speed, that frame's motion is still applied before control goes
			// back to the script.
			if( _currentSpeed > Beh.Speed )
			{
				_currentSpeed = Beh.Speed;
				b = true;
			}
			
			float currentSpeed = ( _moveForward ? 1.0f : -1.0f ) * _currentSpeed;
			Beh.transform.position += currentSpeed * Beh.transform.forward * Time.deltaTime;
			Beh.Model.SetTrackSpeed( currentSpeed, currentSpeed );
			if( b )
			{
				Beh.ChangeStateByScipt();			
				return;
			}
		}
		
		public override void Exit()
		{
		}
		
		private Vector3 _targetPos;
		private float _timeOut;
		private float _currentSpeed;
		private float _acceleration = 10.0f;
		private float _yawSpeed = 10.0f;
		
		private bool _moveForward = true;
		private bool _lookAtTarget;
	}
}
