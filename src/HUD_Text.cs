/*
 * Text element whose SpriteText and optional TextScale sit on a child named "text". SetText writes
 * the string and lets TextScale rescale it. Visibility shows the text for Active and Disabled and
 * hides it only for Hidden.
 */
using UnityEngine;

public class HUD_Text : HUD_Element
{
	protected SpriteText _text;
	protected TextScale _textScale;

	protected override void Create()
	{
		base.Create();

		Transform innerTransform = transform.FindChild("text");
		if (innerTransform != null)
		{
			_text = innerTransform.GetComponent<SpriteText>();
			_textScale = innerTransform.GetComponent<TextScale>();
			// TextScale is initialised once here, before any Scale call from SetText.
			if (_textScale != null)
				_textScale.Init();
		}
	}

	protected override void Init()
	{
		base.Init();
	}

	public void SetText(string text)
	{
		// Without the text child, SetText does nothing.
		if (!_text)
			return;
		
		_text.Text = text;
		if (_textScale != null)
			_textScale.Scale();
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
	     		SetEnable(true);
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
