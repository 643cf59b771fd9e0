/*
 * Throws a physics grenade along a tilted arc and explodes it after a fixed time. Fire detaches
 * and aims the body, sets its velocity and spin, and starts WaitAndExplode. After LiveTime, that
 * coroutine spawns an Explosion at the current position with the same launch parameters and ends
 * the grenade.
 */
using UnityEngine;

public class Grenade : Projectile 
{	
	public float Damage 		= 1000.0f;
	public float TankDamage 	= 1000.0f;
	public float Range 			= 5.0f;
	public float TankRange 		= 15.0f;
	public float Velocity 		= 20.0f;
	public float Torque 		= 100.0f;
	public float LiveTime 		= 5.0f;
	
	public Explosion ExplosionObject;
	
	public Vector3 StartDeltaAngle = new Vector3(-15.0f, 0.0f, 0.0f);
	
	//private feelds
	SerializableProjectileLaunchParameters _launchParameters;
	
	void Awake()
	{

	}
	
	void BlowUp(Vector3 point)
	{
		Explosion explosion;
				
		explosion = ProjectileFactory.InstantiateProjectile(ExplosionObject, point, Quaternion.identity) as Explosion;
		if(explosion)
		{
			explosion.Fire(_launchParameters);
		}
		Kill();
		
		EnablePhysics(false);
	}	
	
	/// <summary>
	/// With a parent, the grenade snaps to the parent's origin. With null it is detached, as Fire
	/// does before launch.
	/// </summary>
	public void BindTo(Transform parent)
	{			
		transform.parent = parent;	
		
		if(parent != null)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}
	}

	public void EnablePhysics(bool enable)
	{
		// Physics on means a non-kinematic rigidbody.
		rigidbody.isKinematic = !enable;		
	}
	
	public void Fire(SerializableProjectileLaunchParameters launchParameters)
	{	
		_launchParameters = launchParameters;
		
		EnablePhysics(true);		
		BindTo(null);
		
		transform.position = launchParameters.StartPosition;
        Vector3 dir = (launchParameters.EndPosition - launchParameters.StartPosition);
		transform.rotation = Quaternion.LookRotation(dir.normalized);
		// The aim toward the end point is tilted by StartDeltaAngle in local axes, by default 15
		// degrees around x.
		transform.Rotate(StartDeltaAngle);

        // Velocity points along the tilted local forward axis, and the torque spins the grenade
        // about its local x axis.
        rigidbody.velocity = transform.TransformDirection(new Vector3(0.0f, 0.0f, Velocity));
        rigidbody.AddRelativeTorque(Vector3.right * Torque);	
		
		StartCoroutine(WaitAndExplode(LiveTime));
	}
	
	/// <summary>
	/// Editor gizmos show the start in red, the end in blue, and a wire sphere of Range1 around the
	/// end point.
	/// </summary>
	void OnDrawGizmos()
	{
		if (_launchParameters != null)
		{
			Vector3 halfVector = new Vector3(0.5f, 0.5f, 0.5f);
            Gizmos.color = Color.red;
            Gizmos.DrawCube(_launchParameters.StartPosition, halfVector);
			Gizmos.color = Color.blue;
            Gizmos.DrawCube(_launchParameters.EndPosition, halfVector);
		
			Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(_launchParameters.EndPosition, _launchParameters.Range1);
		}
	}
	
	private System.Collections.IEnumerator WaitAndExplode(float time)
	{
		yield return new WaitForSeconds(time);		
		BlowUp(transform.position);
	}
}
