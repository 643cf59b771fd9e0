/*
 * Runs an automatic weapon whose trigger hold fires one projectile and then keeps draining the
 * clip by frame time until release. Init binds a shooting effect and an optional special sound.
 * OnPlayerStartShooting reads an optional delay, starts the sound and the face flash, and launches
 * ShootCoroutine by name. OnPlayerEndShooting cancels the effects and stops that coroutine. Each
 * frame, Update turns the shooting effect toward a point ahead along the screen-centre ray.
 * ProjectileFire builds the launch parameters for the surrender bullet.
 */
using UnityEngine;
using System.Collections;

public class PsychoWeaponBehaviour : PlayerWeaponBehaviour
{
    public PsychoPlayerWeaponData WeaponData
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

    public override bool CommonAmmoType
    {
        get
        {
            return false;
        }
    }

    public void Init(PsychoPlayerWeaponData weaponData)
    {
        WeaponData = weaponData;
		// When no transform matches the configured dummy name, the effect falls back to FireDummy.
		ShootingEffectDummy = Utils.FindTransform(gameObject.transform, WeaponData.ShootingEffectDummyName) ?? FireDummy;
        GameObject shootingEffectGO = Utils.LoadAndInstantiateAssetByPath(weaponData.ShootingEffectModel);
        if (shootingEffectGO != null)
        {
            _shootingEffect = shootingEffectGO.GetComponent<WeaponVisualEffect>();
			_shootingEffect.BindTo(ShootingEffectDummy);

            // The audio wrapper is created only when the data names a special sound. Every later
            // use checks the wrapper first.
            if (!string.IsNullOrEmpty(WeaponData.SpecialShootingSound))
            {
                _specialShootingSourceWrapper = shootingEffectGO.AddComponent<AudioSourceWrapper>();
                _specialShootingSourceWrapper.Init(shootingEffectGO.transform);
                _specialShootingSourceWrapper.Stop(0.5f);
            }
        }
        // WeaponData is assigned before base.Init because the overridden properties, such as
        // CommonSubWeaponData, read it.
        base.Init(weaponData);
    }



    public override void OnPlayerStartShooting(object delayObj)
    {
        float delayTime = 0f;
        if (delayObj != null)
        {
            // The type check is exact. A boxed int or double is ignored and the delay stays 0, so
            // only a float delay has any effect.
            if (delayObj.GetType() == typeof(float))
            {
                delayTime = (float)delayObj;
            }
        }
        if (_specialShootingSourceWrapper)
        {
           Singleton.SoundManager.PlaySound(_specialShootingSourceWrapper, CommonSubWeaponData.SpecialShootingSound, 0.0f);
        }
        if (WeaponOwnerTransform != null && _faceFlashEffect != null)
            _faceFlashEffect.FireStart(WeaponOwnerTransform);
        // The coroutine is started by its string name so that StopCoroutine with the same name in
        // OnPlayerEndShooting can stop it.
        StartCoroutine("ShootCoroutine", delayTime);
    }

    public override void OnPlayerEndShooting()
    {
        // Effects are cancelled before the flag is cleared; the coroutine is stopped by name so it
        // cannot fire again.
        CancelAllEffects();
        StopCoroutine("ShootCoroutine");
        IsPlayerShooting = false;
    }

    IEnumerator ShootCoroutine(float delayTime)
    {
        IsPlayerShooting = true;
        
        yield return new WaitForSeconds(delayTime + FIRE_BUTTON_PRESS_DELAY);
        // The flag is checked again after the wait, so a release during the delay fires nothing.
        if(IsPlayerShooting)
        {
            // Only one shot is fired per hold. The rest of the hold only drains ammo.
            SingleShot();
            while (IsPlayerShooting)
            {
                if (CommonSubWeaponData.WeaponClip != null)
                    CommonSubWeaponData.WeaponClip.DecBullet(Time.deltaTime);//bullet reduce
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// The base shot runs first, and then the shooting effect is replayed on top of it.
    /// </summary>
    public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);

        if (_shootingEffect != null)
        {
            _shootingEffect.Play();
        }
    }


    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        SurrenderBullet bullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile, 
            FireDummy.position, 
            Quaternion.LookRotation(shotRay.direction)) as SurrenderBullet;

        if (bullet != null)
        {
            SurrenderProjectileLaunchParameters parameters = new SurrenderProjectileLaunchParameters();
            parameters.FirePosition = FireDummy.position;
            parameters.FireTransform = FireDummy;
            parameters.StartPosition = shotRay.origin;
            // The end point lies one direction length past the ray origin, which gives the bullet
            // its aim direction.
            parameters.EndPosition = shotRay.origin + shotRay.direction;
            parameters.weaponData = this.WeaponData;
            parameters.PowerExplosion = 35000;
            parameters.DamageMultiplier = damageMultiplier;
            parameters.Tag = tag;
            parameters.WeaponType = this.WeaponType;
            parameters.LayerMask = layerMask;
            parameters.Owner = this.WeaponOwner;
            parameters.PlayerVP = CurrentPlayerVP;
            bullet.Fire(parameters);
        }
    }

    protected override void CancelAllEffects()
    {
        
        if (_shootingEffect)
        {
            _shootingEffect.Stop();
        }
        if (_specialShootingSourceWrapper)
        {
            _specialShootingSourceWrapper.Stop(0.5f);
        }
        if (_faceFlashEffect != null)
        {
            // The flash fades from its current brightness rather than cutting off.
            _faceFlashEffect.FireEnd();
        }
    }

    protected override void ClearObjects()
    {
        base.ClearObjects();
        
        if (_shootingEffect)
        {
            // The shooting effect is instantiated in Init as a separate object, so it has to be
            // destroyed explicitly here.
            DestroyObject(_shootingEffect.gameObject);
        }
        
    }

    protected override void Update()
    {
        base.Update();

        if (CameraRoot.Exists && _shootingEffect != null)
        {
            // For example, with the camera at the origin looking along +Z, the target is (0, 0.1,
            // 8) and the vector is that point minus the effect's position.
            Vector3 shotDir = CameraRoot.ScreenCenterRay.origin + CameraRoot.ScreenCenterRay.direction * 8f + Vector3.up * 0.1f - _shootingEffect.transform.position; //for little aim correction
            shotDir = _shootingEffect.transform.worldToLocalMatrix * shotDir; //only local space
            // This composes onto the current local rotation each frame rather than replacing it.
            _shootingEffect.transform.localRotation *= Quaternion.LookRotation(shotDir);
        }

    }

}
