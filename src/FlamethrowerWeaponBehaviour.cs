/*
 * Drives a continuous flamethrower. Pressing fire starts a coroutine that fires once after a delay
 * and then drains the clip each frame for as long as the button is held. Releasing fire stops the
 * effects and clears IsPlayerShooting, which ends the coroutine. An audio wrapper on the
 * shooting-effect object switches between the idle sound and the special shooting sound.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Model;
using ProjectCommon;

public class FlamethrowerWeaponBehaviour : PlayerWeaponBehaviour
{
    #region variables - 변수
    public FlamePlayerWeaponData WeaponData { get; private set; }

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
        get
        {
            return false;
        }
    }

    public override bool IsLoopedAnimation
    {
        get { return true; }
    }

    public override bool CommonAmmoType
    {
        get { return false; }
    }
    #endregion

    #region Unity functions - 유니티 함수

    #endregion

    #region functions - 함수
    public void Init(FlamePlayerWeaponData weaponData)
    {
        WeaponData = weaponData;
        // FireDummy is not set in this method, so the fallback uses whatever value it holds at
        // this point.
        ShootingEffectDummy = Projectiles.Utils.FindTransform(gameObject.transform, WeaponData.ShootingEffectDummyName) ?? FireDummy;
        GameObject shootingEffObj = Utils.LoadAndInstantiateAssetByPath(weaponData.ShootingEffectModel);
        if (shootingEffObj != null)
        {
            _shootingEffect = shootingEffObj.GetComponent<WeaponVisualEffect>();
            _shootingEffect.BindTo(ShootingEffectDummy);

            if (!string.IsNullOrEmpty(WeaponData.SpecialShootingSound))
            {
                _specialShootingSourceWrapper = shootingEffObj.AddComponent<AudioSourceWrapper>();
                _specialShootingSourceWrapper.Init(shootingEffObj.transform);
                // The wrapper is created only when SpecialShootingSound is set, and it is stopped
                // straight after setup.
                _specialShootingSourceWrapper.Stop(0.5f);
            }
        }
        // Starts the idle sound at setup; OnPlayerEndShooting switches back to it after each
        // burst.
        if (_specialShootingSourceWrapper)
        {
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, WeaponData.IdleSound, 0.5f);
        }
        base.Init(WeaponData);
    }

    public override void OnPlayerStartShooting(object delayObj)
    {
        float delayTime = 0;
        // Only a boxed float is accepted as the delay; a null, int or double means no extra delay.
        if (delayObj != null && delayObj.GetType() == typeof(float))
        {
            delayTime = (float)delayObj;
        }
        if (!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
        {
            Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, transform.position);
        }

        if (_specialShootingSourceWrapper)
        {
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, CommonSubWeaponData.SpecialShootingSound, 1f);
        }

        if (WeaponOwnerTransform != null)
        {
            if (_faceFlashEffect != null)
            {
                _faceFlashEffect.FireStart(WeaponOwnerTransform);
            }
        }
        // The coroutine is started by name so that the StopCoroutine by name just before it can
        // end an earlier run, leaving only one loop active.
        StopCoroutine("ShootCoroutine");
        StartCoroutine("ShootCoroutine", delayTime);
    }

    public override void OnPlayerEndShooting()
    {
        CancelAllEffects();
        // The running coroutine notices this at its next frame check and exits.
        IsPlayerShooting = false;
        if (_specialShootingSourceWrapper)
        {
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, WeaponData.IdleSound, 0.5f);
        }
    }

    IEnumerator ShootCoroutine(float delayTime)
    {
        IsPlayerShooting = true;

        // Fire is released during this wait, the flag is false and no shot is fired.
        yield return new WaitForSeconds(delayTime+FIRE_BUTTON_PRESS_DELAY);
        if (IsPlayerShooting)
        {
            SingleShot();
        }
        // Each frame's length is passed to DecBullet, so ammo use follows time held, not frame
        // count. Over 3 seconds, the values passed add up to about 3.
        while (IsPlayerShooting)
        {
            if (CommonSubWeaponData.WeaponClip != null)
            {
                CommonSubWeaponData.WeaponClip.DecBullet(Time.deltaTime);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    protected override void ClearObjects()
    {
        base.ClearObjects();
        //이놈이 Spawn되지 않은 오브젝트라면 여기서 삭제해줘야 한다.
        if (_shootingEffect)
        {
            // The wrapper was added to this same GameObject, so both Destroy calls target one
            // object.
            Destroy(_shootingEffect.gameObject);
        }

        if (_specialShootingSourceWrapper)
        {
            Destroy(_specialShootingSourceWrapper.gameObject);
        }
    }

    protected override void CancelAllEffects()
    {
        base.CancelAllEffects();

        if (_shootingEffect)
        {
            _shootingEffect.Stop();
        }

        if (_specialShootingSourceWrapper)
        {
            _specialShootingSourceWrapper.Stop(0.5f);
        }
    }


    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        // 온타임
        FlamethrowerBullet flameOnTimeBullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile, FireDummy.position, Quaternion.LookRotation(shotRay.direction)) as FlamethrowerBullet;
        if (flameOnTimeBullet != null)
        {
            FlameProjectileLaunchParameters param = new FlameProjectileLaunchParameters();
            param.FirePosition = FireDummy.position;
            param.FireTransform = FireDummy;
            param.StartPosition = shotRay.origin;
            param.EndPosition = shotRay.origin + shotRay.direction; //Default transform forward
            param.weaponData = WeaponData;
            param.PowerExplosion = 35000;
            param.DamageMultiplier = damageMultiplier;
            param.Tag = tag;
            param.WeaponType = WeaponType;
            param.LayerMask = layerMask;
            param.Owner = WeaponOwner;
            param.PlayerVP = CurrentPlayerVP;

            flameOnTimeBullet.Fire(param);
        }
    }

    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);

        if (_shootingEffect != null)
        {
            // Runs after the base shot; this class calls ForcePlay, while the freeze weapon calls
            // Play.
            _shootingEffect.ForcePlay();
        }
    }
    #endregion


}
