/*
 * Applies a timed burn to one AI human. Fire fills a reused hit descriptor and attaches a fire
 * effect to the body. While the burn is active, each Tick sends fractional burn damage upward as
 * an OnHit message and may spread fire to nearby humans. Once the burn time runs out, the
 * particles are told to stop. Later ticks destroy the effect only when no particle system is still
 * alive, so the flames fade out instead of vanishing.
 */
using UnityEngine;

public class BurningAffector : BaseAffector
{
	private GameObject _burningEffectObject;
	
	private float _currentBurningTime;
	
	private BurnProjectileLaunchParameters _launchParameters;
	
	private Transform _parentTransform;
	
	/// <summary>
	/// Reused for every burn tick; Fire sets the fixed fields and Tick overwrites only damage.
	/// </summary>
	private HitDescriptor _hitDescriptor = new HitDescriptor();
	
	public BurningAffector(Syleren.AIHuman.AIHumanBehaviour aiHumanBehaviour) : base(aiHumanBehaviour)
	{
		_parentTransform = HumanBehaviour.Model.BodyTransform();
	}
	
	public void Fire(BurnProjectileLaunchParameters launchParameters)
	{
		_launchParameters = launchParameters;
		StartAffector();
		
		// A new Fire resets the remaining time to the full duration rather than adding to it.
		_currentBurningTime = launchParameters.duration;
		
		_hitDescriptor.damageForTank = 0;
		_hitDescriptor.colliders = null;
		_hitDescriptor.headShotKoef = 1;
		// Source position is taken once here, at the body's position when the burn starts.
		_hitDescriptor.sourcePosition = _parentTransform.position;
		_hitDescriptor.fireConfuse = false;
		_hitDescriptor.projectileOwner = launchParameters.Owner;
		_hitDescriptor.weaponType = launchParameters.WeaponType;
		_hitDescriptor.tag = launchParameters.Tag;
		
		InstantiateBurningEffect();
	}
	
	private void InstantiateBurningEffect()
	{
		// Any effect left from an earlier burn is destroyed first, so only one fire effect hangs
		// on the body.
		if (_burningEffectObject != null)
		{
			Object.Destroy (_burningEffectObject);
			_burningEffectObject = null;
		}
		
		_burningEffectObject = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/SFX/Fire/fire_human_hit.prefab");
		
		if (_burningEffectObject != null)
		{
			_burningEffectObject.transform.parent = _parentTransform;
			_burningEffectObject.transform.localPosition = Vector3.zero;
			_burningEffectObject.transform.localRotation = Quaternion.identity;
		}
	}
	
	private void StopBurningEffect()
	{
		if (_burningEffectObject != null)
		{
			foreach (var ps in _burningEffectObject.GetComponentsInChildren<ParticleSystem>())
			{
				ps.loop = false;
				ps.Stop();
			}
		}
	}
	
	public void StopBurning()
	{
		StopAffector();
		StopBurningEffect();
	}
	
	public override void Tick ()
	{
		// Zero or negative frame time, as when the game is paused, skips both damage and effect
		// cleanup.
		if (Time.deltaTime <= 0)
			return;
		
		if (IsAffectorPlay())
		{
			HUD_Controller.ShowEnemyHealthBar(HumanBehaviour);
			if (_currentBurningTime > 0)
			{
				_currentBurningTime -= Time.deltaTime;
				// Damage is a per-second rate scaled by frame time: selfDamage 20 at deltaTime
				// 0.05 gives 1 point this frame.
				_hitDescriptor.damage = _launchParameters.selfDamage * Time.deltaTime;
				_parentTransform.SendMessageUpwards("OnHit", _hitDescriptor, SendMessageOptions.DontRequireReceiver);
				
				UpdatePlague ();
			}
			else
			{
				StopBurning();	
			}
		}
		else
		{
			if (_burningEffectObject != null)
			{
				bool showed = false;
				ParticleSystem[] particleSystems = _burningEffectObject.GetComponentsInChildren<ParticleSystem>();
				foreach (var particleSystem in particleSystems)
				{
					if (particleSystem.IsAlive())
					{
						showed = true;
					}
				}
				
				if (!showed)
				{
					Object.Destroy(_burningEffectObject);
					_burningEffectObject = null;
				}
			}
		}
	}
	
	private void UpdatePlague()
	{
		// Spread chance is per second: plagueChance 2 at deltaTime 0.02 gives a 4% roll this
		// frame.
		if (Random.value < _launchParameters.plagueChance * Time.deltaTime)
		{
			// There is no layer mask, so every collider in the aoe radius is checked. The filters
			// below keep only living, non-ally body colliders of humans not already firing.
			Collider[] colliders = Physics.OverlapSphere (_parentTransform.position, _launchParameters.aoe);
			foreach (var collider in colliders)
			{	
				AIHumanBehaviour_Wrapper aiHumanBehaviourWrapper = Utils.GetComponentInParent<AIHumanBehaviour_Wrapper>(collider.gameObject);
				if (aiHumanBehaviourWrapper == null || aiHumanBehaviourWrapper.Model == null || !aiHumanBehaviourWrapper.Model.IsBodyCollider(collider.gameObject))
					continue;
				if (aiHumanBehaviourWrapper.Firing || !aiHumanBehaviourWrapper.IsAlive)
					continue;
				if (aiHumanBehaviourWrapper.Ally)
					continue;
				
				// Each target gets its own descriptor, which carries the plague chance, damage and
				// duration onward along with immolate and confuse.
				HitDescriptor hitDescriptor = new HitDescriptor();
				hitDescriptor.damage = _launchParameters.plagueDamage;
				hitDescriptor.damageForTank = 0;
				hitDescriptor.headShotKoef = 1;
				hitDescriptor.sourcePosition = _parentTransform.position;
				
				hitDescriptor.fireImmolate = true;
				hitDescriptor.fireImmolateDuration = _launchParameters.plagueDuration;
				hitDescriptor.fireImmolateDamage = _launchParameters.plagueDamage;
				hitDescriptor.fireConfuse = true;
				hitDescriptor.fireConfuseDuration = _launchParameters.plagueDuration;
				hitDescriptor.firePlagueAOE = _launchParameters.aoe;
				
				hitDescriptor.fireImmolatePlagueChance = _launchParameters.plagueChance;
				hitDescriptor.fireImmolatePlagueDamage = _launchParameters.plagueDamage;
				hitDescriptor.fireImmolatePlagueDuration = _launchParameters.plagueDuration;
				hitDescriptor.projectileOwner = _launchParameters.Owner;
				hitDescriptor.weaponType = _launchParameters.WeaponType;
				hitDescriptor.tag = _launchParameters.Tag;
				hitDescriptor.weaponId = _launchParameters.WeaponId;
				
				aiHumanBehaviourWrapper.SendMessageUpwards("OnHit", hitDescriptor, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
