using UnityEngine;

/// <summary>
/// Instant x-ray shot: the first thing on the ray takes the damage and the poison; with an area
/// radius, everything around the hit point is poisoned too, for a share of the damage.
/// </summary>
public class XRayBullet : BulletBase
{
	public void Fire(XRayProjectileLaunchParameters launchParameters)
	{
		XRayPlayerWeaponData weaponData = launchParameters.weaponData;
		// As in the other bullets, the mask follows the owner so that a side never hits itself.
		int layerMask = launchParameters.Owner == WeaponOwner.Player || launchParameters.Owner == WeaponOwner.Ally
			? ~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer) : ~(1 << Const.EnemyLayer);
		Ray ray = new Ray(launchParameters.StartPosition, launchParameters.EndPosition - launchParameters.StartPosition);
		RaycastHit[] hitInfos = Physics.RaycastAll(ray, float.PositiveInfinity, layerMask);
		RaycastHit hit;
		if (hitInfos.Length > 0 && Utils.ClosestRayCastHit(ray.origin, hitInfos, false, out hit))
		{
			HitDescriptor hitDesc = CreateHitDescriptor(launchParameters, hit.point, weaponData.Damage, weaponData.XRayDuration);
			hitDesc.colliders = new Collider[] { hit.collider };
			hitDesc.normal = hit.normal;
			BulletHitManager.SendHitDescriptor(launchParameters.GetDamageMultiplier(), launchParameters.GetFireRate(), hitDesc);

			if (weaponData.AOERadius > 0)
			{
				// XRayAOEDamagePercent is a percentage: 50 gives the neighbours half the damage.
				HitDescriptor aoeDesc = CreateHitDescriptor(launchParameters, hit.point, weaponData.Damage * weaponData.XRayAOEDamagePercent / 100, weaponData.AOEDuration);
				aoeDesc.colliders = System.Array.FindAll(Physics.OverlapSphere(hit.point, weaponData.AOERadius, layerMask), (Collider c) => c != hit.collider);
				if (aoeDesc.colliders.Length > 0)
					Utils.DeliverOnHitMessage(aoeDesc.colliders, aoeDesc);
			}
		}
		Kill();
	}

	private HitDescriptor CreateHitDescriptor(XRayProjectileLaunchParameters launchParameters, Vector3 point, float damage, float duration)
	{
		XRayPlayerWeaponData weaponData = launchParameters.weaponData;
		HitDescriptor hitDesc = new HitDescriptor();
		hitDesc.damage = damage * launchParameters.GetDamageMultiplier();
		hitDesc.xray = true;
		hitDesc.xrayDamage = weaponData.XRayDamage * launchParameters.GetDamageMultiplier();
		hitDesc.xrayDuration = duration;
		hitDesc.debuff = weaponData.XRayDebuff;
		hitDesc.healthTransfer = weaponData.HealthTransfer;
		hitDesc.position = point;
		hitDesc.sourcePosition = transform.position;
		hitDesc.powerExplosion = launchParameters.PowerExplosion;
		hitDesc.projectileOwner = launchParameters.Owner;
		hitDesc.weaponType = launchParameters.WeaponType;
		hitDesc.hitType = WeaponHitType.XRAY;
		hitDesc.tag = launchParameters.Tag;
		hitDesc.PlayerVP = launchParameters.PlayerVP;
		hitDesc.weaponId = weaponData.Id;
		hitDesc.killedMessageId = weaponData.KilledMessageId;
		hitDesc.needShowKilledMessage = true;
		return hitDesc;
	}
}
