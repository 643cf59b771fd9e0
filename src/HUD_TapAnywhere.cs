/*
 * Turns pointer events that hit no UI control into TapAnywhere button messages. A press sends
 * Down, and a release, tap or pointer leaving sends Up. Create registers the listener with the UI
 * manager and does not call base.Create. Unlike the other views, Disabled hides this element just
 * as Hidden does.
 */
using UnityEngine;

public class HUD_TapAnywhere : HUD_SimpleView
{
	protected override void Create()
	{
		Singleton.UI.UIManager.AddMouseTouchPtrListener(OnInput);
	}

	private void OnInput(POINTER_INFO ptr)
	{
		// Only events with no target object are forwarded. OnInput does not check visibility, so
		// messages are sent in any state.
		if (ptr.targetObj == null)
			switch (ptr.evt)
			{
				case POINTER_INFO.INPUT_EVENT.PRESS:
					GameMessenger.Send(GameMessenger.Messages.InputButtonDown, GameInput.Buttons.TapAnywhere);
					break;
				case POINTER_INFO.INPUT_EVENT.RELEASE:
				case POINTER_INFO.INPUT_EVENT.TAP:
				case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
				case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
					GameMessenger.Send(GameMessenger.Messages.InputButtonUp, GameInput.Buttons.TapAnywhere);
					break;
			}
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
	     		SetEnable(true);
				break;
			}
			case EHUDElementState.Disabled:
			{
	     		SetEnable(false);
				break;
			}
			case EHUDElementState.Hidden:
			{
	     		SetEnable(false);
				break;
			}
			}
			SaveVisibleState(value);
		}
	}

}
