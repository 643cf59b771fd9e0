/*
 * Weapon kinds, each with a serialized name and most with a display label, and some with a
 * localization key; wherever a Label or Serialize string is present, it matches the member name.
 */
using NGUI.Meta;
using PMSerializable;

public enum WeaponType
{
	/// <summary>
	/// NONE is the zero default and carries only a serialized name.
	/// </summary>
	[Serialize("NONE")]
	NONE = 0,
	[ClassifierIgnore]
	[LocalizedName("3603_WEAPON_NAME_RIFLE")]
	[Label("RIFLE")]
	[Serialize("RIFLE")]
	RIFLE = 1,
	[ClassifierIgnore]
	[LocalizedName("3602_WEAPON_NAME_MAG")]
	[Label("MACHINE_GUN")]
	[Serialize("MACHINE_GUN")]
	MACHINE_GUN = 2,
	[ClassifierIgnore]
	[LocalizedName("3608_WEAPON_NAME_BAZOOKA")]
	[Label("ROCKET_LAUNCHER")]
	[Serialize("ROCKET_LAUNCHER")]
	ROCKET_LAUNCHER = 3,
	[ClassifierIgnore]
	[LocalizedName("3604_WEAPON_NAME_AIRSTR")]
	[Label("AIR_STRIKE")]
	[Serialize("AIR_STRIKE")]
	AIR_STRIKE = 4,
	/// <summary>
	/// Values 5 to 8 (STATIONARY_MAXON through AIHUMAN) have labels but no localization key.
	/// </summary>
	[ClassifierIgnore]
	[Label("STATIONARY_MAXON")]
	[Serialize("STATIONARY_MAXON")]
	STATIONARY_MAXON = 5,
	[ClassifierIgnore]
	[Label("STATIONARY_BROWING")]
	[Serialize("STATIONARY_BROWING")]
	STATIONARY_BROWING = 6,
	[ClassifierIgnore]
	[Label("ENEMY_STATIONARY")]
	[Serialize("ENEMY_STATIONARY")]
	ENEMY_STATIONARY = 7,
	[ClassifierIgnore]
	[Label("AIHUMAN")]
	[Serialize("AIHUMAN")]
	AIHUMAN = 8,
	[ClassifierIgnore]
	[LocalizedName("3607_WEAPON_NAME_GRENADE")]
	[Label("GRENADE")]
	[Serialize("GRENADE")]
	GRENADE = 9,
	[ClassifierIgnore]
	[Label("QUADZOOKA")]
	[LocalizedName("3609_WEAPON_NAME_QUADROZOOKA")]
	[Serialize("QUADZOOKA")]
	QUADZOOKA = 10,
	/// <summary>
	/// This PSYCHO uses the same pistol localization key as WeaponHitType.PSYCHO, but its value is
	/// 11 here and 1 there.
	/// </summary>
	[ClassifierIgnore]
	[Label("PSYCHO")]
	[LocalizedName("3614_WEAPON_NAME_PISTOL")]
	[Serialize("PSYCHO")]
	PSYCHO = 11,
	[ClassifierIgnore]
	[Label("FREEZE")]
	[LocalizedName("3617_WEAPON_NAME_FREEZE")]
	[Serialize("FREEZE")]
	FREEZE = 12,
	/// <summary>
	/// Names shared with WeaponHitType carry different numbers, for example ANTI_TANK is 13 here
	/// and 7 there, so a numeric cast between the two enums does not keep the name.
	/// </summary>
	[ClassifierIgnore]
	[LocalizedName("3612_WEAPON_NAME_ANTITANK")]
	[Label("ANTI_TANK")]
	[Serialize("ANTI_TANK")]
	ANTI_TANK = 13,
	[ClassifierIgnore]
	[Label("RAILGUN")]
	[LocalizedName("3622_WEAPON_NAME_RAILGUN")]
	[Serialize("RAILGUN")]
	RAILGUN = 14,
	[ClassifierIgnore]
	[Label("FLAMETHROWER")]
	[LocalizedName("3601_WEAPON_NAME_FLAME")]
	[Serialize("FLAMETHROWER")]
	FLAMETHROWER = 15,
	[ClassifierIgnore]
	[Label("ANTI_GRAVITY")]
	[LocalizedName("3619_WEAPON_NAME_ANTIGR")]
	[Serialize("ANTI_GRAVITY")]
	ANTI_GRAVITY = 16,
	[ClassifierIgnore]
	[Label("XRAY")]
	[LocalizedName("3616_WEAPON_NAME_XRAY")]
	[Serialize("XRAY")]
	XRAY = 17,
	[ClassifierIgnore]
	[Label("TESLA")]
	[LocalizedName("3621_WEAPON_NAME_TESLA")]
	[Serialize("TESLA")]
	TESLA = 18,
	/// <summary>
	/// SHOTGUN has no counterpart in WeaponHitType.
	/// </summary>
	[ClassifierIgnore]
	[Label("SHOTGUN")]
	[LocalizedName("3725_WEAPON_NAME_SHOTGUN")]
	[Serialize("SHOTGUN")]
	SHOTGUN = 19,
	/// <summary>
	/// Values 20 to 24 (the AIHUMAN variants) have only a serialized name, with no
	/// ClassifierIgnore, Label or LocalizedName, unlike values 1 to 19.
	/// </summary>
	[Serialize("AIHUMAN_FREEZE")]
	AIHUMAN_FREEZE = 20,
	[Serialize("AIHUMAN_PSYCHO")]
	AIHUMAN_PSYCHO = 21,
	[Serialize("AIHUMAN_FLAME")]
	AIHUMAN_FLAME = 22,
	[Serialize("AIHUMAN_POISON")]
	AIHUMAN_POISON = 23,
	[Serialize("AIHUMAN_TESLA")]
	AIHUMAN_TESLA = 24
}
