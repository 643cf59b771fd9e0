/*
 * Fires gravity projectiles for the player. Init binds the weapon data and fire dummy before
 * handing over to the base class. ProjectileFire spawns a fresh GravityBullet per shot and plays
 * the shot's sound and effects. ShotDelay turns the data's fire rate into seconds between shots.
 */
using UnityEngine;
using Assets.Scripts.Model;
using ProjectCommon;

public class AntiGravityWeaponBehaviour : PlayerWeaponBehaviour
{
    #region variables - 변수
    public AntiGravityPlayerWeaponData WeaponData { get; private set; }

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
        get
        {
            return false;
        }
    }
    #endregion

    #region Unity functions - 유니티 함수

    #endregion

    #region functions - 함수
    public void Init(AntiGravityPlayerWeaponData weaponData)
    {
        WeaponData = weaponData;

        FireDummy = Projectiles.Utils.FindTransform(gameObject.transform, WeaponData.FireDummyName) ?? transform;
        // WeaponData is set first so that the overridden properties above, which all read it, are
        // non-null if base.Init uses them.
        base.Init(WeaponData);
    }

    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        // A new instance is spawned for each shot, facing along the ray. If the projectile is not
        // a GravityBullet, nothing is fired, but the sound and effects below still play.
        GravityBullet gravityBullet = ProjectileFactory.InstantiateProjectile(_weaponProjectile, FireDummy.position, Quaternion.LookRotation(shotRay.direction)) as GravityBullet;
        if (gravityBullet != null)
        {
            GravityProjectileLaunchParameters param = new GravityProjectileLaunchParameters();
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

            gravityBullet.Fire(param);
        }

        if (!string.IsNullOrEmpty(WeaponData.ShotSoundPath))
        {
            // The sound plays at the weapon's own position rather than at the fire dummy.
            Singleton.SoundManager.PlaySound(WeaponData.ShotSoundPath, transform.position);	
        }

        if (_muzzleFlash != null)
        {
            // The flash is bound to the fire dummy again before every shot.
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
        if (WeaponOwnerTransform != null)
        {
            if (_faceFlashEffect != null && _faceFlashEffect.WithMiddleFlash == false)
            {
                _faceFlashEffect.FireStart(WeaponOwnerTransform);
            }
        }
    }

    public override float ShotDelay()
    {
        // FireRate is treated as shots per minute: 60 divided by it gives the seconds between
        // shots, so a rate of 30 gives 2.
        return (60 / WeaponData.FireRate);
    }
    #endregion


}
