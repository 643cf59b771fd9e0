/*
 * Keeps an enemy human on a stationary machine gun, turning the gun toward a chosen target and
 * firing bursts with periodic reloads until the state is left. Enter reparents the human onto the
 * gun parent, picks a target and its first burst points, and starts the sit-to-gun animation,
 * whose callback lets Tick start ShootingLoop. ShootingLoop runs without end: it fires shot by
 * shot, refills points when they run out, and after a random number of shots pauses to reload and
 * pick a new target. ChangeBasePoint chooses the player or an opposing human, and
 * GetNewShootingPoints scatters a burst around that target. LookAt, called from Tick and during
 * reloads, rotates the gun parent gradually toward _lookAtPoint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syleren.Data.Balance;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Syleren.AIHuman
{
    class AIHumanState_ShootStationaryGunSequence : AIHumanState_Base
    {
        #region Variables

        /// <summary>
        /// Shots left in the current burst; regenerated whenever it becomes empty.
        /// </summary>
        List<Vector3> _points;
        Vector3 _lookAtPoint;
        AIHuman_ShootPoseType _pose;

        StationaryGunBrauning _stationaryGun;

        EnemyStationaryGunParameters _firePointParams;
        Transform _lastParent;
        /// <summary>
        /// Set once the pre-shoot pause ends; from then on Tick rotates the gun and plays its
        /// animation every frame.
        /// </summary>
        Boolean _startShooting;

        Boolean _needStartShooting;
        /// <summary>
        /// When true, or when no ally target is held, the player's aiming location is the target.
        /// </summary>
        Boolean _targetIsPlayer = true;

        AIHumanBehaviour _targetAlly;

        string _debugString = "?";

        Coroutine _shootingCoroutine;

        #endregion

        #region Public and protected members

        public AIHumanState_ShootStationaryGunSequence(params Vector3[] points)
            : base()
        {
            _points = new List<Vector3>(points);
        }


        public override void Enter()
        {
            _startShooting = false;

            // The current firepoint must be an AIHumanFirePoint_StationaryGun; the gun component
            // is searched under its gun parent.
            _stationaryGun = (((AIHumanFirePoint_StationaryGun)Beh.CurrentFP).StationaryGunParent.GetComponentInChildren<StationaryGunBrauning>());

            Transform MG42_ShitOnStand = _stationaryGun.transform.FindTransform("mg42_stand");
            if (MG42_ShitOnStand != null)
            {
                // Moved under the stage transform, so the stand no longer follows the gun parent
                // when LookAt rotates it.
                MG42_ShitOnStand.parent = LevelRoot.CurrentStage.transform;
            }


            _firePointParams = ((AIHumanFirePoint_StationaryGun)Beh.CurrentFP).StationaryGunParent.GetComponent<EnemyStationaryGunParameters>();

            _lastParent = Beh.transform.parent;
            // The human becomes a child of the gun parent, so rotating that parent turns the human
            // with the gun; the old parent is restored in Exit.
            Beh.transform.parent = ((AIHumanFirePoint_StationaryGun)Beh.CurrentFP).StationaryGunParent;

            // The human's own weapon goes to the previous parent with SwitchPhysics(true); Exit
            // calls SwitchPhysics(false).
            Beh.Weapon.transform.parent = _lastParent;
            Beh.Weapon.SwitchPhysics(true);


            Beh.transform.localPosition = new Vector3(-0.09f, 0.04f, -0.86f);

            // Clears _points and picks a target, so the loop below builds the first burst for that
            // target. The loop repeats because a burst can be drawn with zero shots when the
            // minimum is zero.
            ChangeBasePoint();
            while (_points.Count == 0)
            {
                _points = GetNewShootingPoints();
            }
            _lookAtPoint = _points[0];

            _pose = AIHuman_ShootPoseType.PoseStationaryGun;
            float time;

            _needStartShooting = false;
            // The transition time is not used here; the callback's flag is read in Tick.
            Beh.Model.DoCoverSitToShootingPose(_pose, () => { _needStartShooting = true; }, out time);
        }

        public override void Tick()
        {
            if (_needStartShooting)
            {
                _needStartShooting = false;
                _shootingCoroutine = Beh.StateMachine.StartCoroutine(ShootingLoop());
            }

            if (_startShooting)
            {
                LookAt();
                _stationaryGun.animation.Play();
            }

            Beh.UpdateSpeechTiming();

            // Forces the human to face the parameters object's forward each frame, whatever the
            // gun parent's rotation.
            Beh.transform.forward = _firePointParams.transform.forward;
        }

        IEnumerator ShootingLoop()
        {
            int friendsOnSightCounter = 0;

            _debugString = "pre shooting pause";

            Beh.Model.StartIdle(_pose);

            yield return
                    PauseWrapper(new WaitForSeconds(Random.Range(_firePointParams.ShootingPausesParameters.PreShootPauseMinSeconds,
                                                                _firePointParams.ShootingPausesParameters.PreShootPauseMaxSeconds)));


            _startShooting = true;
            int timeOfShooting = 0;
            // A seconds range times FireRate over 60 gives a shot count, truncated: 3 s at a
            // FireRate of 600 gives 30 shots before a reload.
            int longOfShooting = (int)(Random.Range(_firePointParams.ShootingPausesParameters.TimeOfShootWithoutReloadMinSeconds,
                    _firePointParams.ShootingPausesParameters.TimeOfShootWithoutReloadMaxSeconds)
                * (_stationaryGun.WeaponData.FireRate) / 60f);

            Beh.Model.StartShootingLooped(_pose);
            // Shooting loop, every shoot's duration is closed to it's animation

            while (true)
            {

                // By default the shot goes straight along the gun barrel's forward.
                Vector3 shootDirection = ((AIHumanFirePoint_StationaryGun)Beh.CurrentFP).StationaryGunParent.forward;

                if (_points.Count != 0)
                {
                    Vector3 destinationPosition = Vector3.zero;
                    
                        if (_targetIsPlayer || _targetAlly == null)
                        {
                            destinationPosition = PlayerRoot.AimingTargetLocation;
                        }
                        else
                        {
                            destinationPosition = _targetAlly.PointThatEnemyWillAim();
                        }
                         
                        Vector3 vectorY = _stationaryGun.FireDummy.position;

                        // The target is flattened to the fire dummy's height so the angle test is
                        // horizontal only.
                        destinationPosition.y = vectorY.y;

                        float angle = Vector3.Angle(shootDirection, destinationPosition - _stationaryGun.FireDummy.position);
                        // Once the barrel is within 5 degrees of the target, the shot goes to the
                        // next burst point, which may be scattered around the target.
                        if (angle < 5)
                        {
                            shootDirection = _points[0] - _stationaryGun.FireDummy.position;
                        }
                }
				
                Ray shootRay = new Ray(_stationaryGun.FireDummy.position, shootDirection);


                bool isHittingFriend = false;
                RaycastHit info;

                if (Physics.Raycast(shootRay.origin + 0.5f * shootRay.direction, shootRay.direction, out info, 100f))
                {
                    // Unlike the cover sequence, only the enemy layer counts as a friend,
                    // whichever side the human is on.
                    isHittingFriend = info.collider.gameObject.layer == Const.EnemyLayer;
                }

                bool intermediatePause = Random.value < _firePointParams.ShootingPausesParameters.IntermediateShootProbability;


                if (isHittingFriend || intermediatePause)
                {
                    _stationaryGun.OnPlayerEndShooting();
                    _debugString = isHittingFriend ? "pause - friend on sight " + info.transform.root.name + " " + LayerMask.LayerToName(info.collider.gameObject.layer) :
                        "intermediate pause";

                    if (isHittingFriend) friendsOnSightCounter++;

                    Beh.Model.StartIdle(_pose);
                    yield return
                            PauseWrapper(new WaitForSeconds(Random.Range(_firePointParams.ShootingPausesParameters.IntermediateShootPauseMinSeconds,
                                                                        _firePointParams.ShootingPausesParameters.IntermediateShootPauseMaxSeconds)));
                    // Looped firing restarts after the pause, and in the same pass the shot below
                    // fires unless a friend is in the way.
                    Beh.Model.StartShootingLooped(_pose);

                }

                if (!isHittingFriend && !IsImpactInProgress)
                {
                    timeOfShooting++;

                    foreach (AnimationState tempState in _stationaryGun.animation)
                    {
                        tempState.speed = 1f;
                    }
                    _debugString = "" + _points.Count + " shots left ";

                    float damageMultiplier = Beh.Hivemind.CurrentDamageMultiplier * Beh.Debuff *Beh.DamageMultiply;

                    _stationaryGun.PerformSingleShot(shootRay, damageMultiplier);


                    if (_points.Count != 0)
                    {
                        // With no points the shot still fires along the barrel, and the loop below
                        // builds a burst for the current target.
                        _points.RemoveAt(0);
                    }

                    while (_points.Count == 0)
                    {
                        _stationaryGun.OnPlayerEndShooting();
                        _points = GetNewShootingPoints();
                    }
                    _lookAtPoint = _points[0];
                    // FireRate is treated as rounds per minute here: 600 gives 0.1 s between
                    // shots.
                    yield return PauseWrapper(new WaitForSeconds(60.0f / _stationaryGun.WeaponData.FireRate));
                }
                else
                {
                    // The gun animation is frozen while the shot is held back by a friend in the
                    // line of fire or a hit reaction.
                    foreach (AnimationState tempState in _stationaryGun.animation)
                    {
                        tempState.speed = 0f;
                    }
                    yield return PauseWrapper(null);
                }

                if (timeOfShooting >= longOfShooting)
                {
                    _debugString = "reload";

                    timeOfShooting = 0;

                    longOfShooting = (int)(Random.Range(_firePointParams.ShootingPausesParameters.TimeOfShootWithoutReloadMinSeconds,
                        _firePointParams.ShootingPausesParameters.TimeOfShootWithoutReloadMaxSeconds)
                        * (_stationaryGun.WeaponData.FireRate) / 60f);

                    _stationaryGun.OnPlayerEndShooting();

                    Beh.Model.GetComponentInChildren<Animation>().Stop();
                    foreach (AnimationState tempState in _stationaryGun.animation)
                    {
                        tempState.speed = 0f;
                    }

                    // Picks a new target and empties _points. The first shot after the reload then
                    // goes straight along the barrel, and the refill builds a burst for the new
                    // target.
                    ChangeBasePoint();

                    float timeReload = Time.time + Random.Range(_firePointParams.ShootingPausesParameters.TimeOfReloadMinSeconds,
                        _firePointParams.ShootingPausesParameters.TimeOfReloadMaxSeconds);
                    // During the reload the gun keeps turning toward the current target's live
                    // position.
                    while (Time.time < timeReload)
                    {
                        if (_targetIsPlayer || _targetAlly == null)
                        {
                            _lookAtPoint = PlayerRoot.AimingTargetLocation;
                        }
                        else
                        {
                            _lookAtPoint = _targetAlly.PointThatEnemyWillAim();
                        }

                        LookAt();



                        yield return PauseWrapper(null);
                    }
                    Beh.Model.StartShootingLooped(_pose);


                    foreach (AnimationState tempState in _stationaryGun.animation)
                    {
                        tempState.speed = 1f;
                    }


                }
            }
        }

        void ChangeBasePoint()
        {
            // Empties the list in place, so _points is empty after each call.
            _points.RemoveAll(point => true);

            List<AIHumanBehaviour> humansAliveWithoutOurEnemy = LevelRoot.CurrentStage.Hivemind.AllLivingHumans;
            // Only humans on the other side are candidates.
            humansAliveWithoutOurEnemy = humansAliveWithoutOurEnemy.FindAll(beh => beh.Ally != Beh.Ally);

            // A candidate stays only if its current firepoint is listed among this firepoint's
            // shooting-available firepoints; a null list removes every candidate.
            humansAliveWithoutOurEnemy.RemoveAll(beh => Beh.CurrentFP.ShootingAvailableFirepoints == null ||
                (Beh.CurrentFP.ShootingAvailableFirepoints != null && Beh.CurrentFP.ShootingAvailableFirepoints.Find(fpp => fpp.Firepoint == beh.CurrentFP) == null));

            // With no candidate left the player is always the target; otherwise the player is
            // picked with the configured probability and a random candidate with the rest.
            if (Random.value < _firePointParams.FirepointLoopParams.ChoosePlayerAsTargetProbability ||
                humansAliveWithoutOurEnemy.Count == 0)
            {
                _targetIsPlayer = true;
            }
            else
            {
                _targetIsPlayer = false;
                _targetAlly = humansAliveWithoutOurEnemy[Random.Range(0, humansAliveWithoutOurEnemy.Count)];
            }
        }

        List<Vector3> GetNewShootingPoints()
        {
            float spreadRange = 0f;
            // The integer Random.Range excludes its upper bound, hence the +1: the count runs from
            // min to max inclusive.
            int shootCount = Random.Range(_firePointParams.FirepointLoopParams.MinShotsPerSequence,
                                            _firePointParams.FirepointLoopParams.MaxShotsPerSequence + 1);
            List<Vector3> shootingPoints = new List<Vector3>();

            Vector3 destinationPosition = Vector3.zero;
            if (_targetIsPlayer || _targetAlly == null)
            {
                // Only player bursts are scattered; for an ally target the spread stays 0, so
                // every point is the target itself.
                spreadRange = 0.5f;
                destinationPosition = PlayerRoot.AimingTargetLocation;
            }
            else
            {
                destinationPosition = _targetAlly.PointThatEnemyWillAim();
            }

            for (int i = 0; i < shootCount; i++)
            {
                // With integer division exactly one shot hits the target point: shot index 2 of 4
                // (the third), index 0 of 1.
                if (i == (2 * shootCount / 3))
                {
                    shootingPoints.Add(destinationPosition);
                }
                else
                {
                    Vector3 towardPlayerDirection = Beh.transform.position - destinationPosition;
                    towardPlayerDirection.y = 0f;
                    towardPlayerDirection.Normalize();

                    // Horizontal axis across the line from the target to the human, used for the
                    // side offset.
                    Vector3 towardTwistMoreObjectDirection = Vector3.Cross(towardPlayerDirection, Vector3.up);

                    float coefX = 1f;
                    if (Random.value > 0.5f) coefX = -1f;

                    // Each scattered point sits spreadRange to one side at random, plus a vertical
                    // offset within plus or minus spreadRange (0.5 for the player).
                    Vector3 shootingPoint = destinationPosition + coefX * spreadRange * towardTwistMoreObjectDirection
                                                                + 2 * spreadRange * (0.5f - Random.value) * Vector3.up;

                    shootingPoints.Add(shootingPoint);
                }
            }
            return shootingPoints;
        }

        public void LookAt()
        {
            Vector3 positionToLook = _lookAtPoint;
            positionToLook.y = Beh.transform.parent.position.y;

            // Blends from a point one unit ahead of the gun parent toward the flattened target, so
            // the gun turns a fraction per frame. With RotationSpeedParameter 2 and a 0.02 s frame
            // that fraction is 4%. Lerp clamps, so a factor of 1 or more snaps straight on.
            positionToLook = Vector3.Lerp(Beh.transform.parent.position + Beh.transform.parent.forward,
                                positionToLook,
                                _firePointParams.RotationSpeedParameter * Time.deltaTime);

            Beh.transform.parent.LookAt(positionToLook, Vector3.up);

            // The firepoint is moved and rotated with the human so it keeps matching the human's
            // placement on the gun.
            Beh.CurrentFP.transform.position = Beh.transform.position;
            Beh.CurrentFP.transform.rotation = Beh.transform.rotation;
        }

        public override void Exit()
        {
            if (_shootingCoroutine != null) Beh.StateMachine.StopCoroutine(_shootingCoroutine);
            _shootingCoroutine = null;
            Beh.transform.parent = _lastParent;

            Beh.Weapon.SwitchPhysics(false);

            // Restores both the human's and the gun's animation speeds to 1, since reloads and
            // blocked shots can leave them at 0.
            foreach (AnimationState tempState in Beh.Model.GetComponentInChildren<Animation>())
            {
                tempState.speed = 1f;
            }

            foreach (AnimationState tempState in _stationaryGun.animation)
            {
                tempState.speed = 1f;
            }
            _stationaryGun.OnPlayerEndShooting();
        }

        public override void OnHit(HitDescriptor hitDescr)
        {
        	// Confusing hits have no effect while on the gun.
        	if (hitDescr.confuse)
        	{
        		return;
        	}
            base.OnHit(hitDescr);
        }

        public override string DebugString()
        {
            return "\n" + _debugString;
        }

        public override AIHuman_ImpactPoseType CurrentImpactPose
        {
            get
            {
                return AIHuman_ImpactPoseType.PoseStationaryGun;
            }
        }
        #endregion
    }
}
