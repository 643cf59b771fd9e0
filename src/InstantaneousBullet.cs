/*
 * Resolves a hitscan shot in one call. Fire raycasts from the start to the end position, sends one
 * hit descriptor for the nearest hit and draws a bullet trail. The trail starts at the muzzle when
 * the ray began elsewhere.
 */
using UnityEngine;

public class InstantaneousBullet : BulletBase
{
	public bool TraceFromCamera;
	public void Fire(ProjectileLaunchParameters launchParameters)
	{						
		_timeLife = TimeLife;
		// A start that differs from the fire position means the aim came from another point, so
		// the trail is drawn from the muzzle instead.
		if(launchParameters.StartPosition != launchParameters.FirePosition)
			TraceFromCamera = true;
		
		float distance = 0.0f;
		bool hitObject = false;
		Vector3 hitPoint = Vector3.zero;
		int layerRayCast = launchParameters.LayerMask;
		if(launchParameters.Owner==WeaponOwner.Player || launchParameters.Owner==WeaponOwner.Ally)
			layerRayCast = (~(1 << Const.PlayerLayer)) & (~(1 << Const.AllyLayer));
		else
			layerRayCast = ~(1 << Const.EnemyLayer);
		
		// The instakill chance is scaled by the game events factor. With AI parameters the chance
		// is 0, so the roll never succeeds.
		bool instaKillTest = UnityEngine.Random.value < launchParameters.GetInstaKillChance() * Singleton.GameEventsManager.GetInstaKillIncrease(launchParameters.WeaponType);
		Ray ray = new Ray(launchParameters.StartPosition, launchParameters.EndPosition - launchParameters.StartPosition);
        RaycastHit[] hitInfos = Physics.RaycastAll(ray, float.PositiveInfinity, layerRayCast);
        RaycastHit hit;
        if (hitInfos.Length > 0 && Utils.ClosestRayCastHit(ray.origin, hitInfos, false, out hit))
		{						
			distance = (hit.point - ray.origin).magnitude;

			HitDescriptor hitDesc = new HitDescriptor();
			hitDesc.colliders					= new Collider[1] { hit.collider };
			hitDesc.damage 						= launchParameters.GetDamage(distance) * launchParameters.GetDamageMultiplier();
			hitDesc.damageForTank 				= launchParameters.GetDamageForTank() * launchParameters.GetDamageMultiplier();
			// Any tank damage marks the hit as a tank breaker.
			if (hitDesc.damageForTank > 0) {
				hitDesc.tanksBreaker			= true;
			}
			hitDesc.instaKill	 				= instaKillTest;
			hitDesc.headShotKoef 				= launchParameters.GetHeadShotCoef();
			hitDesc.position					= hit.point;
            hitDesc.normal						= hit.normal;
            
			hitDesc.sourcePosition				= transform.position;
			hitDesc.projectileOwner 			= launchParameters.Owner;
			hitDesc.weaponType 					= launchParameters.WeaponType;
			// Anti-tank weapons report a sniper-type hit; all others report a machine hit.
			hitDesc.hitType 					= launchParameters.WeaponType == WeaponType.ANTI_TANK ? WeaponHitType.SNIPER_MACHINE : WeaponHitType.MACHINE;
			hitDesc.tag 						= launchParameters.Tag;
			hitDesc.weaponId 					= launchParameters.WeaponId;
			hitDesc.killedMessageId				= launchParameters.KillMessageId;
			hitDesc.needShowKilledMessage		= true;
			
			BulletHitManager.SendHitDescriptor (launchParameters.GetDamageMultiplier(), launchParameters.GetFireRate(), hitDesc);
			
			hitObject = true;
			hitPoint = hit.point;
		}
		else
		{
			// A miss uses a fixed trail length of 50.
			distance = 50.0f;
		}
		
		if(!TraceFromCamera)
			CreateBulletTrail(ray.origin, ray.origin + ray.direction, distance, launchParameters);
		else
		{
			if(hitObject)
				CreateBulletTrail(launchParameters.FirePosition, hitPoint, distance, launchParameters);
			else
			{
				// A camera-traced miss draws the trail from the muzzle to the camera's far
				// distance, along the ray's normalized direction.
				Vector3 andPoint = launchParameters.FirePosition + ray.direction * CameraRoot.UnityCamera.far;
				distance = (andPoint - launchParameters.FirePosition).magnitude;
				CreateBulletTrail(launchParameters.FirePosition, andPoint, distance, launchParameters);
			}
		}
	}
	
	void OnDestroy()
	{
		Kill();
	}
}
