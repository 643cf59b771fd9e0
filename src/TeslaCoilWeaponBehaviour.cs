/*
 * Runs an automatic lightning weapon. Its trigger hold fires one projectile and then drains the
 * clip by frame time until release, or until the bullet reports that it has finished.
 * OnPlayerStartShooting reads an optional float delay, resets the finish flag, starts the sound
 * and the face flash, and launches ShootCoroutine by name. ProjectileFire hands the bullet a
 * callback that sets _needFinishSooting. Once that flag is set, the coroutine stops draining ammo,
 * and NeedFinishSooting exposes the flag.
 */
using UnityEngine;
using System.Collections;

public class TeslaCoilWeaponBehaviour : PlayerWeaponBehaviour 
{
	public TeslaCoilPlayerWeaponData WeaponData
	{
		get;
		private set;
	}

    private float _currentTime = 0;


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
    public override float ReloadTime
    {
        get { return WeaponData.ReloadTime; }
    }

    public override ERecoilAnimationType RecoilAnimationType
    {
        get { return WeaponData.RecoilAnimationType; }
    }

    public override bool IsAutomatic
    {
        get { return true; }
    }

    public override bool HasDistort
    {
        get { return false; }
    }

    public override bool IsLoopedAnimation
    {
        get { return WeaponData.IsLoopedAnimation; }
    }

    /// <summary>
    /// Set only by the bullet's finish callback and cleared on each new trigger press.
    /// </summary>
    private bool _needFinishSooting = false;
    public override bool NeedFinishSooting
    {
        get { return _needFinishSooting; }
    }

    public override bool CommonAmmoType
    {
        get
        {
            return false;
        }
    }

    public void Init(TeslaCoilPlayerWeaponData weaponData)
    {
        WeaponData = weaponData;
        base.Init(weaponData);
    }

    public override void OnPlayerStartShooting(object delayObj)
    {
        float delayTime = 0f;
        if (delayObj != null)
        {
            // Only an exact float is read. Any other boxed type leaves the delay at 0.
            if (delayObj.GetType() == typeof(float))
            {
                delayTime = (float)delayObj;
            }
        }
        if (_specialShootingSourceWrapper)
        {
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, CommonSubWeaponData.SpecialShootingSound, 0.0f);
        }
        _currentTime = WeaponData.DamageMaxHoldTime;
        // Clearing the flag on each press stops an earlier bullet's finish from blocking ammo
        // drain on this hold.
        _needFinishSooting = false;
        if (WeaponOwnerTransform != null && _faceFlashEffect != null)
            _faceFlashEffect.FireStart(WeaponOwnerTransform);
        StartCoroutine("ShootCoroutine", delayTime);
    }

    public override void OnPlayerEndShooting()
    {
        CancelAllEffects();
        IsPlayerShooting = false;
        // The coroutine was started by its string name, which is what lets it be stopped here by
        // the same name.
        StopCoroutine("ShootCoroutine");
    }

    IEnumerator ShootCoroutine(float delayTime)
    {
        IsPlayerShooting = true;
        
        yield return new WaitForSeconds(delayTime + FIRE_BUTTON_PRESS_DELAY);
        // A release during the delay leaves the flag false, so no shot is fired.
        if (IsPlayerShooting)
        {
            SingleShot();
            while (IsPlayerShooting)
            {
                // Once the bullet reports that it has finished, holding the trigger costs no more
                // ammo.
                if(!_needFinishSooting && CommonSubWeaponData.WeaponClip != null)
                    CommonSubWeaponData.WeaponClip.DecBullet(Time.deltaTime);//bullet reduce
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        LightningBullet bullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile, 
            FireDummy.position, 
            Quaternion.LookRotation(shotRay.direction)) as LightningBullet;

        if (bullet != null)
        {
            LightningProjectileLaunchParameters parameters = new LightningProjectileLaunchParameters();
            parameters.FirePosition = FireDummy.position;
            parameters.FireTransform = FireDummy;
            parameters.StartPosition = shotRay.origin;
            parameters.EndPosition = shotRay.origin + shotRay.direction;
            parameters.weaponData = this.WeaponData;
            parameters.PowerExplosion = 35000;
            parameters.DamageMultiplier = damageMultiplier;
            parameters.Tag = tag;
            parameters.WeaponType = WeaponType;
            parameters.LayerMask = layerMask;
            parameters.Owner = this.WeaponOwner;
            parameters.PlayerVP = CurrentPlayerVP;
            bullet.Fire(parameters);
            // The callback captures this weapon and sets the shared flag whenever the bullet
            // invokes it.
            bullet.SetDelegateSootingFinish(() => 
            {
                _needFinishSooting = true;
            });
        }
    }
}
