using UnityEngine;

/// <summary>
/// UIAnimationMove is used to animate the position (local position) of a GameObject from an offset back to its position.
/// 
/// Example of use:
/// // Code
/// UIAnimationMove animation = gameObject.AddComponent<UIAnimationMove>();
/// animation.DeltaX = 3.0f;
/// animation.DeltaY = 4.0f;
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
public class UIAnimationMove : UIAnimation
{
    // Exit of the animation on X
    public float DeltaX = 0.0f;
    // Exit of the animation on Y
    public float DeltaY = 0.0f;

    // Remembers the first initial position
    private Vector3 _initialPosition = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// The object jumps by the delta at start and eases back to its current position; Z is never
    /// changed.
    /// </summary>
    public UIAnimationMove Setup(float deltaX, float deltaY, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        DeltaX = deltaX;
        DeltaY = deltaY;
        return Setup(delay, duration, interpolatorType) as UIAnimationMove;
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
        // Ends at the position held when the run began.
        transform.localPosition =  _initialPosition;
        base.Finish();
    }

    // Change the position of this object.
    protected override void UpdateAnimation()
    {
        // Starts at the offset position and interpolates by the negative delta, so it lands back
        // on the start.
        float x = _interpolator(_time, _initialPosition.x + DeltaX, -DeltaX, Duration);
        float y = _interpolator(_time, _initialPosition.y + DeltaY, -DeltaY, Duration);
        transform.localPosition = new Vector3(x, y, this.transform.localPosition.z);
    }

}
