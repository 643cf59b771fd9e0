/*
 * Plays the death animation, ragdoll when the recorded death reason was an explosion. The
 * animation callback marks the player fallen, kills the current weapon and ends bazooka use. If
 * the player is alive again afterwards, the default weapon is reinstalled and REVIVE is entered
 * with the same death type.
 */
using UnityEngine;
using Syleren.Player;

namespace Syleren.Player
{
	internal class State_BAZOOKA_DEATH : PlayerState_ShootingCommon
	{
		private PlayerAnimatedModel.EDeathType _deathType;

		private bool _deathFinished;

		public override void Enter()
		{
			_deathFinished = false;

			_deathType = PlayerAnimatedModel.EDeathType.SimpleDeath;
			if (PlayerRoot.DeathReason != null &&
				PlayerRoot.DeathReason.explosion)
				_deathType = PlayerAnimatedModel.EDeathType.RagdollDeath;

			Beh._theModel.DoDeath(_deathType, 
			delegate
			{
				_deathFinished = true;

				GameplayRoot.PlayerFallen = true;

				PlayerWeaponBehaviour weapon = PlayerWeaponRoot.CurrentWeaponBehaviour;
				if(weapon != null)
				{
					WeaponFactory.Kill(weapon);
				}

				GameMessenger.Send(GameMessenger.Messages.PlayerEndUseBazooka);
			});
		}

		public override void Tick()
		{
			// Both conditions are required, so a revive during the animation waits until the
			// callback has run.
			if (PlayerRoot.IsAlive && _deathFinished)
			{
				PlayerWeaponRoot.InstallDefaultWeapon();

				Beh.ChangeState<State_REVIVE>(Pose, _deathType);
			}
		}

		public override void Exit()
		{
		}

		public override bool ReadyToChanngeCover
		{
			get { return false; }
		}
	}

}
