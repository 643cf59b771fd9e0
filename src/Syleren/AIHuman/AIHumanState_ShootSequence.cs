/*
 * Runs one cover-fire sequence from a firepoint: move into a shooting pose, fire once at each
 * queued point, then return to cover. Enter picks a pose, sets up a position blend and starts the
 * cover-to-shoot animation, whose callback sets _needStartShooting. Tick sees that flag and starts
 * ShootingLoop, and it moves the body along the blend during both transitions. ShootingLoop
 * consumes the points, pausing when a friend is in the line of fire or at random. It then starts
 * the shoot-to-cover animation, whose callback sets _coverSitting, and the next Tick switches to
 * AIHumanState_FirepointLoop.
 */
using System.Collections;
using System.Collections.Generic;
using Syleren.Data.Balance;
using UnityEngine;

namespace Syleren.AIHuman
{
    class AIHumanState_ShootSequence : AIHumanState_Base
    {
        #region Variables

        /// <summary>
        /// Targets in firing order; ShootingLoop removes the head after each shot it fires.
        /// </summary>
        List<Vector3> _points;
        Vector3 _lookAtPoint;
        AIHuman_ShootPoseType _pose;

        /// <summary>
        /// Length of the current transition animation, filled by the model for the way in and again
        /// for the way out.
        /// </summary>
        float _transitionTime;

        /// <summary>
        /// Position on entry, used as the end of the return blend.
        /// </summary>
        Vector3 _initialPosition;
        Vector3 _transitionStartPosition;
        Vector3 _transitionEndPosition;
        float _transitionTimer;

        AIHuman_DeathPoseType _currentDeathPose;
        AIHuman_ImpactPoseType _currentImpactPose;
        bool _needStartShooting;

        bool _coverSitting;
        bool _surrenderRequestRecieved;

        string _debugString = "?";

        Coroutine _shootingCoroutine;

        #endregion

        #region Public and protected members

        /// <summary>
        /// Enter reads _points[0], so at least one point must be given.
        /// </summary>
        public AIHumanState_ShootSequence(params Vector3[] points)
            : base()
        {
            _points = new List<Vector3>(points);
        }


        public override void Enter()
        {
            _initialPosition = Beh.transform.position;
            _lookAtPoint = _points[0];
            Beh.ShootingSequencesCounter++;


            _debugString = "transition enter";

            _currentDeathPose = AIHuman_DeathPoseType.PoseCoverSit;
            _currentImpactPose = AIHuman_ImpactPoseType.PoseCover;

            // Modified in place below before a pose is picked from it.
            List<AIHuman_ShootPoseType> shootPoses = Beh.CurrentFP.ShootPosesSupported;

            // A positive dot product means the first target is to the body's right, so the
            // left-lean pose is dropped, and the reverse on the left. A sole remaining pose is
            // never removed.
            if (Vector3.Dot(_lookAtPoint - Beh.transform.position, Beh.transform.right) > 0)
            {
                if (shootPoses.Count > 1)
                {
                    shootPoses.Remove(AIHuman_ShootPoseType.PoseSitLeft);
                }
            }
            else
            {
                if (shootPoses.Count > 1)
                {
                    shootPoses.Remove(AIHuman_ShootPoseType.PoseSitRight);
                }
            }

            // When plain sitting is supported it wins over both leaning poses and standing.
            if (shootPoses.Contains(AIHuman_ShootPoseType.PoseSit))
            {
                shootPoses.Remove(AIHuman_ShootPoseType.PoseSitLeft);
                shootPoses.Remove(AIHuman_ShootPoseType.PoseSitRight);
                shootPoses.Remove(AIHuman_ShootPoseType.PoseStanding);
            }
            // Adding a second copy of each leaning pose doubles its chance in the draw. For
            // example {Standing, SitLeft, SitRight} with a target on the right becomes {Standing,
            // SitRight, SitRight}, so SitRight is picked two times in three.
            if (shootPoses.Contains(AIHuman_ShootPoseType.PoseSitLeft)) shootPoses.Add(AIHuman_ShootPoseType.PoseSitLeft);
            if (shootPoses.Contains(AIHuman_ShootPoseType.PoseSitRight)) shootPoses.Add(AIHuman_ShootPoseType.PoseSitRight);

            if (shootPoses.Count > 0)
            {
                // The integer Random.Range excludes the upper bound, so any index of the list can
                // be drawn.
                _pose = shootPoses[Random.Range(0, shootPoses.Count)];
            }
            else
            {
                _pose = AIHuman_ShootPoseType.PoseStanding;
            }

            _transitionEndPosition = Beh.CurrentFP.ShootingPosePosition(_pose);
            _transitionStartPosition = _initialPosition;
            _transitionTimer = 0f;

            // The impact pose follows the chosen pose during the way in, while the death pose
            // stays cover-sit until ShootingLoop starts.
            switch (_pose)
            {
                case AIHuman_ShootPoseType.PoseSit: _currentImpactPose = AIHuman_ImpactPoseType.PoseSit; break;
                case AIHuman_ShootPoseType.PoseSitLeft: _currentImpactPose = AIHuman_ImpactPoseType.PoseSitLeft; break;
                case AIHuman_ShootPoseType.PoseSitRight: _currentImpactPose = AIHuman_ImpactPoseType.PoseSitRight; break;
                case AIHuman_ShootPoseType.PoseStanding: _currentImpactPose = AIHuman_ImpactPoseType.PoseStanding; break;
            }

            Beh.Model.StartApplyAimAngle();

            _coverSitting = false;
            _needStartShooting = false;
            // The callback only sets a flag; Tick starts the coroutine on the next frame.
            Beh.Model.DoCoverSitToShootingPose(_pose, () => { _needStartShooting = true; }, out _transitionTime);
        }


        public override AIHuman_DeathPoseType CurrentDeathPose
        {
            get
            {
                return _currentDeathPose;
            }
        }

        public override AIHuman_ImpactPoseType CurrentImpactPose
        {
            get
            {
                return _currentImpactPose;
            }
        }

        void ShowHalo(Vector3 position)
        {
            // The halo and the warning sound need both a halo prefab and a weapon with a scope
            // model.
            if (Beh.PreShootHalo != null && !string.IsNullOrEmpty(Beh.Weapon.WeaponData.ScopeModel))
            {
				Singleton.SoundManager.PlaySound(SoundManager.SOUND_ALLY_SNIPER_SHOOT_WARNING);
                Object.Instantiate(Beh.PreShootHalo, position, Quaternion.identity);
            }
        }

        public override void Tick()
        {
            // Handled before the _coverSitting check, so the coroutine starts on the first Tick
            // after the way-in animation finishes.
            if (_needStartShooting)
            {
                _needStartShooting = false;
                _shootingCoroutine = Beh.StateMachine.StartCoroutine(ShootingLoop());
            }

            if (_coverSitting)
            {
                _coverSitting = false;
                Beh.StateMachine.ChangeState(new AIHumanState_FirepointLoop());
            }
            else
            {
                // Checked before the timer advances, so one more frame blends with a ratio above
                // 1. Vector3.Lerp clamps that ratio, so the body lands exactly on the end
                // position. A zero _transitionTime skips the blend and avoids dividing by zero.
                bool transitionInProgress = _transitionTimer < _transitionTime;

                _transitionTimer += Time.deltaTime;

                if (transitionInProgress)
                {
                    Beh.transform.position = Vector3.Lerp(_transitionStartPosition, _transitionEndPosition, _transitionTimer / _transitionTime);
                }

                Beh.Model.LookAt(_lookAtPoint, 0.5f);

                Beh.UpdateSpeechTiming();
            }
        }
        IEnumerator ShootingLoop()
        {
            int friendsOnSightCounter = 0;
            _debugString = "pre shooting pause";

            Beh.Model.StartIdle(_pose);
            if (_pose == AIHuman_ShootPoseType.PoseSit || 
                _pose == AIHuman_ShootPoseType.PoseSitLeft || 
                _pose == AIHuman_ShootPoseType.PoseSitRight)
            {
                _currentDeathPose = AIHuman_DeathPoseType.PoseSitShoot;
                switch (_pose)
                {
                    case AIHuman_ShootPoseType.PoseSit:
                        _currentImpactPose = AIHuman_ImpactPoseType.PoseSit;
                        break;
                    case AIHuman_ShootPoseType.PoseSitLeft:
                        _currentImpactPose = AIHuman_ImpactPoseType.PoseSitLeft;
                        break;
                    case AIHuman_ShootPoseType.PoseSitRight:
                        _currentImpactPose = AIHuman_ImpactPoseType.PoseSitRight;
                        break;
                }
                Beh.Crouching(true);
            }
            else
            {
                _currentDeathPose = AIHuman_DeathPoseType.PoseStanding;
                _currentImpactPose = AIHuman_ImpactPoseType.PoseStanding;
                Beh.Crouching(false);
            }

            // The Vector3 becomes a Vector4 with w of 0, so the matrix only rotates and scales the
            // offset, 0.08 forward and 0.7 up in the dummy's axes. The position is added on the
            // next line.
            Vector3 pos = Beh.Weapon.FireDummy.localToWorldMatrix * (Vector3.forward * 0.08f + Vector3.up * 0.7f);
            pos += Beh.Weapon.FireDummy.position;
            ShowHalo(pos);
            yield return PauseWrapper(new WaitForSeconds(Random.Range(Beh.Params.ShootingParameters.ShootingPausesParameters.PreShootPauseMinSeconds,
                                        Beh.Params.ShootingParameters.ShootingPausesParameters.PreShootPauseMaxSeconds)));

            Beh.Weapon.OnAIStartShooting();

            // Shooting loop, every shoot's duration is closed to it's animation
            do
            {
                Vector3 shootDirection = _points[0] - Beh.Weapon.FireDummy.position;

                Ray shootRay = new Ray(Beh.Weapon.FireDummy.position, shootDirection);


                bool isHittingFriend = false;
                RaycastHit info;

                // The cast starts 0.5 units along the shot and reaches 100 units. A collider on
                // the shooter's own side's layer, ally or enemy, counts as a friend in the line of
                // fire.
                if (Physics.Raycast(shootRay.origin + 0.5f * shootRay.direction, shootRay.direction, out info, 100f))
                {
                    if (Beh.Ally)
                    {
                        isHittingFriend = info.collider.gameObject.layer == Const.AllyLayer;
                    }
                    else
                    {
                        isHittingFriend = info.collider.gameObject.layer == Const.EnemyLayer;
                    }
                }

                bool intermediatePause = Random.value < Beh.Params.ShootingParameters.ShootingPausesParameters.IntermediateShootProbability;

                // After an intermediate pause with no friend in the way, the shot is still fired
                // in this same pass.
                if (isHittingFriend || intermediatePause)
                {
                    _debugString = isHittingFriend ? "pause - friend on sight " + info.transform.root.name + " " + LayerMask.LayerToName(info.collider.gameObject.layer) :
                                    "intermediate pause";

                    if (isHittingFriend) friendsOnSightCounter++;

                    Beh.Model.StartIdle(_pose);
                    yield return PauseWrapper(new WaitForSeconds(Random.Range(Beh.Params.ShootingParameters.ShootingPausesParameters.IntermediateShootPauseMinSeconds,
                                      Beh.Params.ShootingParameters.ShootingPausesParameters.IntermediateShootPauseMaxSeconds)));
                }

                // A blocked shot or one during a hit reaction leaves the point queued and waits a
                // single frame, so the same point is tried again.
                if (!isHittingFriend && !IsImpactInProgress)
                {
                    _debugString = "" + _points.Count + " shots left ";

                    if (Beh.Weapon.WeaponData.IsLoopedAnimation)
                    {
                        Beh.Model.StartShootingLooped(_pose);
                    }
                    else
                    {
                        Beh.Model.DoSingleShot(_pose, () => { Beh.Model.StartIdle(_pose); });
                    }

                    float damageMultiplier = Beh.Hivemind.CurrentDamageMultiplier * Beh.Debuff * Beh.DamageMultiply;

                    Beh.Weapon.PerformSingleShot(shootRay, damageMultiplier);
                    // The look target moves on to the next point only after a shot is fired.
                    _points.RemoveAt(0);

                    if (_points.Count > 0)
                    {
                        _lookAtPoint = _points[0];
                    }

                    // FireRate is treated as shots per second here.
                    yield return PauseWrapper(new WaitForSeconds(1.0f / Beh.Weapon.WeaponData.FireRate));
                }
                else
                {
                    if (IsImpactInProgress)
                    {
                        Beh.Weapon.StopShootingEffect();
                    }
                    yield return PauseWrapper(null);
                }

            } while (_points.Count > 0 && (friendsOnSightCounter < 3 && !_surrenderRequestRecieved) );


            Beh.Weapon.OnShootingEnd();

            _debugString = "post shooting pause";

            Beh.Model.StartIdle(_pose);

            yield return PauseWrapper(new WaitForSeconds(Random.Range(Beh.Params.ShootingParameters.ShootingPausesParameters.PostShootPauseMinSeconds,
                                  Beh.Params.ShootingParameters.ShootingPausesParameters.PostShootPauseMaxSeconds)));

            Beh.Model.EndApplyAimAngle();

            _debugString = "transition exit";

            // On the way back enemies face the player, while allies face one unit ahead of their
            // firepoint.
            if (!Beh.Ally)
            {
                _lookAtPoint = PlayerRoot.Position;
            }
            else
            {
                _lookAtPoint = Beh.CurrentFP.transform.position + Beh.CurrentFP.transform.forward;
            }


            _currentDeathPose = AIHuman_DeathPoseType.PoseCoverSit;
            _currentImpactPose = AIHuman_ImpactPoseType.PoseCover;
            _transitionEndPosition = _initialPosition;
            // The return blend starts from wherever the body is now and ends at the entry
            // position.
            _transitionStartPosition = Beh.transform.position;
            _transitionTimer = 0f;

            _coverSitting = false;
            Beh.Model.DoShootingPoseToCoverSit(_pose, () => { _coverSitting = true; }, out _transitionTime);
        }

        public override void Exit()
        {
            if (_shootingCoroutine != null) Beh.StateMachine.StopCoroutine(_shootingCoroutine);
            _shootingCoroutine = null;
            // Releases this behaviour's shooting ticket with the hivemind.
            Beh.Hivemind.ReleaseShootingTicket(Beh);
            Beh.Model.EndApplyAimAngle();
            Beh.Weapon.OnShootingEnd();
            Beh.Crouching(false);
        }

        public override void OnSurrenderRequest()
        {
            base.OnSurrenderRequest();
            // Setting the flag ends the shot loop at its next check; enemies only get the base
            // handling.
            if (Beh.Ally) _surrenderRequestRecieved = true;
        }

        public override string DebugString()
        {
            return "\n" + _debugString;
        }


        #endregion
    }
}
