/*
 * Human soldier, enemy or ally. Awake builds its weapon, helmet armor, disabled NavMeshAgent and
 * state machine from ids. OnSpawn resets per-life state and subscribes to stage changes. Start
 * binds the weapon and helmet to model dummies and creates the poison, burn, psycho and tesla
 * affectors. Each hit runs through OnHit, which scales damage for vulnerability, player armor,
 * events, headshots and freeze, applies it through Harm, then calls StartAffectors. Update ticks
 * the freeze shrink and each affector, copying burn, poison and psycho state into the Firing,
 * Poisoned and Psychosis flags. ClearCorpse removes humans left on earlier stages.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syleren.AIHuman
{
    public class AIHumanBehaviour : AIBehaviour
    {
        [HideInInspector]
        public StageRoot ParentStage;
        [HideInInspector]
        public AIHumanSpawner ParentSpawner;
        private AIAnimatedModel_Human _model;
        public GameObject PreShootHalo;
        public string DeathSound;
        /// <summary>
        /// Seconds left until the next random speech line. UpdateSpeechTiming counts it down, and
        /// ResetSpeechTiming refills it from the hivemind.
        /// </summary>
        internal float _nextSpeechDelay;
        private bool _isSpy;
        private bool _isBoss;
        private ArmorBehaviour _armor;
        private AIWeaponBehaviour _weapon;
        private AIHumanStateMachine _stateMachine;
        private NavMeshAgent _navAgent;
        private AIHumanParameters _params;
        internal AIHumanFirePoint_Base CurrentFP;
        internal int ShootingSequencesCounter;
        public bool Freezed;
        public bool Psychosis;
        public bool Flying;
        public bool Shocking;
        public bool Firing;
        public bool FireConfusing;
        public bool Poisoned;
        public bool Stun;
        public bool Surrendering;
        public bool StunFlying;
        /// <summary>
        /// Weapon type that caused the current freeze. OnHit compares it against the hitting weapon
        /// to decide whether a hit shatters the frozen human.
        /// </summary>
        private WeaponType _freezedWeaponType;
        /// <summary>
        /// Countdown copied from PlayerData when a freeze starts. Until it reaches zero, hits from
        /// the freezing weapon type take the normal damage path instead of the shatter path.
        /// </summary>
        private float _freezeTimeoutDestroy;
        /// <summary>
        /// Remaining freeze seconds. Freeze refills it even while already frozen, so repeated
        /// freezes extend the effect.
        /// </summary>
        private float _freezeTime;
        /// <summary>
        /// Current ice scale passed to Model.DoScaleIce, kept within 0..1.
        /// </summary>
        private float _timeScale;
        private float _damageBuff;
        private BurningAffector _burningProjectile;
        private PoisonAffector _poisonProjectile;
        private PsychoAffector _psychoAffector;
        private TeslaAffector _teslaAffector;
        /// <summary>
        /// Stored by Crouching so Freeze can choose crouched or standing frozen animations.
        /// </summary>
        private bool _crouching;
        public int WeaponGroupId = 1;
        public int ArmorId = -1;
        public float FireTimeResistance = 0.5f;
        /// <summary>
        /// Set from the poison hit's debuff when poison starts. Update puts it back to 1 on the
        /// frame poison ends while the human is alive.
        /// </summary>
        public float Debuff = 1f;
        public AIAnimatedModel_Human Model => _model;
        public bool IsSpy
        {
            get => _isSpy;
            set => _isSpy = value;
        }

        public override bool IsBoss
        {
            get => _isBoss;
            set => _isBoss = value;
        }

        public ArmorBehaviour Armor => _armor;
        public AIWeaponBehaviour Weapon => _weapon;
        /// <summary>
        /// Null whenever no parent stage is set, for example before OnSpawn.
        /// </summary>
        internal AIHumanHivemind Hivemind => ParentStage == null ? null : ParentStage.Hivemind;
        internal AIHumanStateMachine StateMachine => _stateMachine;
        internal NavMeshAgent NavAgent => _navAgent;
        public AIHumanParameters Params => _params;
        public float DamageBuff
        {
            get => _damageBuff;
            set => _damageBuff = value;
        }

        /// <summary>
        /// Weapon and Params are assigned only when the weapon group id resolves to shooting info;
        /// otherwise both stay unset. Armor is installed from a clone of the data, so the shared
        /// armor entry is not modified. The NavMeshAgent is added disabled, leaving its activation
        /// to other code.
        /// </summary>
        private void Awake()
        {
            _model = GetComponentInChildren<AIAnimatedModel_Human>();
            WeaponManager.ShootingInfo shootingInfoByWeaponGroupId = Singleton.WeaponManager.GetShootingInfoByWeaponGroupId(this.WeaponGroupId);
            if (shootingInfoByWeaponGroupId != null)
            {
                this._weapon = (WeaponFactory.Create(Singleton.WeaponManager.GetAIHumanWeaponById(shootingInfoByWeaponGroupId.WeaponID)) as AIWeaponBehaviour);
                this._params = base.GetComponent<AIHumanParameters>();
                this._params.ShootingParameters = Singleton.WeaponManager.GetShootingParamsByID(shootingInfoByWeaponGroupId.ShootingParamsID);
            }
            this.IdsMultiWeaponKills = new List<int>();
            ArmorData enemyArmorById = Singleton.ArmorManager.GetEnemyArmorById(this.ArmorId);
            if (enemyArmorById != null)
            {
                this._armor = EquipmentFactory.InstallArmor(enemyArmorById.Clone() as ArmorData);
            }
            this._navAgent = base.gameObject.AddComponent<NavMeshAgent>();
            this._navAgent.radius = 0.3f;
            this._navAgent.angularSpeed = 0.1f;
            this._navAgent.updateRotation = true;
            this._navAgent.enabled = false;
            this._stateMachine = base.gameObject.AddComponent<AIHumanStateMachine_Wrapper>();
            // Changes the delay only when Hivemind is non-null; otherwise it keeps its current
            // value.
            this.ResetSpeechTiming();
        }

        public void Crouching(bool crouching)
        {
            this._crouching = crouching;
        }

        public void ResetSpeechTiming()
        {
            if (this.Hivemind != null)
            {
                this._nextSpeechDelay = this.Hivemind.SpeechDelay;
            }
        }

        /// <summary>
        /// Allies stay silent. For enemies the delay drops by frame time; once it reaches zero or
        /// below, one speech sound plays at this position and the delay is refilled.
        /// </summary>
        public void UpdateSpeechTiming()
        {
            if (!this.Ally)
            {
                this._nextSpeechDelay -= Time.deltaTime;
                if (this._nextSpeechDelay <= 0f)
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_RANDOM_SPEECH, base.transform.position);
                    this.ResetSpeechTiming();
                }
            }
        }

        /// <summary>
        /// The initializer argument is ignored; the human is simply parked.
        /// </summary>
        public override void Init(object initializer)
        {
            this._stateMachine.ChangeState(new AIHumanState_Park());
        }

        /// <summary>
        /// Clears status flags and ice scaling left from a previous life before OnSpawn reuses the
        /// object. A frozen human is properly unfrozen so its agent, animations and state machine
        /// are restored.
        /// </summary>
        private void Reset()
        {
            if (this.Freezed)
            {
                this.UnFreeze();
            }
            this.Psychosis = false;
            this._freezeTime = 0f;
            this._timeScale = 0f;
            this._crouching = false;
        }

        /// <summary>
        /// Prepares a pooled human for a new life. Health starts at MaxHealth * HealthMultiply; for
        /// example 100 * 1.5 gives 150. The helmet is rebound with physics off, the state machine
        /// enters JustSpawned, and the stage-change subscription is taken here and released in
        /// ClearCorpse.
        /// </summary>
        public void OnSpawn(StageRoot parentStage, AIHumanSpawner parentSpawner)
        {
            this.Reset();
            this.CurrentFP = null;
            this.ParentStage = parentStage;
            this.ParentSpawner = parentSpawner;
            this.ShootingSequencesCounter = 0;
            this._health = this.MaxHealth * this.HealthMultiply;
            if (this.Armor != null)
            {
                this.Armor.Rebind();
                this.Armor.EnablePhysics(false);
            }
            this.Model.HideBurningReaction();
            this.StateMachine.ChangeState(new AIHumanState_JustSpawned());
            GameMessenger.Subscribe(GameMessenger.Messages.CurrentStageChanged, this);
            this.IdsMultiWeaponKills = new List<int>();
            this.DeathWithHeadShot = false;
        }

        public void OnCurrentStageChanged()
        {
            this.ClearCorpse();
        }

        /// <summary>
        /// Decides whether this human belongs to a stage already passed. In normal play it clears
        /// when its parent stage index is lower than the current stage index, for example parent 2
        /// and current 3. Endless mode always clears, and any other gameplay type never does.
        /// </summary>
        public void ClearCorpse()
        {
            bool shouldClear = false;
            EGamePlayType gameplayType = GameplayRoot.GameplayType;
            if (gameplayType != EGamePlayType.GAMEPLAY_NORMAL)
            {
                if (gameplayType == EGamePlayType.GAMEPLAY_ENDLESS)
                {
                    shouldClear = true;
                }
            }
            else
            {
                shouldClear = (LevelRoot.GetStageIndex(this.ParentStage) < LevelRoot.GetStageIndex(LevelRoot.CurrentStage));
            }
            if (shouldClear)
            {
                // A live human still holds a firepoint in the hivemind, so it is released before
                // the object goes away.
                if (this.IsAlive)
                {
                    this.Hivemind.ReleaseFirepoint(this.CurrentFP);
                }
                this._burningProjectile.StopBurning();
                this._poisonProjectile.StopPoisonning();
                // The model is reassembled, the state parked and the subscription dropped before
                // handing the object to AIFactory.Destroy.
                this.Model.Assembly();
                this.StateMachine.ChangeState(new AIHumanState_Park());
                GameMessenger.Unsubscribe(GameMessenger.Messages.CurrentStageChanged, this);
                AIFactory.Destroy(this);
            }
        }

        /// <summary>
        /// Runs after Awake, once the model hierarchy exists. The weapon attaches to "Dummy_weap"
        /// and the helmet to "Dummy_helmet" under the model root. The helmet dummy gets a fixed
        /// local rotation before the armor is bound to it.
        /// </summary>
        private void Start()
        {
            this._weapon.BindTo(Utils.FindTransform(this._model.transform.root, "Dummy_weap"));
            if (this._armor != null)
            {
                Transform helmetDummy = Utils.FindTransform(this._model.transform.root, "Dummy_helmet");
                helmetDummy.localRotation = Quaternion.Euler(8f, -90f, -180f);
                this._armor.BindTo(helmetDummy);
            }
            this.ApplyLayer();
            // The affectors are created here, not in Awake, so Update and EndShock/EndPsycho
            // null-check them for the frames before Start.
            this.InitSelfHitProjectiles();
        }

        private void InitSelfHitProjectiles()
        {
            this._poisonProjectile = new PoisonAffector(this);
            this._burningProjectile = new BurningAffector(this);
            this._psychoAffector = new PsychoAffector(this);
            this._teslaAffector = new TeslaAffector(this);
        }

        /// <summary>
        /// Puts every transform under this object on the ally or enemy layer. Firepoint casts and
        /// other layer masks rely on this to tell sides apart.
        /// </summary>
        private void ApplyLayer()
        {
            Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();
            foreach (Transform transform in componentsInChildren)
            {
                transform.gameObject.layer = ((!this.Ally) ? Const.EnemyLayer : Const.AllyLayer);
            }
        }

        public override Vector3 PointThatEnemyWillAim()
        {
            return this.Model.GetAimingBoneLocation();
        }

        /// <summary>
        /// Allies and enemies without a firepoint always report true. An enemy holding a firepoint
        /// takes the answer from that firepoint.
        /// </summary>
        public bool HasGoodProtection
        {
            get
            {
                if (this.Ally)
                {
                    return true;
                }
                if (this.CurrentFP != null)
                {
                    return this.CurrentFP.HasGoodProtection;
                }
                return true;
            }
        }

        private void Update()
        {
            if (this.Freezed)
            {
                if (this._freezeTimeoutDestroy >= 0f)
                {
                    this._freezeTimeoutDestroy -= Time.deltaTime;
                }
                this._freezeTime -= Time.deltaTime;
                // The ice scale follows the last 2 seconds of the freeze. While more than 2
                // seconds remain, it grows by frame time up to 1. After that it equals remaining
                // time / 2, floored at 0. Example for a 5 s freeze: the scale reaches 1 after
                // about 1 s, and with 1 s left it is 0.5.
                float iceScale = this._freezeTime / 2f;
                if (iceScale > 1f)
                {
                    this._timeScale = ((!(this._timeScale + Time.deltaTime <= 1f)) ? 1f : (this._timeScale + Time.deltaTime));
                }
                else
                {
                    this._timeScale = ((!(0f <= iceScale)) ? 0f : iceScale);
                }
                this._timeScale = ((!(1f <= this._timeScale)) ? this._timeScale : 1f);
                this.Model.DoScaleIce(this._timeScale);
                // The freeze ends the frame its time drops below zero; until then the freeze
                // reaction is shown every frame.
                if (this._freezeTime < 0f)
                {
                    this.UnFreeze();
                }
                else
                {
                    this.Model.ShowFreezeReaction();
                }
            }
            if (this._burningProjectile != null)
            {
                bool wasPlay = this._burningProjectile.IsAffectorPlay();
                this._burningProjectile.Tick();
                this.Firing = this._burningProjectile.IsAffectorPlay();
            }
            if (this._poisonProjectile != null && this.IsAlive)
            {
                bool wasPlay2 = this._poisonProjectile.IsAffectorPlay();
                this._poisonProjectile.Tick();
                // Debuff returns to 1 only on the frame poison switches from playing to stopped.
                if (this.IsAlive && !this._poisonProjectile.IsAffectorPlay() && wasPlay2)
                {
                    this.Debuff = 1f;
                }
                this.Poisoned = this._poisonProjectile.IsAffectorPlay();
            }
            if (this._teslaAffector != null)
            {
                this._teslaAffector.Tick();
            }
            if (this._psychoAffector != null)
            {
                this._psychoAffector.Tick();
                this.Psychosis = this._psychoAffector.IsAffectorPlay();
            }
        }

        public void ActivatePoisonProjectile(HitDescriptor hitDescr)
        {
            Singleton.AchievementsManager.PoisonEnemy();
            this._poisonProjectile.Fire(hitDescr);
        }

        public BurningAffector SpawnBurnProjectile(HitDescriptor flamethrowerHitDescriptor)
        {
            Singleton.AchievementsManager.TorchEnemy();
            BurnProjectileLaunchParameters burnProjectileLaunchParameters = new BurnProjectileLaunchParameters();
            burnProjectileLaunchParameters.selfDamage = flamethrowerHitDescriptor.fireImmolateDamage;
            burnProjectileLaunchParameters.aoe = flamethrowerHitDescriptor.firePlagueAOE;
            burnProjectileLaunchParameters.duration = flamethrowerHitDescriptor.fireImmolateDuration;
            burnProjectileLaunchParameters.plagueDamage = flamethrowerHitDescriptor.fireImmolatePlagueDamage;
            burnProjectileLaunchParameters.plagueDuration = flamethrowerHitDescriptor.fireImmolatePlagueDuration;
            burnProjectileLaunchParameters.plagueChance = flamethrowerHitDescriptor.fireImmolatePlagueChance;
            burnProjectileLaunchParameters.WeaponType = WeaponType.FLAMETHROWER;
            burnProjectileLaunchParameters.WeaponId = flamethrowerHitDescriptor.weaponId;
            this._burningProjectile.Fire(burnProjectileLaunchParameters);
            return this._burningProjectile;
        }

        public void StartShock(float time, float damagePerSecond, bool stuned)
        {
            if (this.StunVulnerability)
            {
                this._teslaAffector.Fire(time, damagePerSecond);
                Singleton.AchievementsManager.Electrocute();
            }
        }

        public void EndShock()
        {
            if (this._teslaAffector != null)
            {
                this._teslaAffector.Stop();
            }
        }

        public void StartPsycho(float confuseDuration)
        {
            this.Psychosis = true;
            this._psychoAffector.Fire(confuseDuration);
        }

        public void EndPsycho()
        {
            if (this._psychoAffector != null)
            {
                this.Psychosis = false;
                this._psychoAffector.Stop();
            }
        }

        public void MessageAffectorStarted(int messageId)
        {
            if (messageId < 0)
            {
                return;
            }
            HUD_Controller.ShowMessage(HUD_Message.MessagePriority.LOW, Zenmetor.Localization.Strings.GetString(Singleton.KilledMessagesManager.GetKilledMessageById(messageId)), 1f, Singleton.KilledMessagesManager.GetKilledMessageColorById(messageId));
        }

        /// <summary>
        /// Health is clamped to 0..MaxHealth*HealthMultiply. For example, with max 150 and health
        /// 20, Harm(30) gives 0, and a negative damage heals but never above 150.
        /// </summary>
        public void Harm(float damage)
        {
            float maxHealth = this.MaxHealth * this.HealthMultiply;
            this._health = Mathf.Clamp(this._health - damage, 0f, maxHealth);
        }

        /// <summary>
        /// Stops each affector that exists; affectors not yet created by Start are skipped.
        /// </summary>
        public void StopAffectors()
        {
            if (this._teslaAffector != null)
            {
                this._teslaAffector.Stop();
            }
            if (this._poisonProjectile != null)
            {
                this._poisonProjectile.StopPoisonning();
            }
            if (this._burningProjectile != null)
            {
                this._burningProjectile.StopBurning();
            }
            if (this._psychoAffector != null)
            {
                this._psychoAffector.Stop();
            }
        }

        /// <summary>
        /// Reports whether the hit's effect is already active on this human, so StartAffectors can
        /// hide a repeat proc message. A null descriptor yields false. A stun hit on a flying human
        /// also sets StunFlying before returning false.
        /// </summary>
        private bool AffectorHasApplied(HitDescriptor hitDescr)
        {
            if (hitDescr == null)
            {
                return false;
            }
            if (hitDescr.fireImmolate && this._burningProjectile.IsAffectorPlay())
            {
                return true;
            }
            if (hitDescr.fireConfuse && this.FireConfusing)
            {
                return true;
            }
            if (hitDescr.stun && (this.Stun || this.StunFlying))
            {
                return true;
            }
            if (hitDescr.xray && this._poisonProjectile.IsAffectorPlay())
            {
                return true;
            }
            if (hitDescr.freeze && this.Freezed)
            {
                return true;
            }
            if (hitDescr.confuse && this._psychoAffector.IsAffectorPlay())
            {
                return true;
            }
            if (hitDescr.stun && this.Flying)
            {
                this.StunFlying = this.Flying;
            }
            return false;
        }

        /// <summary>
        /// The order of the blocks is fixed: poison, psycho, burn, freeze, then the message. The
        /// 1E-45f checks mean the duration must be positive. needShowProcMessage is cleared
        /// whenever the effect is already active, so refreshing an effect shows no second message.
        /// </summary>
        public void StartAffectors(HitDescriptor hitDescr)
        {
            if (this.AffectorHasApplied(hitDescr))
            {
                hitDescr.needShowProcMessage = false;
            }
            if (hitDescr.xray && hitDescr.xrayDuration > 1E-45f && this.PoisonVulnerability)
            {
                if (this.Poisoned)
                {
                    hitDescr.needShowProcMessage = false;
                }
                this.Debuff = hitDescr.debuff;
                this.ActivatePoisonProjectile(hitDescr);
            }
            if (this.PsychoVulnerability)
            {
                // Surrender and grenade-drop hits start psychosis for confuseDuration without a
                // duration check; a plain confuse hit needs a positive duration.
                if (hitDescr.surrender || hitDescr.grenadeDrop)
                {
                    if (this.Psychosis)
                    {
                        hitDescr.needShowProcMessage = false;
                    }
                    this.StartPsycho(hitDescr.confuseDuration);
                }
                else if (hitDescr.confuse && hitDescr.confuseDuration > 1E-45f)
                {
                    if (this.Psychosis)
                    {
                        hitDescr.needShowProcMessage = false;
                    }
                    this.StartPsycho(hitDescr.confuseDuration);
                }
            }
            if (hitDescr.fireImmolate && hitDescr.fireImmolateDuration > 1E-45f && this.FlameVulnerability)
            {
                if (this.Firing)
                {
                    hitDescr.needShowProcMessage = false;
                }
                this.SpawnBurnProjectile(hitDescr);
            }
            if (hitDescr.freeze && hitDescr.freezeDuration > 1E-45f && this.FreezeVulnerability)
            {
                if (this.Freezed)
                {
                    hitDescr.needShowProcMessage = false;
                }
                // Flying humans keep their state machine running while frozen; grounded ones have
                // it disabled.
                this.Freeze(hitDescr.freezeDuration, !this.Flying, hitDescr.weaponType);
            }
            if (hitDescr.needShowProcMessage)
            {
                this.MessageAffectorStarted(hitDescr.procMessageId);
            }
        }

        /// <summary>
        /// Null hits, hits on the dead and friendly fire return early. Hits from ally or player
        /// weapons never hurt allies, and enemy-owned weapons never hurt enemies.
        /// </summary>
        public void OnHit(HitDescriptor hitDescr)
        {
            if (hitDescr == null)
            {
                return;
            }
            if (!this.IsAlive)
            {
                return;
            }
            if (this.Ally && (hitDescr.projectileOwner == WeaponOwner.Ally || hitDescr.projectileOwner == WeaponOwner.Player))
            {
                return;
            }
            if (!this.Ally && (hitDescr.projectileOwner == WeaponOwner.EnemyHuman || hitDescr.projectileOwner == WeaponOwner.EnemyTank || hitDescr.projectileOwner == WeaponOwner.EnemyAirPlane))
            {
                return;
            }
            // When a hit type meets the matching vulnerability flag set to false,
            // OtherWeaponDamageMultiply scales the damage. Every other case, including types not
            // listed, uses VulnerabilityWeaponDamageMultiply. Explosion damage is left unscaled
            // here and gets ExplosionDamageMultiply later.
            if ((hitDescr.hitType == WeaponHitType.FLAMETHROWER && !this.FlameVulnerability) || (hitDescr.hitType == WeaponHitType.FREEZE && !this.FreezeVulnerability) || (hitDescr.hitType == WeaponHitType.PSYCHO && !this.PsychoVulnerability) || (hitDescr.hitType == WeaponHitType.XRAY && !this.PoisonVulnerability) || (hitDescr.hitType == WeaponHitType.ANTI_GRAVITY && !this.AntiGravityVulnerability) || (hitDescr.hitType == WeaponHitType.TESLA && !this.StunVulnerability) || (hitDescr.hitType == WeaponHitType.RAILGUN && !this.RailVulnerability) || (hitDescr.hitType == WeaponHitType.ANTI_TANK && !this.AntitankVulnerability) || (hitDescr.hitType == WeaponHitType.COMMON && !this.StandardVulnerability))
            {
                hitDescr.damage = ((!hitDescr.explosion) ? (this.OtherWeaponDamageMultiply * hitDescr.damage) : hitDescr.damage);
            }
            else
            {
                hitDescr.damage = ((!hitDescr.explosion) ? (this.VulnerabilityWeaponDamageMultiply * hitDescr.damage) : hitDescr.damage);
            }
            if (Singleton.PlayerData.CurrentArmor != null)
            {
                hitDescr.damage *= Singleton.PlayerData.CurrentArmor.DamageBonus;
            }
            hitDescr.damage *= Singleton.GameEventsManager.GetDamageIncrease(hitDescr);
            // Health before this hit, kept so the hit sound plays only if health actually changed.
            float health = this._health;
            // Shatter path: a frozen human hit by a different weapon type, or after the destroy
            // timeout has run out. Freeze, psycho, xray, poison cloud and tesla stun hits do
            // reduced damage; any other hit sets health to zero.
            if (this.Freezed && (this._freezedWeaponType != hitDescr.weaponType || this._freezeTimeoutDestroy <= 0f))
            {
                if (hitDescr.hitType == WeaponHitType.FREEZE || hitDescr.hitType == WeaponHitType.PSYCHO || hitDescr.hitType == WeaponHitType.XRAY || hitDescr.hitType == WeaponHitType.POISON_CLOUD || hitDescr.hitType == WeaponHitType.TESLA_STUN)
                {
                    float frozenDamage = (hitDescr.damage + this.DamageBuff) * hitDescr.decreaseDamageWhileUnderEffect;
                    this.Harm(frozenDamage);
                }
                else
                {
                    this.Harm(this._health);
                }
            }
            else
            {
                if (hitDescr.freeze)
                {
                    this._model.ShowFreezeReaction();
                }
                float damage = (!hitDescr.explosion) ? hitDescr.damage : (this.ExplosionDamageMultiply * hitDescr.damage);
                bool isHeadShot = false;
                // Headshot detection runs only when the coefficient differs from 1 and collider
                // names are supplied. A match against the model's head collider name multiplies
                // the damage, for example 40 * 2 = 80.
                if (hitDescr.headShotKoef != 1f && hitDescr.colliders != null && hitDescr.colliders.Length > 0)
                {
                    Collider[] colliders = hitDescr.colliders;
                    for (int i = 0; i < colliders.Length; i++)
                    {
                        Collider collider = colliders[i];
                        if (this.Model.ColliderHeadName == collider.name)
                        {
                            isHeadShot = true;
                            break;
                        }
                    }
                    if (isHeadShot)
                    {
                        damage *= hitDescr.headShotKoef;
                    }
                }
                // Only a headshot with a coefficient above 1 chips an intact helmet. The damage
                // multiplier has already been applied and is not reduced by the helmet.
                if (this._armor != null && !this._armor.IsBroken && isHeadShot)
                {
                    if (hitDescr.headShotKoef > 1f)
                    {
                        EffectsRoot.SpawnHitEffect("Metal", hitDescr);
                        this._armor.DoDamage(hitDescr);
                    }
                }
                if (this.Psychosis && (hitDescr.surrender || hitDescr.confuse))
                {
                    damage *= hitDescr.decreaseDamageWhileUnderEffect;
                }
                if (hitDescr.teslaExplosion)
                {
                    this.Harm(this._health);
                }
                else
                {
                    this.Harm(damage + this.DamageBuff);
                }
                // A human killed with its helmet intact gets helmet physics switched off.
                if (!this.IsAlive && this._armor != null && !this._armor.IsBroken)
                {
                    this._armor.EnablePhysics(false);
                }
                // A broken helmet flies off once the living human drops below half of max health,
                // for example below 75 of 150.
                if (this.IsAlive && this._armor != null && this._armor.IsBroken)
                {
                    float maxHealth = this.MaxHealth * this.HealthMultiply;
                    if (this._health < maxHealth / 2f)
                    {
                        this.LosingArmor(hitDescr);
                    }
                }
                if (health != this._health && !hitDescr.freeze && !hitDescr.confuse && !hitDescr.surrender && (hitDescr.hitType == WeaponHitType.COMMON || hitDescr.hitType == WeaponHitType.ANTI_TANK || hitDescr.hitType == WeaponHitType.RAILGUN))
                {
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_ENEMY_HIT, hitDescr.position);
                }
            }
            if (this.CanApplyAffector(hitDescr.hitType))
            {
                this.StartAffectors(hitDescr);
            }
            if (!this.IsAlive && hitDescr.needShowKilledMessage)
            {
                this.MessageAffectorStarted(hitDescr.killedMessageId);
            }
            // List.Find returns 0 when nothing matches. Since weaponId is positive, a result of 0
            // or less means the id is not yet recorded. Example: the first hit with weapon 7 adds
            // 7, and a second hit finds 7 and skips.
            if (hitDescr.weaponId > 0 && this.IdsMultiWeaponKills.Find((int id) => id == hitDescr.weaponId) <= 0)
            {
                this.IdsMultiWeaponKills.Add(hitDescr.weaponId);
            }
        }

        /// <summary>
        /// Same vulnerability mapping as OnHit. Hit types outside these nine never start affectors.
        /// </summary>
        public bool CanApplyAffector(WeaponHitType hitType)
        {
            switch (hitType)
            {
                case WeaponHitType.FLAMETHROWER:
                    return this.FlameVulnerability;
                case WeaponHitType.FREEZE:
                    return this.FreezeVulnerability;
                case WeaponHitType.PSYCHO:
                    return this.PsychoVulnerability;
                case WeaponHitType.XRAY:
                    return this.PoisonVulnerability;
                case WeaponHitType.ANTI_GRAVITY:
                    return this.AntiGravityVulnerability;
                case WeaponHitType.TESLA:
                    return this.StunVulnerability;
                case WeaponHitType.RAILGUN:
                    return this.RailVulnerability;
                case WeaponHitType.ANTI_TANK:
                    return this.AntitankVulnerability;
                case WeaponHitType.COMMON:
                    return this.StandardVulnerability;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Acts only while the helmet is still bound. It flies off along the direction from the
        /// shot source to the hit point, after being unbound from the head.
        /// </summary>
        public void LosingArmor(HitDescriptor hitDescr)
        {
            if (this._armor != null && this._armor.Binded())
            {
                Vector3 direction = (hitDescr.position - hitDescr.sourcePosition).normalized;
                this._armor.BindTo(null);
                this._armor.DoHelmetFlyOff(direction);
            }
        }

        /// <summary>
        /// The time is refreshed before the already-frozen check. A second freeze therefore extends
        /// the duration but keeps the original weapon type, destroy timeout and animations. A first
        /// freeze halts the agent if it is enabled and stops the weapon's shooting effect.
        /// </summary>
        public void Freeze(float freezeTimeMax, bool stopStateMachine, WeaponType freezedWeaponType)
        {
            this._freezeTime = freezeTimeMax;
            if (this.Freezed)
            {
                return;
            }
            this.Freezed = true;
            this._freezedWeaponType = freezedWeaponType;
            this._freezeTimeoutDestroy = Singleton.PlayerData.FreezeTimeoutDestroy;
            if (this._navAgent.enabled)
            {
                this._navAgent.Stop();
            }
            this.Model.FreezeAnimations(this._crouching);
            this.StateMachine.enabled = !stopStateMachine;
            Singleton.SoundManager.PlaySound(SoundManager.SOUND_FREEZE_ENEMY, base.transform.position);
            this._weapon.StopShootingEffect();
            Singleton.AchievementsManager.FreezeEnemy();
        }

        /// <summary>
        /// Reverses Freeze: resumes the agent if it is enabled, restores animations and always
        /// re-enables the state machine.
        /// </summary>
        private void UnFreeze()
        {
            this.Freezed = false;
            if (this._navAgent.enabled)
            {
                this._navAgent.Resume();
            }
            this.Model.UnfreezeAnimations();
            this.StateMachine.enabled = true;
        }

        /// <summary>
        /// Does nothing when the id is unchanged. Otherwise the old weapon is killed first, then
        /// the new group's weapon is created, bound to the same dummy, and its shooting parameters
        /// copied into Params. An id without shooting info stops after the kill.
        /// </summary>
        public void SetWeaponGroup(int weaponGroupID)
        {
            if (weaponGroupID == this.WeaponGroupId)
            {
                return;
            }
            this.WeaponGroupId = weaponGroupID;
            WeaponFactory.Kill(this._weapon);
            WeaponManager.ShootingInfo shootingInfoByWeaponGroupId = Singleton.WeaponManager.GetShootingInfoByWeaponGroupId(this.WeaponGroupId);
            if (shootingInfoByWeaponGroupId == null)
            {
                return;
            }
            this._weapon = (WeaponFactory.Create(Singleton.WeaponManager.GetAIHumanWeaponById(shootingInfoByWeaponGroupId.WeaponID)) as AIWeaponBehaviour);
            this._weapon.BindTo(Utils.FindTransform(this._model.transform.root, "Dummy_weap"));
            this.Params.ShootingParameters = Singleton.WeaponManager.GetShootingParamsByID(shootingInfoByWeaponGroupId.ShootingParamsID);
        }

        /// <summary>
        /// Projects the head bone through the game camera to screen space, maps that point into the
        /// UI camera's world space, then lifts it by healthBarUp.
        /// </summary>
        public override Vector3 GetPositionHealthBar(float healthBarUp)
        {
            Transform head = Utils.FindTransform(base.transform, this.Model.ColliderHeadName);
            Vector3 screenPosition = CameraRoot.UnityCamera.WorldToScreenPoint(head.position);
            Vector3 uiPosition = Singleton.UI.UICamera.ScreenToWorldPoint(screenPosition);
            return uiPosition + Vector3.up * healthBarUp;
        }
    }
}
