using System;
using UnityEngine;

/// <summary>
/// UIAnimationCountText is used to animate the number on a SpriteText from/to an specific value.
/// For increase the number component must to exist.
/// 
/// Example of use:
/// // Code
/// UIAnimationCountText animation = gameObject.AddComponent<UIAnimationCountText>();
/// animation.From = 0;
/// animation.To = 99;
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
public class UIAnimationCountText : UIAnimation
{	
	// Initial value, should be a valid int
    public int From = 0;	
	// Final value, should be a valid int
    public int To = 0;
	// Formatter for more advanced stuff than just the number as a string
	private Func<int,string> _formatter;
	
    /// <summary>
    /// To all configure the triggered from/to animation without overlapping, you must to use those setup method.
    /// Just only use by itself and never read this values during its execution.
    /// </summary>
	public UIAnimationCountText Setup(int from, int to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
		return Setup(from, to, delay, duration, interpolatorType, null);
    }
	
	/// <summary>
    /// You can also specify an optional formatter delegate for the int to string conversion.
    /// </summary>
    public UIAnimationCountText Setup(int from, int to, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType, Func<int,string> formatter)
    {
		From = from;
		To = to;
        _formatter = formatter;
        return Setup(delay, duration, interpolatorType) as UIAnimationCountText;
    }
	
	// Start the animation
	protected override void Run()
	{
		base.Run();
	}

    // Run only once all the animations ended.
    public override void Finish()
    {
        // Set target number
        SetNumber(To);
		// Base interface
		base.Finish();
    }

    // Change the number of all the texts.
    protected override void UpdateAnimation()
    {
        // Calculate the current number according the time
        int number = Mathf.RoundToInt(_interpolator(_time, From, To - From, Duration));
        // Set number
        SetNumber(number);
    }
    
    private void SetNumber(int n)
    {
		// Only active SpriteText children are updated; inactive ones keep their old text.
		foreach (var sprite in GetComponentsInChildren<SpriteText>(false))
		{
			if (_formatter != null)
			{
				sprite.Text = _formatter(n);
			}
			else
			{
				sprite.Text = n.ToString();
			}
		}
    }

}
