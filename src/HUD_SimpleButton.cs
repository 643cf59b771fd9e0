/*
 * Bridges a UIButton to game input. Pointer events on the button become InputButtonDown, Up or Off
 * messages carrying the serialized GameInputButtonType, and _pressed records whether a Down is
 * still open. Visibility reads its state from the button's enabled flag and control state. Setting
 * it changes the control state, the enable flag and the disabled material. Disabling or hiding
 * sends an Up for a held button, and pausing the app sends an Up while _pressed is set.
 */
using UnityEngine;

public class HUD_SimpleButton : HUD_Element
{
	public UIButton Button
	{ get; protected set; }

	[SerializeField]
	protected GameInput.Buttons GameInputButtonType;

	bool _pressed;

	protected override void Create()
	{
		// The button may sit on this object or on a child; the first one found is used.
		Button = GetComponent<UIButton>();
		if (Button == null)
			Button = GetComponentInChildren<UIButton>();
		if (Button != null)
			Button.SetInputDelegate(Button_InputDelegate);
		
		base.Create();
	}

	protected virtual void Button_InputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.targetObj == null)
			return;
		// Targets that are not an AutoSpriteControlBase, or that are disabled, produce no message.
		var control = ptr.targetObj as AutoSpriteControlBase;
		if (control == false)
			return;
		if (!control.enabled)
			return;

		switch (ptr.evt)
		{
			case POINTER_INFO.INPUT_EVENT.PRESS:
				GameMessenger.Send(GameMessenger.Messages.InputButtonDown, this.GameInputButtonType);
				_pressed = true;
				break;
			case POINTER_INFO.INPUT_EVENT.RELEASE:
			case POINTER_INFO.INPUT_EVENT.TAP:
				GameMessenger.Send(GameMessenger.Messages.InputButtonUp, this.GameInputButtonType);
				_pressed = false;
				break;
			// Leaving the button sends Off instead of Up, and the press is still cleared.
			case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
			case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
				GameMessenger.Send(GameMessenger.Messages.InputButtonOff, this.GameInputButtonType);
				_pressed = false;
				break;
		}
	}
	
	public override EHUDElementState Visibility
	{
		get
		{
			// No button counts as Hidden. An enabled button that is not DISABLED is Active, an
			// enabled DISABLED one is Disabled, and a disabled component is Hidden.
			if (Button == false)
				return EHUDElementState.Hidden;
			if (Button.enabled && Button.controlState != UIButton.CONTROL_STATE.DISABLED)
				return EHUDElementState.Active;
			if (Button.enabled && Button.controlState == UIButton.CONTROL_STATE.DISABLED)
				return EHUDElementState.Disabled;
			return EHUDElementState.Hidden;
		}
		set
		{
			if (Button == false || CheckNewVisibleState(value) == false)
				return;

			switch (value)
			{
			case EHUDElementState.Active:
				{
					Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					this.SetEnable(true);
					this.UseDisabledMaterial = false;
					break;
				}
			case EHUDElementState.Disabled:
				{
					Button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					this.SetEnable(true);
					this.UseDisabledMaterial = true;
					// Releases a held press so the game does not keep the input down after the
					// button stops responding.
					SendMessageButtonUp();
					break;
				}
			case EHUDElementState.Hidden:
				{
	     			this.SetEnable(false);
					SendMessageButtonUp();
					break;
				}
			}
			SaveVisibleState(value);
		}
	}

	protected override void SetEnable(bool enable)
	{
		base.SetEnable(enable);
		// Enabled is assigned only when it differs from the requested value.
		if (Button != null)
			if (Button.enabled != enable)
				Button.enabled = enable;
	}

	protected void SendMessageButtonUp()
	{
		if(_pressed)
		{
			_pressed = false;
			GameMessenger.Send(GameMessenger.Messages.InputButtonUp, this.GameInputButtonType);
		}
	}

	void OnApplicationPause(bool pause)
	{
		// An Up is sent on pause while a press is recorded; _pressed itself is not cleared here.
		if (pause)
			if (_pressed)
				GameMessenger.Send(GameMessenger.Messages.InputButtonUp, this.GameInputButtonType);
	}
}
