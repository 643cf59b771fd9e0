/*
 * Stopping clears live particles before stopping them, so the charge effect disappears at once
 * instead of fading out.
 */
using UnityEngine;

public class WeaponChargingEffect: WeaponSimpleVisualEffect
{
    public override void Stop()
    {
        foreach (ParticleSystem ps in _particleSystems)
        {
            if (ps.isPlaying)
            {
                ps.Clear();
                ps.Stop();
            }
        }
    }
}
