using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class AIBehaviour : MonoBehaviour
{
	public bool Ally;
	
	public bool DeathWithHeadShot = false;
	
	/// <summary>
	/// Will return first enemy which contains a model. 
	/// Currently this is only a Robo which returns the core. The methodwill automatically be
	///  converted in a virtual method in the base class as soon as we decide to have more than one enemies with this logic. 
	/// </summary>
	/// <returns>core of robo. </returns>
	public abstract Vector3 PointThatEnemyWillAim();
	
	public bool MajorUnit {
		get {
			return _majorUnit;
		}
		set {
			_majorUnit = value;
		}
	}
	
	public float Health {
		get {
			return _health;
		}
	}
	
	public float HealthPercentage {
		get {
			// Ratio of current health to the spawn-scaled maximum, e.g. 150 health with MaxHealth
			// 100 and HealthMultiply 2 gives 0.75. A zero MaxHealth or HealthMultiply divides by
			// zero.
			return Health / (MaxHealth*HealthMultiply);
		}
	}
	
	public float MaxHealth = 100;
	
	/// <summary>
	/// Quick hack for stuff that needs to be counted at ai spawn.
	/// Amount of enemies in robos for example should count. 
	/// </summary>
	/// <value>
	/// The spawn health multiply.
	/// </value>
	public float HealthMultiply = 1.0f;
	
	public float DamageMultiply = 1.0f;
	
	/// <summary>
	/// Part of explosion that will be applied to the target. 
	/// </summary>
	public float ExplosionDamageMultiply = 1.0f;
	/// <summary>
	/// How much damage should a non-preferred weapon inflict. 
	/// </summary>
	public float OtherWeaponDamageMultiply = 1.0f;
	/// <summary>
	/// How much damage should preferred weapons do. 
	/// </summary>
	public float VulnerabilityWeaponDamageMultiply = 1.0f;
	
	/// <summary>
	/// For spawn managing, when a timer ends. Even when not all thins are killed all enermies of a spot 
	///  will be killed when one of them is dead. 
	/// </summary>	
	protected bool _majorUnit = true;
	
	//Flags for weapon damage. 
	public bool PsychoVulnerability = true;
	public bool FreezeVulnerability = true;
	public bool PoisonVulnerability = true;
	public bool AntiGravityVulnerability = true;
	public bool FlameVulnerability = true;
	public bool StunVulnerability = true;
	public bool RailVulnerability = true;
	public bool AntitankVulnerability = true;
	public bool StandardVulnerability = true;
	
	protected float _health;
	/// <summary>
	/// An AI counts as dead once health reaches zero, so a negative health after overkill is also
	/// dead.
	/// </summary>
	public virtual bool IsAlive {
		get {
			return _health > 0;
		}
	}
	
	/// <summary>
	/// The base type ignores writes, so the boss flag set at spawn only sticks on subclasses that
	/// override this.
	/// </summary>
	public virtual bool IsBoss {
		get {
			return false;
		}
		set {
		
		}
	}
	
	public virtual bool IsTank {
		get {
			return false;
		}
	}
	
	/// <summary>
	/// Stores ids of weapons that preferred to kill this AI. 
	/// Can be one id for example Rocket Launcher or for example TrainGun_Cryo and TrainGun_RailGun 
	///  or could be the whole freeze bombing group - will depend on AI that we spawn. 
	/// </summary>
	/// <value>
	/// The identifications multi weapon kills.
	/// </value>
	public List<int> IdsMultiWeaponKills
	{
		get;
		set;
	}
	
	/// <summary>
	/// Called once when the factory creates the instance, not on each reuse from the pool.
	/// </summary>
	public abstract void Init(object initialized);
	//GUI STUFF

	public float MaxAxisIdeas;
	//ye these aren't ints and aren't named properly, but these exact names are used in loc files
	public float MaxHardIdeas;
	public float MaxSoftIdeas;
	
	/// <summary>
	/// Subclasses without a health bar anchor return the world origin.
	/// </summary>
	public virtual Vector3 GetPositionHealthBar(float healthBarUp)
	{
		return Vector3.zero;
	}
}
