/*
 * Weapon hit classes, each with a serialized name and most with a display label, and some with a
 * localization key.
 */
using NGUI.Meta;
using PMSerializable;

public enum WeaponHitType
{
	/// <summary>
	/// NONE is the zero default and lacks the ClassifierIgnore attribute that every value from 1 to
	/// 11 carries.
	/// </summary>
	[Serialize("NONE")]
	NONE = 0,
	/// <summary>
	/// PSYCHO is labeled PISTOL but serialized as PSYCHO, so saved data keeps the PSYCHO name.
	/// </summary>
	[ClassifierIgnore]
	[LocalizedName("3614_WEAPON_NAME_PISTOL")]
	[Label("PISTOL")]
	[Serialize("PSYCHO")]
	PSYCHO = 1,
	/// <summary>
	/// FREEZE has no localization key here, while WeaponType.FREEZE has one.
	/// </summary>
	[ClassifierIgnore]
	[Label("FREEZE")]
	[Serialize("FREEZE")]
	FREEZE = 2,
	[ClassifierIgnore]
	[Label("FLAMETHROWER")]
	[LocalizedName("3601_WEAPON_NAME_FLAME")]
	[Serialize("FLAMETHROWER")]
	FLAMETHROWER = 3,
	[ClassifierIgnore]
	[Label("TESLA")]
	[LocalizedName("3621_WEAPON_NAME_TESLA")]
	[Serialize("TESLA")]
	TESLA = 4,
	[ClassifierIgnore]
	[Label("XRAY")]
	[LocalizedName("3616_WEAPON_NAME_XRAY")]
	[Serialize("XRAY")]
	XRAY = 5,
	[ClassifierIgnore]
	[Label("ANTI_GRAVITY")]
	[LocalizedName("3619_WEAPON_NAME_ANTIGR")]
	[Serialize("ANTI_GRAVITY")]
	ANTI_GRAVITY = 6,
	[ClassifierIgnore]
	[Label("ANTI_TANK")]
	[Serialize("ANTI_TANK")]
	ANTI_TANK = 7,
	[ClassifierIgnore]
	[Label("RAILGUN")]
	[LocalizedName("3622_WEAPON_NAME_RAILGUN")]
	[Serialize("RAILGUN")]
	RAILGUN = 8,
	[ClassifierIgnore]
	[Label("COMMON")]
	[Serialize("COMMON")]
	COMMON = 9,
	/// <summary>
	/// POISON_CLOUD and TESLA_STUN have only a serialized name, with no Label or LocalizedName.
	/// </summary>
	[ClassifierIgnore]
	[Serialize("POISON_CLOUD")]
	POISON_CLOUD = 10,
	[ClassifierIgnore]
	[Serialize("TESLA_STUN")]
	TESLA_STUN = 11,
	// The names the instant bullets use: a plain bullet hits as COMMON, an anti-tank one as ANTI_TANK.
	MACHINE = COMMON,
	SNIPER_MACHINE = ANTI_TANK
}
