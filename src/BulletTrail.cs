using UnityEngine;

/// <summary>
/// Tracer shown from a request's start point towards its end point; it removes itself after
/// TimeLife seconds unless its bullet destroys it first.
/// </summary>
public class BulletTrail : MonoBehaviour
{
	public float TimeLife = 0.1f;

	protected Vector3 _startPoint;
	protected Vector3 _endPoint;
	protected float _time;

	public virtual void Init(BulletTrailFactory.BulletTrailRequest request)
	{
		_startPoint = request.StartPoint;
		_endPoint = request.EndPoint;
		_time = 0;

		transform.position = _startPoint;
		if (_endPoint != _startPoint)
			transform.rotation = Quaternion.LookRotation(_endPoint - _startPoint);
	}

	protected virtual void Update()
	{
		_time += Time.deltaTime;
		if (_time >= TimeLife)
			BulletTrailFactory.Destroy(this);
	}
}
