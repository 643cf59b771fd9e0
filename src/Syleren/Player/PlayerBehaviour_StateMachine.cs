/*
 * Finite-state machine for the player's main behaviour: Start enters an arrival or running state,
 * and Update ticks the current state and tracks how long the player avoids the fight. ChangeState
 * swaps states, and when the pose differs it runs an animated cover or scope transition through an
 * intermediate State_SWITCH_POSE. The new state is entered only from a callback that runs when
 * that transition finishes. Hits are forwarded to the current state unless god mode is on.
 */
namespace Syleren.Player
{
    using UnityEngine;

    internal abstract class PlayerBehaviour_StateMachine : PlayerBehaviour_Main
    {
        protected PlayerState _state;

        protected PlayerBehaviour_StateMachine() { }

        private void Start()
        {
            // The initial state depends on whether the level needs shooting at start. Either way
            // it begins in the NORMAL pose with no parameter.
            if (GameplayRoot.NeedToShoot)
            {
                _state = new State_ARRIVE_TO_VP();
                _state.Init(EPose.NORMAL, null, this);
            }
            else
            {
                _state = new State_RUN_START();
                _state.Init(EPose.NORMAL, null, this);
            }
            _state.Enter();
        }

        internal void ChangeState<T>(EPose new_pose) where T : PlayerState, new()
        {
            ChangeState<T>(new_pose, null, false);
        }

        internal void ChangeState<T>(EPose new_pose, object param) where T : PlayerState, new()
        {
            ChangeState<T>(new_pose, param, false);
        }

        internal void ChangeState<T>(EPose new_pose, object param, bool skip_pose_transition) where T : PlayerState, new()
        {
            EPose currentPose = _state.Pose;
            
            // A same-pose change or an explicit skip installs the new state without animation.
            // Otherwise State_SWITCH_POSE runs until the pose animation's callback exits it and
            // enters T.
            bool performState = (currentPose == new_pose || skip_pose_transition);
            
            if(!performState)
            {
                _state.Exit();
                _state = new State_SWITCH_POSE();
                _state.Init(
                    currentPose,
                    new_pose,
                    this);
                _state.Enter();
            }

            // performState is passed as the skip flag. Example: COVER to NORMAL without skip plays
            // the take-off animation, and the callback later exits SWITCH_POSE and enters T.
            PerformPoseTransition(
                    currentPose,
                    new_pose,
                    performState,
                () =>
                    {
                        _state.Exit();
                        _state = new T();
                        _state.Init(
                            new_pose,
                            param,
                            this);
                        _state.Enter();
                    });
        }

        private delegate void PoseChangedDelegate ();

        private void PerformPoseTransition ( EPose from_pose, EPose to_pose, bool skip_pose_transition, PoseChangedDelegate poseChangedDelegate )
        {
            // Same pose with skip: the new state is installed immediately. For pose pairs not
            // listed below, the callback is never called and the current state remains.
            if (from_pose == to_pose && skip_pose_transition == true) // like TakeAndTakeFromCover
            {
                poseChangedDelegate();
            }
            else if (from_pose == EPose.NORMAL && to_pose == EPose.COVER)
            {
                EnterCover(skip_pose_transition, poseChangedDelegate);
            }
            else if (from_pose == EPose.NORMAL && to_pose == EPose.SCOPE)
            {
                GameStatistic.AddValue("tut_scope_count", 1);
                // Scope changes have no animation wait here, so the callback runs at once.
                EnableScope(true);
                
                if (poseChangedDelegate != null)
                    poseChangedDelegate();
            }
            else if (from_pose == EPose.COVER && to_pose == EPose.NORMAL)
            {
                ExitCover(skip_pose_transition, poseChangedDelegate);
            }
            else if (from_pose == EPose.COVER && to_pose == EPose.SCOPE)
            {
                GameStatistic.AddValue("tut_scope_count", 1);
                // ExitCover's callback may fire later, after an animation, while the scope is
                // enabled right away.
                ExitCover(skip_pose_transition, poseChangedDelegate);
                EnableScope(true);
            }
            else if (from_pose == EPose.SCOPE && to_pose == EPose.NORMAL)
            {
                EnableScope(false);
            
                if (poseChangedDelegate != null)
                    poseChangedDelegate();
            }
            else if (from_pose == EPose.SCOPE && to_pose == EPose.COVER)
            {
                EnableScope(false);
                EnterCover(skip_pose_transition, poseChangedDelegate);
            }
            else
            {
            }
        }

        private void EnterCoverDelegate (PoseChangedDelegate poseChangedDelegate)
        {
            // The new state is installed before PlayerEnterCover is sent, so listeners see the
            // final state.
            if (poseChangedDelegate != null)
                poseChangedDelegate();

            GameMessenger.Send(GameMessenger.Messages.PlayerEnterCover);
        }

        private void ExitCoverDelegate (PoseChangedDelegate poseChangedDelegate)
        {
            if (poseChangedDelegate != null)
                poseChangedDelegate();

            GameMessenger.Send (GameMessenger.Messages.PlayerExitCover);
        }

        private void EnterCover ( bool skip_pose_transition, PoseChangedDelegate poseChangedDelegate )
        {
            if (!skip_pose_transition)
            {
                GameMessenger.Send(GameMessenger.Messages.PlayerStartEnterCover);
               
                // Picks the take-cover animation and sound from the vantage point's cover type.
                // The callback runs when that animation completes.
                switch (CurrentVP.CoverType)
                {
                    case VantagePoint.CoverTypeEnum.CoverSitting:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_SITTING_COVER, transform.position);
                        _theModel.DoTakeCoverSitting(
                            delegate ()
                            {
                                EnterCoverDelegate(poseChangedDelegate);
                            });
                        break;

                    case VantagePoint.CoverTypeEnum.CoverStandingLeft:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_STANDING_COVER, transform.position);
                        _theModel.DoTakeCoverStandingLeft(
                            delegate ()
                            {
                                EnterCoverDelegate(poseChangedDelegate);
                            });
                        break;

                    case VantagePoint.CoverTypeEnum.CoverStandingRight:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_STANDING_COVER, transform.position);
                        _theModel.DoTakeCoverStandingRight(
                            delegate ()
                            {
                                EnterCoverDelegate(poseChangedDelegate);
                            });
                        break;
                }
            }
            else
            {
                if (poseChangedDelegate != null)
                    poseChangedDelegate();

                GameMessenger.Send(GameMessenger.Messages.PlayerEnterCover);
            }
        }

        private void ExitCover ( bool skip_pose_transition, PoseChangedDelegate poseChangedDelegate )
        {
            // Every cover exit is counted, including skipped transitions.
            GameStatistic.AddValue("tut_uncover_count", 1);

            if (!skip_pose_transition)
            {
                switch (CurrentVP.CoverType)
                {
                    case VantagePoint.CoverTypeEnum.CoverSitting:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_OFF_SITTING_COVER, transform.position);
                        _theModel.DoTakeFromCoverSitting(
                            delegate ()
                            {
                                ExitCoverDelegate(poseChangedDelegate);
                            });
                        break;

                    case VantagePoint.CoverTypeEnum.CoverStandingLeft:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_OFF_STANDING_COVER, transform.position);
                        _theModel.DoTakeFromCoverStandingLeft(
                            delegate ()
                            {
                                ExitCoverDelegate(poseChangedDelegate);
                            });
                        break;

                    case VantagePoint.CoverTypeEnum.CoverStandingRight:
                        Singleton.SoundManager.PlaySound(SoundManager.SOUND_TAKE_OFF_STANDING_COVER, transform.position);
                        _theModel.DoTakeFromCoverStandingRight(
                            delegate ()
                            {
                                ExitCoverDelegate(poseChangedDelegate);
                            });
                        break;
                }
            }
            else
            {
                if (poseChangedDelegate != null)
                    poseChangedDelegate();

                GameMessenger.Send(GameMessenger.Messages.PlayerExitCover);
            }
        }

        private void OnHit(HitDescriptor hitDescriptor)
        {
            if (DebugRoot.GodMode) return;
            _state.OnHit(hitDescriptor);
        }

        protected override void Update()
        {
            base.Update();

            _state.Tick();
            UpdateModelLook();

            // The timer keeps growing while the state reports fight avoidance and resets to 0
            // otherwise. PlayerRoot.InactivityTimer exposes it.
            if (_state.IsPlayerAvoidingFight)
                PlayerAvoidsFightTimer += Time.deltaTime;
            else
                PlayerAvoidsFightTimer = 0;
        }

        public float PlayerAvoidsFightTimer { get; set; }
        public override bool ReadyToChanngeCover
        {
            get { return _state.ReadyToChanngeCover; }
        }
    }
}
