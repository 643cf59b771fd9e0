/*
 * Fires a charged railgun shot. OnPlayerStartCharging launches ChargeShootCoroutine, which plays a
 * pre-charge sound and a base charge effect and then polls until charging stops. While charging,
 * Update accumulates _chargeTime. Past MinChargeTime it marks the weapon as able to deal damage
 * and starts a charge sound loop. Past MaxChargeTime it swaps the base effect for the max effect.
 * OnPlayerEndShooting clears _isCharging, so the coroutine cancels the effects and fires one shot
 * that carries _chargeTime. OnPlayerEndCharging instead stops the coroutine without firing.
 */
using UnityEngine;
using System.Collections;

public class RailgunWeaponBehaviour : PlayerWeaponBehaviour
{
    public RailgunPlayerWeaponData WeaponData
    {
        get;
        private set;
    }

    public override BaseWeaponData BaseWeaponData
    {
        get { return WeaponData; }
    }

    public override ShopSubWeaponData ShopSubWeaponData
    {
        get { return WeaponData.ShopSubWeaponData; }
    }

    public override CommonSubWeaponData CommonSubWeaponData
    {
        get { return WeaponData.CommonSubWeaponData; }
    }

    public override bool IsAutomatic
    {
        get { return true; }
    }

    public override bool HasDistort
    {
        get { return false; }
    }

    /// <summary>
    /// Set by the coroutine and cleared on release or abort. Update and the coroutine both read it,
    /// which is how a release reaches the waiting coroutine.
    /// </summary>
    private bool _isCharging = false;
    /// <summary>
    /// True once the damage interpolated for the current charge is above 0. Only then does release
    /// fire a shot.
    /// </summary>
    public bool WeaponChargedWithDamage
    {
        get;
        private set;
    }


    private string   ChargeSound;
    private AudioSourceWrapper _chargeSourceWrapper;	// Sound for charging
    public override float ReloadTime
    {
        get { return WeaponData.ReloadTime; }
    }

    public override ERecoilAnimationType RecoilAnimationType
    {
        get { return WeaponData.RecoilAnimationType; }
    }

    protected WeaponVisualEffect _baseChargeEffect;
    protected WeaponVisualEffect _maxChargeEffect;

    public void Init(RailgunPlayerWeaponData weaponData)
    {
        WeaponData = weaponData;
        // WeaponData is assigned before base.Init because the overridden properties read it.
        base.Init(WeaponData);
        GameObject baseChargeGO = Utils.LoadAndInstantiateAssetByPath(weaponData.BaseChargeEffect);
        if (baseChargeGO != null)
        {
            _baseChargeEffect = baseChargeGO.GetComponent<WeaponVisualEffect>();
            _baseChargeEffect.BindTo(FireDummy);
            // The charge audio lives on the base charge effect object. Both the pre-charge sound
            // and the loop sound play through this one wrapper.
            _chargeSourceWrapper = baseChargeGO.AddComponent<AudioSourceWrapper>();
            _chargeSourceWrapper.Init(_baseChargeEffect.transform);
        }

        GameObject maxChargeGO = Utils.LoadAndInstantiateAssetByPath(weaponData.MaxChargeEffect);
        if (maxChargeGO != null)
        {
            _maxChargeEffect = maxChargeGO.GetComponent<WeaponVisualEffect>();
            _maxChargeEffect.BindTo(FireDummy);
        }
        ChargeSound = weaponData.ChargeSound;
    }

    private float _chargeTime = 0f;
    public void OnPlayerStartCharging()
    {
        StartCoroutine("ChargeShootCoroutine");
    }

    public void OnPlayerEndCharging()
    {
        // The coroutine is stopped before it reaches SingleShot, so an aborted charge never fires.
        // The flags are then reset for the next charge.
        StopCoroutine("ChargeShootCoroutine");
        CancelAllEffects();
        WeaponChargedWithDamage = false;
        _isCharging = false;
    }

    public override void OnPlayerStartShooting(object delayObj)
    {
        // Pressing fire does nothing here. Shots come only from releasing a charge.
        return;
    }

    public override void OnPlayerEndShooting()
    {
        // While charging, cancelling is left to the coroutine, which does it once its loop sees
        // the cleared flag.
        if (!_isCharging)
        {
            CancelAllEffects();
        }
        // The coroutine polls every 0.1 seconds, so the shot follows the release by up to about
        // 0.1 seconds.
        _isCharging = false;

        StartCoroutine(StopAnimation(WeaponData.DelayAfterStopShooting));

        if (_faceFlashEffect != null)
            _faceFlashEffect.FireEnd();
    }

    IEnumerator ChargeShootCoroutine()
    {
        // Charging depends on the base charge effect. Without it the coroutine ends at once and
        // nothing is fired.
        if (_baseChargeEffect != null)
        {
            _chargeTime = 0;
            _isCharging = true;
            if (_chargeSourceWrapper)
            {
                Singleton.SoundManager.PlaySound(_chargeSourceWrapper, SoundManager.SOUND_RAILGUN_PRE_CHARGE, 0.0f);
            }
            _baseChargeEffect.Play();

            // With a middle flash, the face flash runs for the whole charge. Otherwise it is
            // started per shot in PerformSingleShot.
            if (_faceFlashEffect != null && _faceFlashEffect.WithMiddleFlash)
                _faceFlashEffect.FireStart(WeaponOwnerTransform);

            while (_isCharging)
            {
                yield return new WaitForSeconds(0.1f);
            }
            CancelAllEffects();
            if (_chargeSourceWrapper)
			{
				_chargeSourceWrapper.Stop(0.5f);
            }

            // A release before the damage threshold cancels the effects and fires nothing.
            if (WeaponChargedWithDamage)
                SingleShot();
            WeaponChargedWithDamage = false;
        }
    }

    protected override void CancelAllEffects()
    {
        base.CancelAllEffects();
        if (_baseChargeEffect)
        {
            _baseChargeEffect.Stop();
        }
        if (_maxChargeEffect)
        {
            _maxChargeEffect.Stop();
        }
        if (_chargeSourceWrapper)
        {
            _chargeSourceWrapper.Stop(0.5f);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (_isCharging)
        {
            // Charge time grows only while _isCharging is set, so it stops growing at release and
            // the shot reads its final value.
            _chargeTime += Time.deltaTime;

            if (_chargeTime > WeaponData.MinChargeTime)
            {
                // For example, with MinChargeTime 1 and MaxChargeTime 3, a charge of 2 seconds
                // gives 0.5 and a charge of 4 seconds clamps to 1.
                float interpolator = Mathf.Clamp01((_chargeTime - WeaponData.MinChargeTime) / (WeaponData.MaxChargeTime - WeaponData.MinChargeTime));
                if (Mathf.Lerp(WeaponData.MinDamage, WeaponData.MaxDamage, interpolator) > 0)
                    WeaponChargedWithDamage = true;

                //start charging sound loop if it's not playing yet
                if (!_chargeSourceWrapper.Playing() && !_chargeSourceWrapper.Paused())
                {
                    Singleton.SoundManager.PlaySound(_chargeSourceWrapper, SoundManager.SOUND_RAILGUN_CHARGE_LOOP, 0.0f);
                }
            }
            
            // After the max time, this Stop and Play pair runs on every frame of the hold.
            if (_chargeTime > WeaponData.MaxChargeTime)
            {
                if (_baseChargeEffect)
                {
                    _baseChargeEffect.Stop();
                }
                if (_maxChargeEffect)
                {
                    _maxChargeEffect.Play();
                }
            }
        }
    }

    protected override void ClearObjects()
    {
        base.ClearObjects();
        if (_baseChargeEffect)
        {
            DestroyObject(_baseChargeEffect.gameObject);
        }
        if (_maxChargeEffect)
        {
            DestroyObject(_maxChargeEffect.gameObject);
        }
    }

    /// <summary>
    /// This fully replaces the base shot. It spawns the railgun bullet, plays the shot sound at the
    /// fire point and the shoot animation if present, and starts the face flash.
    /// </summary>
    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        RailgunBullet bullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile,
            FireDummy.position,
            Quaternion.LookRotation(shotRay.direction)) as RailgunBullet;

        if (bullet != null)
        {
            RailgunProjectileLaunchParameters parameters = new RailgunProjectileLaunchParameters();
            parameters.FirePosition = FireDummy.position;
			parameters.FireTransform = FireDummy;
            parameters.StartPosition = shotRay.origin;
            parameters.EndPosition = shotRay.origin + shotRay.direction;
            parameters.ChargeTime = _chargeTime;
            parameters.weaponData = WeaponData;
            parameters.PowerExplosion = 35000;
            parameters.DamageMultiplier = damageMultiplier;
            parameters.Tag = tag;
            parameters.WeaponType = WeaponType;
            parameters.LayerMask = layerMask;
            parameters.Owner = WeaponOwner;
            parameters.PlayerVP = CurrentPlayerVP;
            bullet.Fire(parameters);

        }
        if (!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
		{
			Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, FireDummy.position);
		}

        if (_animation != null && _animation[_shootAnimationName] != null)
        {
            _animation.Play(_shootAnimationName);
        }

        if (WeaponOwnerTransform != null && _faceFlashEffect != null && !_faceFlashEffect.WithMiddleFlash)
            _faceFlashEffect.FireStart(WeaponOwnerTransform);
    }
}
