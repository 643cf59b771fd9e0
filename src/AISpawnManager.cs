/*
 * Declares the data passed around when enemies spawn: enums for human enemy roles and for death,
 * impact and shooting poses, plus a request struct carrying an enemy ID, an untyped initializer, a
 * weapon ID, health and damage multipliers and one vulnerability flag per weapon class.
 */
using UnityEngine;


public enum AIHumanEnemyType
{
	BY_SQUAD_SETTING,
	RIFLEMAN,
	MACHINE_GUNNER,
	SNIPER,
	OFFICER,
	BOSS
}

public enum AIHuman_DeathPoseType
{
	PoseSitShoot,
	PoseCoverSit,
	PoseStanding,
	PoseFly
}

public enum AIHuman_ImpactPoseType
{
	PoseNone,
	PoseStanding,
	PoseSitLeft,
	PoseSitRight,
	PoseSit,
	PoseStationaryGun,
	PoseCover
}

public enum AIHuman_ShootPoseType
{
	PoseStanding,
	PoseSitLeft,
	PoseSitRight,
	PoseSit,
	PoseStationaryGun,
	PoseWalk
}


/// <summary>
/// Being a struct, a request is copied on assignment, so changing a copy never alters the caller's
/// value.
/// </summary>
public struct AISpawnRequest
{
	public string EnemyID;
	public object  Initializer;
	public float   HealthMultiply;
	public float   DamageMultiply;
	public float   ExplosionDamageMultiply;
 	public float   OtherWeaponDamageMultiply;
	public float   VulnerabilityWeaponDamageMultiply;
	public int     WeaponID;
	public bool    FlameVulnerability;
	public bool    FreezeVulnerability;
	public bool    StunVulnerability;
	public bool    PsychoVulnerability;
	public bool    PoisonVulnerability;
	public bool    AnigravityVulnerability;
	public bool    RailVulnerability;
	public bool    AntitankVulnerability;
	public bool    StandardVulnerability;
}

public interface AirPlaneInitializer
{
	bool NeedCheckCondition();
}
