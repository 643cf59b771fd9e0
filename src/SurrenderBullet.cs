using UnityEngine;

/// <summary>
/// Instant psycho shot: the target takes the range damage and, by the weapon's chances, may
/// surrender, drop a grenade or be confused (the AI state picks the first that applies). With an
/// area radius, everything around the hit point gets the same hit.
/// </summary>
public class SurrenderBullet : BulletBase
{
	public void Fire(SurrenderProjectileLaunchParameters launchParameters)
	{
		PsychoPlayerWeaponData weaponData = launchParameters.weaponData;
		// As in the other bullets, the mask follows the owner so that a side never hits itself.
		int layerMask = launchParameters.Owner == WeaponOwner.Player || launchParameters.Owner == WeaponOwner.Ally
			? ~(1 << Const.PlayerLayer) & ~(1 << Const.AllyLayer) : ~(1 << Const.EnemyLayer);
		Ray ray = new Ray(launchParameters.StartPosition, launchParameters.EndPosition - launchParameters.StartPosition);
		RaycastHit[] hitInfos = Physics.RaycastAll(ray, float.PositiveInfinity, layerMask);
		RaycastHit hit;
		if (hitInfos.Length > 0 && Utils.ClosestRayCastHit(ray.origin, hitInfos, false, out hit))
		{
			float distance = (hit.point - ray.origin).magnitude;
			HitDescriptor hitDesc = new HitDescriptor();
			hitDesc.damage = weaponData.GetDamage(distance) * launchParameters.GetDamageMultiplier();
			hitDesc.surrender = Random.value < weaponData.SurrenderChance;
			hitDesc.grenadeDrop = Random.value < weaponData.GrenadeDropChance;
			hitDesc.confuse = Random.value < weaponData.ConfuseChance;
			hitDesc.confuseDuration = weaponData.ConfuseDuration;
			hitDesc.position = hit.point;
			hitDesc.normal = hit.normal;
			hitDesc.sourcePosition = transform.position;
			hitDesc.powerExplosion = launchParameters.PowerExplosion;
			hitDesc.projectileOwner = launchParameters.Owner;
			hitDesc.weaponType = launchParameters.WeaponType;
			hitDesc.hitType = WeaponHitType.PSYCHO;
			hitDesc.tag = launchParameters.Tag;
			hitDesc.PlayerVP = launchParameters.PlayerVP;
			hitDesc.weaponId = weaponData.Id;
			// A dropped grenade reports its kills with the grenade drop message.
			hitDesc.killedMessageId = hitDesc.grenadeDrop ? weaponData.GrenadeDropKilledMessageId : weaponData.KilledMessageId;
			hitDesc.needShowKilledMessage = true;

			if (weaponData.AOE > 0)
			{
				hitDesc.colliders = Physics.OverlapSphere(hit.point, weaponData.AOE, layerMask);
				if (hitDesc.colliders.Length > 0)
					Utils.DeliverOnHitMessage(hitDesc.colliders, hitDesc);
			}
			else
			{
				hitDesc.colliders = new Collider[] { hit.collider };
				BulletHitManager.SendHitDescriptor(launchParameters.GetDamageMultiplier(), launchParameters.GetFireRate(), hitDesc);
			}
		}
		Kill();
	}
}
