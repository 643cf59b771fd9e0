using UnityEngine;

/// <summary>
/// UIAnimationAlpha is used to animate the alpha of a GameObject from/to an specific opacity.
/// This animation change the alpha from all the renderer/meshs components from the child objects.
/// 
/// Example of use:
/// // Code
/// UIAnimationAlpha animation = gameObject.AddComponent<UIAnimationAlpha>();
/// animation.From = 1.0f;
/// animation.To = 0.0f;
/// animation.InterpolatorType = EZAnimation.EASING_TYPE.ExponentialIn;
/// animation.RunOnStart = true;
/// animation.DestroyOnFinish = true;
/// 
/// // Interpolator type linear = no acceleration, both at the same speed.
/// // Interpolator type In = means the start off slow and the end off fast.
/// // Interpolator type Out = means the start off fast and the end off slow.
/// // Interpolator type InOut = means starts slow, ends fast, then goes slow again.
/// // 
/// // See "EZAnimations.cs" for all avaliables interpolators.
/// </summary>
public class UIAnimationAlpha : UIAnimation
{
    // Initial alpha value, if need to change while animation be play
    public float From  = 1f;
    // Final alpha value that will be apply
    public float To = 0f;
    // Whether should play the animation over renderers disabled
    public bool AnimateInactive = false;
    // If set to false, the renderer will never be disabled during the animation
    public bool AllowHide = true;

	// whether the alpha is animated to 0, we disable the renderer, to save memory and cpu.
	private Renderer[] renderers;
	/// <summary>
	/// Children are cached once per run and reread at the next run, so children added during a run
	/// are not faded.
	/// </summary>
	private SpriteRoot[] spriteRoots;
	private SimpleSprite[] simpleSprites;
	private SpriteText[] spriteTexts;
	
	private bool _precached = false;

    /// <summary>
    /// To all configure the triggered from/to animation without overlapping, you must to use those setup method.
    /// Just only use by itself and never read this values during its execution.
    /// </summary>
    public UIAnimationAlpha Setup(float from, float to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType, bool allowHide, bool animateInactive)
    {
        From = from;
        To = to;
        // With AllowHide off, renderers keep their enabled state even at alpha 0.
        AllowHide = allowHide;
        AnimateInactive = animateInactive;
        return Setup(delay, duration, interpolatorType) as UIAnimationAlpha;
    }
    public UIAnimationAlpha Setup(float from, float to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType, bool allowHide)
    {
        return Setup(from, to, delay, duration, interpolatorType, allowHide, false);
    }
    public UIAnimationAlpha Setup(float from, float to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        return Setup(from, to, delay, duration, interpolatorType, true);
    }
	
	// Start the animation
	protected override void Run()
	{
		_precached = false;
		base.Run();
	}

    // For performance reasons, we precached the componets in order to avoid query the childrend over gameplay.
    private void PrecacheComponents()
    {
		if( !_precached )
		{
        	// AnimateInactive also picks up components on inactive children.
        	renderers = GetComponentsInChildren<Renderer>(AnimateInactive);
        	spriteRoots = GetComponentsInChildren<SpriteRoot>(AnimateInactive);
			simpleSprites = GetComponentsInChildren<SimpleSprite>(AnimateInactive);
			spriteTexts = GetComponentsInChildren<SpriteText>(AnimateInactive);
			
	    	_precached = true;
		}
	}

    // Run only once all the animations ended.
    public override void Finish()
    {
        // Set target opacity
        SetAlpha(To);
		// Base interface
		base.Finish();
    }

    // Change the alpha of all the renderer.
    protected override void UpdateAnimation()
    {
        // Calculate the current alpha according the time
        float alpha = _interpolator( _time, From, To - From, Duration);
        // Set alpha
        SetAlpha(alpha);
    }
    
    // Set alpha of meshes/renderers disabled.
    private void SetAlpha(float a)
    {
        // If not cached cache first
        PrecacheComponents();
        
        // Clamp alpha
        float clampedAlpha = Mathf.Clamp01(a);
		// Alpha at or below 0.001 counts as fully transparent, and the renderer is turned off
		// instead of drawn.
		bool shouldHide = clampedAlpha <= 0.001f;
		
		// Only plain renderers are toggled; the sprite and text types below only get their alpha
		// set.
		if( AllowHide == true )
		{
			// Hide
	        foreach (var renderer in renderers)
	        {
	            if (renderer != null)
			        renderer.enabled = !shouldHide;
	        }
		}
		
		// Set alpha
		foreach (var renderer in spriteRoots)
		{
			// Set alpha for sprite roots (sprite, SmartSprite, ...)
			if (renderer != null)
			{
				Color c = renderer.Color;
				c.a = clampedAlpha;
				renderer.SetColor(c);
			}
		}
		
		// Set alpha
		foreach (var renderer in simpleSprites)
		{
			if (renderer != null)
			{
				Color c = renderer.Color;
				c.a = clampedAlpha;
				renderer.SetColor(c);
			}
		}
		
		// Set alpha for sprite texts
		foreach (var renderer in spriteTexts)
		{
			if (renderer != null)
			{
				Color c = renderer.Color;
				c.a = clampedAlpha;
				// SpriteText takes its colour through the property, where the sprite types above
				// use SetColor.
				renderer.Color = c;
			}
		}
    }

}
