/*
 * Moves the player to the neighbouring vantage point on the left or right. Enter picks the target,
 * computes start, finish and a speed, then StartAnimationChangeVP picks a run-crouch animation
 * and, when leaving cover, an optional turn-out transition whose callback starts the run. Tick
 * slides the body toward the finish. Close to the finish in cover pose it may start a cover-entry
 * transition; when the finish is reached or that transition ends, it changes state according to
 * ChangeVPParam. Exit pops the scope pushed in Enter and occupies the target vantage point.
 */
using DifferentMethods;
using UnityEngine;

namespace Syleren.Player
{
	/// <summary>
	/// Passed as the state param: type picks the state after arrival, and left picks which
	/// neighbour is the target.
	/// </summary>
	public class ChangeVPParam
	{
		public EChangeVPExitType type;

		public bool left;

		public ChangeVPParam(EChangeVPExitType typeParam, bool leftParam)
		{
			this.type = typeParam;
			this.left = leftParam;
		}
	}

	internal class State_CHANGE_VP : PlayerState_ShootingCommon
	{
		private delegate void AnimationFunc();

		/// <summary>
		/// Turn-out animations played from cover before the run; NONE starts the run at once.
		/// </summary>
		private enum BeginTransitionType
		{
			NONE,
			ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_LEFT,
			ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_RIGHT,
			ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH,
			ROTATION_FROM_LEFT_COVER_TO_RUN_CROUCH_LEFT,
			ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH_RIGHT,
			ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH
		}

		private enum MoveType
		{
			RUN_CROUCH_LEFT,
			RUN_CROUCH_RIGHT,
			RUN_CROUCH_FORWARD
		}

		private const float SqrtSlideMotionDistance = 1f;

		/// <summary>
		/// The neighbour chosen in Enter; Exit occupies it.
		/// </summary>
		private VantagePoint _targetVP;

		private Vector3 _startPos;

		private Vector3 _finishPos;

		/// <summary>
		/// Unnormalised path from start to finish; its length sets _length.
		/// </summary>
		private Vector3 _dirBase;

		/// <summary>
		/// Base pace: one _baseLength segment is covered in 2/3.75, about 0.53 seconds.
		/// </summary>
		private float _baseSpeed = 3.75f;

		private float _baseLength = 2f;

		private float _speed = 2f;

		private float _length = 1f;

		private bool _isLeft;

		private bool _finished;

		/// <summary>
		/// True while no turn-out transition plays; position is then driven by _speed rather than
		/// by root motion.
		/// </summary>
		private bool _finishedPreMove = true;

		private Quaternion _initialLookRotation;

		private State_CHANGE_VP.MoveType _moveType;

		private ETypeDirectionEnter _enterType;

		/// <summary>
		/// Set once a cover-entry transition starts, so only one is started and the position then
		/// follows root motion back from the finish.
		/// </summary>
		private bool _startFinishing;

		private float _currentProgerss;

		private Quaternion _rotationStart;

		private Quaternion _rotationTarget;

		public override bool ReadyToChanngeCover
		{
			get
			{
				return false;
			}
		}

		public State_CHANGE_VP()
		{
		}

		public override void Enter()
		{
			this._finished = false;
			this._initialLookRotation = base.Beh.GetLookingTransformRotation();
			GameMessenger.Send(GameMessenger.Messages.PlayerStartMoveBetweenVantagePoints);
			// Pushed here and popped in Exit around the move.
			this.PushScope();
			base.Beh.BindCamera(base.Beh.Params.ChangeVPCameraBinding, base.Beh.CameraBorderBounce(this.Pose == EPose.COVER && base.Beh.CurrentVP.CameraBorderBounce));
			base.Beh.FriendlyFire = false;
			ChangeVPParam changeVPParam = base.Param as ChangeVPParam;
			if (changeVPParam != null)
			{
				// _isLeft is only overwritten when a ChangeVPParam is given.
				this._isLeft = changeVPParam.left;
			}
			if (this._isLeft)
			{
				GameStatistic.AddValue("tut_move_left_counter", 1);
			}
			else
			{
				GameStatistic.AddValue("tut_move_right_counter", 1);
			}
			if (this._isLeft)
			{
				this._targetVP = base.Beh.CurrentVP.LeftVantagePoint;
			}
			else
			{
				this._targetVP = base.Beh.CurrentVP.RightVantagePoint;
			}
			// The finish point comes from the model and depends on whether the player arrives in
			// cover pose.
			this._finishPos = base.Beh._theModel.GetTargtePosition(this._targetVP, this.Pose == EPose.COVER);
			this._startPos = base.Beh._theModel.transform.position;
			this._dirBase = this._finishPos - this._startPos;
			this._length = this._dirBase.magnitude;
			// The distance is split into whole base-length segments, each covered at base pace:
			// length 5 gives 2 segments and speed 3.75*5/4 = 4.6875; length 1.5 floors to 0, is
			// clamped to 1, and gives speed 3.75*1.5/2 = 2.8125.
			float segments = Mathf.FloorToInt(this._length / this._baseLength);
			if (segments < 1f)
			{
				segments = 1f;
			}
			this._speed = this._baseSpeed * this._length / (segments * this._baseLength);
			this._currentProgerss = this._length;
			// Read in Tick to decide which cover-entry transition fits the approach.
			this._enterType = base.Beh.CheckEnterType(this._targetVP);
			this._startFinishing = false;
			this.StartAnimationChangeVP();
		}

		private void StartAnimationChangeVP()
		{
			this._finishedPreMove = true;
			// A positive sideDot means the path heads to the current point's right and a negative
			// one to its left; forwardDot compares how both points face.
			float sideDot = Vector3.Dot(base.Beh.CurrentVP.transform.right, this._dirBase.normalized);
			float forwardDot = Vector3.Dot(base.Beh.CurrentVP.transform.forward, this._targetVP.transform.forward);
			// When the two points face within about 46 degrees of the same or opposite way (|cos|
			// > 0.7), a sideways run faces halfway between their forwards. Otherwise a forward run
			// faces from the current point toward the target's position.
			if (Mathf.Abs(forwardDot) > 0.7f)
			{
				if (this._isLeft)
				{
					this._moveType = State_CHANGE_VP.MoveType.RUN_CROUCH_LEFT;
					this._rotationTarget = Quaternion.LookRotation(base.Beh.CurrentVP.transform.forward + this._targetVP.transform.forward);
				}
				else
				{
					this._moveType = State_CHANGE_VP.MoveType.RUN_CROUCH_RIGHT;
					this._rotationTarget = Quaternion.LookRotation(base.Beh.CurrentVP.transform.forward + this._targetVP.transform.forward);
				}
			}
			else
			{
				this._moveType = State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD;
				this._rotationTarget = Quaternion.LookRotation(this._targetVP.transform.position - base.Beh.CurrentVP.transform.position);
			}
			State_CHANGE_VP.BeginTransitionType beginTransitionType = State_CHANGE_VP.BeginTransitionType.NONE;
			// Turn-outs apply only in cover pose and only when the run side matches the path's
			// side; e.g. sitting cover with RUN_CROUCH_LEFT and sideDot -0.9 picks the sit-to-left
			// turn-out, while sideDot +0.3 picks none and the run starts directly.
			if (this.Pose == EPose.COVER)
			{
				switch (base.Beh.CurrentVP.CoverType)
				{
				case VantagePoint.CoverTypeEnum.CoverSitting:
				{
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_RIGHT && sideDot > 0f)
					{
						beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_RIGHT;
					}
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_LEFT)
					{
						if (sideDot < 0f)
						{
							beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_LEFT;
						}
					}
					else
					{
						if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD)
						{
							beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH;
						}
					}
					break;
				}
				case VantagePoint.CoverTypeEnum.CoverStandingLeft:
				{
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_LEFT)
					{
						if (sideDot < 0f)
						{
							beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_LEFT_COVER_TO_RUN_CROUCH_LEFT;
						}
					}
					break;
				}
				case VantagePoint.CoverTypeEnum.CoverStandingRight:
				{
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_RIGHT)
					{
						if (sideDot > 0f)
						{
							beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH_RIGHT;
						}
					}
					else
					{
						if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD)
						{
							beginTransitionType = State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH;
						}
					}
					break;
				}
				}
			}
			// Bound here and called either at once or from the turn-out callback, after
			// _finishedPreMove is set back to true.
			State_CHANGE_VP.AnimationFunc moveDelegate = null;
			State_CHANGE_VP.MoveType moveType = this._moveType;
			if (moveType != State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD)
			{
				if (moveType != State_CHANGE_VP.MoveType.RUN_CROUCH_LEFT)
				{
					if (moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_RIGHT)
					{
						moveDelegate = new State_CHANGE_VP.AnimationFunc(base.Beh._theModel.StartRunCrouchRight);
					}
				}
				else
				{
					moveDelegate = new State_CHANGE_VP.AnimationFunc(base.Beh._theModel.StartRunCrouchLeft);
				}
			}
			else
			{
				moveDelegate = new State_CHANGE_VP.AnimationFunc(base.Beh._theModel.StartRunCrouchForward);
			}
			switch (beginTransitionType)
			{
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionSittingCoverRunCrouch(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_LEFT:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionSittingCoverRunCrouchLeft(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_SIT_COVER_TO_RUN_CROUCH_RIGHT:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionSittingCoverRunCrouchRight(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_LEFT_COVER_TO_RUN_CROUCH_LEFT:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionLeftCoverRunCrouchLeft(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH_RIGHT:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionRightCoverRunCrouchRight(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			case State_CHANGE_VP.BeginTransitionType.ROTATION_FROM_RIGHT_COVER_TO_RUN_CROUCH:
				this._finishedPreMove = false;
				base.Beh._theModel.DoTransitionRightCoverRunCrouch(delegate
				{
					this._finishedPreMove = true;
					moveDelegate();
				});
				break;
			default:
				moveDelegate();
				break;
			}
		}

		public override void Tick()
		{
			this.ProcessAimingWithTouch();
			// Measured before this tick's movement, so the slide below uses the direction from the
			// start of the tick.
			Vector3 toFinish = this._finishPos - base.Beh.transform.position;
			// Within 1 unit of the finish (squared distance below 1) after any turn-out, in cover
			// pose, an arrival transition is picked by the target's cover type. Standing-left
			// needs a 180-degree entry, standing-right needs a forward run or a 180-degree entry,
			// and sitting takes any run. If none fits, this block runs again each tick while the
			// slide goes on.
			if (this._finishedPreMove && !this._startFinishing && toFinish.sqrMagnitude < 1f && this.Pose == EPose.COVER)
			{
				switch (this._targetVP.CoverType)
				{
				case VantagePoint.CoverTypeEnum.CoverStandingLeft:
				{
					if (this._enterType == ETypeDirectionEnter.ENTER_ROTATION_180)
					{
						base.Beh._theModel.DoTransitionRunCrouchLeftCoverLeft(delegate
						{
							this._finished = true;
						});
						this._startFinishing = true;
					}
					break;
				}
				case VantagePoint.CoverTypeEnum.CoverStandingRight:
				{
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD)
					{
						base.Beh._theModel.DoTransitionRunCrouchCoverRight(delegate
						{
							this._finished = true;
						});
						this._startFinishing = true;
					}
					else
					{
						if (this._enterType == ETypeDirectionEnter.ENTER_ROTATION_180)
						{
							base.Beh._theModel.DoTransitionRunCrouchRightCoverRight(delegate
							{
								this._finished = true;
							});
							this._startFinishing = true;
						}
					}
					break;
				}
				case VantagePoint.CoverTypeEnum.CoverSitting:
				{
					if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_FORWARD)
					{
						base.Beh._theModel.DoTransitionRunCrouchCoverSit(delegate
						{
							this._finished = true;
						});
						this._startFinishing = true;
					}
					else
					{
						if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_LEFT)
						{
							base.Beh._theModel.DoTransitionRunCrouchLeftCoverSit(delegate
							{
								this._finished = true;
							});
							this._startFinishing = true;
						}
						else
						{
							if (this._moveType == State_CHANGE_VP.MoveType.RUN_CROUCH_RIGHT)
							{
								base.Beh._theModel.DoTransitionRunCrouchRightCoverSit(delegate
								{
									this._finished = true;
								});
								this._startFinishing = true;
							}
						}
					}
					break;
				}
				}
				// Rotation targets are reset each time this block runs, and the model look turns
				// toward the target's forward, scaled by the end-transition length.
				this._rotationStart = base.Beh.transform.rotation;
				this._rotationTarget = this._targetVP.transform.rotation;
				if (this._targetVP != null)
				{
					float transitionEndAnimationLength = base.Beh._theModel.TransitionEndAnimationLength;
					base.Beh.UpdateModelLookDirection(this._targetVP.transform.forward, 100f * transitionEndAnimationLength);
				}
			}
			float step = this._speed * Time.deltaTime;
			float progress = base.Beh._theModel.VantagePointAnimationProgress;
			if (!this._startFinishing)
			{
				// During a turn-out the position follows the root-motion distance along the path
				// from the start, and the rotation blends toward the run direction by the
				// turn-out's progress.
				if (!this._finishedPreMove)
				{
					base.Beh.transform.position = this._startPos + (this._finishPos - this._startPos).normalized * base.Beh.OffsetRootMotion.magnitude;
					base.Beh.transform.rotation = Quaternion.Lerp(base.Beh.CurrentVP.transform.rotation, this._rotationTarget, base.Beh._theModel.TransitionBeginAnimationProgress);
				}
				else
				{
					// Snapping when within one step avoids overshoot and lets the exact equality
					// test below succeed; e.g. speed 4 at 0.02 s per frame gives step 0.08, so any
					// gap under 0.08 lands on _finishPos.
					if ((base.Beh.transform.position - this._finishPos).sqrMagnitude < step * step)
					{
						base.Beh.transform.position = this._finishPos;
					}
					else
					{
						base.Beh.transform.position += toFinish.normalized * step;
					}
					base.Beh.transform.rotation = this._rotationTarget;
				}
				// The aim view blends between both vantage points' rotations by the model's
				// vantage-point animation progress.
				Quaternion looking = Quaternion.Lerp(base.Beh.CurrentVP.transform.rotation, this._targetVP.transform.rotation, progress);
				base.Beh.UpdateModelLookDirection(base.Beh.transform.forward, base.Beh.Params.AimingParameters.ModelRotationLag);
				base.Beh.SetLookingTransformRotation(looking);
			}
			else
			{
				// During the arrival transition the body is placed back from the finish along the
				// path by the length of the root-motion offset.
				base.Beh.transform.position = this._finishPos + (this._startPos - this._finishPos).normalized * base.Beh.OffsetRootMotion.magnitude;
			}
			// Exact equality holds only after the snap above, which ends a move that has no
			// arrival transition.
			if (this._finishedPreMove && !this._startFinishing && base.Beh.transform.position == this._finishPos)
			{
				this._finished = true;
			}
			if (this._finished)
			{
				EPose pose = this.Pose;
				// Arriving in standing-left cover leaves the player in NORMAL pose instead of
				// COVER.
				if (this.Pose == EPose.COVER && this._targetVP.CoverType == VantagePoint.CoverTypeEnum.CoverStandingLeft)
				{
					pose = EPose.NORMAL;
				}
				// IDLE or a missing param lead to State_IDLE and BAZOOKA_IDLE to bazooka idle; any
				// other type makes no state change here.
				ChangeVPParam changeVPParam = base.Param as ChangeVPParam;
				if (changeVPParam != null)
				{
					EChangeVPExitType type = changeVPParam.type;
					if (type != EChangeVPExitType.IDLE)
					{
						if (type == EChangeVPExitType.BAZOOKA_IDLE)
						{
							base.Beh.ChangeState<State_BAZOOKA_IDLE>(pose);
						}
					}
					else
					{
						base.Beh.ChangeState<State_IDLE>(pose);
					}
				}
				else
				{
					base.Beh.ChangeState<State_IDLE>(pose);
				}
			}
		}

		public override void Exit()
		{
			this.PopScope();
			// Occupies the target in cover only when the pose at exit is COVER.
			base.Beh.OccupyVantagePoint(this._targetVP, this.Pose == EPose.COVER);
		}

		/// <summary>
		/// The override is empty, so hits cause no reaction from this state during the move.
		/// </summary>
		public override void OnHit(HitDescriptor descr)
		{
		}
	}
}
