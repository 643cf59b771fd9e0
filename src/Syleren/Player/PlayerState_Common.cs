/*
 * Shared base for player states that saves and restores the scope and camera binding, reports the
 * cover type for the current pose, and filters incoming hits. Hits that pass the filter cause
 * damage, then screen and sound feedback, or a death-cause statistic. Each Push method records
 * state for its matching Pop method to restore later.
 */
using UnityEngine;

namespace Syleren.Player
{
	internal abstract class PlayerState_Common : PlayerState
	{
		/// <summary>
		/// Set by PushScope only when it actually turned the scope off; PopScope turns the scope
		/// back on only when this is set.
		/// </summary>
		bool _pushedScope;
		/// <summary>
		/// Binding read from the static last binding by PushCameraBind and reapplied by
		/// PopCameraBind.
		/// </summary>
		CameraBinding _pushedCameraBind;

		protected void PushScope()
		{
			// A second push returns here, so the first recorded scope state is kept.
			if(_pushedScope)
				return;
			
			if(Pose == EPose.SCOPE)
			{
				_pushedScope = true;
				Beh.EnableScope(false);
			}
		}
		protected void PopScope()
		{
			if(!_pushedScope)
				return;
			
			Beh.EnableScope(true);
		}

		protected void PushCameraBind()
		{
			_pushedCameraBind = PlayerBehaviour_Main._lastCameraBinding;
		}
		protected void PopCameraBind()
		{
			Beh.BindCamera(_pushedCameraBind);
		}

		/// <summary>
		/// Gives the occupied vantage point's cover type only in COVER pose with a vantage point
		/// present, and CoverNone in every other case.
		/// </summary>
		protected VantagePoint.CoverTypeEnum CoverTypeForCurrentPose
		{
			get
			{
				if(Pose == EPose.COVER
				   && Beh.CurrentVP != null)
				{
					return Beh.CurrentVP.CoverType; 
				}
				return VantagePoint.CoverTypeEnum.CoverNone;
			}
		}
		
		/// <summary>
		/// Hits are filtered in order: player and ally projectiles, hits tied to a different
		/// vantage point, then non-explosive, non-obstacle hits while in intact cover. Anything
		/// left deals damage.
		/// </summary>
		public override void OnHit(HitDescriptor hitDescriptor)
		{
			if (hitDescriptor.projectileOwner == WeaponOwner.Player
				|| hitDescriptor.projectileOwner == WeaponOwner.Ally)
				return;

			if (hitDescriptor.PlayerVP != null // projectile fired by enemy being in other level part
				&& PlayerRoot.CurrentVP != hitDescriptor.PlayerVP)
				return;

			//player does not get hurt in cover mode if cover is ok //obstacle
			if (Pose == EPose.COVER && 
				!Beh.CurrentVP.CoverDamaged() 
				&& !hitDescriptor.explosion 
				&& !hitDescriptor.obstacle)
				return;

			PlayerRoot.DoDamage(hitDescriptor);

			// A survivor gets contusion feedback above the damage threshold, with sound and
			// low-pass only for explosions. A weaker plain human-weapon hit gets blur and a hit
			// sound. A fatal hit records its cause.
			if(PlayerRoot.IsAlive)			
			{
				if(hitDescriptor.damage > Singleton.PlayerData.ContusionDamageThreshold)
				{
					CameraRoot.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.Contusion);
					if(hitDescriptor.explosion)
					{
						Singleton.SoundManager.PlaySound(SoundManager.SOUND_PLAYER_CONTUSION);
						Singleton.SoundManager.StartLowPass();
					}
				}
				else
					if(!hitDescriptor.explosion && !hitDescriptor.obstacle && !hitDescriptor.freeze &&
						hitDescriptor.weaponType == WeaponType.AIHUMAN)
				{
					CameraRoot.EnableCustomSpecialEffect(PostProcessProgram.PostEffectEnum.HitBlur);
					Singleton.SoundManager.PlaySound(SoundManager.SOUND_PLAYER_HIT);
				}
			}
			else
			{
				switch (hitDescriptor.projectileOwner)
				{
					case WeaponOwner.EnemyTank:
						GameStatistic.SetValue("dead", "Tank");
					break;
					case WeaponOwner.EnemyAirPlane:
						GameStatistic.SetValue("dead", "Fighter");
					break;
					case WeaponOwner.EnemyHuman:
						if(!hitDescriptor.explosion)
							GameStatistic.SetValue("dead", "Bullet");
						else
							GameStatistic.SetValue("dead", "Grenade");
					break;
					case WeaponOwner.LandMine:
						GameStatistic.SetValue("dead", "Mine");
					break;
				}
			}

			// Shown for any non-explosive hit that passed the filters, whether or not the player
			// survived.
			if(HUD_Common.Exists() && !hitDescriptor.explosion)
			{
				HUD_Common.ShowPainIndicator(hitDescriptor.sourcePosition);
			}

		}
			
		/// <summary>
		/// True exactly while in cover pose.
		/// </summary>
		public override bool IsPlayerAvoidingFight
		{
			get { return Pose == EPose.COVER; }
		}
	}
}
