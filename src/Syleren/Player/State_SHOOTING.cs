/*
 * Runs fire with a hand-held weapon. Enter starts the shot animation. Tick checks, in a fixed
 * order, for game end, death, a run request, movement, cover, weapon switch, reload and scope
 * before handling the fire loop. Automatic weapons either loop the shooting animation or fire
 * single shots paced by _shotDelayTimer. Semi-automatic weapons fire once and leave after the shot
 * ends. The scope check receives a ShootingParam holding the remaining delay, and Enter reads it
 * back, so the delay carries across a scope change.
 */
using gluepkg;
using UnityEngine;
using eTween;
namespace Syleren.Player
{
  /// <summary>
  /// Wraps the remaining shot delay so it can travel through the untyped state parameter.
  /// </summary>
  public class ShootingParam
  {
    public float _shotDelayTimer;
    public ShootingParam(float shotDelayTimer)
    {
      _shotDelayTimer = shotDelayTimer;
    }
  }
  class State_SHOOTING : PlayerState_ShootingCommon
  {
    private bool               _singleShotFinished;
    private bool               _needStartIdle;
    /// <summary>
    /// Seconds left before the next automatic single shot, counted down in Tick.
    /// </summary>
    private float              _shotDelayTimer;

    public override void Enter()
    {
      // Without a ShootingParam, the field keeps its previous value.
      ShootingParam shootingParam = Param as ShootingParam;
      if (shootingParam != null)
        _shotDelayTimer = shootingParam._shotDelayTimer;
      GameMessenger.Send(GameMessenger.Messages.PlayerStartShooting, _shotDelayTimer);
      if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsAutomatic)
      {
        // A looping animation covers repeated shots itself. A non-looping automatic weapon fires
        // its first shot here only if no carried delay remains, and that shot's callback asks for
        // the idle animation.
        if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsLoopedAnimation)
          Beh._theModel.StartShootLoop(Pose == EPose.SCOPE, PlayerWeaponRoot.CurrentWeaponBehaviour.RecoilAnimationType);
        else if (_shotDelayTimer <= 0)
          Beh._theModel.DoSingleShot(Pose == EPose.SCOPE, PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType, PlayerWeaponRoot.CurrentWeaponBehaviour.RecoilAnimationType, PlayerWeaponRoot.CurrentWeaponBehaviour.ShotDelay(), delegate { _needStartIdle = true; });
      }
      else
      {
        _singleShotFinished = false;
        Beh._theModel.DoSingleShot(Pose == EPose.SCOPE, PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType, PlayerWeaponRoot.CurrentWeaponBehaviour.RecoilAnimationType, delegate { _singleShotFinished = true; });
      }
      // The delay is reset after the first shot; a carried delay that has not run out is kept.
      if (_shotDelayTimer <= 0 || !PlayerWeaponRoot.CurrentWeaponBehaviour.IsAutomatic || PlayerWeaponRoot.CurrentWeaponBehaviour.IsLoopedAnimation)
        _shotDelayTimer = PlayerWeaponRoot.CurrentWeaponBehaviour.ShotDelay();
    }
    public override void Tick()
    {
      // The win check runs first, but aiming and model look are still updated on that tick before
      // the state leaves for idle.
      bool gameFinished = CommonCheck_Win();
      if (!gameFinished)
        ProcessAimingWithTouch();
      UpdateModelLookByAiming();
      Beh.FriendlyFire = Beh.IsAimingFriend();
      if (gameFinished)
      { Beh.ChangeState<State_IDLE>(EPose.NORMAL); return; }
      // A true result ends the tick, so earlier checks take priority over later ones.
      if (CommonCheck_Death())       return;
      if (GameplayRoot.NeedToRun)
      { Beh.ChangeState<State_IDLE>(EPose.NORMAL); return; }
      if (CommonCheck_Move())        return;
      if (CommonCheck_Cover())       return;
      if (CommonCheck_WeaponSwitch()) return;
      if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsAutomatic)
      {
        if (CommonCheck_ReloadAndAmmo()) return;
        if (CommonCheck_Scope<State_SHOOTING>(new ShootingParam(_shotDelayTimer))) return;
      }
      else
      {
        // A semi-automatic weapon may reload or change scope only after its shot animation has
        // ended.
        if (_singleShotFinished && CommonCheck_ReloadAndAmmo()) return;
        if (_singleShotFinished && CommonCheck_Scope<State_SHOOTING>(new ShootingParam(_shotDelayTimer))) return;
      }
      if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsAutomatic)
      {
        if (PlayerWeaponRoot.CurrentWeaponBehaviour.IsLoopedAnimation)
        {
          // A looping weapon stops when fire is released or the aim is on a friend.
          // NeedFinishSooting is checked afterwards on the same tick, even when the state has just
          // been changed.
          if (Beh.FriendlyFire || !GameInput.GetButtonPressed(GameInput.Buttons.Fire))
            Beh.ChangeState<State_IDLE>(Pose);
          if (PlayerWeaponRoot.CurrentWeaponBehaviour.NeedFinishSooting)
            Beh._theModel.StartIdle();
        }
        else
        {
          // Example: with ShotDelay 0.3 s, the timer counts down each tick. Releasing fire ends
          // the state only once 0.1 s or less remains. At 0 or below, holding fire fires the next
          // shot and restarts the timer at 0.3.
          _shotDelayTimer -= Time.deltaTime;
          if (Beh.FriendlyFire || (_shotDelayTimer <= 0.1f && !GameInput.GetButtonPressed(GameInput.Buttons.Fire)))
          {
            Beh.ChangeState<State_IDLE>(Pose);
          }
          else
          {
            if (_shotDelayTimer <= 0)
            {
              Beh._theModel.DoSingleShot(Pose == EPose.SCOPE, PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType, PlayerWeaponRoot.CurrentWeaponBehaviour.RecoilAnimationType, PlayerWeaponRoot.CurrentWeaponBehaviour.ShotDelay(), delegate { _needStartIdle = true; });
              _shotDelayTimer = PlayerWeaponRoot.CurrentWeaponBehaviour.ShotDelay();
            }
            else
              if (_needStartIdle)
              {
                _needStartIdle = false;
                Beh._theModel.StartIdle();
              }
          }
        }
      }
      else
        if (_singleShotFinished)
        {
          // After a semi-automatic shot, weapons with HasDistort go to State_DISTORT and the
          // others go to idle.
          if (PlayerWeaponRoot.CurrentWeaponBehaviour.HasDistort)
            Beh.ChangeState<State_DISTORT>(Pose);
          else
            Beh.ChangeState<State_IDLE>(Pose);
        }
    }
    public override void Exit()
    {
      GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
    }
    public override bool ReadyToChanngeCover { get { return true; } }
  }
}
