using UnityEngine;

/// <summary>
/// Base class for the GUI animations, therefore you should not use this class directly.
/// </summary>
public abstract class UIAnimation : MonoBehaviour
{
    // Duration of the animation
    public float Duration = 1.0f;
    // Enable for automatic start on awake
    public bool RunOnStart = false;
    // Destroy the component after finished animating
    public bool DestroyOnFinish = true;
    // Disable the component after finished animating
    public bool DisableOnFinish = false;	
    // Destroy the object after animation finished
    public bool DestroyObjectOnFinish = false;	
    // Start delay, if need any
    public float Delay = 0.0f;
    // Called once the animation finished
    public System.Action OnFinishDelegate = delegate { };
    // Type of the interpolator
    public EZAnimation.EASING_TYPE InterpolatorType = EZAnimation.EASING_TYPE.ExponentialIn;

    /// <summary>
    /// Elapsed time in seconds after the delay, advanced by the scaled time step.
    /// </summary>
    protected float _time            = 0.0f;
    protected float _delay           = 0.0f;
    protected bool _isEnabled        = false;
    protected EZAnimation.Interpolator _interpolator = null;

    /// <summary>
    /// To all configure the triggered start without overlapping, you must to use those setup method.
    /// Just only use by itself and never read this values during its execution.
    /// </summary>
    public UIAnimation Setup(float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        Delay = delay;
        Duration = duration;
        InterpolatorType = interpolatorType;
        return this;
    }

    // Called by Unity previous the first frame.
    private void Awake()
    {
		// Stays disabled so Update does not tick before RunAnimation.
		if( !RunOnStart )
		{
			enabled = false;
		}
    }

    // Called by Unity on the first frame.
    private void Start()
    {
        if( RunOnStart )
        {
            RunAnimation();
        }
    }

    /// <summary>
    /// Start the animation.
    /// </summary>
    public UIAnimation RunAnimation()
    {
		// Calling this on a running animation does nothing, so it never restarts midway.
		if( _isEnabled )
		{
			return this;
		}
		
        Run();
        return this;
    }

    // Call at the beginning to start the animation.
    protected virtual void Run()
    {
        // Get the interpolator
        _interpolator = EZAnimation.GetInterpolator(InterpolatorType);
        // Enable component to run
        enabled       = true;
        // This flag blocks a rerun even when the component is disabled, and Finish clears it only
        // if the component is kept.
        _isEnabled    = true;
        // Reset local attributes
        _time         = 0.0f;
		_delay		  = Delay;
        // Run animation
        UpdateAnimation();
    }

    /// <summary>
    /// Run only once all the animations ended and store its last values.
    /// </summary>
    public virtual void Finish()
    {
        if (DestroyOnFinish)
        {
            Destroy(this);
        }
        else
        {
            _isEnabled = false;
        }

        if( DisableOnFinish == true)
        {
            // Deactivating the object also stops any other animation on it.
            gameObject.SetActive(false);
        }

        // Disable component
        enabled = false;

        if (DestroyObjectOnFinish)
        {
            Destroy(gameObject);
        }

        OnFinishDelegate();
    }

    // Call once per frame to update the animations.
    // Just override if you wants to custom the execution.
    protected virtual void Update()
    {
		if( _delay > 0f )
		{
			_delay -= TimeManager.DeltaTimeScaled;
		}
		else
		{
	        // Life time controller
	        if (_time > Duration)
	        {
	            Finish();
	            return;
	        }
	        else
	        {
	            UpdateAnimation();
	        }
	
	        // Update lifetime
	        _time += TimeManager.DeltaTimeScaled;
		}
    }

    // Called by Update, to update the animation frame.
    protected abstract void UpdateAnimation();

}
