/*
 * Instead of reparenting, BindTo only remembers the parent, and Play copies its world position and
 * rotation before starting the particles.
 */
using UnityEngine;

public class WeaponShootingEffect: WeaponSimpleVisualEffect
{
    protected Transform _parent;
	
    public override void BindTo(Transform parent)
    {
        _parent = parent;
    }
    
    public override void Play()
    {
        if(_parent != null)
        {
            transform.position = _parent.position;
            transform.rotation = _parent.rotation;
        }
        base.Play();
    }
}
