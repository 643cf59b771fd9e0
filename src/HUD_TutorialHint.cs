/*
 * Tutorial hint text with a CompositeFrame background that is resized to fit the text after each
 * message. One ShowMessage overload shows the text with no time limit. The other starts a
 * countdown measured in real time; Update reduces it each frame and hides the hint once it drops
 * below zero. HideMessage hides the hint and stops the countdown, and visibility enables or
 * disables the frame with the element.
 */
using UnityEngine;

public class HUD_TutorialHint : HUD_Text
{
	private readonly float _widthBorderForText = 25f;
	private readonly float _heightBorderForText = 5f;
	private float _time;
	private bool _needCheckTime;

	private CompositeFrame _frame;
	float _lastTime = -1f;

	protected override void Create()
	{
		base.Create();

		Transform innerTransform = transform.FindChild("text");
		if (innerTransform != null)
		{
			_text = innerTransform.GetComponent<SpriteText>();;
		}
		
		_frame = transform.GetComponent<CompositeFrame>();
	}

	void Update()
	{
		if (!_needCheckTime)
			return;
		
		float delta = 0f;
		// -1 marks that no frame has been timed yet, so the first measured frame subtracts
		// nothing.
		if (_lastTime != -1f)
		{
			delta = Time.realtimeSinceStartup - _lastTime;
		}
		_lastTime = Time.realtimeSinceStartup;
		
		_time -= delta;
		// Strictly below zero, so a time of 0 hides on the first Update with a positive delta.
		if (_time < 0f)
		{
			HideMessage();
		}
	}
	
	public void ShowMessage(string message)
	{
		SetText(message);
		Visibility = EHUDElementState.Active;
		// A message without time clears the timer.
		_needCheckTime = false;
		
		SetBackgroundSize();
	}
	
	public void ShowMessage(string message, float time)
	{
		// Starting the clock here keeps earlier idle time out of the countdown.
		_lastTime = Time.realtimeSinceStartup;
		_time = time;
		_needCheckTime = true;
		SetText(message);
		Visibility = EHUDElementState.Active;
		
		SetBackgroundSize();
	}
	
	public void HideMessage()
	{
		Visibility = EHUDElementState.Hidden;
		_needCheckTime = false;
	}
	
	public override EHUDElementState Visibility
	{
		set
		{
			if (CheckNewVisibleState(value) == false)
				return;
			
			switch (value)
			{
			case EHUDElementState.Active:
			{
				if (_frame != null)
					_frame.enabled = true;
				SetEnable(true);
				break;
			}
			case EHUDElementState.Disabled:
			{
				if (_frame != null)
					_frame.enabled = true;
				SetEnable(true);
				break;
			}
			case EHUDElementState.Hidden:
			{
				if (_frame != null)
					_frame.enabled = false;
				SetEnable(false);
				break;
			}
			}
			SaveVisibleState(value);
		}
	}
	
	void SetBackgroundSize()
	{
		var lineCount = _text.GetDisplayLineCount();
		// Height is lines times BaseHeight plus spacing between lines plus a border. With
		// BaseHeight 20, lineSpacing 0.5 and 3 lines, that is 60 + 20 + 5 = 85; width is
		// TotalWidth plus 25.
		_frame.SetSize(_text.TotalWidth + _widthBorderForText, _text.BaseHeight * lineCount + _text.BaseHeight * _text.lineSpacing * (lineCount - 1) + _heightBorderForText);
	}
}
