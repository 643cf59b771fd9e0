/*
 * Keeps an anti-gravity sphere alive for the weapon's float duration. It lifts its main target at
 * once, and lifts any enemy body that enters its trigger later. Fire sets up the trigger, which
 * stays off until EnablingDelay has passed. Update counts the lifetime down, turns the sphere to
 * face the camera and ends it with a splash. Every lift goes through FlyUpEnemy as a message to
 * the AI.
 */
using UnityEngine;

public class GravityField : Projectile 
{
	public GameObject GravitySplash;
    private SphereCollider _collider;
    private float _lifeTime;
    private int _layerDamage;
	public float EnablingDelay = 1.0f;
	private GravityProjectileLaunchParameters _launchParameters;
	
	public void Fire(GravityProjectileLaunchParameters launchParameters, AIHumanBehaviour_Wrapper mainTarget)
	{
        _launchParameters = launchParameters;
		_collider = GetComponent<SphereCollider>();
		_collider.enabled = false;
        _collider.radius = launchParameters.weaponData.AOE;
		_layerDamage = Const.EnemyLayer;
		_lifeTime = _launchParameters.weaponData.floatDuration;
        // The weapon id is added to the target's list once. For a list of ints, Find returns 0
        // when the id is absent, and the positive-id check turns that into "not yet listed".
        if (launchParameters.weaponData.Id > 0 && mainTarget.IdsMultiWeaponKills.Find(id => id == launchParameters.weaponData.Id) <= 0) {
            mainTarget.IdsMultiWeaponKills.Add(launchParameters.weaponData.Id);
        }
		EffectsRoot.StartAntigravitySphereSound(this.transform.position);
		FlyUpEnemy(mainTarget);
	}

	public override void Kill()
	{
		EffectsRoot.StopAntigravitySphereSound();
		base.Kill();
	}
	
	void Update()
	{		
		if (_lifeTime > 0)
		{
			_lifeTime -= Time.deltaTime;
			
			// Enables the trigger once the delay has passed. With floatDuration 5 and
			// EnablingDelay 1, it turns on when the remaining lifetime is 4 or less.
			if (_launchParameters.weaponData.floatDuration >= _lifeTime + EnablingDelay && !_collider.enabled)
			{
				_collider.enabled = true;
			}
			
			
			if (_lifeTime <= 0)
			{
				_collider.enabled = false;
				
				GameObject splash;
				splash = Instantiate(GravitySplash, transform.position, transform.rotation) as GameObject;
				
				splash.AddComponent<DestroyerParticleSystem>();
				Kill();
			}
		}
		transform.rotation  = Quaternion.LookRotation(Vector3.Normalize(CameraRoot.UnityCamera.transform.position - transform.position));
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only enemy-layer colliders count, and only those the AI model reports as body colliders.
		if (other.gameObject.layer != _layerDamage)
			return;
		
		AIHumanBehaviour_Wrapper hitPlayer = Utils.GetComponentInParent<AIHumanBehaviour_Wrapper>(other.gameObject);
        if (hitPlayer == null || hitPlayer.Model == null || !hitPlayer.Model.IsBodyCollider(other.gameObject))
			return;
		
		FlyUpEnemy (hitPlayer);
	}
	
	private void FlyUpEnemy(AIHumanBehaviour_Wrapper targetEnemy)
	{		
		HitDescriptor hitDesc = new HitDescriptor();
		hitDesc.colliders						= null;
		hitDesc.damage 							= _launchParameters.weaponData.LandingDamage * _launchParameters.DamageMultiplier;
		hitDesc.damageForTank 					= _launchParameters.weaponData.DamageForTank * _launchParameters.DamageMultiplier;
		hitDesc.position 						= targetEnemy.transform.position;
		hitDesc.sourcePosition 					= transform.position;
		hitDesc.flyDuration 					= _launchParameters.weaponData.floatDuration;
		hitDesc.flyMaker						= true;
		hitDesc.damageBuff 						= _launchParameters.weaponData.DamageBuff;
		hitDesc.flyEnemyDamage 					= _launchParameters.weaponData.SecondShotDamage;
		hitDesc.projectileOwner 				= _launchParameters.Owner;
		hitDesc.weaponType 						= _launchParameters.WeaponType;
		hitDesc.tag 							= _launchParameters.Tag;
		hitDesc.powerExplosion 					= _launchParameters.PowerExplosion;
		hitDesc.PlayerVP 						= _launchParameters.PlayerVP;
		// lifetime carries the remaining lifetime, while flyDuration carries the full float
		// duration. For the main target, lifted from Fire, both are equal.
		hitDesc.lifetime 						= _lifeTime;
		hitDesc.weaponId 						= _launchParameters.weaponData.Id;
		hitDesc.killedMessageId                 = _launchParameters.weaponData.KilledMessageId;
		// The hit is delivered as an AntigravityFieldEnter message sent up the AI's hierarchy, and
		// no receiver is required.
		targetEnemy.SendMessageUpwards ("AntigravityFieldEnter", hitDesc, SendMessageOptions.DontRequireReceiver);
	}
}
