/*
 * Base for bullets that adds a life time and a named trail. CreateBulletTrail requests a trail
 * between two points with its middle point halfway between them.
 */
using UnityEngine;

public abstract class BulletBase : Projectile
{
	public string BulletTrail;
	public float TimeLife = 2.0f;
	
	protected float _timeLife = 1.0f;

	protected void CreateBulletTrail(Vector3 start, Vector3 end, float flyLength, ProjectileLaunchParameters launchParams)
	{
		BulletFlyingTrail trail = BulletTrailFactory.Create(new BulletTrailFactory.BulletTrailRequest()
		{
			Name = this.BulletTrail,
			StartPoint = start,
			EndPoint = end,
			MiddlePoint = (start + end)/2
		}) as BulletFlyingTrail;

		// For example, flyLength 30 with Speed 150 gives TimeFly 0.2 seconds; a speed of zero or
		// less leaves TimeFly as it was.
		if (trail != null && trail.Speed > 0)
			trail.TimeFly = flyLength/trail.Speed;
		
		if (trail != null && launchParams.GetOverpowered())
		{
			trail.ShowOverpowered();
		}
	}
}
