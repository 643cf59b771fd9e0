/*
 * Fires long-range rockets from an AI-controlled tank gun at a given point. The public
 * PerformSingleShot(Vector3, VantagePoint) picks a layer mask from the owner's side and builds a
 * ray from FireDummy toward the target. It passes that ray to the override, then plays the shot
 * sound. The override creates a Rocket through ProjectileFactory, copies this weapon's damage,
 * range and explosion settings into launch parameters and fires it, then always runs the base shot
 * logic.
 */
using UnityEngine;

/// <summary>
/// Поведение оружия Гаубиц на вражеских танках. От стандартного поведения отличается только тем, что выпускает ракету
/// дальнего радиуса действия.
/// </summary>
public class GunTankWeaponBehaviour : SerializableWeaponBehaviour 
{
	/// <summary>
	/// Sound played at FireDummy after each targeted shot; a null or empty value means the shot is
	/// silent.
	/// </summary>
	public string GunTankShotSound;

	public GunTankWeaponBehaviour()
	{
		
	}

	protected override void Awake ()
	{
		base.Awake ();

	}

    /// <summary>
    /// Производит выстрел по указанной точке из оружия врагов.
    /// </summary>
	public void PerformSingleShot(Vector3 target, VantagePoint playerVP)
	{
		// 65535 sets bits 0 to 15, so without an AIBehaviour the shot can hit objects on layers 0
		// through 15 only.
		int layerMask = 65535;

		AIBehaviour ownerAi = this.GetComponent<AIBehaviour>();
		if (ownerAi != null)
		{
			// Allied tanks ignore the player and ally layers, and enemy tanks ignore the enemy
			// layer, so neither side hits its own units.
			if (ownerAi.Ally)
				layerMask = ~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer);
			else
				layerMask = ~(1 << Const.EnemyLayer);
		}
			
		// The shot uses a neutral damage multiplier of 1 and no tag.
		this.PerformSingleShot(new Ray(this.FireDummy.position, target - this.FireDummy.position), 1.0f, null, layerMask, playerVP);

		if (!string.IsNullOrEmpty(GunTankShotSound))
		{
			Singleton.SoundManager.PlaySound(GunTankShotSound, FireDummy.position);
		}
	}

	public override void PerformSingleShot(Ray shotRay, float damageMultiplier, string tag, int layerMask, VantagePoint CurrentPlayerVP)
    {
        // The cast gives null when the configured projectile is not a Rocket; then nothing is
        // launched, but the base call below still runs.
        Rocket rocket = ProjectileFactory.InstantiateProjectile(WeaponProjectile,
                                                       this.FireDummy.position,
                                                       Quaternion.LookRotation(shotRay.direction)) as Rocket;
        if (rocket != null)
        {
            SerializableProjectileLaunchParameters parameters = new SerializableProjectileLaunchParameters();
            parameters.FireTransform = FireDummy;
            parameters.FirePosition = this.FireDummy.position;
            parameters.StartPosition = shotRay.origin;
            // Unity normalizes a Ray's direction, so EndPosition is exactly one unit along the
            // shot from its origin.
            parameters.EndPosition = shotRay.origin + shotRay.direction;
            parameters.Damage1 = this.Damage1;
            parameters.Damage2 = this.Damage2;
            parameters.DamageForTank = this.DamageForTank;
            parameters.Range1 = this.Range1;
            parameters.Range2 = this.Range2;
            parameters.DamageMultiplier = damageMultiplier;
            parameters.HeadShotCoef = HeadShotCoef;
            parameters.Tag = tag;
            parameters.WeaponType = this.WeaponType;
            parameters.LayerMask = layerMask;
            parameters.Owner = this.WeaponOwner;
            parameters.PowerExplosion = PowerExplosion;
            parameters.PlayerVP = CurrentPlayerVP;
            parameters.DamageType = this.DamageType;

            // Only a multiplier strictly above 1 marks the shot as overpowered; exactly 1.0 does
            // not.
            if (damageMultiplier > 1.0f)
            {
                parameters.Overpowered = true;
            }

            rocket.Fire(parameters);
        }

        base.PerformSingleShot(shotRay, damageMultiplier, tag, layerMask, CurrentPlayerVP);
    }
}
