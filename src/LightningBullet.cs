/*
 * Runs a continuous lightning beam that follows a fire transform, aims down the camera's
 * screen-centre ray and locks onto enemies, snapping to one within a small angle when the ray
 * misses. Update moves the object onto FireTransform and calls UpdateShooting each frame. That
 * method finds the target through HitPoint, captures it through HitMainBeam and sends per-frame
 * damage for every enemy held in _capturedEnemies. Random per-frame rolls may chain the beam to
 * nearby enemies through FireSecondWave, stun them, or end everything with Explode. Cancel tears
 * down the beam, the effects and the chain and destroys the projectile; it runs when the hold
 * timer expires, after an explosion, or when OnPlayerEndShooting is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightningBullet : Projectile
{
  /// <summary>
  /// Starting snap cone in degrees. HitPoint only locks onto an enemy whose aiming bone lies within
  /// this angle of the screen-centre ray, and it narrows the cone to each angle it accepts.
  /// </summary>
  public float MaxSnapingAngle = 5f;
  public float RadiusExplosion = 3f;
  public LightningEffect WeaponBeam;
  public LightningEffect SecondWaveLightning;
  public GameObject NoHitEffect;
  public GameObject TeslaExplosion;
  /// <summary>
  /// Lets a chain spawn at most once until CleanSecondWave resets it; _secondWaveTime counts down
  /// how long the current chain lasts.
  /// </summary>
  private bool _secondWaveSpawned;
  private float _secondWaveTime;
  /// <summary>
  /// Cool-down after a chain ends; a new chain can only spawn once this has run down to zero or
  /// below.
  /// </summary>
  private float _timeOutSecondWave;
  /// <summary>
  /// A single descriptor that is reused and rewritten every frame for the main beam, the chained
  /// hits and the explosion's OnHit message.
  /// </summary>
  private HitDescriptor _hitDescriptor = new HitDescriptor();
  /// <summary>
  /// Invoked by Cancel before anything is destroyed; it is set through SetDelegateSootingFinish.
  /// </summary>
  private LightningBullet.ShootingFinishDelegate _shootingFinishDelegate;
  /// <summary>
  /// Beam mesh from the weapon to the target; it is created on the first frame HitPoint succeeds
  /// and destroyed only in Cancel.
  /// </summary>
  private LightningEffect _weaponBeam;
  private List<LightningEffect> _secondWaveLightnings;
  /// <summary>
  /// Enemies currently shocked. Index 0 is the enemy the main beam captured first; the rest were
  /// added by FireSecondWave and take reduced damage.
  /// </summary>
  private List<AIHumanBehaviour_Wrapper> _capturedEnemies;
  private AudioSourceWrapper _beamSound;
  private LightningProjectileLaunchParameters _launchParameters;
  private GameObject _noHitEffect;
  /// <summary>
  /// Reused buffer for the explosion's overlap results, cleared before each use.
  /// </summary>
  private List<Collider> _colliders = new List<Collider>();
  /// <summary>
  /// Seconds left before the beam cancels itself while it keeps holding enemies; it is reset to
  /// DamageMaxHoldTime whenever none are held.
  /// </summary>
  private float _holdTimer;

  private void Awake()
  {
    // Registers this object for the PlayerEndShooting message; OnPlayerEndShooting below cancels
    // the whole beam.
    GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndShooting, this);
    // The no-hit particle effect is created once and parented to the bullet, and it shows until an
    // enemy is held. Update keeps it on the bullet's position and rotation.
    this._noHitEffect = Object.Instantiate(this.NoHitEffect, Vector3.zero, Quaternion.identity) as GameObject;
    this._noHitEffect.transform.parent = this.transform;
    this.PlayNoHitEffect();
    this._shootingFinishDelegate = null;
    // The beam sound source lives on its own GameObject. It is stopped when nothing is held and
    // played by HitMainBeam when an enemy is captured.
    this._beamSound = new GameObject("TeslaBeam", new System.Type[1]
    {
      typeof (AudioSourceWrapper)
    }).GetComponent<AudioSourceWrapper>();
    this._beamSound.Init(this.transform);
  }

  private void PlayNoHitEffect()
  {
    // While nothing is held, the no-hit effect plays and the beam renderer is hidden;
    // StopNoHitEffect reverses both.
    if (this._noHitEffect != null)
      this._noHitEffect.particleSystem.Play();
    if (this._weaponBeam == null)
      return;
    this._weaponBeam.renderer.enabled = false;
  }

  private void StopNoHitEffect()
  {
    if (this._noHitEffect != null)
      this._noHitEffect.particleSystem.Stop();
    if (this._weaponBeam == null)
      return;
    this._weaponBeam.renderer.enabled = true;
  }

  private void Update()
  {
    // The bullet rides the weapon's fire transform, so the beam start and the sourcePosition in
    // hit descriptors follow the gun.
    if (this._launchParameters != null)
    {
      this.transform.position = this._launchParameters.FireTransform.position;
      this.transform.rotation = this._launchParameters.FireTransform.rotation;
    }
    // A false result means UpdateShooting has exploded and cancelled, so the destroyed effects
    // must not be touched below.
    if (!this.UpdateShooting())
      return;
    if (this._capturedEnemies != null && this._capturedEnemies.Count > 0)
    {
      this.StopNoHitEffect();
      // The hold timer only runs while enemies are held. At 0.016 s per frame and a
      // DamageMaxHoldTime of 3, it expires after about 188 frames.
      this._holdTimer -= Time.deltaTime;
      if (this._holdTimer < 0.0)
      {
        this.Cancel();
        return;
      }
    }
    else
    {
      this._beamSound.Stop(0.5f);
      this.PlayNoHitEffect();
      // Releasing every enemy refills the hold timer, so the limit applies to one continuous hold.
      this._holdTimer = this._launchParameters.weaponData.DamageMaxHoldTime;
    }
    // The effect may already be destroyed, in which case there is nothing to move.
    if (this._noHitEffect == null)
      return;
    this._noHitEffect.transform.position = this.transform.position;
    this._noHitEffect.transform.rotation = this.transform.rotation;
  }

  private void CleanSecondWave()
  {
    // Destroys every chain lightning and releases all captured enemies. As a result, the main
    // target is captured afresh on the next HitMainBeam call, and its hit effect and sound replay.
    if (this._secondWaveLightnings != null)
    {
      using (List<LightningEffect>.Enumerator enumerator = this._secondWaveLightnings.GetEnumerator())
      {
        while (enumerator.MoveNext())
          Object.Destroy(enumerator.Current.gameObject);
      }
      this._secondWaveLightnings.Clear();
    }
    this._secondWaveSpawned = false;
    if (this._capturedEnemies != null)
      this._capturedEnemies.Clear();
    if (this._launchParameters == null)
      return;
    // Each cleanup starts the cool-down before another chain may spawn.
    this._timeOutSecondWave = this._launchParameters.weaponData.TimeOutChain;
  }

  private void Cancel()
  {
    // This is the single teardown path. The sound stops at once, the finish delegate runs, the
    // beam and no-hit effect are destroyed, the chain is cleared, and Kill destroys this
    // projectile through ProjectileFactory.
    this._beamSound.Stop(0.0f);
    if (this._shootingFinishDelegate != null)
      this._shootingFinishDelegate();
    if (this._weaponBeam != null)
    {
      Object.Destroy(this._weaponBeam.gameObject);
      this._weaponBeam = null;
    }
    if (this._noHitEffect != null)
    {
      Object.Destroy(this._noHitEffect.gameObject);
      this._noHitEffect = null;
    }
    this.CleanSecondWave();
    this.Kill();
  }

  public void OnPlayerEndShooting()
  {
    this.Cancel();
  }

  public void Fire(LightningProjectileLaunchParameters launchParameters)
  {
    this._launchParameters = launchParameters;
    // Null parameters destroy the bullet at once; otherwise the first beam frame is computed
    // immediately instead of waiting for Update.
    if (this._launchParameters == null)
      this.Kill();
    else
      this.UpdateShooting();
  }

  public bool UpdateShooting()
  {
    // While a chain is active, its timer counts down; when it expires, the chain is cleared and
    // the cool-down starts.
    if (this._secondWaveTime > 0.0)
    {
      this._secondWaveTime -= Time.deltaTime;
      if (this._secondWaveTime <= 0.0)
      {
        this.CleanSecondWave();
        this._timeOutSecondWave = this._launchParameters.weaponData.TimeOutChain;
      }
    }
    RaycastHit hitInfo;
    // HitPoint succeeds only when an enemy is found, directly or by snapping. A miss clears the
    // chain.
    if (this.HitPoint(out hitInfo))
    {
      // On the first lock, the beam is created and the chain, the capture list and the hold timer
      // start fresh.
      if (this._weaponBeam == null)
      {
        this._weaponBeam = UnityEngine.Object.Instantiate(this.WeaponBeam, this._launchParameters.FireTransform.position, Quaternion.identity) as LightningEffect;
        this._secondWaveSpawned = false;
        this._secondWaveLightnings = new List<LightningEffect>();
        this._capturedEnemies = new List<AIHumanBehaviour_Wrapper>();
        this._holdTimer = this._launchParameters.weaponData.DamageMaxHoldTime;
      }
      // Damage is per second, scaled by frame time: a Damage of 30, a deltaTime of 0.02 and a
      // DamageMultiplier of 1.5 give 0.9 this frame.
      float frameDamage = this._launchParameters.weaponData.Damage * Time.deltaTime;
      this._hitDescriptor.colliders = new Collider[1]{ hitInfo.collider };
      this._hitDescriptor.damage = frameDamage * this._launchParameters.DamageMultiplier;
      this._hitDescriptor.damageForTank = 0.0f;
      this._hitDescriptor.headShotKoef = this._launchParameters.weaponData.HeadShotCoef;
      this._hitDescriptor.decreaseDamageWhileUnderEffect = this._launchParameters.weaponData.DecreaseDamageWhileUnderEffect;
      this._hitDescriptor.position = hitInfo.point;
      this._hitDescriptor.normal = hitInfo.normal;
      this._hitDescriptor.sourcePosition = this.transform.position;
      this._hitDescriptor.lockdown = this._launchParameters.weaponData.Lockdown;
      this._hitDescriptor.projectileOwner = this._launchParameters.Owner;
      this._hitDescriptor.weaponType = this._launchParameters.WeaponType;
      this._hitDescriptor.hitType = WeaponHitType.TESLA;
      this._hitDescriptor.tag = this._launchParameters.Tag;
      this._hitDescriptor.weaponId = this._launchParameters.weaponData.Id;
      this._hitDescriptor.procMessageId = this._launchParameters.weaponData.KilledMessageId;
      this.RecalculateOrientation(this._weaponBeam, this.transform.position, hitInfo.point);
      // HitMainBeam adds the target to _capturedEnemies, or clears the chain when the collider has
      // no AIHumanBehaviour_Wrapper.
      this.HitMainBeam(hitInfo, this._launchParameters);
      AIHumanBehaviour_Wrapper targetBehaviour = Utils.GetTargetBehaviour(this._hitDescriptor.colliders[0]);
      // Chaining, explosion, stun and per-enemy damage only apply to targets that accept the TESLA
      // affector; any other target gets the single descriptor built above.
      if (targetBehaviour != null && targetBehaviour.CanApplyAffector(WeaponHitType.TESLA))
      {
        // A chain may spawn only after the cool-down, when none is active, and when at least the
        // main target is held.
        if (this._timeOutSecondWave <= 0.0 && !this._secondWaveSpawned && this._capturedEnemies.Count > 0)
        {
          // Multiplying the chance by deltaTime makes the roll roughly a rate per second: a
          // BounceSpawnChance of 0.5 at 60 frames per second gives about 0.0083 per frame.
          // FireSecondWave then runs once, on the frame the chain spawns.
          if ((double) UnityEngine.Random.value < (double) this._launchParameters.weaponData.BounceSpawnChance * (double) Time.deltaTime)
          {
            this._secondWaveSpawned = true;
            this._secondWaveTime = this._launchParameters.weaponData.MaxTimeChain;
          }
          if (this._secondWaveSpawned)
            this.FireSecondWave(this._launchParameters, hitInfo);
        }
        // The same per-second roll decides an explosion. It needs a held enemy because Explode
        // centres on _capturedEnemies[0].
        if ((double) UnityEngine.Random.value < (double) this._launchParameters.weaponData.ExplosionChance * (double) Time.deltaTime && this._capturedEnemies.Count > 0)
        {
          this.Explode();
          this.Cancel();
          // Returning false tells Update that Cancel already destroyed the beam.
          return false;
        }
        // Stun, position and collider are rewritten for each held enemy before its descriptor is
        // sent.
        for (int index = 0; index < this._capturedEnemies.Count; ++index)
        {
          this._hitDescriptor.stun = false;
          this._hitDescriptor.stunDuration = 0.0f;
          this._hitDescriptor.needShowProcMessage = false;
          // Stun triggers on a per-second roll or when the beam's target has any of its Firing,
          // FireConfusing, Flying, Freezed, Poisoned or Psychosis flags set. Chained enemies
          // qualify only when BounceStun is on.
          if (((double) UnityEngine.Random.value < (double) this._launchParameters.weaponData.StunChance * (double) Time.deltaTime || Utils.GetTargetBehaviour(hitInfo.collider) != null && (Utils.GetTargetBehaviour(hitInfo.collider).Firing || Utils.GetTargetBehaviour(hitInfo.collider).FireConfusing || Utils.GetTargetBehaviour(hitInfo.collider).Flying || Utils.GetTargetBehaviour(hitInfo.collider).Freezed || Utils.GetTargetBehaviour(hitInfo.collider).Poisoned || Utils.GetTargetBehaviour(hitInfo.collider).Psychosis)) && (index == 0 || this._launchParameters.weaponData.BounceStun))
          {
            this._hitDescriptor.stun = true;
            this._hitDescriptor.stunDuration = this._launchParameters.weaponData.StunDuration;
            this._hitDescriptor.stunDamage = this._launchParameters.weaponData.StunDamage;
            this._hitDescriptor.needShowProcMessage = true;
          }
          this._hitDescriptor.position = this._capturedEnemies[index].Model.AimingBonePosition;
          if (index == 0)
          {
            this._hitDescriptor.colliders = new Collider[1]{ this._capturedEnemies[index].GetComponentInChildren<Collider>() };
            BulletHitManager.SendHitDescriptor(this._launchParameters.GetDamageMultiplier(), this._launchParameters.GetFireRate(), this._hitDescriptor);
          }
          else
          {
            // The multiplier compounds along the list: a base of 10 with a BounceDamagePercent of
            // 0.5 gives enemy 1 five and enemy 2 two and a half.
            this._hitDescriptor.damage *= this._launchParameters.weaponData.BounceDamagePercent;
            this._hitDescriptor.colliders = new Collider[1]{ this._capturedEnemies[index].GetComponentInChildren<Collider>() };
            BulletHitManager.SendHitDescriptor(this._launchParameters.GetDamageMultiplier(), this._launchParameters.GetFireRate(), this._hitDescriptor);
          }
        }
      }
      else
        BulletHitManager.SendHitDescriptor(this._launchParameters.GetDamageMultiplier(), this._launchParameters.GetFireRate(), this._hitDescriptor);
    }
    else
      this.CleanSecondWave();
    // The cool-down runs down each frame whether or not an enemy was hit.
    if (this._timeOutSecondWave > 0.0)
      this._timeOutSecondWave -= Time.deltaTime;
    return true;
  }

  private void Explode()
  {
    // The explosion effect appears at the main target's aiming bone.
    GameObject explosion = UnityEngine.Object.Instantiate(this.TeslaExplosion, this._capturedEnemies[0].Model.GetAimingBoneLocation(), Quaternion.identity) as GameObject;
    explosion.AddComponent<DestroyerParticleSystem>();
    // Player and ally explosions search the enemy layer; explosions from any other owner search
    // the ally and player layers.
    int layerMask = this._launchParameters.Owner == WeaponOwner.Player || this._launchParameters.Owner == WeaponOwner.Ally ? 1 << Const.EnemyLayer : 1 << Const.AllyLayer | 1 << Const.PlayerLayer;
    this._colliders.Clear();
    // The sphere centres on the descriptor's latest position, which the steps before this call set
    // to the hit point or to a newly captured enemy's aiming bone.
    this._colliders.AddRange(Physics.OverlapSphere(this._hitDescriptor.position, this._launchParameters.weaponData.ExplosionRadius, layerMask));
    if (this._colliders.Count > 0)
    {
      // Colliders already named in the beam descriptor are dropped from the splash, since that
      // target receives the teslaExplosion OnHit below. Iterating backwards keeps RemoveAt from
      // shifting unvisited entries.
      for (int index1 = this._colliders.Count - 1; index1 >= 0; --index1)
      {
        for (int index2 = 0; index2 < this._hitDescriptor.colliders.Length; ++index2)
        {
          if (this._colliders[index1] == this._hitDescriptor.colliders[index2])
            this._colliders.RemoveAt(index1);
        }
      }
      HitDescriptor hitDescriptor = new HitDescriptor();
      hitDescriptor.colliders = this._colliders.ToArray();
      // Splash damage is a flat ExplosionDamage times the damage multiplier, with no per-frame
      // scaling.
      hitDescriptor.damage = this._launchParameters.weaponData.ExplosionDamage * this._launchParameters.GetDamageMultiplier();
      hitDescriptor.damageForTank = 0.0f;
      hitDescriptor.explosionPosition = this._hitDescriptor.sourcePosition;
      hitDescriptor.position = Vector3.zero;
      hitDescriptor.sourcePosition = this._hitDescriptor.sourcePosition;
      hitDescriptor.explosion = true;
      hitDescriptor.projectileOwner = this._launchParameters.Owner;
      hitDescriptor.weaponType = this._launchParameters.WeaponType;
      hitDescriptor.tag = this._launchParameters.Tag;
      hitDescriptor.powerExplosion = 20000f;
      Utils.DeliverOnHitMessage(this._colliders.ToArray(), hitDescriptor);
    }
    // The main target gets the beam descriptor flagged as an explosion, sent up its hierarchy; no
    // receiver is required.
    this._hitDescriptor.teslaExplosion = true;
    this._capturedEnemies[0].transform.SendMessageUpwards("OnHit", this._hitDescriptor, SendMessageOptions.DontRequireReceiver);
  }

  private void FireSecondWave(LightningProjectileLaunchParameters launchParameters, RaycastHit firstBeamHitInfo)
  {
    // The cap is the main target plus MaxBounceTargets chained enemies: with a MaxBounceTargets of
    // 3, the loop stops once the list reaches 4.
    if (this._capturedEnemies.Count > launchParameters.weaponData.MaxBounceTargets)
      return;
    // Candidates come from within BounceRadius of the beam's hit point, filtered by the launch
    // LayerMask and then to the enemy layer; enemies already held are skipped.
    foreach (Collider overlap in Physics.OverlapSphere(firstBeamHitInfo.point, launchParameters.weaponData.BounceRadius, launchParameters.LayerMask))
    {
      if (overlap.gameObject.layer == Const.EnemyLayer)
      {
        AIHumanBehaviour_Wrapper enemy = this.EnemyFromCollider(overlap);
        if (enemy != null && !this._capturedEnemies.Contains(enemy))
        {
          this._capturedEnemies.Add(enemy);
          this._hitDescriptor.position = enemy.Model.AimingBonePosition;
          EffectsRoot.SpawnHitEffect("Tesla", this._hitDescriptor);
          LightningEffect lightning = Object.Instantiate(this.SecondWaveLightning, firstBeamHitInfo.point, Quaternion.identity) as LightningEffect;
          // Each chain lightning runs from the beam's hit point to the overlapped collider's
          // transform.
          this.RecalculateOrientation(lightning, firstBeamHitInfo.point, overlap.transform.position);
          this._secondWaveLightnings.Add(lightning);
          if (this._capturedEnemies.Count > launchParameters.weaponData.MaxBounceTargets)
            break;
        }
      }
    }
  }

  private void HitMainBeam(RaycastHit hitInfo, LightningProjectileLaunchParameters launchParameters)
  {
    AIHumanBehaviour_Wrapper enemy = this.EnemyFromCollider(hitInfo.collider);
    // An enemy is captured only once; its hit effect and the idle beam sound start only on that
    // first capture.
    if (enemy && !this._capturedEnemies.Contains(enemy))
    {
      this._capturedEnemies.Add(enemy);
      this._hitDescriptor.position = enemy.Model.AimingBonePosition;
      EffectsRoot.SpawnHitEffect("Tesla", this._hitDescriptor);
      Singleton.SoundManager.PlaySound(this._beamSound, SoundManager.SOUND_TESLA_IDLE, 0.0f);
    }
    // A non-enemy collider releases every held enemy through CleanSecondWave.
    if (enemy)
      return;
    this.CleanSecondWave();
  }

  private AIHumanBehaviour_Wrapper EnemyFromCollider(Collider coll)
  {
    // Looks on the collider first, then up its parents.
    AIHumanBehaviour_Wrapper humanBehaviourWrapper = coll.GetComponent<AIHumanBehaviour_Wrapper>();
    if (humanBehaviourWrapper == null)
      humanBehaviourWrapper = Utils.GetComponentInParent<AIHumanBehaviour_Wrapper>(coll.gameObject);
    return humanBehaviourWrapper;
  }

  private bool HitPoint(out RaycastHit hitInfo)
  {
    // The default value is returned in hitInfo when no hit is found.
    hitInfo = new RaycastHit();
    Ray screenCenterRay = CameraRoot.ScreenCenterRay;
    RaycastHit[] raycastHitArray = Physics.RaycastAll(screenCenterRay);
    List<AIHumanBehaviour_Wrapper> humanBehaviourWrapperList = new List<AIHumanBehaviour_Wrapper>();
    LayerMask layerMask;
    // This mask filters only the snap search below. Player and ally owners exclude the player and
    // ally layers; other owners exclude the enemy layer.
    if (this._launchParameters.Owner == WeaponOwner.Player || this._launchParameters.Owner == WeaponOwner.Ally)
    {
      layerMask = (LayerMask) (~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer));
    }
    else
    {
      int enemyLayer = Const.EnemyLayer;
      layerMask = new LayerMask {
        value = ~(1 << enemyLayer)
      };
    }
    bool hit = false;
    // The closest of all screen-centre hits decides: an enemy there is a direct hit, and no
    // snapping happens.
    if (raycastHitArray.Length > 0 && Utils.ClosestRayCastHit(screenCenterRay.origin, raycastHitArray, false, out hitInfo))
    {
      AIHumanBehaviour_Wrapper humanBehaviourWrapper = this.EnemyFromCollider(hitInfo.collider);
      if (humanBehaviourWrapper == null)
      {
        float maxSnapingAngle = this.MaxSnapingAngle;
        // Otherwise, colliders within 20 units of the miss point are checked, and any enemy whose
        // aiming bone lies inside the current cone is a snap candidate.
        foreach (Collider overlap in Physics.OverlapSphere(hitInfo.point, 20f, (int) layerMask))
        {
          humanBehaviourWrapper = this.EnemyFromCollider(overlap);
          if (humanBehaviourWrapper != null && !humanBehaviourWrapperList.Contains(humanBehaviourWrapper))
          {
            Vector3 enemyDirection = Vector3.Normalize(humanBehaviourWrapper.Model.AimingBonePosition - screenCenterRay.origin);
            float angle = Vector3.Angle(screenCenterRay.direction.normalized, enemyDirection);
            if (angle < maxSnapingAngle)
            {
              Ray ray = new Ray(screenCenterRay.origin, enemyDirection);
              raycastHitArray = Physics.RaycastAll(ray);
              RaycastHit snapHit;
              // A second ray toward that aiming bone must have an enemy as its closest hit, so
              // blocked targets are not snapped to.
              if (raycastHitArray.Length > 0 && Utils.ClosestRayCastHit(ray.origin, raycastHitArray, false, out snapHit))
              {
                humanBehaviourWrapper = this.EnemyFromCollider(snapHit.collider);
                if (humanBehaviourWrapper != null)
                {
                  hitInfo = snapHit;
                  // Narrowing the cone to this angle means a later candidate wins only if it lies
                  // closer to the crosshair: with a 5° cone and enemies found at 4° and then 2°,
                  // the beam ends on the 2° one.
                  maxSnapingAngle = angle;
                  hit = true;
                }
              }
            }
          }
        }
      }
      else
        hit = true;
    }
    return hit;
  }

  private void RecalculateOrientation(LightningEffect lightning, Vector3 start, Vector3 end)
  {
    // The effect looks from start to end and is then tilted a quarter turn about its right axis.
    lightning.transform.rotation = Quaternion.LookRotation(end - start);
    lightning.transform.RotateAroundLocal(lightning.transform.right, 1.570796f);
    // The Y scale is half the distance, and the centre is placed that far along the effect's up
    // axis from start: a 10-unit span gives a Y scale of 5 and a centre 5 units out.
    lightning.transform.localScale = new Vector3(0.6f, Vector3.Distance(end, start) / 2f, 0.6f);
    lightning.transform.position = start + lightning.transform.up * lightning.transform.localScale.y;
  }

  public void SetDelegateSootingFinish(LightningBullet.ShootingFinishDelegate newDelegate)
  {
    this._shootingFinishDelegate = newDelegate;
  }

  /// <summary>
  /// Parameterless callback that Cancel runs when the beam ends.
  /// </summary>
  public delegate void ShootingFinishDelegate();
}
