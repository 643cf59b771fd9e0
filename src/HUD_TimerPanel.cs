/*
 * Shows a preformatted time string on the SpriteText required on the same object; Create fetches
 * it and does not call base.Create.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class HUD_TimerPanel : HUD_SimpleView
{
	SpriteText _spriteText;

	protected override void Create()
	{
		_spriteText = GetComponent<SpriteText>();
	}

	public void SetTime(string seconds)
	{
		if (!_spriteText)
			return;
		_spriteText.Text = seconds;
	}
}
