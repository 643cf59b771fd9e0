using UnityEngine;

/// <summary>
/// UIAnimationRotate is used to animate the rotation of a GameObject from/to a specific rotation angle.
/// 
/// Example of use:
/// // Code
/// UIAnimationRotate animation = gameObject.AddComponent<UIAnimationRotate>();
/// animation.Axis = new Vector3( 0, 0, 1 );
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
public class UIAnimationRotate : UIAnimation
{
    // Rotation from angle
    public float From = -180.0f;
    // Rotation to angle
    public float To = 0.0f;	
	// Axis rotation
	public Vector3 Axis = Vector3.right;

    /// <summary>
    /// The angle is in degrees about Axis, and it replaces the whole local rotation rather than
    /// adding to it.
    /// </summary>
    public UIAnimationRotate Setup(float from, float to, Vector3 axis, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        From = from;
        To = to;
		Axis = axis;
        return Setup(delay, duration, interpolatorType) as UIAnimationRotate;
    }
	
	// Start the animation
	protected override void Run()
	{
        base.Run();
	}

    // Run only once all the animations ended.
    public override void Finish()
    {
        // Set target angle
        SetRotation(To);

		// Base interface
		base.Finish();
    }

    // Change the rotation of this object.
    protected override void UpdateAnimation()
    {
        // Calculate the current rotation according the time
        float rotation = _interpolator(_time, From, To - From, Duration);
        SetRotation(rotation);
    }
    
    // Set Rotation of this object.
    private void SetRotation(float r)
    {
        // Any earlier local rotation on other axes is lost.
        transform.localRotation = Quaternion.AngleAxis(r, Axis);
    }
}
