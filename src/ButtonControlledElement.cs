/*
 * Drives a UIButton from controller input. Taking control shows the icon for the first action's
 * input over the button. Each tick hides or reshows that icon as the button or its child renderers
 * toggle, and polls every action. Matching input becomes a synthetic pointer event through
 * DoAction. Press actions share the _pressed flag, so they alternate between press and release.
 */
using UnityEngine;

public class ButtonControlledElement : BaseControlledElement
{
	UIButton _button;
	MapsScreen_HideableElement _buttonHE;
	Transform _buttonIcon;
	/// <summary>
	/// True between a PRESS and its RELEASE. It flips only when DoAction actually delivers an
	/// event.
	/// </summary>
	bool _pressed;
	
	public ButtonControlledElement(UIButton button)
	{
		_button = button;
		Actions = new System.Collections.Generic.List<ControlledActions>();

		if (button != null)
		{
			_buttonHE = button.gameObject.GetComponent<MapsScreen_HideableElement>();
		}
	}

	public override Transform CurrentTransform
	{
		get 
		{
			return _button.transform;
		}
	}
	
	
	public override bool IsAlive
	{
		get
		{
			return (_button != null);
		}
	}
	
	
	public override bool IsActive
	{
		get
		{
			return (_button != null && _button.controlState != UIButton.CONTROL_STATE.DISABLED);
		}
	}

	void ShowTappedState(bool show)
	{
		if (show)
		{
			if (Actions != null && Actions.Count > 0)
			{
				// The icon shown always comes from Actions[0].Type, however many actions there
				// are.
				_buttonIcon = Singleton.ControllerManager.GetButtonTransform(Actions[0].Type);
				if (_buttonIcon != null && _button != null)
				{
					// Offsets the icon 20 units along negative z from the button's position.
					_buttonIcon.position = _button.transform.position + Vector3.back * 20.0f;
				}
			}
		}
		
		// Hiding still runs when show is false. The icon reference is kept, and is fetched again
		// on the next show.
		if (_buttonIcon != null)
			_buttonIcon.gameObject.SetActive(show);
	}
	
	public override void SetElementControlAndDoAction()
	{
		// Fires each non-Press action without polling input. Press actions are skipped because
		// they need a real press and release pair from TickElementControl.
		for (int i = 0; i < Actions.Count; i++)
		{
			ControlledActions itemAction = Actions[i];
			if (itemAction.State != ControlledActions.ActionState.Press)
				DoAction(itemAction);
		}
	}
	
	public override void SetElementControl()
	{
		if (_button != null &&
		    _button.gameObject.activeInHierarchy &&
		    _button.controlState != UIButton.CONTROL_STATE.DISABLED)
		{
			if (_buttonHE == null || _buttonHE.Visible)
            {
		    	ShowTappedState(true);                
            }
		}
	}
	
	public override void ClearElementControl()
	{
		ShowTappedState(false);
	}


	bool CheckChildRenders()
	{
		if (_button == null)
			return true;
		
		Renderer[] arrRenderers = _button.gameObject.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer rend in arrRenderers)
		{
			// The button's own renderer is exempt. Any other disabled child renderer makes the
			// button count as hidden.
			if (rend.enabled == false && rend != _button.renderer)
				return false;
		}
		
		return true;
	}
	
	
	public override void TickElementControl()
	{
		// Hides the icon while the button object is inactive or a child renderer is off. Once both
		// recover, a still-hidden icon is shown again.
		if (_button != null && (!_button.gameObject.activeInHierarchy || !CheckChildRenders()))
		{
			if (_buttonIcon != null && _buttonIcon.gameObject.activeInHierarchy)
			{
				ShowTappedState(false);
			}
		}
		else if (_button != null && _button.gameObject.activeInHierarchy && CheckChildRenders() && _buttonIcon != null && !_buttonIcon.gameObject.activeInHierarchy)
		{
			ShowTappedState(true);
		}

		for (int i = 0; i < Actions.Count; i++)
		{
			ControlledActions itemAction = Actions[i];
            
            // Repositioning every tick keeps the icon on the button if the button moves.
            if (_button != null && _buttonIcon != null &&
                _button.gameObject.activeInHierarchy  &&
			    _button.controlState != UIButton.CONTROL_STATE.DISABLED)
            {
            	if (_buttonHE == null || _buttonHE.Visible)
            	{                
			   		_buttonIcon.position = _button.transform.position + Vector3.back * 20.0f;
            	}
			}

            if (itemAction.State != ControlledActions.ActionState.Press)
            {
                if (Singleton.ControllerManager.GetButtonActionState(itemAction.Type, itemAction.State))
                {                
				    DoAction(itemAction);
                }
            }
            else if ((!_pressed && Singleton.ControllerManager.GetButtonActionState(itemAction.Type, itemAction.State)) ||
                     (_pressed && !Singleton.ControllerManager.GetButtonActionState(itemAction.Type, itemAction.State)))
            {
            	DoAction(itemAction);
            }
		}
	}
    
    void DoAction(ControlledActions action)
	{
		if ( _button != null && _button.gameObject.activeInHierarchy && _button.controlState != UIButton.CONTROL_STATE.DISABLED )
		{
			if (_buttonHE == null || _buttonHE.Visible)
			{
				POINTER_INFO ptr = new POINTER_INFO();
				if (action.State != ControlledActions.ActionState.Press)
				{
					ptr.evt = POINTER_INFO.INPUT_EVENT.TAP;
				}
				else if (!_pressed)
				{
					_pressed = true;
					ptr.evt = POINTER_INFO.INPUT_EVENT.PRESS;
				}
				else
				{
					_pressed = false;
					ptr.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
				}
				
				ptr.targetObj = _button;
				// The button is forced to ACTIVE before it receives the event, whatever its
				// previous state.
				_button.SetControlState( UIButton.CONTROL_STATE.ACTIVE );
				_button.OnInput( ref ptr );
			}
		}
	}
	
}
