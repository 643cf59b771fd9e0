/*
 * Returns the closest point on the wrapped collider's bounding box to a world point, or the origin
 * when the collider is null.
 */
using UnityEngine;

public class SimpleRoadGround : IGround
{
	private Collider _groundCollider;
	public SimpleRoadGround(Collider GroundCollider)
	{
		_groundCollider = GroundCollider;
	}
	
	public Vector3 GetGroundProjection(Vector3 WorldPoint)
	{
		if( _groundCollider != null )
		{
			// compute point on surface
			return _groundCollider.ClosestPointOnBounds(WorldPoint);
		}
		
		return Vector3.zero;
	}
}
