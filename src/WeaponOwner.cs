/*
 * Who fired a weapon, with None at zero; LandMine and Decoration are serialized but have no Label.
 */
using NGUI.Meta;
using PMSerializable;

public enum WeaponOwner
{
	[Serialize("None")]
	None = 0,
	[Label("PLAYER")]
	[Serialize("PLAYER")]
	Player = 1,
	[Label("ALLY")]
	[Serialize("ALLY")]
	Ally = 2,
	[Label("ENEMY_HUMAN")]
	[Serialize("ENEMY_HUMAN")]
	EnemyHuman = 3,
	[Label("ENEMY_TANK")]
	[Serialize("ENEMY_TANK")]
	EnemyTank = 4,
	/// <summary>
	/// Labeled and serialized as ENEMY_AIR even though the member is named EnemyAirPlane.
	/// </summary>
	[Label("ENEMY_AIR")]
	[Serialize("ENEMY_AIR")]
	EnemyAirPlane = 5,
	[Serialize("LANDMINE")]
	LandMine = 6,
	[Serialize("DECORATION")]
	Decoration = 7
}
