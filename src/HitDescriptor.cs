/*
 * Carries the data of a single hit in public fields: which special effects apply, with their
 * durations, damages and chances, plus base damage, explosion power, hit geometry, weapon and
 * owner identity, and kill or proc message state. The defaults describe a plain hit. Every effect
 * flag is off, every effect value is zero, the multipliers are 1 and the ids are -1. A reader can
 * therefore check only the fields a given weapon sets.
 */
using UnityEngine;

public class HitDescriptor
{
    /// <summary>
    /// Plain boolean flags switch an effect on; the float fields after each flag give that effect's
    /// duration, damage or chance, and stay 0 unless set.
    /// </summary>
    public bool obstacle = false;
    public bool tanksBreaker = false;
	public bool explosion = false;
	public bool knockback = false;
    public bool instaKill = false;
    public bool fullCharge = false;
	public bool surrender = false;
	public bool confuse = false;
	public float confuseDuration = 0.0f;
    public bool grenadeDrop = false;
    public bool freeze = false;
    public float freezeDuration = 0.0f;
    public bool tankFreeze = false;
    public bool stun = false;
    public float stunDuration = 0.0f;
    public float stunDamage = 0.0f;
    public bool teslaExplosion = false;
    public bool lockdown = false;
    public bool fireConfuse = false;
    public float fireConfuseDuration = 0.0f;
    public bool fireImmolate = false;
    public float fireImmolateDuration = 0.0f;
    public float fireImmolateDamage = 0.0f;
    public float firePlagueAOE = 0.0f;
    public float fireImmolatePlagueChance = 0.0f;
    public float fireImmolatePlagueDamage = 0.0f;
    public float fireImmolatePlagueDuration = 0.0f;
    public float damageBuff = 0.0f;
    public bool flyMaker = false;
    public float flyDuration = 0.0f;
    public float flyEnemyDamage = 0.0f;
    public float debuff = 0.0f;
    public bool xray = false;
    public float xrayDuration = 0.0f;
    public float xrayDamage = 0.0f;    
    public float healthTransfer = 0.0f;

	/// <summary>
	/// Explosion force defaults to 30000 when the creator of the hit does not set one.
	/// </summary>
	public float powerExplosion = 30000f;
	public Collider[] colliders = null;
	public float damage;
	public float damageForTank;
    /// <summary>
    /// Defaults to 1, so a hit that sets no head-shot coefficient keeps its damage unchanged by it.
    /// </summary>
    public float headShotKoef = 1.0f;
	public WeaponOwner projectileOwner;
    public VantagePoint PlayerVP = null;
    public Vector3 explosionPosition = Vector3.zero;
    public Vector3 position = Vector3.zero;
    public Vector3 normal = Vector3.zero;
	public Vector3 sourcePosition = Vector3.zero;
	public string tag = string.Empty;
	/// <summary>
	/// Starts at -1 rather than 0, so an unset weapon id is not mistaken for the first id.
	/// </summary>
	public int weaponId = -1;
    public WeaponType weaponType;
    public WeaponHitType hitType;
	public float lifetime;
	public bool criticalStrike = false;
    /// <summary>
    /// Defaults to 1, a neutral factor, unless a damage-reducing effect sets it.
    /// </summary>
    public float decreaseDamageWhileUnderEffect = 1.0f;

    /// <summary>
    /// The message ids start at -1 and their show flags at false, so no message is shown for a hit
    /// unless the id and flag are both set.
    /// </summary>
    public int procMessageId = -1;
    public int killedMessageId = -1;
    public bool needShowProcMessage = false;    
    public bool needShowKilledMessage = false;
}
