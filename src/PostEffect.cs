/*
 * Base class for the screen effects. Init, Tick, PatchCompose and Destroy do nothing here, and
 * Show and Hide only set the visibility that IsVisible reports, so an override must call base.Show
 * or base.Hide to keep IsVisible accurate.
 */
using UnityEngine;

public class PostEffect : MonoBehaviour
{
    public virtual void PatchCompose(Material composeMaterial)
    {
        
    }

	public virtual void Tick()
	{
		
	}

    public virtual void Init()
    {

    }

    public virtual void Destroy() { }

    private bool _visible;

    public virtual void Show()
    {
        _visible = true;
    }

    public virtual void Hide()
    {
        _visible = false;
    }

    public bool IsVisible
    {
        get
        {
            return _visible;
        }
    }
}
