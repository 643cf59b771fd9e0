/*
 * Gives a weapon's fire point transform and the name of its bullet trail.
 */
using UnityEngine;

public interface IWeaponParameters
{
	Transform FireDummy { get; }

	string BulletTrailName { get; }
}
