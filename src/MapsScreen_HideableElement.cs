using UnityEngine;

/// <summary>
/// Slides a screen element between its visible and hidden local positions at Speed units a
/// second, or jumps there at once when IsInstant.
/// </summary>
public class MapsScreen_HideableElement : MonoBehaviour
{
	public Vector3 VisiblePosition;
	public Vector3 HiddenPosition;
	public float Speed = 1f;
	public bool IsInstant;

	private bool _visible = true;
	private Vector3 _from;

	public bool Visible
	{
		get { return _visible; }
	}

	/// <summary>
	/// True once the element has covered half the way to where it is going.
	/// </summary>
	public bool HalfWay
	{
		get
		{
			Vector3 target = _visible ? VisiblePosition : HiddenPosition;
			return Vector3.Distance(transform.localPosition, target) <= Vector3.Distance(_from, target) * 0.5f;
		}
	}

	public void Show()
	{
		MoveTo(true);
	}

	public void Hide()
	{
		MoveTo(false);
	}

	private void MoveTo(bool visible)
	{
		_visible = visible;
		_from = transform.localPosition;
		if (IsInstant)
			transform.localPosition = visible ? VisiblePosition : HiddenPosition;
	}

	private void Update()
	{
		Vector3 target = _visible ? VisiblePosition : HiddenPosition;
		if (transform.localPosition != target)
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Speed * Time.deltaTime);
	}
}
