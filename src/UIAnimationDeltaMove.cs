using UnityEngine;

/// <summary>
/// UIAnimationDeltaMove is used to animate the position (local position) of a GameObject from/to a delta position.
/// 
/// Example of use:
/// // Code
/// UIAnimationDeltaMove animation = gameObject.AddComponent<UIAnimationDeltaMove>();
/// animation.MoveDelta.x = 3.0f;
/// animation.MoveDelta.y = 4.0f;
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
public class UIAnimationDeltaMove : UIAnimation
{
    // Offset move
    public Vector3 MoveDelta = Vector3.zero;
    
    // Remembers the first initial position
    private Vector3 _initialPosition = new Vector3(0.0f, 0.0f, 0.0f);
    
    /// <summary>
    /// MoveDelta is added to wherever the object is when the run starts, so reruns keep moving it
    /// further.
    /// </summary>
    public UIAnimationDeltaMove Setup(float dx, float dy, float dz, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        MoveDelta = new Vector3(dx,dy,dz);
        return Setup(delay, duration, interpolatorType) as UIAnimationDeltaMove;
    }

    // Start the animation
    protected override void Run()
    {
        // Remember the initial position
        _initialPosition = (transform.localPosition);
        base.Run();
    }

    // Run only once all the animations ended.
    public override void Finish()
    {
        // Snaps to the exact end point, since the last frame may stop short of it.
        transform.localPosition =  _initialPosition + MoveDelta;
		base.Finish();
    }
	
    // Change the position of this object.
    protected override void UpdateAnimation()
    {
        float x = _interpolator(_time, _initialPosition.x, MoveDelta.x, Duration);
        float y = _interpolator(_time, _initialPosition.y, MoveDelta.y, Duration);
        float z = _interpolator(_time, _initialPosition.z, MoveDelta.z, Duration);
        transform.localPosition = new Vector3(x, y, z);
    }
}
