/*
 * Switches to the next backpack weapon in two animation halves. Enter starts the put-away
 * animation. The tick after its callback installs the next weapon and starts the draw animation,
 * and the tick after that callback returns to State_IDLE in the same pose. Scope is pushed on
 * Enter and popped on Exit, and friendly fire is cleared on entry and not updated while switching.
 */
using gluepkg;
using Syleren.Configuration;
using UnityEngine;
using eTween;
namespace Syleren.Player
{
  class State_WEAPON_SWITCH : PlayerState_ShootingCommon
  {
    private bool _animFirstSequenceEnded;
    private bool _animSecondSequenceEnded;

    public override void Enter()
    {
      GameStatistic.AddValue("tut_weapon_switch_count", 1);
      _animFirstSequenceEnded  = false;
      _animSecondSequenceEnded = false;
      PushScope();
      Beh.FriendlyFire = false;
      Beh._theModel.DoStartSwitchWeapon(delegate { _animFirstSequenceEnded = true; }, CoverTypeForCurrentPose);
      Singleton.SoundManager.PlaySound(SoundManager.SOUND_PLAYER_SWITCH_WEAPON, Beh.transform.position);
    }
    public override void Tick()
    {
      ProcessAimingWithTouch();
      if (CommonCheck_Death()) return;
      if (Pose != EPose.COVER)
        UpdateModelLookByAiming();
      if (_animFirstSequenceEnded)
      {
        // The flag is cleared first, so the weapon is installed only once per callback.
        _animFirstSequenceEnded = false;
        PlayerWeaponRoot.InstallNextBackpackWeapon();
        Beh._theModel.DoEndSwitchWeapon(delegate { _animSecondSequenceEnded = true; }, CoverTypeForCurrentPose, false);
      }
      if (_animSecondSequenceEnded)
        Beh.ChangeState<State_IDLE>(Pose);
    }
    public override void Exit()
    {
      PopScope();
    }
    /// Forbid to transition into any other state, because we have to go to the State_IDLE when weapon switching finished.
    public override bool ReadyToChanngeCover { get { return false; } }
  }
}
