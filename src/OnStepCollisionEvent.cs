/*
 * Plays a footstep sound and a water or dust particle effect when this trigger enters a collider
 * carrying a Water or Ground component.
 */
using UnityEngine;

public class OnStepCollisionEvent : MonoBehaviour 
{
    public string fired_sound_id;
    public ParticleSystem dust_particle_system;
    public ParticleSystem water_particle_system;

    void OnTriggerEnter( Collider collider )
    {
        // Water is checked first, so a collider with both components gets only the water effect.
        // Both branches play the same sound.
        if (collider.gameObject.GetComponent<Water>() != null)
		{
			Singleton.SoundManager.PlaySound(fired_sound_id, transform.position);

			if(water_particle_system != null)
			{
				water_particle_system.Play();
			}
			
			
        }
        else if (collider.gameObject.GetComponent<Ground>() != null)
        {
            Singleton.SoundManager.PlaySound(fired_sound_id, transform.position);

            if(dust_particle_system != null)
            {
                dust_particle_system.Play();
            }
        }
    }
}
