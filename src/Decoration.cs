using UnityEngine;

/// <summary>
/// A piece of scenery; the level's ground is sized to enclose them all. A hit shows the effect
/// named after the decoration's HitEffect.
/// </summary>
public class Decoration : MonoBehaviour
{
	public string HitEffect = "Decoration";

	public virtual void OnHit(HitDescriptor hitDescriptor)
	{
		EffectsRoot.SpawnHitEffect(HitEffect, hitDescriptor);
	}
}
