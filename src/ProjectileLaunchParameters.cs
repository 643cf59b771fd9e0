/*
 * Holds the data a weapon hands to a projectile at launch: positions, target layers, owner, weapon
 * type and damage settings. Only AIHumanProjectileLaunchParameters derives from the abstract
 * ProjectileLaunchParameters. The other classes stand alone, each with its own copy of the shared
 * fields, and each is read by its matching projectile: the gravity set by GravityBullet and
 * GravityField, the freeze set by FreezeBullet. Their damage multiplier and fire rate getters feed
 * BulletHitManager.
 */
using UnityEngine;

/// <summary>
/// Параметры запуска снаряда
/// </summary>
public abstract class ProjectileLaunchParameters
{
    /// <summary>
    /// FirePosition is the muzzle, while StartPosition and EndPosition define the aim ray.
    /// InstantaneousBullet treats a StartPosition that differs from FirePosition as aiming from
    /// another point.
    /// </summary>
    public Vector3 FirePosition     = Vector3.zero;	
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	/// <summary>
	/// The default 65535 sets bits 0 to 15, i.e. layers 0 through 15. The projectiles here replace
	/// it with owner-based masks before raycasting.
	/// </summary>
	public int LayerMask 			= 65535;	
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
    public int WeaponId             = -1;
	public int KillMessageId		= -1;

	/// <summary>
	/// The range is the distance from the ray origin to the hit point, as InstantaneousBullet
	/// passes it.
	/// </summary>
	public abstract float GetDamage (float range);
	public abstract float GetDamage1 ();
	public abstract float GetDamage2 ();
	public abstract float GetRange1 ();
	public abstract float GetRange2 ();
	public abstract float GetDamageForTank();
	/// <summary>
	/// This multiplier is what BulletHitManager receives alongside each hit descriptor.
	/// </summary>
	public abstract float GetDamageMultiplier();
	public abstract float GetHeadShotCoef();
	public abstract float GetPowerExplosion();
	public abstract bool GetOverpowered();
	public abstract VantagePoint GetPlayerVP();
	public abstract float GetInstaKillChance();
	/// <summary>
	/// Fire rate is passed with each hit to BulletHitManager, and its value differs by class, as
	/// the implementations below show.
	/// </summary>
	public abstract float GetFireRate();
}

public class LightningProjectileLaunchParameters
{
	public Vector3 FirePosition     = Vector3.zero;
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	public int LayerMask 			= 65535;
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
	public float DamageMultiplier;	//Множитель урона
	public float PowerExplosion;
	public TeslaCoilPlayerWeaponData weaponData;
	public VantagePoint PlayerVP;

	/// <summary>
	/// Overpowered means any multiplier above 1: 1.5 counts, exactly 1.0 does not.
	/// </summary>
	public bool GetOverpowered() { return DamageMultiplier > 1.0f; }

	/// <summary>
	/// Lightning, flame and freeze parameters report -1 as fire rate; railgun parameters report 1.
	/// </summary>
	public float GetFireRate() { return -1; }
	public float GetDamageMultiplier() { return DamageMultiplier; }
}

public class AIHumanProjectileLaunchParameters : ProjectileLaunchParameters
{
	/// <summary>
	/// AI shots carry their own multiplier, while damage, ranges, head shot factor and fire rate
	/// come from the AI weapon data.
	/// </summary>
	public float DamageMultiplier;				//Множитель урона
	public float PowerExplosion;
	public AIHumanWeaponData weaponData;
	public VantagePoint PlayerVP;

	public override float GetDamage(float range) { return weaponData.GetDamage(range); }
	public override float GetDamage1() { return weaponData.Damage1; }
	public override float GetDamage2() { return weaponData.Damage2; }
	public override float GetRange1() { return weaponData.Range1; }
	public override float GetRange2() { return weaponData.Range2; }
	public override float GetDamageForTank() { return weaponData.GetDamageForTank(); }
	public override float GetDamageMultiplier() { return DamageMultiplier; }
	public override float GetHeadShotCoef() { return weaponData.GetHeadShotCoef(); }
	public override float GetPowerExplosion() { return PowerExplosion; }
	public override bool GetOverpowered() { return DamageMultiplier > 1.0f; }
	public override VantagePoint GetPlayerVP() { return PlayerVP; }
	/// <summary>
	/// This is always 0, so AI hitscan shots can never roll an instakill.
	/// </summary>
	public override float GetInstaKillChance() { return 0; }

	public override float GetFireRate() { return weaponData.FireRate; }
}

public class GravityProjectileLaunchParameters
{
	public Vector3 FirePosition     = Vector3.zero;
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	public int LayerMask 			= 65535;
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
	public float DamageMultiplier;	//Множитель урона
	public float PowerExplosion;
	public AntiGravityPlayerWeaponData weaponData;
	public VantagePoint PlayerVP;

	public bool GetOverpowered() { return DamageMultiplier > 1.0f; }

	/// <summary>
	/// The anti-gravity fire rate is divided by 60, so a weapon data value of 120 gives 2.
	/// </summary>
	public float GetFireRate() { return weaponData.FireRate / 60f; }
	public float GetDamageMultiplier() {  return DamageMultiplier; }
}

public class BurnProjectileLaunchParameters
{
	public Vector3 FirePosition     = Vector3.zero;
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	public int LayerMask 			= 65535;
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
	public float DamageMultiplier;	//Множитель урона
	public float PowerExplosion;
	public VantagePoint PlayerVP;
    public int WeaponId             = -1;
	/// <summary>
	/// Burn parameters carry area, duration, self damage and plague values directly instead of
	/// through a weapon data object. They have no fire rate or multiplier getter.
	/// </summary>
	public float aoe;
	public float duration;
	public float selfDamage;
	public float plagueDamage;
	public float plagueDuration;
	public float plagueChance;

	public bool GetOverpowered() { return DamageMultiplier > 1.0f; }
}

public class FlameProjectileLaunchParameters
{
	public Vector3 FirePosition     = Vector3.zero;
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	public int LayerMask 			= 65535;
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
	public float DamageMultiplier;	//Множитель урона
	public float PowerExplosion;
	public FlamePlayerWeaponData weaponData;
	public VantagePoint PlayerVP;

	public bool GetOverpowered() { return DamageMultiplier > 1.0f; }

	public float GetFireRate() { return -1; }
	public float GetDamageMultiplier() {  return DamageMultiplier; }
}

public class RailgunProjectileLaunchParameters
{
	public Vector3 FirePosition     = Vector3.zero;
	public Vector3 StartPosition 	= Vector3.zero;
	public Vector3 EndPosition 		= Vector3.zero;
	public Transform FireTransform;
	public int LayerMask 			= 65535;
	public string Tag;
	public WeaponOwner Owner;
	public WeaponType WeaponType;
	public EDamageType DamageType;	//Слой попадания
	public float DamageMultiplier;	//Множитель урона
	public float PowerExplosion;
	public RailgunPlayerWeaponData weaponData;
	public VantagePoint PlayerVP;
	public float ChargeTime;

	public bool GetOverpowered() { return DamageMultiplier > 1.0f; }

	public float GetFireRate() { return 1; }
	public float GetDamageMultiplier() {  return DamageMultiplier; }
}

public class FreezeProjectileLaunchParameters
{
    public Vector3 FirePosition = Vector3.zero;
    public Vector3 StartPosition = Vector3.zero;
    public Vector3 EndPosition = Vector3.zero;
    public Transform FireTransform;
    public int LayerMask = 65535;
    public string Tag;
    public WeaponOwner Owner;
    public WeaponType WeaponType;
    public EDamageType DamageType;	//Слой попадания
    public float DamageMultiplier;	//Множитель урона
    public float PowerExplosion;
    /// <summary>
    /// FreezeBullet reads damage, AOE, freeze chances and duration from this weapon data. It reads
    /// DamageMultiplier directly for both damage and tank damage.
    /// </summary>
    public FreezePlayerWeaponData weaponData;
    public VantagePoint PlayerVP;

    public bool GetOverpowered() { return DamageMultiplier > 1.0f; }

    public float GetFireRate() { return -1; }
    public float GetDamageMultiplier() { return DamageMultiplier; }
}
