/*
 * Same behavior as the line effect: idle systems are pre-simulated for FastForwardTime seconds
 * before playing, and stopping clears every system and turns the effect to face down.
 */
using UnityEngine;

public class WeaponSpecialShootingEffect: WeaponSimpleVisualEffect
{
	public float FastForwardTime = 10;
	
    public override void Play()
    {
        foreach (ParticleSystem ps in _particleSystems)
        {
            if (!ps.isPlaying)
            {
                ps.Simulate(FastForwardTime);
                ps.Play();
            }
        }
    }
    
    public override void Stop()
    {
        // Stop all particlesystem if any exists
        foreach (ParticleSystem ps in _particleSystems)
        {
            ps.Clear();
			ps.Stop();
        }
        
        transform.localRotation = Quaternion.LookRotation(-Vector3.up);
    }
}
