/*
 * Drives a human AI through a grenade throw as a chain of phases: stand up, wait, wind up,
 * release, wait, sit down, then retreat to the current firepoint through an advance state.
 * Animation callbacks move StandUp, ThrowStart, ThrowEnd and SitDown on, while Tick advances the
 * two delay phases against configured durations. The grenade is created and bound to the hand at
 * ThrowStart and fired at ThrowEnd. When the human throws at itself, psycho mode runs for the
 * state, the grenade is credited to the player and it is blown up as the throw ends. Exit releases
 * the hivemind grenade ticket.
 */
using Syleren.AI.AIHuman;
using UnityEngine;

namespace Syleren.AIHuman
{
    class AIHumanState_GrenadeThrow : AIHumanState_Base
    {
        /// <summary>
        /// Created for each throw in CreateAndBindGrenade, and null until the ThrowStart phase
        /// runs.
        /// </summary>
        private ControlledGrenade _grenade;

        private AIHumanState_GrenadeThrow.EPhase _phase;
        
        /// <summary>
        /// Seconds spent in the current delay phase; RunPhase resets it to zero when entering
        /// either delay.
        /// </summary>
        private float _delayTimer;

        /// <summary>
        ///     Определяет - человек бросает гранату в себя или в цель.
        /// </summary>
        private bool _forThemself;
        /// <summary>
        /// Kill message attached to a self-thrown grenade; it stays -1 when the two-argument
        /// constructor is used.
        /// </summary>
        private int _killedMessageID = -1;

        public AIHumanState_GrenadeThrow(AIHumanHivemind.GrenadeThrowInfo grenadeInfo, bool forThemself, int killedMessageID)
        {
            _forThemself    = forThemself;
            _killedMessageID = killedMessageID;
        }

		public AIHumanState_GrenadeThrow(AIHumanHivemind.GrenadeThrowInfo grenadeInfo , bool forThemself)
		{
			_forThemself 	= forThemself;			
		}

        private enum EPhase
        {
            StandUp,
            DelayBeforeThrow,
            ThrowStart,
            ThrowEnd,
            DelayAfterThrow,
            SitDown
        }

        public override void Enter()
        {
            RunPhase(EPhase.StandUp);

            if (_forThemself)
            {
                // Psycho mode starts with 20 s here and is ended in Exit, so leaving the state
                // early still ends it.
                Beh.StartPsycho(20f);
            }
        }

        private void CreateAndBindGrenade()
        {
            // The prefab is loaded from this asset path. Its ControlledGrenade component is cloned
            // through the projectile factory, and the clone is attached to the model's grenade
            // dummy so it follows the hand until fired.
            string path = "Assets/Resources/Prefabs/Weapons/EnemyGrenade.prefab";
            
            GameObject grenadePrefab    = Utils.LoadAssetByPath(path) as GameObject;
            ControlledGrenade origGrenade    = grenadePrefab.GetComponent<ControlledGrenade>();
            _grenade                    = ProjectileFactory.InstantiateProjectile(origGrenade) as ControlledGrenade;

            _grenade.BindTo(Beh.Model.GrenadeBindDummy);
        }

        private Vector3 CurrentTargetPosition
        {
            get
            {
                // если это по себе, то в данном случае - цель совпадает с точкой, из которой осуществляется запуск гранат
                if (_forThemself)
                {
                    return Beh.transform.position;
                }

                // если мы бросаем гранату в цель
                // но нету виртуального вертолёта - то бросаем в игрока
                return (PlayerRoot.CurrentVP != null) ? PlayerRoot.CurrentVP.transform.position : PlayerRoot.RotationTransform.position;
            }
        }

        private void LaunchGrenade()
        {
            Vector3 target = CurrentTargetPosition;

            // высчитываем или преувеличиваем для себя дамаг, дальность и пр. - по тому, как именно нужно запустить гранату
            SerializableProjectileLaunchParameters launchParameters = new SerializableProjectileLaunchParameters();

            launchParameters.StartPosition  = _grenade.transform.position;

            // Horizontal direction from the target back toward the grenade, because y is forced to
            // 0.02 before normalising. For a grenade at (10, 2, 0) and a target at the origin,
            // dir1 ≈ (1, 0.002, 0), so the end position below lands about 0.4 units short of the
            // target on the thrower's side.
            Vector3 dir1 = (_grenade.transform.position - target);
            dir1.y = 0.02f;
            dir1.Normalize();

            // Both damage values and both range values are copied from the grenade itself, so each
            // pair is identical.
            launchParameters.Damage1        = _grenade.Damage;
            launchParameters.Damage2        = _grenade.Damage;
            launchParameters.Range1         = _grenade.Range;
            launchParameters.Range2         = _grenade.Range;
            launchParameters.EndPosition    = target + 0.4f * dir1;
            launchParameters.Owner          = Beh.Ally ? WeaponOwner.Ally : WeaponOwner.EnemyHuman;

            if (_forThemself)
            {
                // A self-thrown grenade is credited to the player and carries the kill message id,
                // instead of belonging to the thrower's side.
                launchParameters.Owner       = WeaponOwner.Player;
                launchParameters.KillMessageId = _killedMessageID;
            }

            launchParameters.PowerExplosion = 30000;
            launchParameters.PlayerVP       = PlayerRoot.CurrentVP;

            // вспарывнем гранатой заданную цель
            _grenade.Fire(launchParameters);
            
            if (PlayerRoot.CurrentVP != null && !_forThemself)
            {
                // если граната брошена в игрока на виртуальной точке - союзники паникуют, а гранату помечаем маркером
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_GRENADE_ALLY_PANIC);
                PlayerRoot.CurrentVP.AddGrenadeMarkerTransform(_grenade.transform);
            }
        }
        
        void RunPhase(EPhase phase)
        {
            // Set before the phase starts, so a callback that runs the next phase at once is not
            // overwritten.
            _phase = phase;
            switch (phase)
            {
                case EPhase.StandUp:
                    float secondsForSitDown;

                    // Rises from cover into the standing pose; the completion callback starts the
                    // pre-throw delay.
                    Beh.Model.DoCoverSitToShootingPose(
                        AIHuman_ShootPoseType.PoseStanding, 
                        () =>
                        {
                            RunPhase(EPhase.DelayBeforeThrow);
                        }, out secondsForSitDown);

                    break;

                case EPhase.DelayBeforeThrow:
                    _delayTimer = 0;
                    // Holds a standing idle while Tick counts up to DelayBeforeThrow.
                    Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding, 0f);

                    break;

                case EPhase.ThrowStart:
                    // The grenade must exist before the wind-up, because LaunchGrenade at ThrowEnd
                    // reads its position, damage and range.
                    CreateAndBindGrenade();

                    Beh.Model.DoGrenadeThrowStart(_forThemself, true, 
                    () =>
                    {
                        RunPhase(EPhase.ThrowEnd);
                    });

                    break;


                case EPhase.ThrowEnd:
                    LaunchGrenade();

                    Beh.Model.DoGrenadeThrowEnd(
                        _forThemself, 
                        true, 
                        () =>
                        {
                            // A self-thrown grenade is detonated when the release animation
                            // finishes. If the human is then no longer alive, nothing further
                            // runs: the phase stays ThrowEnd, which Tick does not handle.
                            if (_forThemself && _grenade != null )
                            {
                                _grenade.BlowUp();
                            }

                            if (Beh.IsAlive)
                            {
                                RunPhase(EPhase.DelayAfterThrow);
                            }
                        });

                    break;

                case EPhase.DelayAfterThrow:
                    _delayTimer = 0;
                    Beh.Model.StartIdle(AIHuman_ShootPoseType.PoseStanding, 0f);
                    break;

                case EPhase.SitDown:
                    float secondsForStandUp;

                    Beh.Model.DoShootingPoseToCoverSit(
                        AIHuman_ShootPoseType.PoseStanding, 
                        () =>
                        {
                            // Sitting back down hands control to the advance state, with the
                            // current firepoint as the retreat destination.
                            Beh.StateMachine.ChangeState(new AIHumanState_AdvanceToFP(Beh.CurrentFP, EAdvanceType.AdvanceRetreat));
                        }, out secondsForStandUp);
                        
                    break;
            }
        }

        public override void Tick()
        {
            // глядим на точку, куда должны бросить гранату заранее
            Beh.Model.LookAt(CurrentTargetPosition,1);

            // Only the two delay phases are timed here; every other phase waits for an animation
            // callback.
            switch (_phase)
            {
                case EPhase.DelayBeforeThrow:
                    _delayTimer += Time.deltaTime;

                    // Strict greater-than, so the phase lasts at least the configured delay; a 0.5
                    // s delay at a steady 60 fps ends on about the 31st tick.
                    if (_delayTimer > Beh.Params.GrenadeThrowParameters.DelayBeforeThrow)
                    {
                        RunPhase(EPhase.ThrowStart);
                    }

                    break;

                case EPhase.DelayAfterThrow:
                    _delayTimer += Time.deltaTime;

                    if (_delayTimer > Beh.Params.GrenadeThrowParameters.DelayAfterThrow)
                    {
                        RunPhase(EPhase.SitDown);
                    }

                    break;
            }
        }

        public override void OnHit(HitDescriptor hitDescr)
        {
            if (hitDescr.surrender || hitDescr.confuse)
            {
                /*
                 * не меняем состояние на сдающегося, иначе гранату метает уже сдавшийся враг
                 * к тому же он не запускает анимацию броска. короче, портит игру.
                 */
                return;
            }
            
            base.OnHit(hitDescr);   
        }

        public override void Exit()
        {
            // Returns the grenade ticket to the hivemind on any exit, whether the chain finished
            // or the state was replaced.
            Beh.Hivemind.ReleaseGrenadeTicket(Beh);

            if (_forThemself)
            {
                Beh.EndPsycho();
            }
        }

        public override string DebugString()
        {
            // Shows the current phase name in the debug text.
            return "\n" + _phase.ToString();
        }
    }
}
