/*
 * Moves an anti-gravity shot forward each frame. On first contact it decides, per struck AI,
 * whether to damage it, lift it with a gravity field, or fail with a splash. Fire places and aims
 * the bullet and starts its lifetime, and Update advances it and sweeps for hits. HitTarget
 * handles every hit of that sweep and then kills the bullet, so a shot resolves at most one sweep.
 * Without a hit, the lifetime runs down and the bullet is killed with no effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravityBullet : Projectile 
{	
	public float BulletSpeed;
	public float LifeTime;
	
	public GameObject Splash;
	public GravityField GravityFieldObject;
	
	private Collider _collider;
	private GravityProjectileLaunchParameters _launchParameters;
	private float _lifeTime;	 
	
	void Awake()
	{
		
	}
	
	public void Fire(GravityProjectileLaunchParameters launchParameters)
	{
        _launchParameters = launchParameters;
        transform.position = launchParameters.StartPosition;
		transform.rotation = Quaternion.LookRotation(Vector3.Normalize(launchParameters.EndPosition - launchParameters.StartPosition));

        gameObject.layer = _launchParameters.Owner == WeaponOwner.Ally || _launchParameters.Owner == WeaponOwner.Player ? Const.AllyLayer : Const.EnemyLayer;
        // The lifetime counts down from the inspector value, and Update does nothing once it is
        // zero or below.
        _lifeTime = LifeTime;		
	}
	
	void Update () 
	{
		if (_lifeTime > 0)
		{
			// Hits are tested along the screen-centre ray, not the bullet's own path. The sweep
			// covers the stretch between the bullet's previous and new distance from the camera.
			Ray r = CameraRoot.ScreenCenterRay;
			float currentDistance = (transform.position - r.origin).magnitude;

			// Example: a bullet 10 units from the camera, moving at 50 per second with 0.02 s
			// frames, reaches about 11. The cast then covers units 10 to 11 of the centre ray with
			// radius 0.1.
			transform.position += transform.forward * BulletSpeed * Time.deltaTime;
			float distance = (transform.position - r.origin).magnitude;

			// The player and ally layers are skipped whoever the owner is.
			int layerMask = (~(1 << Const.PlayerLayer)) & (~(1 << Const.AllyLayer));
			RaycastHit[] hitInfos = Physics.SphereCastAll(r.origin + r.direction * currentDistance, 0.1f, r.direction, distance - currentDistance, layerMask);
			
			if (hitInfos.Length > 0)
			{				
				HitTarget(hitInfos);
			}
			else
			{
				// The lifetime only runs down on frames without a hit, because HitTarget always
				// ends the bullet.
				_lifeTime -= Time.deltaTime;
				if (_lifeTime <= 0)
				{
					Kill();
				}
			}
		}
	}
	
	private void HitTarget(RaycastHit[] hitInfos)
    {
        List<AIHumanBehaviour_Wrapper> enemiesTargeted = new List<AIHumanBehaviour_Wrapper>();
        foreach (RaycastHit hitInfo in hitInfos) {
            RootResponder rootResponder = hitInfo.collider.GetComponent<RootResponder>();
            if (rootResponder == null || rootResponder.RootObject == null)
                continue;
            AIHumanBehaviour_Wrapper hitPlayer = rootResponder.RootObject.GetComponent<AIHumanBehaviour_Wrapper>();
            // An AI already handled in this sweep is skipped, so several colliders of one AI give
            // one outcome.
            if (enemiesTargeted.Find( b => b == hitPlayer))
                continue;

			// A target that is already flying takes SecondShotDamage as an anti-gravity hit and
			// gets no new field.
			if (hitPlayer != null && hitPlayer.Model != null && hitPlayer.Flying)
			{
                HitDescriptor hitDesc = new HitDescriptor();
                hitDesc.colliders					= new Collider[1] { hitInfo.collider };
                hitDesc.damage 						= _launchParameters.weaponData.SecondShotDamage * _launchParameters.DamageMultiplier;
                hitDesc.damageForTank 				= 0;
                hitDesc.headShotKoef 				= _launchParameters.weaponData.GetHeadShotCoef();
                hitDesc.position 					= hitInfo.point;
                hitDesc.normal 					= hitInfo.normal;
                hitDesc.powerExplosion				= 60000.0f;
                hitDesc.sourcePosition 				= transform.position;
                hitDesc.projectileOwner 			= _launchParameters.Owner;
                hitDesc.weaponType 					= _launchParameters.WeaponType;
                hitDesc.hitType 					= WeaponHitType.ANTI_GRAVITY;
                hitDesc.tag 						= _launchParameters.Tag;
                hitDesc.weaponId 					= _launchParameters.weaponData.Id;
                hitDesc.procMessageId               = _launchParameters.weaponData.KilledMessageId;
                hitDesc.needShowProcMessage			= true;
                // The collider list is replaced with the first collider under the AI's object, so
                // the hit is reported on that collider rather than on the one the sweep touched.
                hitDesc.colliders = new Collider[] {hitPlayer.GetComponentInChildren<Collider>()};
                BulletHitManager.SendHitDescriptor(
                    _launchParameters.GetDamageMultiplier(),
                    _launchParameters.GetFireRate(),
                    hitDesc);
            }
            else {
                // A grounded AI is affected when a single FloatChance roll succeeds or any listed
                // status effect is active. This roll is not scaled by frame time.
                if (hitPlayer != null && hitPlayer.Model != null && (UnityEngine.Random.value < _launchParameters.weaponData.FloatChance ||
                    hitPlayer.Firing || hitPlayer.FireConfusing || hitPlayer.Freezed || hitPlayer.Poisoned || hitPlayer.Psychosis || hitPlayer.Shocking || hitPlayer.Stun)) {
                    //damage to enemy
					HitDescriptor hitDesc = new HitDescriptor();
					hitDesc.colliders					= new Collider[1] { hitInfo.collider };
					hitDesc.damage 						= _launchParameters.weaponData.HitDamage * _launchParameters.DamageMultiplier;
					hitDesc.damageForTank 				= 0;
					hitDesc.headShotKoef 				= _launchParameters.weaponData.GetHeadShotCoef();
					hitDesc.position 					= hitInfo.point;
					hitDesc.normal 					= hitInfo.normal;
					hitDesc.powerExplosion				= 60000.0f;
					hitDesc.sourcePosition 				= transform.position;
					hitDesc.projectileOwner 			= _launchParameters.Owner;
					hitDesc.weaponType 					= _launchParameters.WeaponType;
					hitDesc.hitType 					= WeaponHitType.ANTI_GRAVITY;
					hitDesc.tag 						= _launchParameters.Tag;
					hitDesc.weaponId 					= _launchParameters.weaponData.Id;
                    hitDesc.procMessageId               = _launchParameters.weaponData.KilledMessageId;
					hitDesc.needShowProcMessage			= true;
                    hitDesc.colliders = new Collider[] {hitPlayer.GetComponentInChildren<Collider>()};

					bool doDamageToEnemy = false;
					BulletHitManager.SendHitDescriptor(
						_launchParameters.GetDamageMultiplier(),
						_launchParameters.GetFireRate(),
						hitDesc, out doDamageToEnemy);
					// A field is spawned only when the hit manager reports no damage dealt. It
					// appears one unit above the hit point, with the same launch parameters and
					// the struck AI as its main target.
					if (!doDamageToEnemy) {
						GravityField p = ProjectileFactory.InstantiateProjectile(GravityFieldObject, hitInfo.point + new Vector3(0, 1, 0), Quaternion.identity) as GravityField;
						if (p) {
							p.Fire(_launchParameters, hitPlayer);
						}
					}
                } else {
    				// The failure branch also runs for colliders with no AI behind them: it plays
    				// a splash at the bullet and the fail sound.
    				GameObject splash;
    				splash = Instantiate(Splash, transform.position, transform.rotation) as GameObject;
    				splash.AddComponent<DestroyerParticleSystem>();
                    Singleton.SoundManager.PlaySound(SoundManager.SOUND_ANTIGRAVITY_SHOT_FAIL, this.transform.position);
                }
            }
            if (hitPlayer != null)
                enemiesTargeted.Add(hitPlayer);
        }
		// The bullet dies after one sweep, whatever the hits produced.
		Kill();
	}
}
