using DifferentMethods;

namespace Syleren.Player
{
	/// <summary>
	/// Parameter for State_BAZOOKA_IN; drop selects throwing the held launcher instead of the
	/// normal weapon-switch start.
	/// </summary>
	public class BazookaInParam
	{
		public bool drop;

		public BazookaInParam(bool dropParam)
		{
			this.drop = dropParam;
		}
	}

	/// <summary>
	/// Equip state: plays the first half of the switch (or a throw), installs the launcher weapon,
	/// then plays the second half and moves to State_BAZOOKA_IDLE.
	/// </summary>
	internal class State_BAZOOKA_IN : PlayerState_ShootingCommon
	{
		private bool _firstSequenceEnded;

		private bool _animFirstSequenceEnded;

		private bool _animSecondSequenceEnded;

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
			// Counted on every entry, including re-entries after a drop.
			GameStatistic.AddValue("tut_bazooka_enabled_this_stage", 1);
			BazookaInParam bazookaInParam = base.Param as BazookaInParam;
			bool flag = bazookaInParam == null;
			// With no BazookaInParam no first animation is started, so the callbacks never fire
			// and the state stays until movement or death.
			if (!flag)
			{
				bool drop = bazookaInParam.drop;
				if (drop)
				{
					// _haveBaszooka is set before the throw so that movement during the throw
					// exits through the bazooka-idle move path.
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
				bool flag = base.CommonCheck_Move();
				if (flag)
				{
					return;
				}
			}
			else
			{
				bool flag2 = base.CommonCheck_Move(EChangeVPExitType.BAZOOKA_IDLE);
				if (flag2)
				{
					return;
				}
			}
			bool animFirstSequenceEnded = this._animFirstSequenceEnded;
			if (animFirstSequenceEnded)
			{
				// The flag is cleared at once so the weapon is created and installed only once per
				// first-sequence callback.
				this._animFirstSequenceEnded = false;
				// The quadzooka wins when one is owned or on trial and its clip is not empty;
				// otherwise the plain bazooka weapon is built.
				bool flag3 = (Singleton.PlayerData.QuadzookasAmount > 0 || PlayerWeaponRoot.IsUsingTrialWeaponQuadzooka) && !Singleton.PlayerData.QuadzookaWeapon.WeaponClip.IsClipEmpty;
				if (flag3)
				{
					this.weapon = (WeaponFactory.Create(Singleton.PlayerData.QuadzookaWeapon) as ShooterPlayerWeaponBehaviour);
				}
				else
				{
					this.weapon = (WeaponFactory.Create(Singleton.PlayerData.BazookaWeapon) as ShooterPlayerWeaponBehaviour);
				}
				// Uses Unity's object bool conversion; a null from the factory or cast leaves the
				// current weapon installed.
				bool flag4 = this.weapon;
				if (flag4)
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
			bool animSecondSequenceEnded = this._animSecondSequenceEnded;
			if (animSecondSequenceEnded)
			{
				base.Beh.ChangeState<State_BAZOOKA_IDLE>(EPose.NORMAL);
			}
		}

		public override void Exit()
		{
		}
	}
}
