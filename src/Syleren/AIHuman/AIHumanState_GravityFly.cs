using System.Collections;
using Zenmetor.Localization;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Syleren.AIHuman
{
    /// <summary>
    /// Anti-gravity state: the soldier rises to at most 3 m or the ceiling, hovers while the field
    /// lasts, then falls, takes landing damage and either dies or stands up.
    /// </summary>
    class AIHumanState_GravityFly : AIHumanState_Base
    {
        enum FLY_DIRECTION
        {
            LIFT_DOWN,
            LIFT_UP,
            STAY_ON_TOP,
            STAND_UP,
            DEAD
        }

        // константы для полета вверх
        private const float MAX_HEIGHT = 3;                                             //максимальная высота, на которую могут подняться.
        private const float MAX_FLY_UP_SPEED        = 2.0f;                             // максимальная скорость подъёма
        private const float FLY_UP_ACCELERATION     = 1.0f;                             // ускорение при подъёме вверх

        // константы для полёта вниз
        private const float DOWN_LIFT_SPEED         = 100;                              // скорость движения вниз
        private const float DOWN_LIFT_ACCELERATION  = 55;                               // ускорение при движении вниз
        
        // константы для полёта вверху
        private const float UP_POINT_OSCILLATION_AMPLITUDE  = 1.0f;                     // две величины колебания вверху в конечной точке
        private const float UP_POINT_OSCILLATION_STRENGTH   = 0.25f;

        private HitDescriptor _hitDescriptor;

        /// <summary>
        /// Текущая скорость падения\подъёма
        /// </summary>
        private float _fallVelocity;


        /// <summary>
        /// Текущее направление полёта
        /// </summary>
        private FLY_DIRECTION _flyDir;    

        /// <summary>
        /// Время для осциляции в полёте рядом с точкой подъёма
        /// </summary>
        private float _idleFlyTime;


        /// <summary>
        /// Точка, над которой мы подвисли
        /// </summary>
        private Vector3 _upPointPos;

        /// <summary>
        /// Признак того, что процедура вставания закончнена
        /// </summary>
        private bool _complete;

        /// <summary>
        /// Высота, на которую можем подняться - 3 метра или до потолка.
        /// </summary>
        private float _maxHeight;

        private float _initialHeight;

        /// <summary>
        /// Причина смерти- эта переменная заполняется в том случае, если смерть наступает по время полета.
        /// </summary>
        private HitDescriptor _deathReason;
        private float _gravityFieldLifetime = 4;
        private AIHumanState_Base.StateTypeAfterEffect _stateTypeAfterEffect;
        private Coroutine _waitWhileFreezeCoroutine;


        public AIHumanState_GravityFly(HitDescriptor hitDescriptor, StateTypeAfterEffect stateTypeAfterEffect)
        {
            _hitDescriptor      = hitDescriptor;
            // The field's duration comes from the hit, replacing the default of 4 seconds.
            _gravityFieldLifetime = hitDescriptor.lifetime;

            _stateTypeAfterEffect = stateTypeAfterEffect;
        }

        /// <summary>
        /// Запуск анимаций и звуков. Поднимаем врага вверх.
        /// </summary>
        public override void Enter()
        {
            // Если в замороженном состоянии происходит вход в антигравитационное поле ото активируем корутину ожидания
            // во время заморозки.
            _waitWhileFreezeCoroutine = Beh.StateMachine.StartCoroutine(WaitWhileFreeze());

            // если заморожены - то размораживаем аниматор, но не запускаем аниацию полёта - потому что он сам запустится
            if (Beh.Freezed)
                Beh.Model.FreezeAnimations(false);

            _flyDir = FLY_DIRECTION.LIFT_UP;
            _complete = false;
            // Rising starts at full speed and decelerates, so the climb ends either at the height
            // cap or when speed reaches zero. At 2 m/s minus 1 m/s² the climb stops after 2 s at
            // about 2 m.
            _fallVelocity = MAX_FLY_UP_SPEED; // с подъёма мы начинаем с макс скоростью


            // вычисляем максимальную высоту, на которую мы будем подниматься
            _initialHeight = Beh.transform.position.y;
            _maxHeight = MAX_HEIGHT + _initialHeight;

            // пускаем луч - смотрим, нету ли препятствий
            RaycastHit hit;

            // The ray starts 1 m above the feet and reaches 3 m, so a ceiling up to 4 m above the
            // feet lowers the cap to the hit point.
            if (Physics.Raycast(new Ray(Beh.transform.position + Vector3.up, Vector3.up), out hit, 3 /* препятствия зависящие от слоёв не используем*/))
            {
                _maxHeight = hit.point.y;
            }

            
            Beh.DamageBuff = _hitDescriptor.damageBuff;
            Beh.Flying = true;
            // The state machine is force-enabled, since a frozen soldier may have had it switched
            // off and this state still has to tick.
            Beh.StateMachine.enabled = true;

        }

        /// <summary>
        /// Корутиной ожидаем пока враг не разморозится. 
        /// </summary>
        /// <returns></returns>
        IEnumerator WaitWhileFreeze()
        {
            // Flight animation starts only once the freeze ends; until then the body moves but the
            // pose stays frozen.
            while (Beh.Freezed)
                yield return new WaitForFixedUpdate();

            Beh.Model.StartFly();
        }

        public override void Tick()
        {
            Beh.UpdateSpeechTiming();

            _gravityFieldLifetime -= Time.deltaTime;

            switch (_flyDir)
            {
                case FLY_DIRECTION.LIFT_DOWN:
                    moveDown();
                    break;
                case FLY_DIRECTION.LIFT_UP:
                    moveUp();
                    break;
                case FLY_DIRECTION.STAY_ON_TOP:
                    fly();
                    break;
                case FLY_DIRECTION.STAND_UP:
                    standUp();
                    break;
            }
        }

        private void fly()
        {
            // осциляция только у тех, кто залетел вверх, у у тех, кто уперся в потолок - нету осциляции, они просто стоят в воздухе

            if (_maxHeight == MAX_HEIGHT + _initialHeight)
            {
                _idleFlyTime += Time.deltaTime * 4.0f;
                // Bobs ±0.25 m around the hover point; time runs 4× faster, so one bob lasts about
                // 1.57 s.
                Beh.transform.position = _upPointPos + new Vector3(0, Mathf.Sin(_idleFlyTime * UP_POINT_OSCILLATION_AMPLITUDE)*UP_POINT_OSCILLATION_STRENGTH, 0);
            }

            if (_gravityFieldLifetime < 0 )
            {
                _flyDir = FLY_DIRECTION.LIFT_DOWN;
                // Falling starts from zero speed and accelerates at 55 m/s² up to a cap of 100
                // m/s.
                _fallVelocity = 0;
            }
        }


        private void Death(HitDescriptor hitDescr)
        {
            Die(hitDescr, false, AIHuman_DeathPoseType.PoseFly);
        }

        private void standUp()
        {
            if (_complete)
                FinishedEffect(_stateTypeAfterEffect);
        }

        private void moveUp()
        {
            _fallVelocity -= FLY_UP_ACCELERATION * Time.deltaTime;
            _fallVelocity = Mathf.Clamp(_fallVelocity, 0, MAX_FLY_UP_SPEED);
            
            Beh.transform.position += Vector3.up * _fallVelocity * Time.deltaTime;

            // The hover point is captured where the climb actually stopped, which may be slightly
            // above _maxHeight after the last step.
            if (_fallVelocity <= 0 || Beh.transform.position.y > _maxHeight)
            {
                _flyDir = FLY_DIRECTION.STAY_ON_TOP;
                _upPointPos = Beh.transform.position;
                _idleFlyTime = 0;
            }
        }

        private void moveDown()
        {
            _fallVelocity   += DOWN_LIFT_ACCELERATION * Time.deltaTime;
            _fallVelocity   = Mathf.Clamp(_fallVelocity, 0, DOWN_LIFT_SPEED);


            // update my position

            var pos = Beh.transform.position - Vector3.up * _fallVelocity * Time.deltaTime;

            // если опустились ниже начальной высоты, то мы - приземляемся
            if (pos.y < _initialHeight)
            {
                // Landing clamps to the starting height, so the soldier never ends up below where
                // it was lifted.
                pos = new Vector3(pos.x, _initialHeight, pos.z);

                // если приземлились, то запускаем эффект
                HitDescriptor landingDamageHitDescriptor = new HitDescriptor();
                landingDamageHitDescriptor.normal           = Vector3.up;
                landingDamageHitDescriptor.position         = new Vector3(Beh.transform.position.x,0, Beh.transform.position.z);
                landingDamageHitDescriptor.projectileOwner  = _hitDescriptor.projectileOwner;
                landingDamageHitDescriptor.weaponType       = WeaponType.ANTI_GRAVITY;
                
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_FALL_DOWN, Beh.transform.position);

                // смертельной "шкодой" от попадания мы считаем лишь тот урон, который считается урпоном при нормальном попадании, но это не попадание в замороженного

                if (!Beh.Freezed)
                {
                    // An unfrozen soldier takes the field's stored damage on landing; a frozen one
                    // takes MaxHealth × HealthMultiply, enough to shatter it.
                    Beh.Harm(_hitDescriptor.damage);

                    EffectsRoot.SpawnHitEffect("HumanRailGunHit", landingDamageHitDescriptor);
                }
                else
                {
                    Beh.Harm(Beh.MaxHealth*Beh.HealthMultiply);
                }

                // если мы померли
                if (!Beh.IsAlive)
                {
                    _flyDir = FLY_DIRECTION.DEAD;
                    // для нескованных - бахаемся с анимацой
                    if (!Beh.Freezed)
                    {
                        Beh.Model.DoFlyFall(() =>
                            {
                                // если мы помирали вовремя полёта, то причину смерти принудительно заменяем на причину, из-за которой мы запустились на орбиту 
                                if (_deathReason != null)
                                {
                                    Death(_deathReason);
                                }
                                else
                                {
                                    Death(landingDamageHitDescriptor);
                                }

                            });
                    }
                    // для замороженных - просто помираем и рассыпаемся
                    else
                    {
                        DeadInIce(_hitDescriptor);
                    }

                }
                else
                {
                    // если нам повезло не погибнуть, то плавно встаём
                    _flyDir = FLY_DIRECTION.STAND_UP;
                    // Stand-up marks _complete only after both the fall and the stand-up
                    // animations finish; standUp() then hands over to the after-effect state.
                    Beh.Model.DoFlyFall(() => Beh.Model.DoFlyFallStandup(() => _complete = true));
                }
            }

            Beh.transform.position = pos;
        }

        public override void Exit()
        {
            
            Beh.DamageBuff = 0;
            Beh.Flying = false;
            Beh.StunFlying = false;
            // Stopped through the handle returned when it was started.
            if (_waitWhileFreezeCoroutine != null)
                Beh.StateMachine.StopCoroutine(_waitWhileFreezeCoroutine);
        }

        public override string DebugString()
        {
            return "\nGravityFlyState";
        }

        private void FreezeHit(HitDescriptor hitDescr)
        {
            if (!Beh.Freezed && Beh.IsAlive && hitDescr.freeze)
                Beh.Freeze(hitDescr.freezeDuration, false, hitDescr.weaponType);
        }

        private void CommonHit(HitDescriptor hitDescr)
        {
            // A frozen soldier already dead shatters at once on any further hit.
            if (Beh.Freezed && !Beh.IsAlive)
            {
                Death(hitDescr);
                return;
            }

            // на случай, если будет пулеметная очередь, не обрабатываем эти типы выстрелов.
            // Мы просто в конструкции Condition проверяем на попадания в голову, там же flameDead
            if (hitDescr.explosion || hitDescr.knockback || hitDescr.teslaExplosion)
            {
                if (!Beh.IsAlive)
                {
                    Death(hitDescr);
                }
            }

            if (hitDescr.explosion == false)
            {
                bool headShot = false;

                // A head shot is detected only when the weapon has a head multiplier other than 1
                // and a hit collider carries the model's head collider name.
                if (hitDescr.headShotKoef != 1 && hitDescr.colliders != null && hitDescr.colliders.Length > 0)
                {
                    foreach (var collider in hitDescr.colliders)
                    {
                        if (collider.name == Beh.Model.ColliderHeadName)
                        {
                            headShot = true;
                            break;
                        }
                    }
                }

                if (headShot && !Beh.IsAlive && hitDescr.projectileOwner == WeaponOwner.Player && Beh.IsSpy == false)
                {
                    HUD_Controller.ShowMessage(HUD_Message.MessagePriority.LOW, Strings.GetString("Headshot"), 1f);
                    Beh.DeathWithHeadShot = true;
                }
            }


            if (!Beh.IsAlive)
            {
                if (hitDescr.weaponType == WeaponType.RAILGUN || hitDescr.weaponType == WeaponType.ANTI_TANK)
                {
                    EffectsRoot.SpawnHitEffect("HumanRailGunHit", hitDescr);
                }
                else
                {
                    EffectsRoot.SpawnHitEffect("Blood", hitDescr);
                }
            }
            else
            {
                EffectsRoot.SpawnHitEffect("Blood", hitDescr);
                Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_PAIN, Beh.transform.position);
            }
        }

        public override void OnHit(HitDescriptor hitDescr)
        {
            // свои игнорируют огонь своих

            if (Beh.Ally && hitDescr.projectileOwner == WeaponOwner.Ally) return;
            // Friendly fire is ignored: allies ignore ally projectiles, enemies ignore enemy human
            // and tank projectiles.
            if (!(Beh.Ally) && (hitDescr.projectileOwner == WeaponOwner.EnemyHuman || hitDescr.projectileOwner == WeaponOwner.EnemyTank)) return;

            // сдача и замешательство от психо-оружия на живого летящего не действуют
            if (Beh.IsAlive && hitDescr.hitType == WeaponHitType.PSYCHO)
            {
                if (hitDescr.confuse || hitDescr.surrender)
                    return;
            }

            // Explosion damage is never scaled; other hits use the "other weapon" multiplier when
            // the soldier lacks the matching vulnerability, and the vulnerability multiplier when
            // it has it.
            if ((hitDescr.hitType == WeaponHitType.FLAMETHROWER && !(Beh.FlameVulnerability))
                || (hitDescr.hitType == WeaponHitType.FREEZE && !(Beh.FreezeVulnerability))
                || (hitDescr.hitType == WeaponHitType.PSYCHO && !(Beh.PsychoVulnerability))
                || (hitDescr.hitType == WeaponHitType.XRAY && !(Beh.PoisonVulnerability))
                || (hitDescr.hitType == WeaponHitType.ANTI_GRAVITY && !(Beh.AntiGravityVulnerability))
                || (hitDescr.hitType == WeaponHitType.TESLA && !(Beh.StunVulnerability))
                || (hitDescr.hitType == WeaponHitType.RAILGUN && !(Beh.RailVulnerability))
                || (hitDescr.hitType == WeaponHitType.ANTI_TANK && !(Beh.AntitankVulnerability))
                || (hitDescr.hitType == WeaponHitType.COMMON && !(Beh.StandardVulnerability))
                    )
            {
                hitDescr.damage = (!hitDescr.explosion ? Beh.OtherWeaponDamageMultiply * hitDescr.damage : hitDescr.damage);
            }
            else
            {
                hitDescr.damage = (!hitDescr.explosion ? Beh.VulnerabilityWeaponDamageMultiply * hitDescr.damage : hitDescr.damage);
            }


            // Fire always drops the flyer, whether or not it died; a soldier already burning skips
            // spawning another burn projectile.
            if (hitDescr.hitType == WeaponHitType.FLAMETHROWER && !Beh.Freezed)
            {
                // гореть лететь не может!
                if (Beh.Firing)
                {
                    FallDownDeadBody(hitDescr);
                    return;
                }

                if (hitDescr.fireImmolate)
                {
                    Beh.SpawnBurnProjectile(hitDescr);                    
                }

                FallDownDeadBody(hitDescr);
                return;
            }
            else if (hitDescr.hitType == WeaponHitType.FREEZE && Beh.IsAlive)
            {
                FreezeHit(hitDescr);
            }
            else
            {
                CommonHit(hitDescr);
            }

            // если после попадания мы погибли - падаем вниз
            FallDownDeadBody(hitDescr);
        }

        private void FallDownDeadBody(HitDescriptor hitDescr)
        {
            if (!Beh.IsAlive)
            {
                // Only a rising or hovering body is sent down, and its fall starts from zero
                // speed; one already falling or standing up keeps its motion.
                if (_flyDir == FLY_DIRECTION.LIFT_UP || _flyDir == FLY_DIRECTION.STAY_ON_TOP)
                {
                    _flyDir = FLY_DIRECTION.LIFT_DOWN;
                    _fallVelocity = 0.0f;
                    _deathReason = hitDescr;
                }
            }
        }
       
		/// <summary>
		/// Left empty, so a new field entered while flying does not restart or stack the effect.
		/// </summary>
		public override void AntigravityFieldEnter(HitDescriptor hitDescriptor)
        {
            

        }
    }
}
