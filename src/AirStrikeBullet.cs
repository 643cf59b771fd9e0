/*
 * Moves an air-strike projectile forward every frame, casts a ray ahead of it, and on a hit sends
 * an explosive, tank-breaking hit descriptor up the hit object's hierarchy before removing the
 * bullet and its trail. Fire must run first, because Update reads the launch parameters it stores.
 * The bullet is also removed once its life countdown drops below zero.
 */
using UnityEngine;

public class AirStrikeBullet : BulletBase
{
	public float SpeedBullet = 150.0f;
	public float LengthTrace =  20.0f;
	public GameObject Explosion;

	BulletTrail _trail;
	ProjectileLaunchParameters _launchParameters;

	/// <summary>
	/// Restarts the life countdown from TimeLife and requests a trail that spans one unit along the
	/// current forward direction, with its middle point half a unit ahead.
	/// </summary>
	public void Fire(ProjectileLaunchParameters launchParameters)
	{
		_launchParameters = launchParameters;
		
		_timeLife = TimeLife;
		
		BulletTrailFactory.BulletTrailRequest req = new BulletTrailFactory.BulletTrailRequest();
		req.Name = BulletTrail;
		req.StartPoint = transform.position;
		req.EndPoint = transform.position + transform.forward;
		req.MiddlePoint = transform.position + transform.forward / 2;
		
		_trail = BulletTrailFactory.Create(req); 
	}
	
	void Update() 
	{
		float deltaFly = SpeedBullet * Time.deltaTime;
		transform.position += transform.forward * deltaFly;
		
		RaycastHit hit;
		Ray ray = new Ray(transform.position, transform.forward);
		
		// The ray starts at the already advanced position and reaches LengthTrace ahead. With the
		// defaults this covers 20 units, while one frame at 60 fps moves the bullet 2.5 units.
		if (Physics.Raycast(ray, out hit, LengthTrace, _launchParameters.LayerMask))
		{					
			float distance = (hit.point - ray.origin).magnitude;
			HitDescriptor hitDescr = new HitDescriptor();
			hitDescr.colliders = new Collider[] {hit.collider};
			hitDescr.normal = hit.normal;
			// Regular damage depends on the distance from the ray origin and tank damage does not;
			// both are scaled by the same multiplier.
			hitDescr.damage = _launchParameters.GetDamage(distance) * _launchParameters.GetDamageMultiplier();
			hitDescr.damageForTank = _launchParameters.GetDamageForTank() * _launchParameters.GetDamageMultiplier();
			hitDescr.position = hit.point;
			hitDescr.sourcePosition = transform.position;
			hitDescr.explosion = true;
			hitDescr.tanksBreaker = true;
			hitDescr.tag = _launchParameters.Tag;
			
			hit.transform.SendMessageUpwards("OnHit", hitDescr, SendMessageOptions.DontRequireReceiver);
			
			if (Explosion != null) 
			{
				// The explosion prefab is spawned only when the hit collider itself carries an
				// AIBehaviour.
				if (hit.collider.GetComponent<AIBehaviour>() != null)
				{
					StrikeBulletFactory.SpawnStrikeBullet(Explosion, hit.point);
				}
			}
			
			DestroyBullet();
		}
		
		_timeLife -= Time.deltaTime;

		if (_timeLife < 0)
		{
			DestroyBullet();
		}
	}

	void DestroyBullet()
	{
		if (_trail != null)
			BulletTrailFactory.Destroy(_trail);

		Kill();
	}
}
