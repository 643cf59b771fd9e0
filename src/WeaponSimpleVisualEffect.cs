/*
 * Base for effects made of particle systems and renderers, both collected once in Awake from this
 * object and its children. Play starts only systems that are idle, stopped or finished, and
 * ForcePlay calls Play on each one unconditionally. Stop halts the ones that are playing, and
 * SetVisible toggles every cached renderer.
 */
using UnityEngine;

public abstract class WeaponSimpleVisualEffect: WeaponVisualEffect
{
	protected ParticleSystem[] _particleSystems;
	protected Renderer[] _renderers;
	
    void Awake()
    {
		_particleSystems = GetComponentsInChildren<ParticleSystem>();

		_renderers = GetComponentsInChildren<Renderer>();
    }
	
    public override void Play()
    {
        // Play all particlesystem if any exists
        foreach (ParticleSystem ps in _particleSystems)
		{
			if(!ps.isPlaying || ps.isStopped || !ps.IsAlive())
			{
				ps.Play();
			}
		}
    }
    
    public override void ForcePlay()
    {
        foreach (ParticleSystem ps in _particleSystems)
		{
			ps.Play();
		}
    }
    
    public override void Stop()
    {
        // Stop all particlesystem if any exists
        foreach (ParticleSystem ps in _particleSystems)
		{
			if (ps.isPlaying)
			{
				ps.Stop();
			}
		}
    }
    
    public override void SetVisible(bool visible)
    {
        foreach (Renderer r in _renderers)
        {
            r.enabled = visible;
        }
    }
}
