/*
 * Fires X-ray bullets. Whether it is automatic comes from the weapon data rather than being fixed.
 * ProjectileFire builds the launch parameters and fires, then plays the per-shot feedback: the
 * shot sound, the muzzle flash, the shooting and exhaust effects, and the face flash. ShotDelay
 * turns the configured fire rate into seconds between shots.
 */
using UnityEngine;

public class XRayWeaponBehaviour : PlayerWeaponBehaviour
{
    public XRayPlayerWeaponData WeaponData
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
        get { return WeaponData.IsAutomatic; }
    }

    public override bool HasDistort
    {
        get { return false; }
    }

    public void Init(XRayPlayerWeaponData weaponData)
    {
        WeaponData = weaponData;
        // WeaponData is assigned before base.Init because the overridden properties read it.
        base.Init(WeaponData);
    }

    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        XRayBullet bullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile,
            FireDummy.position, 
            Quaternion.LookRotation(shotRay.direction)) as XRayBullet;

        if (bullet != null)
        {
            XRayProjectileLaunchParameters parameters = new XRayProjectileLaunchParameters();
            parameters.FirePosition = FireDummy.position;
			parameters.FireTransform = FireDummy;
            parameters.StartPosition = shotRay.origin;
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
        if (!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
            Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, transform.position);
        if (_muzzleFlash != null)
        {
            // The muzzle flash is bound to FireDummy on every shot before it plays along the shot
            // direction.
            _muzzleFlash.BindTo(FireDummy);
            _muzzleFlash.Play(shotRay.direction);
        }
		if (_shootingEffect != null) 
		{
			_shootingEffect.Play();
		}
		if (_exhaustEffect != null) 
		{
			_exhaustEffect.Play();
		}
        
        // With a middle flash configured, this per-shot start is skipped.
        if (WeaponOwnerTransform != null && _faceFlashEffect != null && !_faceFlashEffect.WithMiddleFlash)
        {
            _faceFlashEffect.FireStart(WeaponOwnerTransform);
        }
    }

    public override float ShotDelay()
    {
        // FireRate is taken as shots per minute. For example, a rate of 120 gives 60 / 120 = 0.5
        // seconds between shots.
        return 60f / WeaponData.FireRate;
    }
}
