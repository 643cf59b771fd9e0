/*
 * Keeps a flame stream on the fire transform each frame while the player shoots. It deals
 * per-frame damage to enemies near the point where the aim ray first hits. Fire sets the owner and
 * layer and arms the stream; a PlayerEndShooting message then unsubscribes and removes it. Damage
 * and chances are per-second values scaled by frame time. One hit descriptor is reused for every
 * enemy and frame, so any field not set on a given path keeps its earlier value.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlamethrowerBullet : Projectile
{
	private FlameProjectileLaunchParameters _launchParameters;
	
	private bool _shooting;
	
	private HitDescriptor _hitDescriptor = new HitDescriptor();
	
	void Awake()
	{
		gameObject.tag = "FlamethrowerProjectile";
		
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndShooting, this);
	}
	
	public void OnPlayerEndShooting()
	{
		// Ignores the message until Fire has run, and does not handle it twice.
		if (!_shooting)
			return;
		
		_shooting = false;
		
		GameMessenger.Unsubscribe(GameMessenger.Messages.PlayerEndShooting, this);
		Kill();
	}
	
	public void Fire(FlameProjectileLaunchParameters launchParameters)
	{
		_launchParameters = launchParameters;
		gameObject.layer = _launchParameters.Owner == WeaponOwner.Ally || _launchParameters.Owner == WeaponOwner.Player ? Const.AllyLayer : Const.EnemyLayer;
		
		_shooting = true;
	}
	
	void Update()
	{
		// The stream points from the fire transform toward the point 15 units along the
		// screen-centre ray.
		Ray ray = CameraRoot.ScreenCenterRay;
		Vector3 dir = ray.GetPoint(15) - _launchParameters.FireTransform.position;
		Vector3 dirNormalized = dir.normalized;
		
		transform.position = _launchParameters.FireTransform.position;
		transform.rotation = Utils.QuaternionNormalize(Quaternion.LookRotation(dirNormalized));
		
		int acceptLayers = 1 << Const.EnemyLayer;
		
		Ray barrelRay = new Ray(_launchParameters.StartPosition, -_launchParameters.FireTransform.up);
		// With SpawnProjectileFromCamera set, the hit search uses the camera's centre ray instead
		// of the barrel ray.
		if (_launchParameters.weaponData.CommonSubWeaponData.SpawnProjectileFromCamera)
		{
			var w = CameraRoot.UnityCamera.pixelWidth;
			var h = CameraRoot.UnityCamera.pixelHeight;	
			barrelRay = CameraRoot.ScreenPointRay(0.5f * w, 0.5f * h);
		}
		
		RaycastHit[] hits = Physics.RaycastAll(barrelRay, float.PositiveInfinity);
		RaycastHit closestHit;
		
		// Nothing more happens this frame unless a closest hit along the ray is found.
		if (hits.Length < 0 || !Utils.ClosestRayCastHit(barrelRay.origin, hits, false, out closestHit))
		{
			return;
		}
		
		var wrappers = new List<AIHumanBehaviour_Wrapper>();
		// Only enemy-layer colliders within the weapon's AOE radius of the hit point are
		// considered.
		Collider[] colliders = Physics.OverlapSphere(closestHit.point, _launchParameters.weaponData.AOE, acceptLayers);
		foreach (var c in colliders)
		{
			var co = c.GetComponent<RootResponder>();
			if (co == null || co.RootObject == null)
				continue;
			
			var enemy = co.RootObject.GetComponent<AIHumanBehaviour_Wrapper>();
			// The wrappers list lets each enemy take at most one hit per frame, even when several
			// of its colliders are in range.
			if (enemy && wrappers.Find(e => e == enemy) == null)
			{
				wrappers.Add(enemy);
				
				_hitDescriptor.colliders = new Collider[]{c};
				_hitDescriptor.damage = _launchParameters.weaponData.GetDamage(closestHit.distance);
				// Turns the distance-based damage into this frame's share; for example, 50 per
				// second at deltaTime 0.02 gives 1.
				_hitDescriptor.damage *= Time.deltaTime;
				_hitDescriptor.damageForTank = _launchParameters.weaponData.DamageForTank * _launchParameters.DamageMultiplier;
				_hitDescriptor.headShotKoef = _launchParameters.weaponData.HeadShotCoef;
				_hitDescriptor.sourcePosition = transform.position;
				_hitDescriptor.position = closestHit.point;
				_hitDescriptor.normal = closestHit.normal;
				_hitDescriptor.weaponId = _launchParameters.weaponData.Id;
				_hitDescriptor.procMessageId = _launchParameters.weaponData.KilledMessageId;
				_hitDescriptor.fireImmolate = false;
				_hitDescriptor.fireConfuse = false;
				
				
				// The affector checks use the human at the ray's closest hit, not the enemy found
				// in the sphere.
				AIHumanBehaviour_Wrapper target = Utils.GetTargetBehaviour(closestHit.collider);
				if (target != null && target.CanApplyAffector(WeaponHitType.FLAMETHROWER))
				{
					// Immolate rolls at ImmolateChance per second, or is forced when the target is
					// already flying, frozen, poisoned, in psychosis, shocked or stunned.
					if (Random.value < _launchParameters.weaponData.ImmolateChance * Time.deltaTime
					    || (target != null && (target.Flying ||
				    	target.Freezed ||
				    	target.Poisoned ||
				    	target.Psychosis ||
				    	target.Shocking ||
				    	target.Stun)))
					{
						// These flags are cleared before each hit, so they go out on this hit only.
						_hitDescriptor.fireImmolate = true;
						_hitDescriptor.fireImmolateDuration = _launchParameters.weaponData.ImmolateDuration;
						_hitDescriptor.fireImmolateDamage = _launchParameters.weaponData.ImmolateDamage;
					}
					
					if (Random.value < _launchParameters.weaponData.ConfuseChance * Time.deltaTime)
					{
						_hitDescriptor.fireConfuse = true;
						_hitDescriptor.fireConfuseDuration = _launchParameters.weaponData.ConfuseDuration;
						_hitDescriptor.fireImmolateDamage = _launchParameters.weaponData.ImmolateDamage;
						_hitDescriptor.fireImmolateDuration = _launchParameters.weaponData.ImmolateDuration;
					}
					
					// Plague settings are set only when the affector check passes; otherwise they
					// keep whatever the reused descriptor held.
					_hitDescriptor.firePlagueAOE = _launchParameters.weaponData.ImmolatePlagueAOE;
					_hitDescriptor.fireImmolatePlagueChance = _launchParameters.weaponData.ImmolatePlagueChance;
					_hitDescriptor.fireImmolatePlagueDamage = _launchParameters.weaponData.ImmolatePlagueDamage;
					_hitDescriptor.fireImmolatePlagueDuration = _launchParameters.weaponData.ImmolatePlagueDuration;
				}
				
				
				_hitDescriptor.projectileOwner = _launchParameters.Owner;
				_hitDescriptor.weaponType = _launchParameters.WeaponType;
				_hitDescriptor.hitType = WeaponHitType.FLAMETHROWER;
				_hitDescriptor.tag = _launchParameters.Tag;
				
				// Proc message is shown when immolate or confuse is set on this hit.
				_hitDescriptor.needShowProcMessage = _hitDescriptor.fireImmolate || _hitDescriptor.fireConfuse;

				BulletHitManager.SendHitDescriptor(_launchParameters.GetDamageMultiplier(), _launchParameters.GetFireRate(), _hitDescriptor);
			}
		}
	}
}
