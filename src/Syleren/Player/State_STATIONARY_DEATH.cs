using gluepkg;
using UnityEngine;
namespace Syleren.Player
{
  class State_STATIONARY_DEATH : PlayerState_StationaryCommon
  {
    public override void Enter()
    {
      // No death animation is played on the mounted gun; only the fallen flag is raised.
      GameplayRoot.PlayerFallen = true;
    }
    public override void Tick()
    {
      if (PlayerRoot.IsAlive)
        Beh.ChangeState<State_STATIONARY_REVIVE>(Pose);
    }
    public override void Exit()
    {
    }
    /// Forbid to transition into any other state, because we have to go to the State_STATIONARY_REVIVE when player is revived.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
