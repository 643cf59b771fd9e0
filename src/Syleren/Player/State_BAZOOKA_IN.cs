/*
 * Raises the bazooka in two animation phases. Enter starts either a throw, when
 * BazookaInParam.drop is set, or a weapon switch; its callback only sets a flag. On the next tick
 * after that, Tick installs the quadzooka when one is owned or on trial and its clip has rounds,
 * and the plain bazooka otherwise. It then sends PlayerStartUseBazooka and plays the closing
 * animation, whose callback leads to State_BAZOOKA_IDLE.
 */
using DifferentMethods;

namespace Syleren.Player
{
	public class BazookaInParam
	{
		public bool drop;

		public BazookaInParam(bool dropParam)
		{
			this.drop = dropParam;
		}
	}

	internal class State_BAZOOKA_IN : PlayerState_ShootingCommon
	{
		private bool _firstSequenceEnded;

		private bool _animFirstSequenceEnded;

		private bool _animSecondSequenceEnded;

		/// <summary>
		/// Chooses the move check in Tick; once set, a move between vantage points keeps the
		/// bazooka through the BAZOOKA_IDLE exit type.
		/// </summary>
		private bool _haveBaszooka;

		private ShooterPlayerWeaponBehaviour weapon;

		public override bool ReadyToChanngeCover
		{
			get
			{
				return false;
			}
		}

		public State_BAZOOKA_IN()
		{
		}

		public override void Enter()
		{
			GameStatistic.AddValue("tut_bazooka_enabled_this_stage", 1);
			// With no BazookaInParam, no first animation starts and the flags stay false.
			BazookaInParam bazookaInParam = base.Param as BazookaInParam;
			if (bazookaInParam != null)
			{
				if (bazookaInParam.drop)
				{
					this._haveBaszooka = true;
					base.Beh._theModel.DoThrowBazooka(delegate
					{
						this._animFirstSequenceEnded = true;
						this._firstSequenceEnded = true;
					});
				}
				else
				{
					base.Beh._theModel.DoStartSwitchWeapon(delegate
					{
						this._animFirstSequenceEnded = true;
						this._firstSequenceEnded = true;
					}, this.CoverTypeForCurrentPose);
				}
			}
		}

		public override void Tick()
		{
			this.ProcessAimingWithTouch();
			this.UpdateModelLookByAiming();
			if (!this._haveBaszooka)
			{
				if (base.CommonCheck_Move())
				{
					return;
				}
			}
			else
			{
				if (base.CommonCheck_Move(EChangeVPExitType.BAZOOKA_IDLE))
				{
					return;
				}
			}
			if (this._animFirstSequenceEnded)
			{
				// Cleared at once, so the weapon is created and installed a single time.
				this._animFirstSequenceEnded = false;
				// For example, QuadzookasAmount 0 with no trial quadzooka falls back to
				// BazookaWeapon, as does a quadzooka whose clip is empty.
				if ((Singleton.PlayerData.QuadzookasAmount > 0 || PlayerWeaponRoot.IsUsingTrialWeaponQuadzooka) && !Singleton.PlayerData.QuadzookaWeapon.WeaponClip.IsClipEmpty)
				{
					this.weapon = (WeaponFactory.Create(Singleton.PlayerData.QuadzookaWeapon) as ShooterPlayerWeaponBehaviour);
				}
				else
				{
					this.weapon = (WeaponFactory.Create(Singleton.PlayerData.BazookaWeapon) as ShooterPlayerWeaponBehaviour);
				}
				// Uses Unity's object-to-bool test, so a failed cast skips the install and leaves
				// _haveBaszooka unchanged.
				if (this.weapon)
				{
					PlayerWeaponRoot.InstallAdditionalWeapon(this.weapon, true);
					this._haveBaszooka = true;
				}
				GameMessenger.Send(GameMessenger.Messages.PlayerStartUseBazooka);
				base.Beh._theModel.DoEndSwitchBazooka(delegate
				{
					this._animSecondSequenceEnded = true;
				});
			}
			if (this._animSecondSequenceEnded)
			{
				// Switches to State_BAZOOKA_IDLE once the closing animation has ended.
				base.Beh.ChangeState<State_BAZOOKA_IDLE>(EPose.NORMAL);
			}
		}

		public override void Exit()
		{
		}
	}
}
