/*
 * Returns the player to the stationary gun after a revive. It changes to State_STATIONARY_IDLE on
 * its first Tick and clears PlayerFallen. The endless multiplier stays frozen from Enter until
 * Exit, which announces the finished revive.
 */
using gluepkg;
using UnityEngine;
namespace Syleren.Player
{
  class State_STATIONARY_REVIVE : PlayerState_StationaryCommon
  {
    public override void Enter()
    {
      Beh.NeedFreezeEndlessMultiplier = true;
    }
    public override void Tick()
    {
      Beh.ChangeState<State_STATIONARY_IDLE>(Pose);
      GameplayRoot.PlayerFallen = false;
    }
    public override void Exit()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerFinishedRevive);
      Beh.NeedFreezeEndlessMultiplier = false;
    }
    /// Forbid to transition into any other state
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
