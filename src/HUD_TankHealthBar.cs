/*
 * Draws up to 18 health pips in rows of six, created from the TankHealthPoint template as children
 * of this object. SetHealth shows the first total pips. It gives the first fill pips frame 1 and
 * the rest frame 0, and lays the rows out around a centre based on the widest row. SetPosition
 * moves the bar by the difference from the last position passed in.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD_TankHealthBar : HUD_Element 
{
	public Transform TankHealthPoint;

	List<Transform> _points;

	public float OffsetX = 7f;
	public float OffsetY = 7f;
	
	Vector3 _deltaUp = Vector3.zero;

	const int PointsCount = 18;

	protected override void Create()
	{
		_points = new List<Transform>();
		for(int i = 0; i < PointsCount; ++i)
		{
			// The pips are created once here, and each starts on frame 1.
			var p = Instantiate(TankHealthPoint.gameObject, transform.position, transform.rotation) as GameObject;
			p.transform.parent = transform;
			_points.Add(p.transform);
		}

		foreach(Transform t in _points)
		{
			var sprite = t.GetComponentInChildren<PackedSprite>();
			if(sprite != null)
				sprite.SetCurFrame(1);
		}
		base.Create();
	}

	protected override void Init()
	{
		base.Init();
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

	public void SetHealth(float total, float fill)
	{
		// Both are clamped to at least 1, so zero health still shows one filled pip.
		fill = fill < 1f ? 1f : fill;
		total = total < 1f ? 1f : total;
        
		int rowCount = (int)total / 6;
		rowCount = rowCount > 1 ? rowCount : 1;

		// Width in pips of the widest row: 6 when total exceeds 6, otherwise total itself.
		float startOffset = (rowCount > 1 || total > 6f ? 6f : total);

		for(int i = 0; i < _points.Count; ++i)
		{
			// The comparison is against a float, so total 3.5 shows pips 0 to 3.
			if (i < total)
			{
				// Integer division picks the row, and the remainder is the column; pip 8 is row 1,
				// column 2.
				float offsetY = i / 6;
				float offsetX = i - offsetY * 6f;
				float additionalOffset = 0;
				var sprite = _points[i].GetComponentInChildren<PackedSprite>();
				if(sprite != null)
				{
					if (i < fill)
						sprite.SetCurFrame(1);
					else
						sprite.SetCurFrame(0);
					
					additionalOffset = sprite.width;
				}
				// With OffsetX 7, sprite width 5 and six columns, x = column * 7 - 17.5, giving
				// -17.5 to 17.5. Every row uses the same start, so a short last row lines up on
				// the left rather than centring.
				_points[i].transform.localPosition = new Vector3(offsetX * OffsetX - ((startOffset * OffsetX) - (OffsetX - additionalOffset)) / 2f + additionalOffset / 2f, offsetY * OffsetY, _points[i].transform.localPosition.z);
				// Activation is changed only when it differs from the wanted state.
				if(!_points[i].gameObject.active)
				{
					_points[i].gameObject.active = true;
					_points[i].gameObject.SetActiveRecursively(true);
				}
			}
			else
			{
				if(_points[i].gameObject.active)
				{
					_points[i].gameObject.active = false;
					_points[i].gameObject.SetActiveRecursively(false);
				}
			}
		}
	}
	
	public void SetPosition(Vector3 position)
	{
		// The first call moves the bar by the whole position, since _deltaUp starts at zero. Calls
		// with (5,0,0) then (7,0,0) shift it 7 in total.
		Vector3 delta = position - _deltaUp;
		_deltaUp = position;
		transform.position += delta;
	}
}
