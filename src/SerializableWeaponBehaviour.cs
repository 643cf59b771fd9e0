using UnityEngine;

/// <summary>
/// Weapon of enemy vehicles whose firing values are serialized on the model (and partly
/// overwritten by AITankSpawner from the tank config) instead of read from weapon data.
/// </summary>
public class SerializableWeaponBehaviour : BaseWeaponBehaviour
{
	public Projectile WeaponProjectile;
	/// <summary>
	/// Child searched for the muzzle; the weapon's own transform is used when it is missing.
	/// </summary>
	public string FireDummyName = "FireDummy";
	public WeaponType SerializedWeaponType;
	public EDamageType DamageType = EDamageType.TANK_HUMAN_DAMAGE;
	public float Damage1;
	public float Damage2;
	public float DamageForTank;
	public float Range1;
	public float Range2;
	/// <summary>
	/// Shots per minute.
	/// </summary>
	public float FireRate = 600f;
	public float HeadShotCoef = 1f;
	public float PowerExplosion = 35000f;

	protected override void Awake()
	{
		base.Awake();
		FireDummy = Utils.FindTransform(transform, FireDummyName) ?? transform;
		WeaponType = SerializedWeaponType;
	}
}
