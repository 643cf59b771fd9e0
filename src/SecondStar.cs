/*
 * Conditions for earning a second star, each serialized under its own member name.
 */
using PMSerializable;

public enum SecondStar
{
	/// <summary>
	/// The zero value, which is the enum's default when nothing is set.
	/// </summary>
	[Serialize("Fake")]
	Fake = 0,
	[Serialize("Headshot")]
	Headshot = 1,
	[Serialize("Health")]
	Health = 2,
	[Serialize("Multikill")]
	Multikill = 3,
	[Serialize("Rifle")]
	Rifle = 4,
	[Serialize("Machinegun")]
	Machinegun = 5,
	[Serialize("Mine")]
	Mine = 6,
	[Serialize("Grenade")]
	Grenade = 7,
	[Serialize("Bazooka")]
	Bazooka = 8
}
