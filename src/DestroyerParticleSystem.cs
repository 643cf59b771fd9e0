/*
 * Destroys its GameObject once the particle system on it, or the first one found in its children,
 * stops playing.
 */
using UnityEngine;

public class DestroyerParticleSystem : MonoBehaviour
{
	ParticleSystem _particleSystem;
	
	void Start()
	{
		_particleSystem = gameObject.GetComponent<ParticleSystem>();
		if (_particleSystem == null)
			_particleSystem = gameObject.GetComponentInChildren<ParticleSystem>();
	}
	
	void Update()
	{
		if (!_particleSystem.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
