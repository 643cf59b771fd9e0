/*
 * Deals area damage once when fired. A first sphere query on decoration, water and opposing-side
 * layers hits with the first range and damage. A second query on the enemy tank layer uses the
 * second range and damage. It then plays an explosion effect, using a water variant when water was
 * close below, and removes itself.
 */
using UnityEngine;

public class Explosion : Projectile
{
	public EffectsRoot.ExplosionType explosionType;
	
	public void Fire(ProjectileLaunchParameters launchParameters)
	{
		const float waterImpactHeight = 0.2f;
		
		// Player and ally shots target the enemy layer; any other owner targets the ally and
		// player layers.
		int mask = 1 << LayerMask.NameToLayer("medium_decoration") |
			       1 << LayerMask.NameToLayer("medium_decoration_water_reflection") |
				   1 << LayerMask.NameToLayer("small_decoration_water_reflection") |
				   ((launchParameters.Owner == WeaponOwner.Player || launchParameters.Owner == WeaponOwner.Ally)? 1 << Const.EnemyLayer : 1 << Const.AllyLayer | 1 << Const.PlayerLayer) |
				   1 << LayerMask.NameToLayer("Water");
		Collider[] colliders = Physics.OverlapSphere(transform.position, launchParameters.GetRange1(), mask);
		if (colliders.Length > 0)
		{
			HitDescriptor hitDescriptor = new HitDescriptor();
			hitDescriptor.colliders = colliders;
			hitDescriptor.damage = launchParameters.GetDamage1() * launchParameters.GetDamageMultiplier();
			hitDescriptor.damageForTank = launchParameters.GetDamageForTank() * launchParameters.GetDamageMultiplier();
			// Only this first pass sets explosionPosition, taken from the launch fire position.
			hitDescriptor.explosionPosition = launchParameters.FirePosition;
			hitDescriptor.position = Vector3.zero;
			hitDescriptor.sourcePosition = transform.position;
			hitDescriptor.explosion = true;
			hitDescriptor.projectileOwner = launchParameters.Owner;
			hitDescriptor.weaponType = launchParameters.WeaponType;
			hitDescriptor.tag = launchParameters.Tag;
			hitDescriptor.powerExplosion = launchParameters.GetPowerExplosion();
			hitDescriptor.PlayerVP = launchParameters.GetPlayerVP();
			hitDescriptor.killedMessageId = launchParameters.KillMessageId;
			hitDescriptor.needShowKilledMessage = launchParameters.KillMessageId > 0;
			
			Utils.DeliverOnHitMessage(colliders, hitDescriptor);
		}
		
		// Water counts when the explosion is at most 0.2 above the water object's position: with
		// water at y 0, a blast at 0.15 qualifies and one at 0.3 does not.
		bool waterHitted = false;
		foreach (var collider in colliders)
		{
			Water water = collider.transform.gameObject.GetComponent<Water>();
			if (water != null)
			{
				if (collider.transform.position.y + waterImpactHeight > transform.position.y)
				{
					waterHitted = true;
				}
			}
		}
		
		// A mask of 0 matches no layer, so shots from other owners never reach anything in this
		// second pass.
		mask = (launchParameters.Owner == WeaponOwner.Player || launchParameters.Owner == WeaponOwner.Ally) ? 1 << Const.EnemyTankLayer : 0;
		colliders = Physics.OverlapSphere(transform.position, launchParameters.GetRange2(), mask);
		if (colliders.Length > 0)
		{
			HitDescriptor hitDescriptor = new HitDescriptor();
			hitDescriptor.colliders = colliders;
			hitDescriptor.damage = launchParameters.GetDamage2() * launchParameters.GetDamageMultiplier();
			hitDescriptor.damageForTank = launchParameters.GetDamageForTank() * launchParameters.GetDamageMultiplier();
			hitDescriptor.position = Vector3.zero;
			hitDescriptor.sourcePosition = transform.position;
			hitDescriptor.explosion = true;
			hitDescriptor.projectileOwner = launchParameters.Owner;
			hitDescriptor.weaponType = launchParameters.WeaponType;
			hitDescriptor.tag = launchParameters.Tag;
			hitDescriptor.powerExplosion = launchParameters.GetPowerExplosion();
			hitDescriptor.PlayerVP = launchParameters.GetPlayerVP();
			hitDescriptor.killedMessageId = launchParameters.KillMessageId;
			hitDescriptor.needShowKilledMessage = launchParameters.KillMessageId > 0;
			
			Utils.DeliverOnHitMessage(colliders, hitDescriptor);
		}
		
		EffectsRoot.PlayExplosion(explosionType, transform.position, waterHitted);
		Kill();
		
		// At this point colliders holds only the tank-layer results, so slow motion starts when
		// two or more tanks were caught.
		if (colliders.Length > 1)
		{
			EffectsRoot.StartMultiKillSlomo();
		}
	}
}
