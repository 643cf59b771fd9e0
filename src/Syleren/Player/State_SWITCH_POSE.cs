/*
 * Holds the player during a pose change at the current vantage point. Enter binds the camera for
 * the new pose and cover type. Tick keeps aiming active and turns the model toward the vantage
 * point in cover, or along the aim otherwise. Tick changes state only through the death check.
 */
using gluepkg;
using Syleren.Configuration;
using UnityEngine;
namespace Syleren.Player
{
  class State_SWITCH_POSE : PlayerState_ShootingCommon
  {
    private EPose _newPose;
    
    public override void Enter()
    {
      // Param must be an EPose. A null Param throws on the cast.
      _newPose = (EPose)((System.Nullable<EPose>)Param);
      CameraBinding camerabinding = CameraBindForCurrentPoseAndCoverType(_newPose, Beh.CurrentVP.CoverType);
      Beh.BindCamera(camerabinding, Beh.CameraBorderBounce(_newPose == EPose.COVER && Beh.CurrentVP.CameraBorderBounce));
    }
    public override void Tick()
    {
      ProcessAimingWithTouch();
      if (_newPose == EPose.COVER)
        UpdateModelLookByVP();
      else
        UpdateModelLookByAiming();
      if (CommonCheck_Death()) return;
      if (Beh.CurrentVP.CoverType == VantagePoint.CoverTypeEnum.CoverStandingLeft || Beh.CurrentVP.CoverType == VantagePoint.CoverTypeEnum.CoverStandingRight)
      {
        // Vector3 converts to a Vector4 with w of 0, so the product applies the vantage point's
        // rotation and scale but not its translation. Adding its position then places the player
        // relative to the cover.
        Vector3 target = Beh.CurrentVP.transform.localToWorldMatrix*Beh.OffsetRootMotion;
        Beh.transform.position = Beh.CurrentVP.transform.position + target;
      }
    }
    public override void Exit()
    {
    }
    /// Forbid to transition into any other state
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
