/*
 * Turns pointer events from a GUI control into two callbacks: the pressed callback fires on PRESS,
 * and the tapped callback fires on TAP or on a RELEASE that comes while the button is still marked
 * pressed. Moving or releasing off the control, or pausing the app, clears that mark. Delegate
 * wraps the handler for registering with the control. A static counter shared by every instance
 * lets only the first tap in a frame fire, and each instance's Update resets it.
 */
using UnityEngine;

public class ButtonHelper : MonoBehaviour
{
	private GUIUtils.ButtonDelegate _tappedDelegate = delegate {};
	private GUIUtils.ButtonDelegate _pressedDelegate = delegate {};
	
	private bool _isButtonPressed = false;
	/// <summary>
	/// Static, so one tap anywhere blocks tap callbacks on every other ButtonHelper until an Update
	/// resets it.
	/// </summary>
	private static int _frameTaps = 0;
	
	public void SetTappedDelegate(GUIUtils.ButtonDelegate tappedDelegate)
	{
		_tappedDelegate = tappedDelegate;
	}
	
	public void AddTappedDelegate(GUIUtils.ButtonDelegate tappedDelegate)
	{
		_tappedDelegate += tappedDelegate;
	}
	
	public void SetPressedDelegate(GUIUtils.ButtonDelegate pressedDelegate)
	{
		_pressedDelegate = pressedDelegate;
	}
	
	public void AddPressedDelegate(GUIUtils.ButtonDelegate pressedDelegate)
	{
		_pressedDelegate += pressedDelegate;
	}
	
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			_isButtonPressed = false;
		}
	}
	
	public EZInputDelegate Delegate
	{
	    get
		{
			return new EZInputDelegate(EZInputHandler);
		}
	}
	
	private void Update()
	{
		_frameTaps = 0;
	}
	
	private void EZInputHandler(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			_isButtonPressed = true;
			_pressedDelegate();
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF ||
		         ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF)
		{
			_isButtonPressed = false;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP ||
		         (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && _isButtonPressed))
		{
			++_frameTaps;
			
			if (_frameTaps == 1) // Only for the first tap/release event in the fame.
			{
				_tappedDelegate();
				_isButtonPressed = false;
			}
		}
	}
}
