/*
 * Contract for weapon effects. The default BindTo attaches the effect to the parent and zeroes its
 * local position and rotation, so it sits exactly on the parent.
 */
using UnityEngine;

public abstract class WeaponVisualEffect: MonoBehaviour
{
	public abstract void Play();
    public abstract void ForcePlay();
	public abstract void Stop();
    public abstract void SetVisible(bool visible);
	
	virtual public void BindTo(Transform parent)
    {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }
}
