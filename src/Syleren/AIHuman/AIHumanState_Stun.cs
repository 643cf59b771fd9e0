/*
 * Holds a human enemy in a stun: a 0.1 s lockdown with a short zero-damage shock, then, if the hit
 * carried a stun, a full shock for its duration, after which the state hands off to the follow-up
 * state given at construction. New stun or lockdown hits restart the timers, and death during the
 * state leads to a standing death pose.
 */
using UnityEngine;
using Syleren.Equipments;
using Syleren.Equipments.Weapons.AmmoTypes;
using Zenmetor.Localization;

namespace Syleren.AIHuman {
	internal class AIHumanState_Stun : AIHumanState_Base
	{
		private StateTypeAfterEffect _stateTypeAfterEffect;
		
		private float _stunTimer;
		private float _lockdownTimer;
		
		private bool _endAnimationStunt;
		
		// memorize hit descriptor for response after Stun
		private HitDescriptor _hitDescr;
		
		public AIHumanState_Stun(HitDescriptor hitDescr, StateTypeAfterEffect stateTypeAfterEffect)
		{
			// Without a stun flag the stun timer stays 0, so the state ends on the first tick
			// after lockdown.
			if (hitDescr.stun)
                _stunTimer = hitDescr.stunDuration;
			
			_lockdownTimer = 0.1f;
            
			_hitDescr = hitDescr;
			
			_stateTypeAfterEffect = stateTypeAfterEffect;
		}
		
		public override void Enter()
		{
			_endAnimationStunt = false;

            Beh.Model.DoStunt(delegate () { _endAnimationStunt = true; });
			
			Beh.StartShock(0.1f, 0.0f, false);
			
			if (_stunTimer > 0.0f)
			{
                Beh.Stun = true;
			}
		}
		
		public override void Exit()
		{
            Beh.Stun = false;
		}
		
		public override void Tick()
		{
			if (!Beh.IsAlive)
			{
				Die(_hitDescr, false, AIHuman_DeathPoseType.PoseStanding);
				return;
			}
			
			if (_lockdownTimer > 0.0f)
			{
				_lockdownTimer -= Time.deltaTime;
				// The full shock starts on the tick lockdown reaches zero; e.g. stunDuration 2
				// gives 0.1 s of lockdown, then about 2 s of stun before FinishedEffect.
				if (_lockdownTimer <= 0.0f && _stunTimer > 0.0f)
				{
					Beh.StartShock(_stunTimer, _hitDescr.stunDamage, true);
				}
			}
			
			if (_lockdownTimer <= 0.0f)
			{
				_stunTimer -= Time.deltaTime;
				if (_stunTimer <= 0.0f)
				{
                    if (!Beh.IsAlive)
                        Die(_hitDescr, false, AIHuman_DeathPoseType.PoseStanding);
					else
					{
						FinishedEffect(_stateTypeAfterEffect);
						return;
					}
				}
			}
			
			// While the end flag is set, the stunt animation is requested again with the same
			// callback.
			if (_endAnimationStunt)
			{
                Beh.Model.DoStunt(delegate() { _endAnimationStunt = true; });
			}
		}
		
		// override 'die' conditions
		public override void OnHit(HitDescriptor hitDescr)
		{
            // Tesla hits have no effect on enemies without stun vulnerability.
            if (hitDescr.weaponType == WeaponType.TESLA && !Beh.StunVulnerability)
				return;
			
			// These hits bypass base.OnHit, and a new stun replaces the descriptor later used for
			// the death response.
			if ( ( hitDescr.stun || hitDescr.lockdown )
				&& !hitDescr.teslaExplosion )
			{
				if (hitDescr.stun)
				{
					_stunTimer = hitDescr.stunDuration;
					_hitDescr = hitDescr; // update data for response
                    Beh.Stun = true;
				}
				
				_lockdownTimer = 0.1f;
				Beh.StartShock(0.1f, 0.0f, false);
				return;
			}
			
			base.OnHit(hitDescr);
		}
		
        public override string DebugString()
        {
            return "\nStateStun";
        }
    }
}
