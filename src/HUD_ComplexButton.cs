/*
 * Adds two optional text labels to a simple button. A child named "firstText" may hold its own
 * UIButton, and that button's input goes to the same input delegate; that button is enabled only
 * while the element is Active.
 */
using UnityEngine;

public class HUD_ComplexButton : HUD_SimpleButton
{
	private SpriteText _firstText;
	private Transform _firstTextTransform;
	private SpriteText _secondText;
	private Transform _secondTextTransform;

	private UIButton _textButton;
	protected override void Create()
	{
		// The children are looked up before base.Create runs, so the text setup is already in
		// place when the base setup executes.
		_firstTextTransform = transform.FindChild("firstText");
		if (_firstTextTransform)
		{
			_firstText = _firstTextTransform.GetComponentInChildren<SpriteText>();
			Transform button = _firstTextTransform.FindChild("button");
			if (button != null)
			{
				_textButton = button.GetComponent<UIButton>();
				if (_textButton != null)
					_textButton.SetInputDelegate(Button_InputDelegate);
			}
		}

		_secondTextTransform = transform.FindChild("secondText");
		if (_secondTextTransform)
		{
			_secondText = _secondTextTransform.GetComponentInChildren<SpriteText>();
		}

		SetEnableFirstText(true);
		SetEnableSecondText(true);

		base.Create();
	}


	public void SetFirstText(string text)
	{
		// The Unity object check returns early when the label is missing or destroyed.
		if (!_firstText)
			return;
		_firstText.Text = text;
	}

	public void SetSecondText(string text)
	{
		if (!_secondText)
			return;
		_secondText.Text = text;
	}

	public void SetEnableFirstText(bool enable)
	{
		if (_firstTextTransform == null)
			return;
		// The container is toggled even when it has no SpriteText; the renderer is switched only
		// when one exists.
		_firstTextTransform.gameObject.active = enable;
		if (_firstText == null)
			return;
		_firstText.renderer.enabled = enable;
	}

	public void SetEnableSecondText(bool enable)
	{
		if(_secondTextTransform == null)
			return;
		_secondTextTransform.gameObject.active = enable;
		if (_secondText == null)
			return;
		_secondText.renderer.enabled = enable;
	}

	public override EHUDElementState Visibility
	{
		get
		{
			return base.Visibility;
		}
		set
		{
			if (!CheckNewVisibleState(value))
				return;
			switch (value)
			{
				case EHUDElementState.Active:
					if (_textButton != null)
						_textButton.enabled = true;
					break;
				case EHUDElementState.Disabled:
					if (_textButton != null)
						_textButton.enabled = false;
					break;
				case EHUDElementState.Hidden:
					if (_textButton != null)
						_textButton.enabled = false;
					break;
			}
			// The base setter runs after the text button is updated.
			base.Visibility = value;
			SaveVisibleState(value);
		}
	}
}
