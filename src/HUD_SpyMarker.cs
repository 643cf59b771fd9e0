/*
 * Floats a cycling marker above a tracked transform. Each child PackedSprite is one frame of the
 * marker, and SetTransform starts tracking or clears the target. Update projects a point one unit
 * above the target through the world camera to screen space, then back into UI space at a fixed
 * depth, and moves every child there. Every 0.3 seconds it shows the next child in order, wrapping
 * to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_SpyMarker : HUD_Element
{
	const float TIME_CHANGE = 0.3f;
	protected List<PackedSprite> _points;
	protected Transform _spyPosition;
	protected float _time;
	protected int _count;
	
	protected override void Create()
	{
		base.Create();

		_points = new List<PackedSprite>();
		for(int i = 0; i < transform.childCount; ++i)
		{
			var p = transform.GetChild(i).GetComponent<PackedSprite>();
			_points.Add(p);
			// Every child starts hidden until a target is set.
			p.gameObject.SetActive(false);
		}
	}

	protected override void Init()
	{
		base.Init();
	}

	public void SetTransform(Transform spyTransform)
	{
		_spyPosition = spyTransform;
		_time = 0f;
		_count = 0;
		// A null target hides all points, and Update then does nothing until a new target arrives.
		if (_spyPosition != null)
			SetActive(_count);
		else
			foreach(var ht in _points)
				ht.gameObject.SetActive(false);
	}

	void Update()
	{
		if (_points != null && _spyPosition != null)
		{
			var position = CameraRoot.UnityCamera.WorldToScreenPoint(
					new Vector3(_spyPosition.position.x, _spyPosition.position.y + 1f, _spyPosition.position.z));
			var position2 = Singleton.UI.UICamera.ScreenToWorldPoint(
					new Vector3(position.x, position.y, 702));
			foreach(var ht in _points)
				ht.transform.position = position2;
			_time += Time.deltaTime;
			// The timer is reset to zero instead of reduced by the interval, so each step lasts at
			// least 0.3 seconds.
			if (_time > TIME_CHANGE)
			{
				_time = 0f;
				++_count;
				// With three points the shown index runs 0, 1, 2, 0.
				if (_count >= _points.Count)
					_count = 0;
				SetActive(_count);
			}
		}
	}

	void SetActive(int number)
	{
		foreach(var ht in _points)
		{
			bool state = false;
			// IndexOf finds the first match, so each sprite is compared by its list position.
			if (_points.IndexOf(ht) == number)
				state = true;
			ht.gameObject.SetActive(state);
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
