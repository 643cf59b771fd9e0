/*
 * Handles a charge weapon. Enter starts charging and resets the flags unless a ShootingParam is
 * present, which happens when a scope change re-enters this state, so the charge carries over.
 * Tick runs the same priority checks as plain shooting, without a weapon switch. Releasing fire
 * fires once, but only if the weapon is a RailgunWeaponBehaviour with damage charged and the aim
 * is not on a friend. Otherwise the state returns to idle.
 */
using gluepkg;
using Syleren.Configuration;
using UnityEngine;
using eTween;
namespace Syleren.Player
{
  class State_SHOOTING_CHARGE : PlayerState_ShootingCommon
  {
    private RailgunWeaponBehaviour _currentWeapon;
    private bool               _readyToIdle;
    private bool               _shotPerformed;
    private bool               _isScopeMode;
    
    public override void Enter()
    {
      ShootingParam shootingParam = Param as ShootingParam;
      if (shootingParam == null)
      {
        GameMessenger.Send(GameMessenger.Messages.PlayerStartCharging);
        Beh._theModel.StartIdle();
        _readyToIdle = false;
        _shotPerformed = false;
        _isScopeMode = false;
      }
      // _currentWeapon is null for any weapon that is not a RailgunWeaponBehaviour, which sends
      // the release to the idle branch.
      _currentWeapon = PlayerWeaponRoot.CurrentWeaponBehaviour as RailgunWeaponBehaviour;
    }
    public override void Tick()
    {
      bool gameFinished = CommonCheck_Win();
      if (!gameFinished)
        ProcessAimingWithTouch();
      UpdateModelLookByAiming();
      Beh.FriendlyFire = Beh.IsAimingFriend();
      if (gameFinished) { Beh.ChangeState<State_IDLE>(EPose.NORMAL); return; }
      if (CommonCheck_Death()) return;
      if (GameplayRoot.NeedToRun) { Beh.ChangeState<State_IDLE>(EPose.NORMAL); return; }
      if (CommonCheck_Move())  return;
      if (CommonCheck_Cover()) return;
      // _isScopeMode is true only while the scope check runs. If that check leaves the state, Exit
      // sees true and skips PlayerEndCharging.
      _isScopeMode = true;
      if (CommonCheck_Scope<State_SHOOTING_CHARGE>(new ShootingParam(0)))
        return;
      _isScopeMode = false;
      if (_readyToIdle && CommonCheck_ReloadAndAmmo())
        return;      
      // _shotPerformed makes the release handled once. The shot callback then sets _readyToIdle,
      // which allows the reload check and sends the state to idle.
      if (!GameInput.GetButtonPressed(GameInput.Buttons.Fire) && !_shotPerformed)
      {
        _shotPerformed = true;
        if (_currentWeapon != null && _currentWeapon.WeaponChargedWithDamage && !Beh.FriendlyFire)
          Beh._theModel.DoSingleShot(Pose == EPose.SCOPE, PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType, PlayerWeaponRoot.CurrentWeaponBehaviour.RecoilAnimationType, 0, delegate { _readyToIdle = true; });
        else
          Beh.ChangeState<State_IDLE>(Pose);
        GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
      }
      if (_readyToIdle)
        Beh.ChangeState<State_IDLE>(Pose);
    }
    public override void Exit()
    {
      if (!_isScopeMode)
        GameMessenger.Send(GameMessenger.Messages.PlayerEndCharging);
    }
    /// Cover transition always unlocked
    public override bool ReadyToChanngeCover { get { return true; } }
  }
}
