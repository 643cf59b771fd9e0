using System.Collections;
using UnityEngine;

/// <summary>
/// Lets the lasting effects of bureau weapons hurt the player too: a burning hit (fireImmolate)
/// or an x-ray hit deals its damage again every second for its duration.
/// </summary>
public class BureauWeaponDamageForPlayerHelper : MonoBehaviour
{
	public void DoDamage(HitDescriptor hitDescriptor)
	{
		if (hitDescriptor.fireImmolate && hitDescriptor.fireImmolateDamage > 0f)
		{
			StartCoroutine(DamageOverTime(hitDescriptor.fireImmolateDamage, hitDescriptor.fireImmolateDuration, hitDescriptor.projectileOwner));
		}
		if (hitDescriptor.xray && hitDescriptor.xrayDamage > 0f)
		{
			StartCoroutine(DamageOverTime(hitDescriptor.xrayDamage, hitDescriptor.xrayDuration, hitDescriptor.projectileOwner));
		}
	}

	/// <summary>
	/// Each tick is a plain hit, so it starts no new lasting effect.
	/// </summary>
	private IEnumerator DamageOverTime(float damagePerSecond, float duration, WeaponOwner owner)
	{
		for (float time = 1f; time <= duration; time += 1f)
		{
			yield return new WaitForSeconds(1f);
			if (!PlayerRoot.Exist)
			{
				yield break;
			}
			HitDescriptor tick = new HitDescriptor();
			tick.damage = damagePerSecond;
			tick.projectileOwner = owner;
			PlayerRoot.DoDamage(tick);
		}
	}
}
