/*
 * Base view for HUD elements with an optional PackedSprite animation that plays over a given
 * duration. SetTimeAnimAndPlay fetches the sprite and sets the first animation's framerate so its
 * frames span timeAnim seconds. It then starts a coroutine that rescales that framerate by
 * TimeManager.TimeScale on each frame while the animation runs. Hiding resets the sprite to its
 * first frame.
 */
using UnityEngine;
using System.Collections;

public class HUD_SimpleView : HUD_Element
{
	PackedSprite _sprite;
	float _timeAnim;
	
	public void SetTimeAnimAndPlay(float timeAnim)
	{
		_timeAnim = timeAnim;
		_sprite = GetComponent<PackedSprite>();
		if (_sprite == null)
			return;

		if (_sprite.textureAnimations == null || _sprite.textureAnimations.Length <= 0)
			return;

		if (_timeAnim <= 0)
			return;
		
		// A running animation is not restarted, but the new duration is already stored, so
		// CheckSpeed uses it from the next frame.
		if (_sprite.IsAnimating() == true)
			return;

		// Example: 12 frames over 0.5 seconds gives 24 frames per second.
		_sprite.animations[0].framerate = _sprite.animations[0].GetFrameCount() / _timeAnim;
		_sprite.SetFrame(0, 0);
		_sprite.PlayAnim(0);
		StartCoroutine(CheckSpeed());
	}
	
	IEnumerator CheckSpeed()
	{
		while (_sprite.IsAnimating())
		{
			// At 24 frames per second and a TimeScale of 0.5, playback runs at 12.
			_sprite.SetFramerate(_sprite.animations[0].GetFrameCount() / _timeAnim * TimeManager.TimeScale);
			yield return null;
		}
	}

	protected override void Create()
	{
		base.Create();
	}

	protected override void Init()
	{
		base.Init();
	}
	
	public override EHUDElementState Visibility
	{
		get
		{
			return GetVisibleState();
		}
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
				if (_sprite != null)
					_sprite.SetFrame(0, 0);
				break;
			}
			}
			SaveVisibleState(value);
		}
	}
}
