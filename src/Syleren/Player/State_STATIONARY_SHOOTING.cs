/*
 * Fires the stationary gun while the fire button is held. The gun follows touch input each tick,
 * and the state returns to State_STATIONARY_IDLE when fire is released or the aim is on a friend.
 * The start of shooting is announced with a delay of 0, and the end in Exit.
 */
using gluepkg;
using UnityEngine;
namespace Syleren.Player
{
  class State_STATIONARY_SHOOTING : PlayerState_StationaryCommon
  {
    public override void Enter()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerStartShooting, 0);
    }
    public override void Tick()
    {
      Beh.CurrentVP.PlacedStationaryGun.MoveGun(GameInput.TouchDelta);
      Beh.FriendlyFire = Beh.IsAimingFriend();
      if (CommonCheck_Death())     return;
      if (CommonCheck_LeaveOrNeedToRun()) return;
      if (CommonCheck_ReloadAndAmmo()) return;
      // Death, leaving and reload are checked before this, so they take priority over releasing
      // fire.
      if (Beh.FriendlyFire || !GameInput.GetButtonPressed(GameInput.Buttons.Fire)) Beh.ChangeState<State_STATIONARY_IDLE>(Pose);
    }
    public override void Exit()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
    }
    /// Forbid to transition into any other state
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
