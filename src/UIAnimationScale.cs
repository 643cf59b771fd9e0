using UnityEngine;

/// <summary>
/// UIAnimationScale is used to animate the scale of a GameObject from/to a specific uniform scale.
/// 
/// Example of use:
/// // Code
/// UIAnimationScale animation = gameObject.AddComponent<UIAnimationScale>();
/// animation.From = 0.0f;
/// animation.To = 90.0f;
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
/// 
/// </summary>
public class UIAnimationScale : UIAnimation
{
    // Scale from value
    public float From = 1.0f;
    // Scale to value
    public float To = 1.0f;	

    /// <summary>
    /// The scale is uniform on all three axes, so any non-uniform local scale is replaced.
    /// </summary>
    public UIAnimationScale Setup(float from, float to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        From = from;
        To = to;
        return Setup(delay, duration, interpolatorType) as UIAnimationScale;
    }

	
	// Start the animation
	protected override void Run()
	{
        base.Run();
	}

    // Run only once all the animations ended.
    public override void Finish()
    {
        // Set target scale
        SetScale(To);

		// Base interface
		base.Finish();
    }

    // Change the scale of this object.
    protected override void UpdateAnimation()
    {
        float scale = _interpolator(_time, From, To - From, Duration);
        SetScale(scale);
    }
    
    // Set Scale of this object.
    private void SetScale(float s)
    {
        transform.localScale = new Vector3(s,s,s);
    }

}
