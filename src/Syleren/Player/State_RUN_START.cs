/*
 * Starts the running phase. It faces the player along the forward run direction, binds the running
 * camera and looks for an obstacle within 1.5 units ahead. The obstacle's reaction picks a start
 * animation: a tall jump, a small jump or a plain run start. That animation's completion callback
 * sets the running speed and marks the state finished. Until then Tick moves the player along the
 * jump path, and on the first tick after it switches to State_RUN.
 */
using eTween;
using gluepkg;
using Zenmetor.Localization;
using UnityEngine;

namespace Syleren.Player
{
  class State_RUN_START : PlayerState_RunningCommon
  {
    private const float DETECT_OBSTACLE_DISTANCE = 1.5f;
    private bool _finished;
    private ObstacleTrigger _workingObstacle;

    public override void Enter()
    {
      // The prompt and sound play only when the current stage has at least one vantage point. A
      // null array counts as none.
      if (LevelRoot.CurrentStage.VantagePoints != null && LevelRoot.CurrentStage.VantagePoints.Length > 0)
      {
        HUD_Controller.ShowMessage(HUD_Message.MessagePriority.LOW, Strings.GetString("Run, soldier"), 1f);
        Singleton.SoundManager.PlaySound(SoundManager.SOUND_GOGOGO);
      }
      Vector3 PlayerTargetDirection = Beh.CalculateForwardMoveDirection();
      Beh.SetLookingTransformRotation(Quaternion.LookRotation(PlayerTargetDirection));
      Beh.BindCamera(Beh.Params.RunningCameraBinding, Beh.CameraBorderBounce());
      _finished = false;
      // With no obstacle found, the reaction stays Ignore, which takes the plain run-start branch
      // below.
      ObstacleTrigger.Reaction r = ObstacleTrigger.Reaction.Ignore;
      _workingObstacle = Beh.DetectObstacleAtDistance(DETECT_OBSTACLE_DISTANCE, PlayerTargetDirection);
      if (_workingObstacle != null)
        r = _workingObstacle.GetObstacleReaction(true);
      
      switch ( r ) {
      // Both jump starts finish at maximum forward speed. The plain start finishes at minimum
      // speed.
      case ObstacleTrigger.Reaction.JumpOver50cm:
        Beh._theModel.DoJumpOverWall(delegate
          {
            _finished = true;
            Beh.RunningSpeed = Beh.Params.RunningParameters.MaxSpeedForward;            
          });
        break;
      case ObstacleTrigger.Reaction.JumpOver25cm:
      case ObstacleTrigger.Reaction.Dodge25cm:
      case ObstacleTrigger.Reaction.Hit25cm:
        Beh._theModel.DoJumpOverSmallWall(delegate
          {
            _finished = true;
            Beh.RunningSpeed = Beh.Params.RunningParameters.MaxSpeedForward;            
          });
        break;
      case ObstacleTrigger.Reaction.Dodge50cm:
      case ObstacleTrigger.Reaction.Hit50cm:
      case ObstacleTrigger.Reaction.Ignore:
        Beh._theModel.DoStartRun(delegate
            {
              _finished            = true;
              Beh.RunningSpeed = Beh.Params.RunningParameters.MinSpeedForward;
            });
      break;
      // Reactions not listed get no animation, so the state finishes at once and the next Tick
      // moves on to State_RUN.
      default:
        _finished = true;
        Beh.RunningSpeed = Beh.Params.RunningParameters.MinSpeedForward;
        break;
      }
    }
    public override void Tick()
    {
      if (_finished)
        Beh.ChangeState<State_RUN>(Pose);
      else
      {
        Vector3 playerTargetDirection = Beh.CalculateForwardMoveDirection();
        Vector3 targetPosition;
        // The desired position is used twice. The step from the current position turns the model,
        // then it becomes the new position. Swapping the two lines would turn the model by a
        // zero-length step.
        CalculateDesiredPosition_Jumping(playerTargetDirection, out targetPosition);
        Beh.UpdateModelLookDirection(targetPosition - Beh.transform.position, Beh.Params.RunningParameters.ModelRotationLag);
        Beh.transform.position = targetPosition;
      }
    }
    public override void Exit()
    {
    }
    /// Forbid to transition into any other state, because we have to go to the State_RUN.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
