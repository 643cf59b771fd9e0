/*
 * Button that shows one of two state visuals, taken from up to seven children named state1 to
 * state7. It also has an optional firstText label whose own child button feeds the same input
 * handler. _states maps logical states 0 and 1 to indices in _statesTotal, and SetIconCollection
 * switches that mapping between pairs (0, 1) and (2, 3). SetState turns every visual off and then
 * turns the mapped one on. SetEnable shows the current visual again when enabling, and hides all
 * visuals when disabling while keeping _curState. Visibility also sets the control state, the
 * disabled material and the text button.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_SwitchButton : HUD_SimpleButton
{
	Transform _firstTextTransform;
	UIButton _textButton;
	SpriteText _firstText;
	List<Transform> _statesTotal = new List<Transform>();
	const int MaxStates = 2;
	protected int[] _states = new int[MaxStates];
	protected int _curState;
	protected int _curCollection;

	protected override void Create()
	{
		_firstTextTransform = transform.FindChild("firstText");
		if (_firstTextTransform)
		{
			_firstText = _firstTextTransform.GetComponentInChildren<SpriteText>();
			Transform t = _firstTextTransform.FindChild("button");
			if (t != null)
			{
				_textButton = t.GetComponent<UIButton>();
				if (_textButton != null)
					_textButton.SetInputDelegate(Button_InputDelegate);
			}
		}
		_statesTotal = new List<Transform>();
		// Missing names are skipped, so indices close up: without state2, state3 becomes index 1.
		for (int i = 1; i < 8; ++i)
		{
			string name = "state" + i.ToString();
			Transform stateTransform = transform.FindChild(name);
			if (stateTransform != null)
				_statesTotal.Add(stateTransform);
		}
		// -1 means no state is shown. The SetIconCollection call below leaves it that way, because
		// SetState rejects -1.
		_curState = -1;
		_curCollection = -1;
		SetIconCollection(0);
		base.Create();
	}

	public override EHUDElementState Visibility
	{
		get
		{
			return base.Visibility;
		}
		set
		{
			if (CheckNewVisibleState(value) == false)
				return;

			switch (value)
			{
			case EHUDElementState.Active:
				{
					// SetState with the current state returns early; the visual is shown by
					// SetEnable(true) below, which forces it.
					SetState(_curState, false);
					// Only this object's own UIButton is used here, unlike the base lookup that
					// also searches children.
					var button = GetComponent<UIButton>();
					if (button != null)
						button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					this.SetEnable(true);
					SetEnableFirstText(true);
					this.UseDisabledMaterial = false;
					if (_textButton != null)
						_textButton.enabled = true;
					break;
				}
			case EHUDElementState.Disabled:
				{
					SetState(_curState, false);
					var button = GetComponent<UIButton>();
					if (button != null)
						button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
					this.SetEnable(true);
					SetEnableFirstText(true);
					this.UseDisabledMaterial = true;
					if (_textButton != null)
						_textButton.enabled = false;
					SendMessageButtonUp();
					break;
				}
			case EHUDElementState.Hidden:
				{
					this.SetEnable(false);
					if (_textButton != null)
						_textButton.enabled = false;
					SendMessageButtonUp();
					break;
				}
			}

			SaveVisibleState(value);
		}
	}
	
	public void SetState(int state, bool wip = false)
	{
		if (state < 0 || state >= MaxStates)
			return;
		// The wip flag forces the current state to be applied again, for example after the mapping
		// or enable state changes.
		if (_curState == state && !wip)
			return;
		// DisableStates also resets _curState to -1, so it is assigned again right after.
		DisableStates();
		_curState = state;
		int index = _states[_curState];
		// A mapped index past the found children leaves every visual hidden; for example,
		// collection 1 with only state1 and state2 present shows nothing.
		if (index >= 0 && index < _statesTotal.Count)
			_statesTotal[index].gameObject.SetActive(true);
	}
	
	protected override void SetEnable(bool enable)
	{
		base.SetEnable(enable);
		if (enable)
			SetState(_curState, true);
		else
		{
			// Saved and restored because DisableStates clears _curState, which would otherwise
			// leave enabling nothing to show again.
			int state = _curState;
			DisableStates();
			_curState = state;
		}
	}

	public void SetFirstText(string text)
	{
		if (!_firstText)
			return;
		
		_firstText.Text = text;
	}

	public void SetEnableFirstText(bool enable)
	{
		if (_firstTextTransform == null)
			return;

		_firstTextTransform.gameObject.SetActive(enable);
		if (_firstText == null)
			return;
		// The text renderer is switched along with the label object.
		_firstText.renderer.enabled = enable;
	}

	public void SetIconCollection(int i)
	{
		// Choosing the active collection again does nothing.
		if (_curCollection == i)
			return;
		_curCollection = i;
		switch (i)
		{
		case 0:
		{
			_states[0] = 0;
			_states[1] = 1;
			// Applies the current state again under the new mapping.
			SetState(_curState, true);
			break;
		}
		case 1:
		{
			_states[0] = 2;
			_states[1] = 3;
			SetState(_curState, true);
			break;
		}
		}
	}

	void DisableStates()
	{
		foreach (var p in _statesTotal)
			if (p != null)
				p.gameObject.SetActive(false);
		_curState = -1;
	}
}
