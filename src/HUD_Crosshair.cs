using UnityEngine;

/// <summary>
/// The crosshair of the current weapon: its four arms, children named "top", "bottom", "left" and
/// "right", spread to the weapon's shooting rect.
/// </summary>
public class HUD_Crosshair : HUD_Element
{
	Transform _top;
	Transform _bottom;
	Transform _left;
	Transform _right;

	protected override void Create()
	{
		_type = EHUDElementType.CROSSHAIR;
		_top = transform.Find("top");
		_bottom = transform.Find("bottom");
		_left = transform.Find("left");
		_right = transform.Find("right");
		base.Create();
	}

	public void SetParams(Vector3 bottom, Vector3 top, Vector3 left, Vector3 right)
	{
		Place(_bottom, bottom);
		Place(_top, top);
		Place(_left, left);
		Place(_right, right);
	}

	static void Place(Transform arm, Vector3 position)
	{
		if (arm != null)
			arm.localPosition = position;
	}
}
