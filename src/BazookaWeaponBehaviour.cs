/*
 * Fires rockets for the player. Each call spawns a new Rocket from the stored projectile at the
 * fire dummy and launches it toward the aim ray, using the inherited weapon data.
 */
using UnityEngine;
using Assets.Scripts.Model;
using ProjectCommon;

public class BazookaWeaponBehaviour : ShooterPlayerWeaponBehaviour
{
    #region variables - 변수
    #endregion

    #region Unity functions - 유니티 함수

    #endregion

    #region functions - 함수
    public override void ProjectileFire(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        // If the projectile is not a Rocket, nothing is fired. No sound or visual effect is played
        // here either.
        Rocket rocket = ProjectileFactory.InstantiateProjectile(_weaponProjectile, FireDummy.position, Quaternion.LookRotation(shotRay.direction)) as Rocket;
        if (rocket != null)
        {
            WeaponDataProjectileLaunchParameters param = new WeaponDataProjectileLaunchParameters();
            param.FirePosition = FireDummy.position;
            param.FireTransform = FireDummy;
            param.StartPosition = shotRay.origin;
            param.EndPosition = shotRay.origin + shotRay.direction; //Default transform forward
            param.PowerExplosion = 35000;
            param.DamageMultiplier = damageMultiplier;
            param.Tag = tag;
            param.WeaponType = WeaponType;
            param.LayerMask = layerMask;
            param.Owner = WeaponOwner;
            param.PlayerVP = CurrentPlayerVP;
            param.weaponData = WeaponData;
            //subWeaponData가 없으니 -1;
            param.WeaponId = -1;
            
            rocket.Fire(param);
        }
    }
    #endregion
}
