using UnityEngine;

/// <summary>
/// Spawns the blast effect of an air strike bullet; the effect removes itself once its particles
/// stop.
/// </summary>
public class StrikeBulletFactory
{
	public static GameObject SpawnStrikeBullet(GameObject explosion, Vector3 position)
	{
		GameObject effect = Object.Instantiate(explosion, position, Quaternion.identity) as GameObject;
		foreach (ParticleSystem particleSystem in effect.GetComponentsInChildren<ParticleSystem>())
		{
			particleSystem.Play();
		}
		effect.AddComponent<DestroyerParticleSystem>();
		return effect;
	}
}
