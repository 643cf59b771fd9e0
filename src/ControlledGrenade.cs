/*
 * Moves a thrown grenade along a parabola from the launch start to the end position at a fixed
 * ground speed. After a delay it spawns an explosion and removes itself. Fire detaches it from the
 * holding transform and sets up the curve, Update advances along it, and BlowUp is reached through
 * Invoke by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ControlledGrenade : Projectile
{
	public float Damage = 1000;
	public float Range = 5;
	
	public Explosion ExplosionObject;
	
	public float BlastDelay = 3;
	public float GroundSpeed = 10;
	public float TrajectoryHeightAt1m = 1f;
	public float TrajectoryHeightAt100m = 7f;
	
	Vector3 _A, _B, _C;
	float _time;
	float _totalTime;
	bool _inFlight;
	
	public Vector3 MagicPosition = new Vector3(-0.06570759f, 0.004082873f, 0.007211089f);
	public Vector3 MagicRotation = new Vector3(3.238266f, 348.5327f, 169.2699f);
	
	List<Vector3> _debugPoints;
	
	public void BindTo(Transform parent)
	{
		transform.parent = parent;
		if (parent != null)
		{
			transform.localPosition = MagicPosition;
			transform.localRotation = Quaternion.Euler(MagicRotation);
		}
	}
	
	private SerializableProjectileLaunchParameters _launchParameters;
	public void Fire(SerializableProjectileLaunchParameters launchParameters)
	{
		_launchParameters = launchParameters;
		
		Vector3 distRot = launchParameters.EndPosition - launchParameters.StartPosition;
		distRot.y = 0;
		float length = distRot.magnitude;
		
		// Arc height is interpolated by horizontal distance and clamped: 1 m gives 1, 50.5 m gives
		// 4, and 100 m or more gives 7.
		float trajectoryHeight = Mathf.Lerp(TrajectoryHeightAt1m, TrajectoryHeightAt100m, (length - 1) / 99);
		
		Vector3 p0 = launchParameters.StartPosition;
		Vector3 p2 = launchParameters.EndPosition;
		Vector3 p1 = 0.5f * (p0 + p2) + trajectoryHeight * Vector3.up;
		
		// These coefficients make GetPos pass through p0 at t=0, the raised midpoint p1 at t=0.5
		// and p2 at t=1.
		_A = 2 * (p0 + p2 - 2 * p1);
		_B = 4 * p1 - 3 * p0 - p2;
		_C = p0;
		
		_time = 0;
		_inFlight = true;
		// Flight time is horizontal distance over ground speed; for example, 20 m at a speed of 10
		// gives 2 s.
		_totalTime = length / GroundSpeed;
		
		BindTo(null);
		
		// Samples 101 points of the curve for the yellow gizmo line drawn in OnDrawGizmos.
		_debugPoints = new List<Vector3>();
		for (int i = 0; i <= 100; ++i)
		{
			_debugPoints.Add(GetPos(i / 100f));
		}
	}
	
	private Vector3 GetPos(float t)
	{
		t = Mathf.Clamp01(t);
		
		return t * t * _A
			+ t * _B
			+ _C;
	}
	
	void Update()
	{
		if (_inFlight)
		{
			_time += Time.deltaTime;
			
			float curT = _time / _totalTime;
			transform.position = GetPos(curT);
			
			if (curT > 1)
			{
				_inFlight = false;
				// The string must match BlowUp's name; renaming the method stops the explosion
				// without any compile error.
				Invoke("BlowUp", BlastDelay);
			}
		}
	}
	
	public void BlowUp()
	{
		Vector3 explosionPos = transform.position;
		
		Explosion explosion = ProjectileFactory.InstantiateProjectile(ExplosionObject, explosionPos, Quaternion.identity) as Explosion;
		if (explosion)
		{
			explosion.Fire(_launchParameters);
		}
		
		Kill();
	}
	
	void OnDrawGizmos()
	{
		if (_debugPoints != null)
		{
			Gizmos.color = Color.yellow;
			for (int i = 1; (i < _debugPoints.Count); ++i)
			{
				Gizmos.DrawLine(_debugPoints[i-1], _debugPoints[i]);
			}
		}
	}
}
