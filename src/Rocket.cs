using UnityEngine;

/// <summary>
/// Flying projectile of the bazooka and the tank gun: it moves along its facing and blows up at
/// the first thing its path crosses, or where it is when its life runs out.
/// </summary>
public class Rocket : Projectile
{
	public float Speed = 60.0f;
	public float TimeLife = 5.0f;
	public Explosion ExplosionObject;

	private ProjectileLaunchParameters _launchParameters;
	private float _timeLife;

	public void Fire(ProjectileLaunchParameters launchParameters)
	{
		_launchParameters = launchParameters;
		_timeLife = TimeLife;
	}

	void Update()
	{
		// The prefab instance does nothing until Fire hands it its parameters.
		if (_launchParameters == null)
			return;

		// The ray covers this frame's whole step, so a fast rocket can't pass through a thin
		// collider between two frames.
		float step = Speed * Time.deltaTime;
		RaycastHit hit;
		if (Physics.Raycast(new Ray(transform.position, transform.forward), out hit, step, _launchParameters.LayerMask))
		{
			BlowUp(hit.point);
			return;
		}
		transform.position += transform.forward * step;

		_timeLife -= Time.deltaTime;
		if (_timeLife <= 0)
			BlowUp(transform.position);
	}

	void BlowUp(Vector3 point)
	{
		Explosion explosion = ProjectileFactory.InstantiateProjectile(ExplosionObject, point, Quaternion.identity) as Explosion;
		if (explosion)
			explosion.Fire(_launchParameters);
		_launchParameters = null;
		Kill();
	}
}
