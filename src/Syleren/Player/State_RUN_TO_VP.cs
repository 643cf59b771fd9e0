/*
 * Runs the player to the vantage point given as the state parameter and settles them into its
 * cover. The approach interpolates between the start position and an arrival point at the running
 * speed. Within 3 units of that point, StartSlide picks an arrival animation by cover type, binds
 * a cover or shooting camera and announces the arrival. While sliding, the player is held around
 * the arrival point at the root-motion distance. The animation callback sets _finished, and the
 * next Tick hands over to State_ARRIVE_TO_VP.
 */
using gluepkg;
using UnityEngine;
using eTween;
namespace Syleren.Player
{
  class State_RUN_TO_VP : PlayerState_RunningCommon
  {
    /// <summary>
    /// Compared squared against the squared distance to the arrival point, so the slide starts once
    /// the player is closer than 3 units.
    /// </summary>
    private const float       SlideMotionDistance = 3f;
    private VantagePoint      _targetVP;
    private bool              _sliding;
    /// <summary>
    /// _dist is the straight-line length of the approach and _curDist how far along it the player
    /// has run. Their ratio is the Lerp parameter.
    /// </summary>
    private float             _dist;
    private float             _curDist;
    private Vector3           _startPoint;
    private Vector3           _arrivePoint;
    private bool              _finished;

    public override void Enter()
    {
      _targetVP                 = Param as VantagePoint;
      _sliding                  = false;
      _startPoint               = Beh.transform.position;
      _arrivePoint              = Beh._theModel.GetTargtePosition(_targetVP, true);
      _dist                     = (_arrivePoint - _startPoint).magnitude;
      _curDist                  = 0;
      _finished                 = false;
      if (LevelRoot.CurrentStage.ContainsSniper)
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_STAGE_CONTAINS_SNIPER_WARNING);
    }

    private void StartSlide()
    {
      // Both bindings are fetched up front. The three named cover types use the cover binding, and
      // any other type uses the standing shooting binding.
      CameraBinding runCoverCameraBinding     = BindingShootingCamera(EPose.COVER, _targetVP.CoverType);
      CameraBinding runStandCoverCameraBinding = BindingShootingCamera(EPose.NORMAL,_targetVP.CoverType);
      
      switch (_targetVP.CoverType)
      {
        case VantagePoint.CoverTypeEnum.CoverSitting:
          {
            Beh._theModel.DoSlideInSittingCover(delegate() {_finished = true;});
            Beh.SetLookingTransformRotation(_targetVP.transform.rotation);
            Beh.BindCamera(runCoverCameraBinding, Beh.CameraBorderBounce());
            break;
          }
        case VantagePoint.CoverTypeEnum.CoverStandingLeft:
          {
            Beh._theModel.DoArriveToLeftCover(delegate() {_finished = true;});
            Beh.SetLookingTransformRotation(_targetVP.transform.rotation);
            Beh.BindCamera(runCoverCameraBinding, Beh.CameraBorderBounce());
            break;
          }
        case VantagePoint.CoverTypeEnum.CoverStandingRight:
          {
            Beh._theModel.DoArriveToRightCover(delegate() {_finished = true;});
            Beh.SetLookingTransformRotation(_targetVP.transform.rotation);
            Beh.BindCamera(runCoverCameraBinding, Beh.CameraBorderBounce());
            break;
          }
        // For any other cover type, the sitting slide plays and its callback changes straight to
        // State_ARRIVE_TO_VP in NORMAL pose, instead of waiting for Tick's SnapToCover.
        default:
          {
            Beh._theModel.DoSlideInSittingCover(delegate()
              {
                _finished = true;
                StandToCover(_targetVP);
              });
            Beh.SetLookingTransformRotation(_targetVP.transform.rotation);
            Beh.BindCamera(runStandCoverCameraBinding, Beh.CameraBorderBounce());
            break;
          }
      }
      // Setting _sliding ends the Lerp approach and switches Tick to holding the player around the
      // arrival point.
      _sliding                  = true;
      GameMessenger.Send(GameMessenger.Messages.PlayerReachedVantagePoint, _targetVP);
    }

    /// <summary>
    /// A right standing cover gets the left-side variant of the binding, and every other cover type
    /// gets the default one. Poses other than NORMAL and COVER fall back to the shooting binding.
    /// Example: COVER with CoverStandingRight gives CoverLeftCameraBinding.
    /// </summary>
    protected CameraBinding BindingShootingCamera(EPose pose, VantagePoint.CoverTypeEnum coverType)
    {
      switch (pose)
      {
        case EPose.NORMAL:
          return coverType == VantagePoint.CoverTypeEnum.CoverStandingRight ? Beh.Params.ShootingLeftCameraBinding : Beh.Params.ShootingCameraBinding;
        case EPose.COVER:
          return coverType == VantagePoint.CoverTypeEnum.CoverStandingRight ? Beh.Params.CoverLeftCameraBinding    : Beh.Params.CoverCameraBinding;
        default:
          return Beh.Params.ShootingCameraBinding;
      }
    }

    /// <summary>
    /// Sitting cover arrives in NORMAL pose, and every other cover type arrives in COVER pose.
    /// </summary>
    private void SnapToCover(VantagePoint vp)
    {
      if (vp.CoverType == VantagePoint.CoverTypeEnum.CoverSitting)
        Beh.ChangeState<State_ARRIVE_TO_VP>(EPose.NORMAL, null, true);
      else
        Beh.ChangeState<State_ARRIVE_TO_VP>(EPose.COVER, null, true);
    }

    private void StandToCover(VantagePoint vp)
    {
      Beh.ChangeState<State_ARRIVE_TO_VP>(EPose.NORMAL, null, true);
    }

    public override void Tick()
    {
      if (_finished)
      {
        SnapToCover(_targetVP);
      }
      else
      {
        // Param is re-read each tick. If it is not a VantagePoint, the state gives up and returns
        // to running.
        VantagePoint curVantagePoint = Param as VantagePoint;
        if (curVantagePoint == null)
        {
          Beh.ChangeState<State_RUN>(Pose);
          return;
        }
        if (!_sliding)
        {
          // Example: speed 6 and deltaTime 0.02 add 0.12 per tick, so with _dist 12 the Lerp
          // parameter rises by 0.01 per tick. Vector3.Lerp clamps the parameter at 1, so
          // overshooting stops at the arrival point.
          _curDist += Beh.RunningSpeed * Time.deltaTime;
          Beh.transform.position = Vector3.Lerp(_startPoint, _arrivePoint, _curDist/_dist);
        }
        else // Using Offset for our motion in place. Magic Number!
        {
          // The player's direction from the arrival point is kept and its length replaced by the
          // root-motion offset's length. When the player sits exactly on the arrival point there
          // is no direction, so the position is left alone.
          Vector3 offset = Beh.transform.position - _arrivePoint;
          
          if ( offset.sqrMagnitude > 0 )
            Beh.transform.position = _arrivePoint + offset.normalized * Beh.OffsetRootMotion.magnitude;
        }
        // Checked after moving, so the slide can start on the same tick the player comes within
        // range.
        if (!_sliding && (Vector3.SqrMagnitude(_arrivePoint - Beh.transform.position) < SlideMotionDistance * SlideMotionDistance))
          StartSlide();
        if (_sliding)
        {
          Beh.UpdateModelLookDirection(_targetVP.transform.forward, Beh.Params.RunningParameters.ModelRotationLag);
          Beh.SetLookingTransformRotation(_targetVP.transform.rotation);
        }
        else
        {
          Beh.RunningSmoothCameraPosition(0, Beh.CalculateForwardMoveDirection());
          // Skips the look update when the remaining step is shorter than about 0.03 units, where
          // the direction would be unstable.
          if (Vector3.SqrMagnitude(_arrivePoint - Beh.transform.position) > 0.001f)
            Beh.UpdateModelLookDirection(_arrivePoint - Beh.transform.position, Beh.Params.RunningParameters.ModelRotationLag);
        }
      }
    }
    public override void Exit()
    {
    }
    /// Forbid to transition into any other state, because we have to go to the State_ARRIVE_TO_VP.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
