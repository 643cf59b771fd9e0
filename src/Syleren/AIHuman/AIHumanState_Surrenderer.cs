/*
 * Runs a human enemy's surrender: it drops its weapon, plays a stand-then-lie-down sequence driven
 * by a coroutine on the state machine, reports itself dead and releases its hivemind tickets, then
 * sends itself to the corpse state through an ultra kill. A 10 s timer releases its firepoint and,
 * in endless mode, afterwards slides the body away from the camera until it is cleared. Hits are
 * ignored for most of the sequence.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenmetor.Localization;

namespace Syleren.AIHuman {
	internal class AIHumanState_Surrenderer : AIHumanState_Base
	{
		private bool _animFinished;
		private bool _message;

        private float _hideTime = 0.0f;

        /// <summary>
        /// Counts down from 10 s and also serves as the psycho glow duration.
        /// </summary>
        private float _releaseFirePointTimer = 10.0f;
        private bool _showGlowRed;
        private Coroutine _surrenderRoutine;

		public AIHumanState_Surrenderer(bool showGlowRed)
		{
			_showGlowRed = showGlowRed;
		}

		public override void Enter()
		{
            _hideTime = 0.0f;
            
			_animFinished = false;

            _canDie = true;

            _message = false;

            // The weapon is unparented with physics on so it falls free; physics is turned off
            // again once the lie-down finishes.
            Beh.Weapon.transform.parent = null;
            Beh.Weapon.SwitchPhysics( true );

            Beh.Model.DoSurrenderStand( delegate()
                {
                    // The coroutine handle is kept so Exit can stop it if the state is left early.
                    _surrenderRoutine = Beh.StateMachine.StartCoroutine( this.Surrending() );
                } );

			Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_SURRENDER, Beh.transform.position);

			if (_showGlowRed)
			{
				Beh.StartPsycho(_releaseFirePointTimer);
			}
		}
		
		public override void Tick()
		{
			// Runs once per finished lie-down, since the flag is cleared right after.
			if (_animFinished)
			{
				GameStatistic.AddValue("surrendering_human_enemies", 1);
				
				GameMessenger.Send(GameMessenger.Messages.AIDied, Beh);
				Beh.Hivemind.ReleaseShootingTicket(Beh);
				Beh.Hivemind.ReleaseAdvanceTicket(Beh);
				Beh.Hivemind.ReleaseChargeTicket(Beh);
				Beh.Hivemind.ReleaseGrenadeTicket(Beh);
				Beh.Hivemind.ReleaseStationaryGunTicket(Beh);

				_animFinished = false;

                Beh.Weapon.SwitchPhysics( false );
			}
			else if (!_message)
			{
				// Otherwise the first tick shows the surrender message, once per Enter.
				_message = true;
				HUD_Controller.ShowMessage(
					HUD_Message.MessagePriority.MEDIUM, 
					Strings.GetString("ENEMIES SURRENDER"), 
					2f);
			}

            // release firepoint
            if (_releaseFirePointTimer > 0.0f && _releaseFirePointTimer - Time.deltaTime <= 0.0f)
            {
                Beh.Hivemind.ReleaseFirepoint(Beh.CurrentFP);
            }

            _releaseFirePointTimer -= Time.deltaTime;

            if (_releaseFirePointTimer < 0 && GameplayRoot.GameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
            {
                _hideTime += Time.deltaTime;

                // Speed ramps linearly from 0 to _speedHideCorps over the first second of hiding,
                // then holds; the body moves straight away from the camera ray origin.
                float speed = _speedHideCorps * Mathf.Clamp01( _hideTime );
                Vector3 moveDir = (Beh.transform.position - CameraRoot.ScreenCenterRay.origin).normalized;
                Vector3 delta = moveDir * speed;

                Beh.transform.position += delta;

                if (_hideTime >= _timeHideCorps)
                {
                    Beh.ClearCorpse();
                }
            }
		}

        private IEnumerator Surrending()
        {
            Beh.Model.SurrenderIdle();
            // The idle pose lasts a random 0.5 to 1 s before lying down.
            yield return PauseWrapper(new WaitForSeconds(UnityEngine.Random.Range(0.5f,1f)));
            Beh.Model.DoSurrenderLieDown( delegate()
                { 
                    _animFinished = true;
                } );

            yield return PauseWrapper(new WaitForSeconds(0.2f));

            // Time to destroy
            _canDie = false;

            // Health is read after hits stop counting, so only enemies still alive add to this
            // statistic.
            if (Beh.Health > 0.0f)
            {
                GameStatistic.AddValue("surrendered_human_enemies", 1);
            }

            if (Beh.IsSpy)
            {
                HUD_Controller.SetSpyTransform(null);
            }
            
            if (Beh.IsBoss)
            {
                HUD_Controller.SetBossTransform(Beh);
            }

            GameMessenger.Send(GameMessenger.Messages.AIDied, Beh);

            // Go to corpse state
            HitDescriptor hitDescr = new HitDescriptor();
            // The finishing hit is attributed to the player with weapon type PSYCHO.
            hitDescr.projectileOwner = WeaponOwner.Player;
            hitDescr.weaponType = WeaponType.PSYCHO;
            SendUltraKill(hitDescr);
        }

		/// <summary>
		/// True from Enter until 0.2 s into the lie-down; while false every hit is ignored.
		/// </summary>
		private bool _canDie;
		// override 'die' conditions
		public override void OnHit(HitDescriptor hitDescr)
		{
			// can't die
			if (!_canDie)
				return;
			
			// immune to psycho cannon
			if (hitDescr.weaponType == WeaponType.PSYCHO 
				&& (hitDescr.confuse || hitDescr.surrender))
				return;
			
			base.OnHit(hitDescr);
		}

        public override void Exit()
        {
            if (_surrenderRoutine != null)
            {
                Beh.StateMachine.StopCoroutine( _surrenderRoutine );
                _surrenderRoutine = null;
            }

			// The psycho effect is ended only when Enter started it.
			if (_showGlowRed)
				Beh.EndPsycho();
        }
		
		/// <summary>
		/// Further surrender requests do nothing while already surrendering.
		/// </summary>
		public override void OnSurrenderRequest()
		{
		}
		
		/// <summary>
		/// A surrendering enemy is never offered as an AI target.
		/// </summary>
		public override bool IsValidAITarget { get { return false;} }
	}
}
