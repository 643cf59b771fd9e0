/*
 * Shooter player weapon data whose only change is that InitWeapon attaches a
 * BazookaWeaponBehaviour and initialises it with this object.
 */
using UnityEngine;

public class BazookaPlayerWeaponData : ShooterPlayerWeaponData
{
	public override BaseWeaponBehaviour InitWeapon(GameObject weaponModel)
	{
		BazookaWeaponBehaviour bazookaWeaponBehaviour = weaponModel.AddComponent<BazookaWeaponBehaviour>();
		bazookaWeaponBehaviour.Init(this);
		return bazookaWeaponBehaviour;
	}
}
