/*
 * Animates a tutorial pointer on real time, so its motion does not follow the game's time scale.
 * In single mode, Update slides the arrow back and forth along its right axis by up to _delta from
 * the base point set by SetParams. In double mode it stays at the base point and alternates
 * between the two targets given to SetDoubleParams, switching once per full phase cycle. _to picks
 * the faster speed for one half of each cycle and the slower speed for the other.
 */
using UnityEngine;

public class HUD_TutorialArrow : HUD_SimpleView
{
	private Vector3 _basePoisition = Vector3.zero;

	private float _speedTo = 10f;
	private float _speedFrom = 5f;

	private float _delta = 10f;

	private bool _to = true;
	private float _time = 0f;

	private float _lastTime = 0;

	private int _cirle = 0;

	private Vector3 _pos1;
	private Vector3 _pos2;
	private float _angle1;
	private float _angle2;
	private float _offset1;
	private float _offset2;

	private bool _doublePosition;

	private bool _firstSecond;

	protected override void Create()
	{
		_type = EHUDElementType.TUTORIAL_ARROW;
		base.Create();
	}

	void Update()
	{
		float speed = _to ? _speedTo : _speedFrom;
		float delta = Time.realtimeSinceStartup - _lastTime;
		_time += speed * delta;
		
		// The phase is shifted by a quarter turn and wrapped into 0 to 2π; values below π count as
		// the "to" half.
		float t = Mathf.Repeat(Mathf.PI / 2f + _time, Mathf.PI * 2f);
		
		if (_doublePosition)
		{
			// Each flip between halves adds one, so reaching two marks a full cycle.
			if (_to != ((t - Mathf.PI) < 0f))
			{
				_cirle++;
			}

			if (_cirle == 2)
			{
				_cirle = 0;
				if (!_firstSecond)
				{
					SetParams(_pos1, _angle1, _offset1);
				}
				else
				{
					SetParams(_pos2, _angle2, _offset2);
				}
				// SetDoubleParams starts at the first target with this flag true, so the first
				// switch moves to the second target.
				_firstSecond = !_firstSecond;
			}
			transform.position = _basePoisition;
		}
		else
		{
			// The factor (1 + sin)/2 runs from 1 to 0: at _time 0 the arrow is pulled back by the
			// full _delta, and at _time π it sits at the base point.
			transform.position = _basePoisition - transform.right * _delta * ((1f + Mathf.Sin(Mathf.PI / 2f + _time)) / 2f);
		}
		
		// Updated after the flip check, so that check compares against the previous frame's half.
		_to = (t - Mathf.PI) < 0f ? true : false;

		_lastTime = Time.realtimeSinceStartup;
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
				// Disabled and Hidden end double mode, so alternating again needs another
				// SetDoubleParams call.
				_doublePosition = false;
				break;
			}
			case EHUDElementState.Hidden:
			{
				SetEnable(false);
				_doublePosition = false;
				break;
			}
			}
			SaveVisibleState(value);
		}
	}

	public void SetParams(Vector3 pos, float angle, float offset)
	{
		var PackedSprite = GetComponent<PackedSprite>();
		pos.z -= 100f;

		transform.position = pos;
		// The arrow is rotated about z by the given angle plus 90 degrees.
		transform.localRotation = Quaternion.AngleAxis(90f + angle, Vector3.forward);
		
		// The base point sits behind pos along the rotated right axis; offset 10 and sprite width
		// 40 place it 30 units back.
		_basePoisition = transform.position - transform.right * (offset + PackedSprite.width / 2f);
	}

	public void SetDoubleParams(Vector3 pos1, float angle1, float offset1, Vector3 pos2, float angle2, float offset2)
	{
		_doublePosition = true;
		_pos1 = pos1;
		_pos2 = pos2;
		_angle1 = angle1;
		_angle2 = angle2;
		_offset1 = offset1;
		_offset2 = offset2;

		_firstSecond = true;
		SetParams(_pos1, _angle1, _offset1);
	}
}
