/*
 * Reloads the stationary gun over the current weapon's ReloadTime while the gun can still be
 * aimed, then returns to State_STATIONARY_IDLE. Exit reports the reload as complete.
 */
using gluepkg;
using UnityEngine;
namespace Syleren.Player
{
  class State_STATIONARY_RELOAD : PlayerState_StationaryCommon
  {
    private float _reloadtime;

    public override void Enter()
    {
      Beh.CurrentVP.PlacedStationaryGun.StartReload();
      GameMessenger.Send(GameMessenger.Messages.PlayerStartReloadWeapon);
      _reloadtime = PlayerWeaponRoot.CurrentWeaponBehaviour.ReloadTime;
    }
    public override void Tick()
    {
      Beh.CurrentVP.PlacedStationaryGun.MoveGun(GameInput.TouchDelta);
      if (CommonCheck_LeaveOrNeedToRun()) return;
      // Leaving is checked before the timer, so a leave request ends the reload early. Exit still
      // sends the completion message in that case.
      _reloadtime -= Time.deltaTime;
      if (_reloadtime <= 0)
        Beh.ChangeState<State_STATIONARY_IDLE>(Pose);
      if (StationaryCheck_ChangeVantagePoint()) return;
    }
    public override void Exit()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerCompleteReloadWeapon, true);
    }
    /// Forbid to transition into any other state
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
