/*
 * Plays the revive animation that matches the death type handed over by State_RUN_DEATH, with the
 * player stopped, then returns to State_RUN. The endless multiplier is frozen from Enter until
 * Exit, and Exit announces that the revive has finished.
 */
using gluepkg;

namespace Syleren.Player
{
  class State_RUN_REVIVE : PlayerState_RunningCommon
  {
    private bool _reviveFinished;

    public override void Enter()
    {
      _reviveFinished          = false;
      // Param is the EDeathType passed by State_RUN_DEATH's ChangeState call.
      PlayerAnimatedModel.EDeathType deathType = (PlayerAnimatedModel.EDeathType)(int)Param;
      Beh.RunningSpeed         = 0f;
      Beh._theModel.DoRevive(deathType, PlayerAnimatedModel.EReviveType.RUN_REVIVE, delegate
        {
          _reviveFinished = true;
          GameplayRoot.PlayerFallen = false;
        });
      Beh.NeedFreezeEndlessMultiplier = true;
    }
    public override void Tick()
    {
      // The callback only raises the flag, so the switch to State_RUN happens on the next Tick
      // rather than inside the animation callback.
      if (_reviveFinished)
        Beh.ChangeState<State_RUN>(Pose);
    }
    public override void Exit()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerFinishedRevive);
      Beh.NeedFreezeEndlessMultiplier = false;
    }
    /// Forbid to transition into any other state, because we have to go to the State_RUN.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
