/*
 * Mounts the player on the stationary gun placed at the current vantage point and waits there for
 * input. When the current weapon is not that gun, Enter hides the player model, installs the gun,
 * reloads any turret clips present and binds the gun's camera. The player's position is saved when
 * _start is unset and restored in Exit when _endStationary is set. Tick aims the gun by touch,
 * then checks death, vantage change, leaving, reload and fire, in that order.
 */
using gluepkg;
using Syleren.UI;
using UnityEngine;
namespace Syleren.Player
{
  class State_STATIONARY_IDLE : PlayerState_StationaryCommon
  {
    private Vector3 _lastPosition;
    private bool    _start;

    public override void Enter()
    {
      // Without a vantage point or a placed gun, Enter changes nothing.
      if (Beh.CurrentVP == null || Beh.CurrentVP.PlacedStationaryGun == null)
        return;
      GameStatistic.AddValue("tut_enter_stationary", 1);
      if (PlayerWeaponRoot.CurrentWeaponBehaviour != Beh.CurrentVP.PlacedStationaryGun)
      {
        Utils.SetVisibilityForGameObject(Beh._theModel.gameObject, false);
        PlayerWeaponRoot.InstallAdditionalWeapon(Beh.CurrentVP.PlacedStationaryGun, false);
        if (Singleton.PlayerData.PrimaryTurret != null)
          Singleton.PlayerData.PrimaryTurret.WeaponClip.Reload();
        if (Singleton.PlayerData.SecondaryTurret != null)
          Singleton.PlayerData.SecondaryTurret.WeaponClip.Reload();
        GameMessenger.Send(GameMessenger.Messages.PlayerEnterStationary);
        Beh.BindCamera(Beh.CurrentVP.PlacedStationaryGun.BindingCamera);
      }
      // While _start stays set, re-entering does not overwrite the saved position. Exit clears it
      // only under _endStationary.
      if (!_start)
      {
        _lastPosition = Beh.transform.position;
        Beh.transform.position = Beh.CurrentVP.PlacedStationaryGun.transform.position;
        _start = true;
      }
    }
    public override void Tick()
    {
      Beh.CurrentVP.PlacedStationaryGun.MoveGun(GameInput.TouchDelta);
      Beh.FriendlyFire = Beh.IsAimingFriend();
      if (CommonCheck_Death())    return;
      if (StationaryCheck_ChangeVantagePoint()) return;
      if (CommonCheck_LeaveOrNeedToRun()) return;
      if (CommonCheck_ReloadAndAmmo()) return;
      if (CommonCheck_OpenFire()) return;
    }
    public override void Exit()
    {
      if (_endStationary)
      {
        Beh.transform.position = _lastPosition;
        _lastPosition = Vector3.zero;
        _start = false;
      }
    }
    /// Forbid to transition into any other state
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
