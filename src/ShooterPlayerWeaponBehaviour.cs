/*
 * Drives a player-held firearm. Init loads the weapon data, finds the fire and effect attachment
 * points, and spawns the muzzle flash, shooting and exhaust effects. Each shot plays those effects
 * and the shot sound, and SingleShootByRay scatters one ray per bullet inside a cone. The cone's
 * half-angle, _currentSpreadAngle, is shared state: shots and movement widen it and idling narrows
 * it. Every change to it is clamped and turned into the on-screen aim rectangle width. Each frame,
 * Update also picks the enemy under the screen centre as the current target.
 */
using UnityEngine;

public class ShooterPlayerWeaponBehaviour : PlayerWeaponBehaviour
{
    public ShooterPlayerWeaponData WeaponData
    {
        get;
        private set;
    }

    /// <summary>
    /// This override can return null safely. The overrides below all dereference WeaponData, so
    /// they need Init to have run first.
    /// </summary>
    public override BaseWeaponData BaseWeaponData { get { return WeaponData; } }

    public override ShopSubWeaponData ShopSubWeaponData { get { return WeaponData.ShopSubWeaponData; } }

    public override CommonSubWeaponData CommonSubWeaponData { get { return WeaponData.CommonSubWeaponData; } }

    public override float ReloadTime { get { return WeaponData.ReloadTime; } }

    public override float DistortTime { get { return WeaponData.DistortTime; } }

    public override int BulletsPerShoot { get { return WeaponData.BulletsPerShoot; } }    

    public override ERecoilAnimationType RecoilAnimationType { get { return WeaponData.RecoilAnimationType; } }   

    public override bool IsAutomatic { get { return WeaponData.IsAutomatic; } }

    public override bool IsLoopedAnimation { get { return WeaponData.IsLoopedAnimation; } }    

    public override string DistortSoundPath { get { return WeaponData.DistortSoundPath; } }

    /// <summary>
    /// Current half-angle of the bullet cone in degrees, since it feeds Quaternion.AngleAxis. It is
    /// kept within the WeaponAccuracy bounds scaled by the camera zoom ratio.
    /// </summary>
    private float _currentSpreadAngle;
    /// <summary>
    /// Seconds left before the current target is dropped; it only counts down in AckAckMode.
    /// </summary>
    private float _curDelayTargetClear;

    protected float ChargeTime;
    /// <summary>
    /// Pixel centre of the screen, filled in Start and used as the reference point for the aim
    /// rectangle width.
    /// </summary>
    private Vector3 _screenCenter = Vector3.zero;

    public void Init(ShooterPlayerWeaponData weaponData)
    {        
        WeaponData = weaponData;
        
        // The cone starts at its narrowest.
        _currentSpreadAngle = WeaponData.WeaponAccuracy.SpreadAngleMin;

        // Each dummy falls back when its name is not found. The fire and exhaust dummies fall back
        // to the weapon's own transform, and the two effect dummies fall back to the fire dummy.
        FireDummy = Utils.FindTransform(gameObject.transform, WeaponData.FireDummyName) ?? transform;        
        ShootingEffectDummy = Utils.FindTransform(gameObject.transform, WeaponData.ShootingEffectDummyName) ?? FireDummy;
        ExhaustDummy = Utils.FindTransform(transform, WeaponData.ExhaustDummyName) ?? transform;
        ExhaustEffectDummy = Utils.FindTransform(transform, WeaponData.ExhaustEffectDummyName) ?? FireDummy;                        
            
        // The flash instance gets a MuzzleFlash component added at runtime, follows the fire dummy
        // and is scaled uniformly; for example, MuzzleFlashScale 2 doubles every axis.
        GameObject muzzleFlashPrefab = Utils.LoadAndInstantiateAssetByPath(WeaponData.MuzzleFlashModelName);
        if (muzzleFlashPrefab != null)
        {    
            _muzzleFlash = muzzleFlashPrefab.AddComponent<MuzzleFlash>();
            _muzzleFlash.BindTo(FireDummy);
            _muzzleFlash.transform.localScale = Vector3.one * weaponData.MuzzleFlashScale;
        }

        GameObject shootingEffectPrefab = Utils.LoadAndInstantiateAssetByPath(weaponData.ShootingEffectModel);
        if (shootingEffectPrefab != null)
        {
            // Shooting and exhaust effects expect a WeaponVisualEffect component already on the
            // loaded asset.
            _shootingEffect = shootingEffectPrefab.GetComponent<WeaponVisualEffect>();
            _shootingEffect.BindTo(ShootingEffectDummy);
        }

        // The exhaust effect is only loaded when extra particle effects are enabled in the quality
        // settings; otherwise the null checks at shot time skip it.
        if (SylerenQualityRenderSettings.UseAdditionalParticleEffects)
        {
            GameObject exhaustEffectPrefab = Utils.LoadAndInstantiateAssetByPath(weaponData.ExhaustEffectModel);
            if (exhaustEffectPrefab != null)
            {
                _exhaustEffect = exhaustEffectPrefab.GetComponent<WeaponVisualEffect>();
                _exhaustEffect.BindTo(ExhaustEffectDummy);                
            }
        }

        // The base initialisation runs last, after the dummies and effects exist.
        base.Init(WeaponData);
    }

    private void EnableLightProbes(Transform parent)
    {
        MeshRenderer meshRenderer = parent.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {            
            meshRenderer.useLightProbes = true;
            meshRenderer.lightProbeAnchor = parent;
        }

        for (int i=0; i< parent.childCount; i++)        
        {        
            EnableLightProbes(parent.GetChild(i));
        }
    }

    protected override void Start()
    {
        base.Start();
        Random.seed = (int)Time.time;
        // Screen.width / 2f keeps the fraction, so an odd width such as 1081 gives 540.5.
        _screenCenter = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
    }

    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {        
        // Only an InstantaneousBullet is handled. The single projectile instance held by the
        // weapon is moved to the fire dummy, turned along the shot and fired. Any other projectile
        // type makes this call do nothing.
        if (_weaponProjectile as InstantaneousBullet != null)
        {
            ((InstantaneousBullet)_weaponProjectile).transform.position = FireDummy.position;
            ((InstantaneousBullet)_weaponProjectile).transform.rotation = Quaternion.LookRotation(shotRay.direction);

            WeaponDataProjectileLaunchParameters launchParameters = new WeaponDataProjectileLaunchParameters();

            launchParameters.InstaKillChance = WeaponData.InstakillChance;
            launchParameters.FirePosition = FireDummy.position;
            launchParameters.FireTransform = FireDummy;
            launchParameters.StartPosition = shotRay.origin;
            // The end point is one unit along the ray, so it carries only the direction.
            launchParameters.EndPosition = shotRay.origin + shotRay.direction;
            launchParameters.weaponData = WeaponData;
            // Every shot uses this fixed explosion power.
            launchParameters.PowerExplosion = 35000;
            launchParameters.DamageMultiplier = damageMultiplier;
            launchParameters.Tag = tag;
            launchParameters.WeaponType = WeaponType;
            launchParameters.LayerMask = layerMask;                                                            
            launchParameters.Owner = WeaponOwner;
            launchParameters.PlayerVP = CurrentPlayerVP;
            launchParameters.WeaponId = WeaponData.Id;            
            launchParameters.KillMessageId = WeaponData.KilledMessageId;            

            ((InstantaneousBullet)_weaponProjectile).Fire(launchParameters);
        }
    }

    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {                
        // Rebinding on every shot keeps the flash on the current FireDummy, which
        // StationaryGunMaxon switches between barrels.
        if (_muzzleFlash != null)
        {
            _muzzleFlash.BindTo(FireDummy);
            _muzzleFlash.Play(shotRay.direction);
        }

        base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);

        if (_shootingEffect != null)
        {
            _shootingEffect.Play();
        }

        if (_exhaustEffect != null)
        {
            _exhaustEffect.Play();
        }

        if (!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
        {
            Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, FireDummy.position);
        }

        // The shoot clip plays only if the Animation actually contains a state with that name.
        if (_animation != null && _animation[_shootAnimationName] != null)
        {            
            _animation.Play(_shootAnimationName);
        }

        // The face flash starts on each shot only when the weapon has an owner transform and the
        // effect has no middle flash.
        if (WeaponOwnerTransform != null && _faceFlashEffect != null && _faceFlashEffect.WithMiddleFlash == false)
        {
            _faceFlashEffect.FireStart(WeaponOwnerTransform);            
        }
    }

    public void OnPlayerExitCover()
    {
        // Passing the negative of the current angle drives it to zero, which the clamp then lifts
        // to the zoom-scaled minimum. If the current angle is already near zero, the call does
        // nothing.
        ChangeSpreadAngle(-_currentSpreadAngle);
    }

    public void OnShootingEnd()
    {
        CancelAllEffects();
    }

    public void OnResetDelayClearTarget(AIBehaviour target)
    {
        // The countdown is refreshed only in AckAckMode and only when the given AI is the one
        // currently targeted.
        if (GameplayRoot.AckAckMode && CurrentEnemyTarget == target)
        {
            _curDelayTargetClear = Singleton.PlayerData.DelayResetTarget;
        }            
    }

    protected override void ClearObjects()
    {
        base.ClearObjects();

        // Unity's bool conversion is false for effects that were never created or are already
        // destroyed, so those are skipped.
        if (_shootingEffect)
        {            
            Destroy(_shootingEffect.gameObject);
        }

        if (_exhaustEffect)
        {
            Destroy(_exhaustEffect.gameObject);
        }

        if (_faceFlashEffect)
        {
            Destroy(_faceFlashEffect.gameObject);
        }
    }    

    protected override void CancelAllEffects()
    {
        base.CancelAllEffects();

        if (_shootingEffect)
        {
            _shootingEffect.Stop();
        }

        if (_exhaustEffect)
        {
            _exhaustEffect.Stop();
        }

        if (_faceFlashEffect)
        {
            _faceFlashEffect.FireEnd();
        }
    }    

    protected override void SingleShootByRay(Ray ray, Vector3 shootPosition)
    {                
        Vector3 startPosition = FireDummy.position;                        
        // Builds a frame around the direction from the fire dummy to the target point. v is
        // horizontal and perpendicular to aim, and serves as the base tilt axis.
        Vector3 aim = (shootPosition - FireDummy.position).normalized;
        Vector3 up = Vector3.up;
        Vector3 v = Vector3.Cross(up, aim);
        up = Vector3.Cross(aim, v);

        for (int i = 0; i < WeaponData.BulletsPerShoot; i++)
        {
            // When the player is scoped and a scope model exists, every bullet reuses the incoming
            // ray unchanged. Otherwise each bullet gets its own scattered ray starting at the fire
            // dummy.
            bool aimChange = !_isPlayerInScope || (_isPlayerInScope && ScopeModel == null);
            if (aimChange)
            {
                // With a single bullet the roll around aim is random. It is an integer in
                // -180..179, because the int overload of Random.Range excludes the maximum.
                float angleCircle = Random.Range(-180, 180);
                if (WeaponData.BulletsPerShoot > 1)
                {
                    // With several bullets the roll angles spread evenly over half a turn, since
                    // the signed tilt below covers both sides of each axis. For 2 bullets that
                    // gives -180 and -90, so the axes are perpendicular.
                    angleCircle = -180f + i * 180f / WeaponData.BulletsPerShoot;
                }
                // Rolling v around aim gives the tilt axis v2, and tilting aim around v2 by up to
                // ±_currentSpreadAngle keeps the ray inside the cone. For example, spread 2 and
                // roll -90 tilt the ray within 2 degrees in the plane of aim and v.
                Quaternion rot57 = Quaternion.AngleAxis(angleCircle, aim);
                Matrix4x4 matrix45 = Matrix4x4.TRS(Vector3.zero, rot57, Vector3.one);
                Vector3 v2 = matrix45.MultiplyVector(v);
                float angleSpread = Random.Range(-_currentSpreadAngle, _currentSpreadAngle);
                Quaternion rotSpread = Quaternion.AngleAxis(angleSpread, v2);
                Matrix4x4 matrixSpread = Matrix4x4.TRS(Vector3.zero, rotSpread, Vector3.one);
                Vector3 aimSpread = matrixSpread.MultiplyVector(aim);
                ray = new Ray(startPosition, aimSpread);
            }

            base.SingleShootByRay(ray, shootPosition);
        }

        if (_specialShootingSourceWrapper)
        {
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, CommonSubWeaponData.SpecialShootingSound, 0f);
        }

        // The cone widens once per call, not once per bullet.
        ChangeSpreadAngle(WeaponData.WeaponAccuracy.SpreadAngleDeltaShot);
    }

    protected override void Update()
    {
        // Only the weapon currently held through PlayerWeaponRoot updates spread and targeting.
        if (PlayerWeaponRoot.Exists && PlayerWeaponRoot.CurrentWeaponBehaviour == this)
        {
            if (!IsPlayerShooting)
            {
                // While not shooting, a frame without touch movement applies the idle delta
                // (negative by default, so the cone narrows). A frame with movement applies the
                // move delta instead. Both are applied once per frame, not scaled by frame time.
                if (GameInput.TouchDelta == Vector3.zero)
                {
                    ChangeSpreadAngle(WeaponData.WeaponAccuracy.SpreadAngleDeltaIdle);
                }
                else
                {
                    ChangeSpreadAngle(WeaponData.WeaponAccuracy.SpreadAngleDeltaMove);
                }                
            }

            //detecting target

            if (GameplayRoot.AckAckMode)
            {                
                // In AckAckMode the target survives until the countdown runs out. Outside it, the
                // target is cleared every frame and only the raycast below can set it again.
                _curDelayTargetClear -= Time.deltaTime;
                if (_curDelayTargetClear < 0)
                {
                    CurrentEnemyTarget = null;
                }
            }
            else
            {
                CurrentEnemyTarget = null;
            }

            if (CameraRoot.Exists)
            {
                Ray ray = CameraRoot.ScreenCenterRay;

                int mask = ~0;                
                mask = ~(1 << Const.PlayerLayer); //не трассируем родной уровень
                                
                // All hits along the screen-centre ray are reduced to the closest one. The target
                // only changes when that closest hit is on the enemy or enemy tank layer, so an
                // obstacle in front blocks targeting.
                RaycastHit[] raycastHits = Physics.RaycastAll(ray, Mathf.Infinity, mask);
                RaycastHit closestHit;
                if (Utils.ClosestRayCastHit(ray.origin, raycastHits, false, out closestHit))
                {
                    if (closestHit.collider.gameObject.layer == Const.EnemyLayer || closestHit.collider.gameObject.layer == Const.EnemyTankLayer)
                    {
                        // The AIBehaviour is looked for on the hit object's root first, then up
                        // its parent chain.
                        CurrentEnemyTarget = closestHit.transform.root.GetComponent<AIBehaviour>(); // root capsule
                        if (CurrentEnemyTarget == null)
                        {
                            CurrentEnemyTarget = Utils.GetComponentInParent<AIBehaviour>(closestHit.transform.gameObject);
                        }

                        if (GameplayRoot.AckAckMode)
                        {                            
                            // Each frame the crosshair stays on an enemy refreshes the countdown.
                            _curDelayTargetClear = Singleton.PlayerData.DelayResetTarget;
                        }
                    } 
                }
            }
        }
    }
    
    private void ChangeSpreadAngle(float delta)
    {
        // Near-zero deltas are ignored entirely, so neither the clamp nor the width update runs.
        if (!Mathf.Approximately(delta, 0))
        {
            _currentSpreadAngle += delta;

            float cameraPosDelta = 1.0f;
            if (CameraRoot.Exists)
            {
                // The bounds scale with the current field of view divided by the initial one,
                // capped at 1, so zooming in narrows the cone but widening never enlarges it. For
                // example, min 1, max 3 and FOV 30 of 60 give bounds 0.5 and 1.5, and a current
                // 1.45 plus 0.1 clamps to 1.5.
                cameraPosDelta = CameraRoot.Fov / _initialCameraFov;
                if (cameraPosDelta > 1.0f)
                {
                    cameraPosDelta = 1.0f;
                }
            }

            float minSpreadAngle = WeaponData.WeaponAccuracy.SpreadAngleMin * cameraPosDelta;
            float maxSpreadAngle = WeaponData.WeaponAccuracy.SpreadAngleMax * cameraPosDelta;

            if (_currentSpreadAngle < minSpreadAngle)
            {
                _currentSpreadAngle = minSpreadAngle;
            }
            else if (_currentSpreadAngle > maxSpreadAngle)
            {
                _currentSpreadAngle = maxSpreadAngle;
            }

            // The aim rectangle width is recomputed after every applied change.
            ShootingRectGUIWidth = CalculateShootingRectWidth(_currentSpreadAngle);
        }
    }

    private float CalculateShootingRectWidth(float spreadAngle)
    {
        // The width stays 0 when there is no camera.
        float width = 0;
        if (CameraRoot.Exists)
        {
            Ray ray = CameraRoot.ScreenCenterRay;
            Vector3 aim = ray.direction;
            Vector3 up = Vector3.up;
            Vector3 v = Vector3.Cross(up, aim);
            up = Vector3.Cross(aim, v);
            // Tilts the camera's centre direction by the spread angle around the horizontal axis
            // and takes the point one unit out. Its projected pixel distance from the screen
            // centre is the width, so a wider spread gives a wider rectangle.
            Quaternion rotSpread = Quaternion.AngleAxis(spreadAngle, v);
            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotSpread, Vector3.one);
            Vector3 vSpread = matrix.MultiplyVector(aim);
            Vector3 v3 = ray.origin + vSpread;
            Vector3 screenPoint = CameraRoot.WorldToScreenPoint(v3);
            // Depth is dropped so that only the 2D screen distance counts.
            screenPoint.z = 0;

            width = (screenPoint - _screenCenter).magnitude;
        }

        return width;
    }

    public override float ShotDelay()
    {
        // A FireRate of 600 gives 0.1. A FireRate of 0 gives infinity, since this is float
        // division.
        return 60f / WeaponData.FireRate;
    }
}
