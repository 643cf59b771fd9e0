/*
 * Line effect that pre-simulates each idle particle system for FastForwardTime seconds before
 * playing, so it starts fully formed. Stopping clears every system and points the effect straight
 * down.
 */
using UnityEngine;

public class WeaponLineShootingEffect : WeaponSimpleVisualEffect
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
