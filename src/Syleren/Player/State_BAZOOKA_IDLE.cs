/*
 * Runs the player while the rocket weapon is raised and idle. Each tick it updates aiming, then
 * runs a fixed chain of exit checks: death, move, cover, grenade, stationary gun, weapon switch
 * and bazooka button release. The first check that changes state ends the tick. If none does, the
 * tick handles firing, reloading or leaving on an empty clip, and a timed special idle animation.
 * A shot is tracked by _shoot, set on the press, and _singleShotFinished, set by the shot
 * animation's callback, and the next shot is allowed only after a tick sees both set.
 */
using DifferentMethods;
using System;
using UnityEngine;

namespace Syleren.Player
{
	internal class State_BAZOOKA_IDLE : PlayerState_ShootingCommon
	{
		/// <summary>
		/// Set by the DoShotBazooka callback when the shot animation ends, and read together with
		/// _shoot on a later tick.
		/// </summary>
		private bool _singleShotFinished;

		/// <summary>
		/// True from the fire press until the shot is closed out; it blocks a second shot and the
		/// special idle, and makes Exit send PlayerEndShooting.
		/// </summary>
		private bool _shoot;

		/// <summary>
		/// Seconds left before a special idle plays, drawn between the model's SpecialIdleDelayMin
		/// and SpecialIdleDelayMax and counted down only while not scoped and not shooting.
		/// </summary>
		private float _randomIdleTime;

		/// <summary>
		/// Set by the special idle animation's callback, so Tick can restore the plain bazooka
		/// idle.
		/// </summary>
		private bool _idelSpecialStoped;

		/// <summary>
		/// True while a special idle plays, which stops the countdown until it ends.
		/// </summary>
		private bool _idelSpecial;

		/// <summary>
		/// True here, unlike the bazooka enter and exit states, which return false.
		/// </summary>
		public override bool ReadyToChanngeCover
		{
			get
			{
				return true;
			}
		}

		public State_BAZOOKA_IDLE()
		{
		}

		public override void Enter()
		{
			base.Beh._theModel.DoIdleBazooka();
			// Border bounce is asked for only in cover pose and only when the current vantage
			// point enables it.
			CameraBinding binding = base.CameraBindForCurrentPoseAndCoverType(this.Pose, base.Beh.CurrentVP.CoverType);
			base.Beh.BindCamera(binding, base.Beh.CameraBorderBounce(this.Pose == EPose.COVER && base.Beh.CurrentVP.CameraBorderBounce));
			this._randomIdleTime = UnityEngine.Random.Range(base.Beh._theModel.SpecialIdleDelayMin, base.Beh._theModel.SpecialIdleDelayMax);
		}

		public override void Tick()
		{
			// Aiming runs before the checks, so the look direction updates even on a tick that
			// leaves the state.
			this.ProcessAimingWithTouch();
			this.UpdateModelLookByAiming();
			if (this.Check_Death())
			{
				return;
			}
			// BAZOOKA_IDLE is the exit type that, in a ChangeVPParam, makes State_CHANGE_VP return
			// to this state after the move.
			if (base.CommonCheck_Move(EChangeVPExitType.BAZOOKA_IDLE))
			{
				return;
			}
			if (this.Check_Cover())
			{
				return;
			}
			if (this.Check_Grenade())
			{
				return;
			}
			if (this.Check_Stationary())
			{
				return;
			}
			if (this.Check_SwitchWeapon())
			{
				return;
			}
			if (this.Check_Bazooka())
			{
				return;
			}
			if (GameplayRoot.NeedToRun)
			{
				// firstSequenceEnded true makes State_BAZOOKA_OUT play the unequip animation
				// first; drop false keeps the weapon from being thrown.
				base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.RUN, true, false));
			}
			else
			{
				// Closing a finished shot returns at once, so the clip check waits for the next
				// tick.
				if (this._shoot && this._singleShotFinished)
				{
					GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
					this._shoot = false;
					this._singleShotFinished = false;
					base.Beh._theModel.DoIdleBazooka();
					this._randomIdleTime = UnityEngine.Random.Range(base.Beh._theModel.SpecialIdleDelayMin, base.Beh._theModel.SpecialIdleDelayMax);
					return;
				}
				// On an empty clip a reload is done only if CanReload allows it. Otherwise, with
				// no bazookas left, the weapon is thrown on the way out, and with stock left
				// State_BAZOOKA_IN runs again with drop set.
				if (PlayerWeaponRoot.GetBulletsInClipCurWeapon() <= 0f)
				{
					if (this.CanReload())
					{
						// Start and completion are sent back to back, so the reload takes no time
						// in this state.
						GameMessenger.Send(GameMessenger.Messages.PlayerStartReloadWeapon);
						GameMessenger.Send(GameMessenger.Messages.PlayerCompleteReloadWeapon, true);
					}
					else
					{
						if (Singleton.PlayerData.BazookasAmount <= 0)
						{
							base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.IDLE, true, true));
						}
						else
						{
							base.Beh.ChangeState<State_BAZOOKA_IN>(EPose.NORMAL, new BazookaInParam(true));
						}
						return;
					}
				}
				if (!this.CommonCheck_Scope<State_BAZOOKA_IDLE>(this.Pose))
				{
					base.Beh.FriendlyFire = base.Beh.IsAimingFriend();
					// Fire is ignored while aiming at a friendly, and the FriendlyFire flag is
					// kept on Beh for other code.
					if (!base.Beh.FriendlyFire && GameInput.GetButtonPressed(GameInput.Buttons.Fire) && !this._shoot)
					{
						this._shoot = true;
						bool usedQuadzooka = this.IsUsedQuadzooka();
						// A bazooka shot always uses up one bazooka. A quadzooka shot uses one
						// only when IsClipEmptyCurWeapon reports empty at the time of the press.
						if (!usedQuadzooka || PlayerWeaponRoot.IsClipEmptyCurWeapon())
						{
							PlayerData playerData = Singleton.PlayerData;
							playerData.BazookasAmount--;
							// In the first mission, stock below one is topped up by 3, e.g. 1
							// becomes 0 and then 3, so the tutorial never runs dry; only the first
							// counted shot reports the tutorial step.
							if (TutorialHelper.IsFirstMission)
							{
								GameStatistic.AddValue("tut_bazooka_shots", 1);
								if (Singleton.PlayerData.BazookasAmount <= 0)
								{
									Singleton.PlayerData.BazookasAmount += 3;
								}
								if (GameStatistic.GetValueInt("tut_bazooka_shots") == 1)
								{
									GameAnalytics.TutorialStepT("Fire_the_Bazooka");
									GameAnalyticsKontagent.ToutorialStepCompleted("Fire_the_Bazooka");
								}
							}
							else
							{
								GameAnalytics.ConsumableUsed("bazooka", "bazooka");
								GameAnalyticsKontagent.ConsumableUsed("bazooka");
							}
						}
						else
						{
							GameAnalytics.ConsumableUsed("quadzooka", "quadzooka");
							GameAnalyticsKontagent.ConsumableUsed("quadzooka");
						}
						// The callback only sets a flag; the shot is closed out by the first check
						// in the else branch on a later tick.
						base.Beh._theModel.DoShotBazooka(delegate
						{
							this._singleShotFinished = true;
						});
						GameMessenger.Send(GameMessenger.Messages.PlayerStartShooting, 0);
					}
					else
					{
						// The countdown runs only outside scope while no special idle plays. In
						// the other case the code waits for the stop callback, then clears both
						// flags, draws a new delay and replays the bazooka idle.
						if (!this._shoot)
						{
							if (this.Pose != EPose.SCOPE && !this._idelSpecial)
							{
								this._randomIdleTime -= UnityEngine.Time.deltaTime;
								if (this._randomIdleTime < 0f)
								{
									PlayerAnimatedModel.ESpecialIdleType specialIdleType = this.GetSpecialIdleType();
									if (specialIdleType != PlayerAnimatedModel.ESpecialIdleType.NONE)
									{
										this._idelSpecial = true;
										base.Beh._theModel.DoSpecialIdle(specialIdleType, delegate
										{
											this._idelSpecialStoped = true;
										});
									}
								}
							}
							else
							{
								if (this._idelSpecialStoped)
								{
									this._idelSpecial = false;
									this._idelSpecialStoped = false;
									this._randomIdleTime = UnityEngine.Random.Range(base.Beh._theModel.SpecialIdleDelayMin, base.Beh._theModel.SpecialIdleDelayMax);
									base.Beh._theModel.DoIdleBazooka();
								}
							}
						}
					}
				}
			}
		}

		public override void Exit()
		{
			// Sends the end message if a state change cuts off a shot before it was closed out.
			if (this._shoot)
			{
				GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
			}
		}

		private bool Check_Death()
		{
			bool result;
			if (!PlayerRoot.IsAlive)
			{
				base.Beh.ChangeState<State_BAZOOKA_DEATH>(this.Pose);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool Check_Bazooka()
		{
			bool result;
			if (GameInput.GetButtonUp(GameInput.Buttons.Bazooka))
			{
				base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.IDLE, true, false));
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool Check_Cover()
		{
			bool result;
			if (GameInput.GetButtonDown(GameInput.Buttons.Cover))
			{
				base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.COVER, true, false));
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Without grenades it opens the in-mission store and returns false, so this tick goes on;
		/// closing the store calls TryUseGrenade, which throws only if the count is above zero by
		/// then.
		/// </summary>
		private bool Check_Grenade()
		{
			bool result;
			if (GameInput.GetButtonUp(GameInput.Buttons.ThrowGrenade))
			{
				if (this.CanPlayerUseGrenade())
				{
					this.UseGrenade();
					result = true;
				}
				else
				{
					InMissionStore inGameStorePopup = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindGrenadeShopItems());
					inGameStorePopup.AddOnCloseDelegate(delegate
					{
						this.TryUseGrenade();
					});
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool Check_Stationary()
		{
			bool result;
			// Also taken when gameplay asks for the stationary gun without any button press.
			if (GameInput.GetButtonDown(GameInput.Buttons.StationaryGun) || GameplayRoot.NeedToStationary)
			{
				base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.STATIONARY, true, false));
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool Check_SwitchWeapon()
		{
			bool result;
			if (GameInput.GetButtonDown(GameInput.Buttons.WeaponSlot))
			{
				base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.IDLE, true, false));
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool CanPlayerUseGrenade()
		{
			return Singleton.PlayerData.GrenadesAmount > 0;
		}

		private void TryUseGrenade()
		{
			if (this.CanPlayerUseGrenade())
			{
				this.UseGrenade();
			}
		}

		private void UseGrenade()
		{
			base.Beh.ChangeState<State_BAZOOKA_OUT>(EPose.NORMAL, new BazookaOutParam(EExitType.THROW_GRENADE, true, false));
		}

		private PlayerAnimatedModel.ESpecialIdleType GetSpecialIdleType()
		{
			// This always returns BAZOOKA_SPECIAL, so the NONE test in Tick never holds here.
			return PlayerAnimatedModel.ESpecialIdleType.BAZOOKA_SPECIAL;
		}

		private bool IsUsedQuadzooka()
		{
			return (PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType != WeaponType.QUADZOOKA) ? false : true;
		}

		private bool IsUsedBazooka()
		{
			return (PlayerWeaponRoot.CurrentWeaponBehaviour.WeaponType != WeaponType.ROCKET_LAUNCHER) ? false : true;
		}

		private bool CanReload()
		{
			// False for the quadzooka; for the rocket launcher true only while bazooka stock is
			// above zero; true for any other weapon type.
			return !this.IsUsedQuadzooka() && (!this.IsUsedBazooka() || Singleton.PlayerData.BazookasAmount > 0);
		}
	}
}
