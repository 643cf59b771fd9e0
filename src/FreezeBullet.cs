/*
 * Turns a freeze weapon into a beam that applies damage and freeze effects on every frame until
 * shooting ends. Awake loads a stopped hit cloud and subscribes to the end-of-shooting message.
 * Fire stores the launch parameters and picks the bullet's layer. Update then raycasts each frame,
 * applies hits through PerformIceHit and moves the cloud to the hit point. The bullet ends through
 * OnPlayerEndShooting or a null launch in Fire; both go through Kill, which also destroys the
 * cloud.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreezeBullet :	BulletBase
{
	private GameObject hitEffect;
	private FreezeProjectileLaunchParameters _launchParameters;
	
	void Awake()
	{
		// The hit cloud is created once per bullet. It stays stopped until Update finds a hit and
		// is destroyed in Kill.
		hitEffect = Utils.LoadAndInstantiateAssetByPath("Assets/Resources/3D/SFX/Hits/BulletFreezCloud.prefab");
		ParticleSystem[] particleSystems = hitEffect.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.Stop();
		}
		// OnPlayerEndShooting below handles this message, and it is how the beam normally ends.
		GameMessenger.Subscribe(GameMessenger.Messages.PlayerEndShooting, this);
	}
	
	//Call if subscribe in Awake()!!!
	public void OnPlayerEndShooting()
	{
		ParticleSystem[] particleSystems = hitEffect.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			// Each particle system emits one particle before it is stopped.
			particleSystem.Emit(1);
			particleSystem.Stop();
		}
		Kill();
	}
	
	public void Fire(FreezeProjectileLaunchParameters launchParameters)
	{
        this._launchParameters = launchParameters;
        // A null launch ends the bullet at once. Otherwise Update relies on these parameters, so
        // Fire must run before the first frame.
        if (_launchParameters == null) {
            Kill ();
            return;
        }

        // Player and ally beams sit on the ally layer; every other owner uses the enemy layer.
        gameObject.layer = _launchParameters.Owner == WeaponOwner.Ally || _launchParameters.Owner == WeaponOwner.Player ? Const.AllyLayer : Const.EnemyLayer;
	}
	
	public void Update()
	{
		Vector3 hitPoint = Vector3.zero;
		int layerRayCast = _launchParameters.LayerMask;
		// Friendly beams ignore the player and ally layers. All others ignore only the enemy
		// layer, so they can strike the player and allies.
		if (_launchParameters.Owner == WeaponOwner.Player || _launchParameters.Owner == WeaponOwner.Ally) {
			layerRayCast = (~(1 << Const.PlayerLayer)) & (~(1 << Const.AllyLayer));
		}
		else {
			layerRayCast = ~(1 << Const.EnemyLayer);
		}

		Ray ray = new Ray (_launchParameters.StartPosition, -_launchParameters.FireTransform.up);
        // With camera spawning, the beam follows the screen-centre ray instead of the fire
        // transform's negative up axis.
        if (_launchParameters.weaponData.CommonSubWeaponData.SpawnProjectileFromCamera) {
            float width = CameraRoot.UnityCamera.pixelWidth;
            float height = CameraRoot.UnityCamera.pixelHeight;
            ray = CameraRoot.ScreenPointRay (width*0.5f, height*0.5f);
        }

        RaycastHit[] hitInfos = Physics.RaycastAll (ray, float.PositiveInfinity, layerRayCast);
        RaycastHit hit;
        // Only the hit nearest the ray origin counts, as picked by Utils.ClosestRayCastHit.
        if (hitInfos.Length > 0 && Utils.ClosestRayCastHit (ray.origin, hitInfos, false, out hit))
		{
            // With a positive area of effect, every AI within AOE of the hit point is struck once
            // per frame. Each strike uses the distance and direction from the ray origin to that
            // collider. The list stops an AI with several colliders from being struck twice.
            if (_launchParameters.weaponData.AOE > 0) {
                List<AIHumanBehaviour_Wrapper> enemiesTargeted = new List<AIHumanBehaviour_Wrapper>();
                Collider[] collides = Physics.OverlapSphere(hit.point, _launchParameters.weaponData.AOE);
                foreach (Collider collider in collides) {
                    RootResponder rootResponder = collider.GetComponent<RootResponder>();
                    if (rootResponder == null || rootResponder.RootObject == null)
                        continue;
                    AIHumanBehaviour_Wrapper humanBehaviour = rootResponder.RootObject.GetComponent<AIHumanBehaviour_Wrapper>();
                    if (humanBehaviour != null && !enemiesTargeted.Contains(humanBehaviour))
                    {
                        float distance = (collider.transform.position - ray.origin).magnitude;
                        PerformIceHit(distance, collider, (collider.transform.position - ray.origin).normalized);
                        enemiesTargeted.Add(humanBehaviour);
                    }
                }
            }
            else {
                float distance = (hit.point - ray.origin).magnitude;
                PerformIceHit(distance, hit.collider, hit.normal);
            }
            hitPoint = hit.point;
			
			hitEffect.transform.position = hitPoint;
			ParticleSystem particleSystem = hitEffect.GetComponentInChildren<ParticleSystem>();
			if (particleSystem != null)
			{
				// Play is only called when the cloud is idle, so a running loop is not restarted
				// every frame.
				if (!particleSystem.isPlaying)
				{
					particleSystem.loop = true;
					particleSystem.Play();
				}
			}
		}
    }

    void PerformIceHit(float distance, Collider hitCollider, Vector3 hitNormal) {
        // Damage is scaled by frame time, so GetDamage acts as damage per second. At 0.02 s per
        // frame, a damage of 100 sends 2.
        float damage = Time.deltaTime * _launchParameters.weaponData.GetDamage(distance);
        bool freeze = false;
        float randValue = UnityEngine.Random.value;

        AIHumanBehaviour_Wrapper hitbehaviour = Utils.GetTargetBehaviour(hitCollider);
        if (hitbehaviour != null && hitbehaviour.CanApplyAffector(WeaponHitType.FREEZE))
		{
			// The freeze roll is a per-second chance scaled per frame: FreezeChance 0.5 at 0.02 s
			// gives 0.01. Any active status effect listed here freezes for certain. A freeze
			// replaces all damage with the effect.
			if (randValue < _launchParameters.weaponData.FreezeChance * Time.deltaTime ||
			    hitbehaviour.Firing || 
			    hitbehaviour.FireConfusing || 
			    hitbehaviour.Flying || 
			    hitbehaviour.Poisoned || 
			    hitbehaviour.Psychosis || 
			    hitbehaviour.Shocking || 
			    hitbehaviour.Stun)
			{
				damage = 0;
				freeze = true;
			}
			else if (hitbehaviour.Freezed)
			{
				// A target that is already frozen and gets no new freeze takes half damage.
				damage *= 0.5f;
			}
		}
			
		HitDescriptor hitDesc = new HitDescriptor();
		hitDesc.colliders					= new Collider[1] { hitCollider };
		hitDesc.damage 						= damage * _launchParameters.DamageMultiplier;
		hitDesc.damageForTank 				= Time.deltaTime * _launchParameters.weaponData.DamageForTank * _launchParameters.DamageMultiplier;
		hitDesc.headShotKoef 				= _launchParameters.weaponData.HeadShotCoef;
        hitDesc.decreaseDamageWhileUnderEffect = _launchParameters.weaponData.DecreaseDamageWhileUnderEffect;
		hitDesc.position					= hitCollider.transform.position;
        hitDesc.normal						= hitNormal;
		hitDesc.sourcePosition				= transform.position;
		hitDesc.projectileOwner 			= _launchParameters.Owner;
		hitDesc.weaponType 					= _launchParameters.WeaponType;
		hitDesc.hitType 					= WeaponHitType.FREEZE;
		hitDesc.tag 						= _launchParameters.Tag;
		hitDesc.freeze 						= freeze;										
		hitDesc.weaponId 					= _launchParameters.weaponData.Id;
        hitDesc.procMessageId               = _launchParameters.weaponData.KilledMessageId;
		hitDesc.needShowProcMessage 		= freeze;

		// The tank freeze is rolled separately, whatever the target's state, with the same
		// per-frame scaling.
		if (UnityEngine.Random.value < _launchParameters.weaponData.FreezeTankChance * Time.deltaTime)
		{
			hitDesc.tankFreeze				= true;
		}
		// A duration is only sent when a freeze of either kind happened; otherwise it is zero.
		hitDesc.freezeDuration				= (hitDesc.freeze || hitDesc.tankFreeze) ? _launchParameters.weaponData.FreezeDuration : 0;
		BulletHitManager.SendHitDescriptor(
			_launchParameters.GetDamageMultiplier(),
			_launchParameters.GetFireRate(),
			hitDesc);
    }

    public override void Kill ()
    {
        // The cloud was created separately in Awake, so it is destroyed explicitly before the base
        // Kill runs.
        Destroy(hitEffect.gameObject);
        base.Kill();
    }
}
