/*
 * Makes a human fire wildly for a limited time, then sends it back to its firepoint with an
 * advance-retreat move. Enter starts ShootingLoop as a coroutine on the state machine and starts
 * the psycho effect for the given duration. Tick turns the model toward the random point chosen by
 * the coroutine and counts the duration down. Either the timer running out in Tick or ShootingLoop
 * finishing its cycles switches to AIHumanState_AdvanceToFP. Exit stops the coroutine and ends
 * aiming, shooting and the effect.
 */
using System.Collections;
using Syleren.Data.Balance;
using UnityEngine;

namespace Syleren.AIHuman
{

    class AIHumanState_Psycho : AIHumanState_Base
    {
        #region Variables

        /// <summary>
        /// Drawn from 1 to 3 and lowered by one per burst-and-animation cycle while above zero, so
        /// the cycle count is the value rounded up: 2.4 gives three cycles, 1.0 gives one.
        /// </summary>
        private float _cicleTimes = 0;
        private float _cicleTimesMax = 3;
        private float _cicleTimesMin = 1;

        /// <summary>
        /// Seconds of the effect; passed to StartPsycho in Enter and counted down in Tick.
        /// </summary>
        private float _shootingDuration;
		private float _shootingTimes;
		private float _shootingTimesMax = 2;
		private float _shootingTimesMin = 1;
		private Vector3 _lookAtPoint = Vector3.zero;
        private bool _psychoEnd;
        private string _debugString = "?";
        private Coroutine _shootingCoroutine;
        #endregion

        #region Public and protected members

        public AIHumanState_Psycho(float effectTime)
            : base()
        {
            _shootingDuration = effectTime;
        }


        public override void Enter()
        {
            Singleton.AchievementsManager.ConfuseEnemy();
            Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding);

            // StartCoroutine runs ShootingLoop up to its first yield at once, so DoPsychoStart is
            // called before StartApplyAimAngle and StartPsycho.
            _shootingCoroutine = Beh.StateMachine.StartCoroutine(ShootingLoop());

            Beh.Model.StartApplyAimAngle();
            Beh.StartPsycho(_shootingDuration);
        }

        public override AIHuman_DeathPoseType CurrentDeathPose
        {
            get { return AIHuman_DeathPoseType.PoseStanding; }
        }

        public override AIHuman_ImpactPoseType CurrentImpactPose
        {
            get
            {
                return AIHuman_ImpactPoseType.PoseStanding;
            }
        }

        public override void Tick()
        {
            Beh.UpdateSpeechTiming();
            Beh.Model.LookAt(_lookAtPoint, 10f);
            // This timer ends the state even while ShootingLoop is still in a cycle.
            _shootingDuration -= Time.deltaTime;
            if (_shootingDuration <= 0f)
            {
                Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceRetreat));
            }
        }

        IEnumerator ShootingLoop()
        {
            float timeWait = 0f;
            // The model writes the length of the start animation into timeWait, and the loop waits
            // that long before the first burst.
            Beh.Model.DoPsychoStart(ref timeWait);

            yield return PauseWrapper(new WaitForSeconds(timeWait));
            _cicleTimes = Random.Range(_cicleTimesMin, _cicleTimesMax);

            while (_cicleTimes > 0)
            {
                _cicleTimes--;
                // Yaw between -90 and +90 degrees around world up, applied to the model's forward.
                _lookAtPoint = Quaternion.AngleAxis(Random.value * 180 - 90, Vector3.up) * Beh.Model.transform.forward;
                // Pitch between -50 and +20 degrees around the world X axis; the result is a point
                // 10 units from the aiming bone.
                _lookAtPoint = Quaternion.AngleAxis(Random.value * 70 - 50, Vector3.right) * _lookAtPoint;
                _lookAtPoint = Beh.Model.AimingBonePosition + _lookAtPoint * 10;

                // Each burst fires for 1 to 2 seconds; at a FireRate of 5 a shot waits 0.2 s,
                // giving about 5 to 10 shots.
                _shootingTimes = Time.time + Random.Range(_shootingTimesMin, _shootingTimesMax);
                Beh.Weapon.OnAIStartShooting();
                // Shooting loop, every shoot's duration is closed to it's animation
                while (Time.time < _shootingTimes)
                {
                    // The shot goes along the fire dummy's negative up axis, so it follows the
                    // animated weapon and not _lookAtPoint.
                    Vector3 shootDirection = -Beh.Weapon.FireDummy.up;
                    Ray shootRay = new Ray(Beh.Weapon.FireDummy.position, shootDirection);

                    if (Beh.Weapon.WeaponData.IsLoopedAnimation)
                    {
                        Beh.Model.StartShootingLooped(AIHuman_ShootPoseType.PoseStanding);
                    }
                    else
                    {
                        Beh.Model.DoSingleShot(AIHuman_ShootPoseType.PoseStanding, () => { Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding); });
                    }


                    _debugString = "PsychoShooting";
                    Beh.Weapon.PerformSingleShot(shootRay, Beh.Hivemind.CurrentDamageMultiplier);

                    yield return PauseWrapper(new WaitForSeconds(1.0f / Beh.Weapon.WeaponData.FireRate));

                } // inner while (Time.time < _shootingTimes)

                Beh.Weapon.OnShootingEnd();
                _debugString = "PsychoAnimation";

				_psychoEnd=false;
				// The callback returns the model to idle and sets _psychoEnd, which the loop below
				// polls every 0.2 s.
				Beh.Model.DoPsycho(() => { Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding); _psychoEnd=true;});
				while(!_psychoEnd)
				{
					yield return PauseWrapper(new WaitForSeconds(0.2f));
				}

            } // outher while (_cicleTimes > 0)

            Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceRetreat));

        }

        public override void Exit()
        {
            // ShootingLoop is stopped through the handle returned when it was started.
            if (_shootingCoroutine != null)
            {
                Beh.StateMachine.StopCoroutine(_shootingCoroutine);
                _shootingCoroutine = null;
            }
            Beh.Model.EndApplyAimAngle();
            Beh.Weapon.OnShootingEnd();
            Beh.EndPsycho();
        }

        /// <summary>
        /// Surrender requests are ignored here; the base handler is not called.
        /// </summary>
        public override void OnSurrenderRequest()
        {
        }

        public override string DebugString()
        {
            return "\n" + _debugString;
        }

        public override void OnHit(HitDescriptor hitDescr)
        {
        	// Psycho hits do nothing unless the behaviour is psycho-vulnerable, and even then a
        	// psycho hit carrying confuse or surrender is dropped. Only plain psycho damage and
        	// hits from other weapon types reach the base handler.
        	if (hitDescr.weaponType == WeaponType.PSYCHO && !Beh.PsychoVulnerability)
        	{
        		return;
        	}
        	if (hitDescr.weaponType == WeaponType.PSYCHO)
        	{
        		if(hitDescr.confuse || hitDescr.surrender)
        		{
        			return;
        		}
        	}
            base.OnHit(hitDescr);
        }
        #endregion
    }
}
