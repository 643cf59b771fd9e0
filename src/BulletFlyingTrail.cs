using UnityEngine;

/// <summary>
/// Tracer that flies from the start point along the request's direction at Speed for TimeFly
/// seconds; BulletBase sets TimeFly so that it stops at the hit point.
/// </summary>
public class BulletFlyingTrail : BulletTrail
{
	public float Speed = 300.0f;
	public float TimeFly = 0.1f;
	/// <summary>
	/// Child shown instead of the plain look for shots with a damage bonus.
	/// </summary>
	public GameObject OverpoweredTrail;

	private Vector3 _direction;

	public override void Init(BulletTrailFactory.BulletTrailRequest request)
	{
		base.Init(request);
		_direction = (_endPoint - _startPoint).normalized;
	}

	public void ShowOverpowered()
	{
		if (OverpoweredTrail != null)
			OverpoweredTrail.SetActive(true);
	}

	protected override void Update()
	{
		_time += Time.deltaTime;
		transform.position = _startPoint + _direction * Speed * Mathf.Min(_time, TimeFly);
		if (_time >= TimeFly)
			BulletTrailFactory.Destroy(this);
	}
}
