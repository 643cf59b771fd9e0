/*
 * Plays the player's death animation while running, then waits for the player to be alive again
 * before handing over to State_RUN_REVIVE. The chosen death type is passed as the revive state's
 * parameter, so the revive animation matches the death.
 */
using gluepkg;
using UnityEngine;
namespace Syleren.Player
{
  class State_RUN_DEATH : PlayerState_RunningCommon
  {
    private bool                                 _deathFinished;
    private PlayerAnimatedModel.EDeathType _deathType;

    public override void Enter()
    {
      _deathFinished = false;
      _deathType = PlayerAnimatedModel.EDeathType.SimpleDeath;
      // An explosion death reason picks the ragdoll animation. A null reason keeps the simple
      // death.
      if ( PlayerRoot.DeathReason != null && PlayerRoot.DeathReason.explosion )
        _deathType = PlayerAnimatedModel.EDeathType.RagdollDeath;
      Beh._theModel.DoDeath(_deathType, delegate
        {
          _deathFinished = true;
          GameplayRoot.PlayerFallen = true;
        });
    }
    public override void Tick()
    {
      // Both conditions are needed: reviving before the death animation ends keeps this state
      // until its callback fires.
      if (PlayerRoot.IsAlive && _deathFinished)
        Beh.ChangeState<State_RUN_REVIVE>(Pose, _deathType);
    }
    public override void Exit()
    {
    }
    /// Forbid to transition into any other state, because we have to go to the State_RUN_REVIVE when player is revived.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
