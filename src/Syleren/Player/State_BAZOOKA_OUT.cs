/*
 * Puts the bazooka away, restores the default weapon and then moves to the state named in
 * BazookaOutParam.type. Enter picks the first step: a throw when drop is set, the bazooka unequip
 * when firstSequenceEnded is set, or otherwise a fast equip of the default weapon straight away.
 * Each animation callback only sets a flag that Tick acts on. The default weapon is installed on
 * the tick after the unequip ends, and the exit switch runs once the equip animation has ended.
 * Death is checked on every tick first.
 */
using DifferentMethods;

namespace Syleren.Player
{
	public class BazookaOutParam
	{
		/// <summary>
		/// The state to enter once the default weapon is back in hand.
		/// </summary>
		public EExitType type;

		/// <summary>
		/// True to throw the bazooka instead of unequipping it; this takes priority over
		/// firstSequenceEnded.
		/// </summary>
		public bool drop;

		/// <summary>
		/// True to play the unequip animation before equipping; false skips it and equips at once
		/// with the fast flag.
		/// </summary>
		public bool firstSequenceEnded;

		public BazookaOutParam(EExitType typeParam, bool firstSequenceEndedParam, bool dropParam)
		{
			this.drop = dropParam;
			this.type = typeParam;
			this.firstSequenceEnded = firstSequenceEndedParam;
		}
	}

	internal class State_BAZOOKA_OUT : PlayerState_ShootingCommon
	{
		private bool _unequipBazookaAnimationEnded;

		private bool _animSequenceEnded;

		public override bool ReadyToChanngeCover
		{
			get
			{
				return false;
			}
		}

		public State_BAZOOKA_OUT()
		{
		}

		/// <summary>
		/// The default weapon is installed and the end of bazooka use is announced before the equip
		/// animation starts; fast is true only on the direct path from Enter.
		/// </summary>
		private void EquipDefaultWeapon(bool fast)
		{
			PlayerWeaponRoot.InstallDefaultWeapon();
			GameMessenger.Send(GameMessenger.Messages.PlayerEndUseBazooka);
			base.Beh._theModel.DoEndSwitchWeapon(delegate
			{
				this._animSequenceEnded = true;
			}, this.CoverTypeForCurrentPose, fast);
		}

		public override void Enter()
		{
			BazookaOutParam bazookaOutParam = base.Param as BazookaOutParam;
			if (bazookaOutParam != null)
			{
				if (bazookaOutParam.drop)
				{
					this._unequipBazookaAnimationEnded = false;
					base.Beh._theModel.DoThrowBazooka(delegate
					{
						this._unequipBazookaAnimationEnded = true;
					});
				}
				else
				{
					if (bazookaOutParam.firstSequenceEnded)
					{
						this._unequipBazookaAnimationEnded = false;
						base.Beh._theModel.DoStartSwitchBazooka(delegate
						{
							this._unequipBazookaAnimationEnded = true;
						});
					}
					else
					{
						this.EquipDefaultWeapon(true);
					}
				}
			}
		}

		public override void Tick()
		{
			this.ProcessAimingWithTouch();
			this.UpdateModelLookByAiming();
			if (this.Check_Death())
			{
				return;
			}
			// Cleared before equipping, so the default weapon is installed only once.
			if (this._unequipBazookaAnimationEnded)
			{
				this._unequipBazookaAnimationEnded = false;
				this.EquipDefaultWeapon(false);
			}
			if (this._animSequenceEnded)
			{
				// Runs on each tick after the equip ends until ChangeState leaves. MOVE_TO_LEFT
				// passes true and MOVE_TO_RIGHT false to State_CHANGE_VP, and unknown types go to
				// normal idle.
				if (!(base.Param == null || !(base.Param is BazookaOutParam)))
				{
					BazookaOutParam bazookaOutParam = base.Param as BazookaOutParam;
					if (bazookaOutParam != null)
					{
						switch (bazookaOutParam.type)
						{
						case EExitType.COVER:
							base.Beh.ChangeState<State_IDLE>(EPose.COVER);
							break;
						case EExitType.MOVE_TO_LEFT:
							base.Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, true);
							break;
						case EExitType.MOVE_TO_RIGHT:
							base.Beh.ChangeState<State_CHANGE_VP>(EPose.NORMAL, false);
							break;
						case EExitType.STATIONARY:
							base.Beh.ChangeState<State_STATIONARY_IDLE>(EPose.NORMAL);
							break;
						case EExitType.THROW_GRENADE:
							base.Beh.ChangeState<State_GRENADE_THROW>(EPose.NORMAL);
							break;
						case EExitType.RUN:
							base.Beh.ChangeState<State_RUN_START>(EPose.NORMAL);
							break;
						case EExitType.IDLE:
							base.Beh.ChangeState<State_IDLE>(EPose.NORMAL);
							break;
						default:
							base.Beh.ChangeState<State_IDLE>(EPose.NORMAL);
							break;
						}
					}
				}
			}
		}

		public override void Exit()
		{
		}

		private bool Check_Death()
		{
			bool result;
			if (!PlayerRoot.IsAlive)
			{
				// Dying leaves for the bazooka death state in the current pose, even in the middle
				// of a switch animation.
				base.Beh.ChangeState<State_BAZOOKA_DEATH>(this.Pose);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
