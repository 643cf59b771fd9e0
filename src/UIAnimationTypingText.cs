using UnityEngine;

/// <summary>
/// UIAnimationTypingText is used to animate the number of character of a SpriteText from/to an specific value.
/// For increase the number component must to exist.
/// 
/// Example of use:
/// // Code
/// UIAnimationTypingText animation = gameObject.AddComponent<UIAnimationTypingText>();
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
public class UIAnimationTypingText : UIAnimation
{	
    // try to set the duration over this value, instead of the specified value
    public float Speed = -1f;
	
	/// <summary>
	/// Holds the text as it was at run start; later changes to the SpriteText are overwritten.
	/// </summary>
	private string _text;
	private int _length;
	private SpriteText _spriteText;
	
	// Finish and full text
	public override void Finish()
	{
		if (_text != null)
		{
			SetText(_length);
		}
		
		base.Finish();
	}
	
	// set st up
    public UIAnimationTypingText Setup(float speed, float delay, float duration, EZAnimation.EASING_TYPE interpolatorType)
    {
        Speed = speed;
        return Setup(delay, duration, interpolatorType) as UIAnimationTypingText;
    }
	
	protected override void Run()
	{
		// A SpriteText must be on this same object, or the run fails.
		_spriteText = GetComponent<SpriteText>();
		_text = _spriteText.DisplayString;
		_length = _text.Length;
        // Adjust duration based on speed
        if (Speed > 0f)
        {
            // A positive Speed in characters per second replaces Duration; 20 characters at speed
            // 10 take 2 seconds.
            Duration = _length / Speed;
        }
		base.Run();
	}
	
	// Animates the character by character
    protected override void UpdateAnimation()
    {
		// Nothing to type for an empty text
		if (_length > 0)
		{
			// Rounded and passed to Substring; an easing that goes past the end of its range would
			// give an out-of-range length.
			SetText(Mathf.RoundToInt(_interpolator(_time, 0f, _length, Duration)));
		}
    }
    
	// Gets the current size of the substring and sets the text
    private void SetText(int size)
    {
		// Shows the first size characters and then one random letter of matching case while typing
		// is under way, so the text grows with a flicker at its end.
		string textToShow = _text.Substring(0, size);
		
		if (size < _length && size > 0 && char.IsLetterOrDigit(_text[size]))
		{
			// Little tweed to add a non breaking random char so that we can achieve our expected coffee-like growing textbox
			if (char.IsUpper(_text,size))
			{
				// random uppercase character
				textToShow += ((char)UnityEngine.Random.Range(65,90)).ToString();
			}
			else
			{
				// random lowercase character
				textToShow += ((char)UnityEngine.Random.Range(97,122)).ToString();
			}
		}
		
		// assign text
		_spriteText.Text = textToShow;
    }

}
