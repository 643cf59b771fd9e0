using UnityEngine;

/// <summary>
/// UIAnimationSkipper.
/// This component must to be appended as a child component into the animated gameobject.
/// </summary>
public class UIAnimationSkipper : MonoBehaviour
{
	void Start ()
	{
		// The listener is added in Start and removed in OnDestroy; both build the delegate from
		// the same method, so it matches on removal.
		UIManager.instance.AddMouseTouchPtrListener(new UIManager.PointerInfoDelegate(AllInputDelegate));
	}
	
	void OnTap()
	{
	}
	
	public void AllInputDelegate(POINTER_INFO info)
	{
		if (info.evt == POINTER_INFO.INPUT_EVENT.PRESS || info.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{	
            SkipAnimations();
		}
	}

    private void SkipAnimations()
    {
        // Finish all the aninations from the gameobject and it childrens
        foreach (var animation in GetComponentsInChildren<UIAnimation>(true))
        {
            // Finish may destroy the component or the object, but each call here still runs its
            // final value and callback.
            animation.Finish();
        }
        Destroy(this);
    }

	void OnDestroy ()
	{
		if (UIManager.Exists())
			UIManager.instance.RemoveMouseTouchPtrListener(new UIManager.PointerInfoDelegate(AllInputDelegate));
	}
}
