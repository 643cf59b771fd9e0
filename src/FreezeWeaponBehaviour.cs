/*
 * Drives a continuous freeze weapon. Pressing fire starts the special sound and face flash, then
 * runs a coroutine that fires once after a delay and drains the clip each frame while fire is
 * held. Releasing fire cancels the effects and clears IsPlayerShooting, which ends that loop.
 * Every frame, Update turns the shooting effect toward a point in front of the camera.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Model;
using ProjectCommon;

public class FreezeWeaponBehaviour : PlayerWeaponBehaviour
{
    #region variables - 변수
    public FreezePlayerWeaponData WeaponData { get; private set; }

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
        // Unlike the flamethrower, looping comes from the weapon data rather than always being
        // true.
        get { return WeaponData.IsLoopedAnimation; }
    }

    public override bool CommonAmmoType
    {
        get { return false; }
    }
    #endregion

    #region Unity functions - 유니티 함수

    #endregion

    #region functions - 함수
    public void Init(FreezePlayerWeaponData weaponData)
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
                _specialShootingSourceWrapper.Stop(0.5f);
            }
        }

        base.Init(WeaponData);
    }

    public override void OnPlayerStartShooting(object delayObj)
    {
        float delayTime = 0;
        if (delayObj != null && delayObj.GetType() == typeof(float))
        {
            delayTime = (float)delayObj;
        }

        if (_specialShootingSourceWrapper)
        {
            // The same sound call as the flamethrower but with 0f, and no idle sound is played at
            // setup or after shooting.
            Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, CommonSubWeaponData.SpecialShootingSound, 0f);
        }

        if (WeaponOwnerTransform != null)
        {
            if (_faceFlashEffect != null)
            {
                _faceFlashEffect.FireStart(WeaponOwnerTransform);
            }
        }
        // Stopping by name first means a second press restarts the loop instead of running two at
        // once.
        StopCoroutine("ShootCoroutine");
        StartCoroutine("ShootCoroutine", delayTime);
    }

    public override void OnPlayerEndShooting()
    {
        CancelAllEffects();
        IsPlayerShooting = false;
    }

    IEnumerator ShootCoroutine(float delayTime)
    {
        IsPlayerShooting = true;

        // Fire is released during this wait, the flag is false and no shot is fired.
        yield return new WaitForSeconds(delayTime + FIRE_BUTTON_PRESS_DELAY);
        if (IsPlayerShooting)
        {
            SingleShot();
        }
        // Each frame's duration is passed to DecBullet until OnPlayerEndShooting clears the flag.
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
        // If the projectile is not a FreezeBullet, nothing is fired.
        FreezeBullet flameOnTimeBullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile, FireDummy.position, Quaternion.LookRotation(shotRay.direction)) as FreezeBullet;
        if (flameOnTimeBullet != null)
        {
            FreezeProjectileLaunchParameters param = new FreezeProjectileLaunchParameters();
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
            _shootingEffect.Play();
        }
    }

    protected override void Update()
    {
        base.Update();

        //슛팅이펙트는 얼음 나오는 방향으로 향해야 합니다.
        if (CameraRoot.Exists && _shootingEffect != null)
        {
            // The target is 8 units along the screen-centre ray and raised by 0.1; subtracting the
            // effect's position gives the world direction to it.
            Vector3 aimDirection = (CameraRoot.ScreenCenterRay.origin + CameraRoot.ScreenCenterRay.direction * 8 + Vector3.up * 0.1f) - _shootingEffect.transform.position;
            // The implicit Vector3 to Vector4 conversion sets w to 0, so only rotation and scale
            // apply and the result is a direction in the effect's local space.
            aimDirection = _shootingEffect.transform.worldToLocalMatrix * aimDirection;
            // Applies the turn on top of the current rotation each frame. Once the effect faces
            // the target, the local direction is its forward axis, LookRotation gives identity and
            // the rotation stops changing.
            _shootingEffect.transform.localRotation *= Quaternion.LookRotation(aimDirection);
        }
    }

    #endregion


}
