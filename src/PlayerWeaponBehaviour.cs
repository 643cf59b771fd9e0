/*
 * Base for the player's first-person weapons. Init loads the scope, crosshair, HUD and projectile
 * assets named in the weapon data, finds the fire point, adds optional face-flash and audio
 * components and sets up the shoot animation. BindTo attaches the model to a parent. Shooting is
 * driven by messages. OnPlayerStartShooting starts ShootCoroutine, which calls SingleShot once, or
 * again after every ShotDelay for automatic weapons. SingleShot uses up a bullet and casts from
 * the screen centre, and the shot goes through SingleShootByRay to PerformSingleShot and then
 * ProjectileFire, which subclasses supply. Update tracks the enemy under the crosshair each frame.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections;

/// <summary>
/// Базовое поведение оружия игрока. Все классы поведения оружия игрока должны реализовывать данный интерфейс.
/// </summary>
public abstract class PlayerWeaponBehaviour : BaseWeaponBehaviour
{
    /// <summary>
    /// Init reads these data objects right away, so subclasses must have them ready before Init is
    /// called.
    /// </summary>
    public abstract BaseWeaponData BaseWeaponData { get; }
    public abstract ShopSubWeaponData ShopSubWeaponData { get; }
    public abstract CommonSubWeaponData CommonSubWeaponData { get; }

    public const float FIRE_BUTTON_PRESS_DELAY = 0.01f;
    /// <summary>
    /// SingleShootByRay uses the sniper tag instead of this one whenever a scope model was loaded.
    /// </summary>
    protected const string PLAYER_TAG = "player";
    protected const string PLAYER_SNIPER_TAG = "player sniper";

    protected bool _isPlayerInScope;    
    protected float _initialCameraFov;
    /// <summary>
    /// When a shot does not start at the camera, it is aimed at the point this many units along the
    /// camera's centre ray.
    /// </summary>
    private float _targetDistance = 20.0f;
    public bool IsPlayerShooting{get;protected set;}
    protected Projectile _weaponProjectile;    
    
    protected AudioSourceWrapper _specialShootingSourceWrapper;
    protected string _shootAnimationName = string.Empty;
    protected Animation _animation;
    protected FaceFlash _faceFlashEffect;    
    public GameObject ScopeModel{get; private set;}
    public GameObject CrosshairModel { get; private set; }
    public GameObject HUDPrefab { get; private set; }
    public float ShootingRectGUIWidth{get;protected set;}
    public AIBehaviour CurrentEnemyTarget { get; protected set; }
    /// <summary>
    /// The defaults describe a weapon that is not automatic, fires one bullet with no reload or
    /// distort time, and has a common clip.
    /// </summary>
    public virtual float ReloadTime
    {
        get
        {
            return 0.0f;
        }
    }
    public virtual float DistortTime
    {
        get
        {
            return 0.0f;
        }
    }
    public virtual int BulletsPerShoot
    {
        get
        {
            return 1;
        }
    }
    public virtual ERecoilAnimationType RecoilAnimationType
    {
        get
        {
            return ERecoilAnimationType.DEFAULT;
        }
    }
    public virtual bool IsAutomatic
    {
        get
        {
            return false;
        }
    }
    public virtual bool IsLoopedAnimation
    {
        get
        {
            return false;
        }
    }
    public virtual string DistortSoundPath
    {
        get
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// HasDistort is true by default, but with the empty DistortSoundPath default,
    /// OnPlayerStartDistortWeapon plays nothing.
    /// </summary>
    public virtual bool HasDistort
    {
        get
        {
            return true;
        }
    }
    public virtual bool NeedFinishSooting
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// SingleShot uses a bullet from the shared clip only while this is true.
    /// </summary>
    public virtual bool CommonAmmoType
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Вызывается при инициализации данных оружия из xml файла.
    /// </summary>
	public override void Init(BaseWeaponData WeaponData)
    {
        // The loaded assets are cast with as, so an asset that is not a GameObject leaves the
        // property null.
        ScopeModel = Utils.LoadAssetByPath(CommonSubWeaponData.ScopeModel) as GameObject;

        CrosshairModel = Utils.LoadAssetByPath(CommonSubWeaponData.CrosshairModel) as GameObject;

        HUDPrefab = Utils.LoadAssetByPath(ShopSubWeaponData.HUDPrefab) as GameObject;

        EnableLightProbes(gameObject.transform);
        
        // Uses the weapon's own transform as the fire point when FindTransform gives null.
        FireDummy = Utils.FindTransform(this.gameObject.transform, this.CommonSubWeaponData.FireDummyName) ?? this.transform;
        
        this.WeaponType = BaseWeaponData.Type;
        WeaponOwner = WeaponOwner.Player;

        GameObject projectileObject = Utils.LoadAssetByPath(CommonSubWeaponData.ProjectileModel) as GameObject;
        // Holds the projectile prefab's component for use by the ProjectileFire overrides.
        _weaponProjectile = projectileObject.GetComponent<Projectile>();

        if (string.IsNullOrEmpty(CommonSubWeaponData.FaceFlash) == false)
        {
            GameObject faceFlash = Utils.LoadAssetByPath(CommonSubWeaponData.FaceFlash) as GameObject;
            FaceFlash faceFlashEffect = faceFlash.GetComponent<FaceFlash>();                        
            // The face flash is a new component on the weapon, set up by copying the settings of
            // the loaded prefab's component.
            _faceFlashEffect = this.gameObject.AddComponent<FaceFlash>();
            _faceFlashEffect.CopyFrom(faceFlashEffect);
        }

        if (string.IsNullOrEmpty(CommonSubWeaponData.SpecialShootingSound) == false)
        {
            _specialShootingSourceWrapper = this.gameObject.AddComponent<AudioSourceWrapper>();
            _specialShootingSourceWrapper.Init(null);
            _specialShootingSourceWrapper.Stop(0.5f);
        }

        // The animated player model is looked for first among the weapon's children, then among
        // its parents. Its transform becomes the weapon owner and the object the face flash
        // lights.
        PlayerAnimatedModel pam = GetComponentInChildren<PlayerAnimatedModel>();

        if (pam == null)
        {
            pam = Utils.GetComponentInParent<PlayerAnimatedModel>(gameObject);
        }

        if (pam != null)
        {
            WeaponOwnerTransform = pam.transform;

            if (_faceFlashEffect != null)
            {
                _faceFlashEffect.SetFlashedObjects(WeaponOwnerTransform);
            }
        }

        _animation = this.GetComponentInChildren<Animation>();

        if (_animation)
        {
            // Turns off auto-play so the model does not animate when it appears; shooting starts
            // the animation.
            _animation.playAutomatically = false;
            _animation.Stop();

            _shootAnimationName = "shoot";
            AnimationState animationState = _animation[_shootAnimationName];

            if (animationState != null)
            {
                animationState.wrapMode = WrapMode.Once;

                // The speed is the clip length times the shot delay, raised to 2 when it is below
                // 1. A 2 s clip with a 1 s delay plays at speed 2. A 0.5 s clip with a 0.2 s delay
                // gives 0.1 and becomes 2, and the base delay of 0 always gives 2.
                animationState.speed = animationState.length * ShotDelay();

                if (animationState.speed < 1.0f)
                {
                    animationState.speed = 2.0f;                    
                }
            }
        }

        CancelAllEffects();

        // The starting field of view is stored for later use, with 1 as a fallback when no camera
        // root exists yet.
        if (CameraRoot.Exists)
        {
            _initialCameraFov = CameraRoot.Fov;
        }
        else
        {
            _initialCameraFov = 1.0f;
        }

        _isPlayerInScope = false;
    }

    /// <summary>
    /// Возвращает задержку между выстрелами.
    /// </summary>
    /// <returns>Возвращает задержку между выстрелами.</returns>
    public virtual float ShotDelay()
    {
        return 0.0f;
    }

    /// <summary>
    /// Walks the whole hierarchy recursively, so each mesh renderer under the weapon uses light
    /// probes anchored at its own transform.
    /// </summary>
    private void EnableLightProbes(Transform parent)
    {
        MeshRenderer renderer = parent.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            renderer.useLightProbes = true;
            renderer.lightProbeAnchor = parent;
        }

        for (int i = 0; i < parent.childCount; ++i)
        {
            EnableLightProbes(parent.GetChild(i));
        }
    }

    protected override void Start()
    {
        base.Start();

        // Seeds Unity's random generator with whole seconds of Time.time; 3.7 truncates to 3.
        UnityEngine.Random.seed = (int)Time.time;
        
        // Registers for flow changes, handled by OnFlowChanged, and for the target-clear reset
        // message.
        GameMessenger.Subscribe(GameMessenger.Messages.FlowChanged, this);
        GameMessenger.Subscribe(GameMessenger.Messages.ResetDelayClearTarget, this);
    }

    /// <summary>
    /// Calls BindTo again on the current parent, which resets the local position, rotation and
    /// scale.
    /// </summary>
    public virtual void Rebind()
    {
        BindTo(transform.parent);
    }

    /// <summary>
    /// Привязывает модельку к родителю (для того чтобы она всегда была перед камерой), позиция модели определяется в ее же префабе.
    /// </summary>
    /// <param name="parent">Родитель</param>
    public virtual void BindTo(Transform parent)
    {
        // Resets the inner weapon dummy, so the model sits where its prefab places it relative to
        // the new parent.
        Transform dummy_weap_free = Utils.FindTransform(this.transform, "Dummy_weap_free");
        if (dummy_weap_free)
        {
            dummy_weap_free.localPosition = Vector3.zero;
            dummy_weap_free.localRotation = Quaternion.identity;
            dummy_weap_free.localScale = Vector3.one;
        }

        this.transform.parent = parent;
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;

        if (this.transform.animation != null)
        {
            // For the two bounds-based culling modes, the culling bounds become a 0.1-unit box at
            // the weapon origin.
            if ((this.transform.animation.cullingType == AnimationCullingType.BasedOnClipBounds) ||
                (this.transform.animation.cullingType == AnimationCullingType.BasedOnUserBounds))
            {
                this.transform.animation.localBounds = new Bounds(Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
            }
        }

        WeaponOwner = WeaponOwner.Player;

        PlayerAnimatedModel pam = GetComponentInChildren<PlayerAnimatedModel>();
        if (pam == null)
        {
            pam = Utils.GetComponentInParent<PlayerAnimatedModel>(gameObject);
        }

        if (pam != null)
        {
            WeaponOwnerTransform = pam.transform;

            if (_faceFlashEffect != null)
            {
                _faceFlashEffect.SetFlashedObjects(WeaponOwnerTransform);
            }
        }   
    }

    protected virtual void SingleShootByRay(Ray ray, Vector3 shootPosition)
    {
        float damageMultiplier = 1.0f;

        // An active extra-damage powerup scales the shot. A multiplier of 1.5 turns 1.0 into 1.5.
        PowerupExtraDamage damagePowerup = PowerupRoot.GetActivePowerup<PowerupExtraDamage>();
        if (damagePowerup != null)
        {
            damageMultiplier *= damagePowerup.MultiplierDamage;
        }

        string tag = PLAYER_TAG;

        if (ScopeModel != null)
        {
            tag = PLAYER_SNIPER_TAG;
        }

        // The ray is rebuilt to start at the muzzle and pass through the point 20 units along the
        // camera ray, so the shot meets the crosshair at that distance. With the camera at the
        // origin facing +Z, that point is (0,0,20).
        if (!this.CommonSubWeaponData.SpawnProjectileFromCamera)
        {
            Vector3 hitPoint = ray.GetPoint(_targetDistance);
            ray = new Ray(FireDummy.position, hitPoint - FireDummy.position);            
        }

        PerformSingleShot(ray, damageMultiplier, tag);
    }

    /// <summary>
    /// Вызывается при стрельбе из оружия.
    /// </summary>
    protected void SingleShot()
    {
        // The bullet is used before any raycast. The && stops at a weapon without a common ammo
        // type or with a null clip, so the clip is not touched then.
        if (CommonAmmoType && CommonSubWeaponData.WeaponClip != null)
        {
            this.CommonSubWeaponData.WeaponClip.DecBullet();
        }

        Ray ray = CameraRoot.ScreenCenterRay;
        // The player layer is left out, so the cast does not stop on the player's own colliders.
        LayerMask layerMask = (LayerMask)~(1 << Const.PlayerLayer);
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, layerMask);

        RaycastHit hit;
        Vector3 shootPosition = Vector3.zero;
        // When nothing is hit, the point at the camera's far clip distance along the ray is used
        // instead.
        if (hits.Length > 0 && Utils.ClosestRayCastHit(ray.origin, hits, false, out hit))
        {
            shootPosition = hit.point;
        }
        else
        {
            shootPosition = ray.origin + ray.direction * CameraRoot.UnityCamera.far;
        }
        
        // The camera's centre ray is passed on; SingleShootByRay decides where the shot starts.
        Ray shotRay = ray;
        SingleShootByRay(shotRay, shootPosition);
    }

    /// <summary>
    /// Does nothing here. PerformSingleShot forwards every shot to this method, so a subclass that
    /// does not override it fires nothing.
    /// </summary>
    public virtual void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {        
    }

    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {        
        ProjectileFire(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);             
    }

	/// <summary>
	/// Any change of game flow sends PlayerEndShooting, so shooting stops.
	/// </summary>
	public void OnFlowChanged(FlowTypes newFlow)
    {
        GameMessenger.Send(GameMessenger.Messages.PlayerEndShooting);
    }

    public void OnPlayerStartDistortWeapon()
    {
        if (!string.IsNullOrEmpty(DistortSoundPath))
        {
            Singleton.SoundManager.PlaySound(DistortSoundPath, this.transform.position);
        }
    }

    protected virtual void CancelAllEffects()
    {
        if (_faceFlashEffect != null)
        {
            _faceFlashEffect.FireEnd();
        }

        if (_specialShootingSourceWrapper)
        {
            _specialShootingSourceWrapper.Stop(0.5f);
        }        
    }

    /// <summary>
    /// Вызывается при старте стрельбы из оружия.
    /// </summary>
    /// <param name="delayObj">задержка в виде числа с плавающей точкой</param>
    public virtual void OnPlayerStartShooting(object delayObj)
    {        
        float delayTime = 0.0f;

        // Only a boxed float is accepted. An int, a double or null leaves the delay at 0.
        if (delayObj != null && delayObj.GetType() == typeof(float))
        {
            delayTime = (float)delayObj;
        }

        // Both coroutines are started and stopped by name. Stopping StopAnimation first keeps a
        // pending stop from ending the animation of the new shooting run.
        this.StopCoroutine("StopAnimation");
        this.StartCoroutine("ShootCoroutine", delayTime);        
    }

    /// <summary>
    /// Вызывается при остановке стрельбы из оружия.
    /// </summary>
    public virtual void OnPlayerEndShooting()
    {
        // Stops further shots before the flags and effects are reset.
        this.StopCoroutine("ShootCoroutine");
        
        IsPlayerShooting = false;
        CancelAllEffects();
        // StopAnimation keeps the shoot animation playing for DelayAfterStopShooting seconds, then
        // stops it.
        StartCoroutine("StopAnimation", CommonSubWeaponData.DelayAfterStopShooting);
    }

    /// <summary>
    /// Корутина выстрела из оружия.
    /// </summary>
    /// <param name="delayTime">задержка в виде числа с плавающей точкой</param>
    private IEnumerator ShootCoroutine(float delayTime)
    {               
        // Set as soon as the coroutine starts. It stays true after a single shot until
        // OnPlayerEndShooting clears it.
        IsPlayerShooting = true;

        if(IsAutomatic)
        {            
            // Only automatic weapons wait for the passed delay; both kinds also wait the short
            // button-press delay.
            yield return new WaitForSeconds(delayTime + PlayerWeaponBehaviour.FIRE_BUTTON_PRESS_DELAY);
        }
        else
        {
            yield return new WaitForSeconds(PlayerWeaponBehaviour.FIRE_BUTTON_PRESS_DELAY);
        }

        // An automatic weapon fires until the coroutine is stopped. With a delay of 0 and a
        // ShotDelay of 0.1, the shots come at 0.01 s, 0.11 s, 0.21 s and so on. A non-automatic
        // weapon fires once and ends.
        while (true)
        {
            if (IsAutomatic)
            {
                SingleShot();
                yield return new WaitForSeconds(ShotDelay());
            }
            else
            {
                SingleShot();
                break;
            }
        }
    }

    protected IEnumerator StopAnimation(float delayTime)
    {        
        // Despite its name, this is the time at which the replay loop ends.
        float startTime = Time.time + delayTime;
        
        while (Time.time < startTime)
        {
            // The shoot animation is restarted only after it has finished, and only if the clip
            // exists, so it loops until the end time.
            if (_animation != null && _animation.isPlaying == false && _animation[_shootAnimationName] != null)
            {
                _animation.Play(_shootAnimationName);
            }
            
            yield return null;
        }

        if (_animation)
        {
            _animation.Stop();
        }
    }

    public void StartReload()
    {
        if (!string.IsNullOrEmpty(CommonSubWeaponData.ReloadSoundPath))
        {
            Singleton.SoundManager.PlaySound(CommonSubWeaponData.ReloadSoundPath, this.transform.position);
        }
    }

    public void OnPlayerStartReloadWeapon()
    {
        StartReload();
    }

    /// <summary>
    /// The clip is refilled only when the reload succeeded; otherwise its contents stay as they
    /// are.
    /// </summary>
    public void OnPlayerCompleteReloadWeapon(bool success)
    {
        if (success)
        {
            CommonSubWeaponData.WeaponClip.Reload();
        }
    }

    public void OnPlayerEnterScope()
	{
		_isPlayerInScope = true;
	}
	
	public void OnPlayerLeaveScope()
	{
		_isPlayerInScope = false;
	}

    protected override void Update()
    {
        // Cleared every frame, so it is null whenever no enemy is under the crosshair.
        CurrentEnemyTarget = null;
        if (CameraRoot.Exists)
        {
            Ray ray = CameraRoot.ScreenCenterRay;
            LayerMask layerMask = (LayerMask)~0;
            layerMask = (LayerMask)~(1 << Const.PlayerLayer);
            RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, layerMask);
            RaycastHit hit;
            if (Utils.ClosestRayCastHit(ray.origin, hits, false, out hit))
            {
                // Only hits on the enemy or enemy-tank layers count. The AIBehaviour is looked up
                // on the hit's root first, then among its parents.
                if (hit.collider.gameObject.layer == Const.EnemyLayer || hit.collider.gameObject.layer == Const.EnemyTankLayer)
                {
                    CurrentEnemyTarget = hit.transform.root.GetComponent<AIBehaviour>();

                    if (CurrentEnemyTarget == null)
                    {
                        CurrentEnemyTarget = Utils.GetComponentInParent<AIBehaviour>(hit.transform.gameObject);
                    }
                }
            }
        }
    }

    protected override void ClearObjects()
    {
        base.ClearObjects();

        if (_specialShootingSourceWrapper)
        {
            GameObject.Destroy(_specialShootingSourceWrapper.gameObject);
        }
    }
	
	/// <summary>
	/// Unity calls this when the weapon is destroyed, and cleanup goes through ClearObjects.
	/// </summary>
	public void OnDestroy()
	{
		ClearObjects();
	}
}
