using UnityEngine;

/* 
	Simulate car explosion added to this enemy
*/
public class AIEnemyDestructibleModel : MonoBehaviour
{
	private Rigidbody[] _rigidBodies = null;
	
	//parameters explosion
	private float _explosionRadius = 10;
	private float _upwardsModifier = 5;
	
	private Vector3 _geometryCenter = Vector3.zero;
	
	private void Awake ()
	{
		_rigidBodies = GetComponentsInChildren<Rigidbody>(true);
		
		if (_rigidBodies != null)
		{
			foreach (var rigidbody in _rigidBodies) 
			{
				EnablePhysics(rigidbody, false);
				//calculate center of bone structure
				_geometryCenter += rigidbody.transform.position;
			}

			//the center of all bones
			_geometryCenter *= 1f / Mathf.Max(_rigidBodies.Length, 1);
		}
	}
	
	public void Break (HitDescriptor hitDescriptor)
	{
		// A zero normal leaves the hit effect with no facing direction. Each rigidbody's position
		// is then used as the effect origin.
		hitDescriptor.normal = Vector3.zero;
			
		//enable physics and explosion caarcass
		foreach (var rigidbody in _rigidBodies)
		{
			EnablePhysics(rigidbody, true);
			hitDescriptor.position = rigidbody.position;
			EffectsRoot.SpawnHitEffect("HumanRailGunHit", hitDescriptor);		
			
			// Every piece is pushed away from the centre captured at Awake, not from the hit
			// point.
			rigidbody.AddExplosionForce(hitDescriptor.powerExplosion, _geometryCenter, _explosionRadius, _upwardsModifier);
		}
	}
	
	private void EnablePhysics (Rigidbody rigidBody, bool enable)
	{
		rigidBody.isKinematic = !enable;
		rigidBody.useGravity = enable;
	}
	
}
