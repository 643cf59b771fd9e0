/*
 * Stage condition that completes once the AISpawnObject on the same GameObject reports that all it
 * spawned is destroyed; it never fails.
 */
using UnityEngine;

public class StageCompleteCondition_AISpawnObjectDefault : StageCompleteFailedCondition {
	
	private AISpawnObject _referencingSpawnObject;
	
	/// <summary>
	/// Fetched lazily and fetched again whenever Unity's null check fails; requires an
	/// AISpawnObject on this GameObject.
	/// </summary>
	private AISpawnObject ReferencingSpawnObject
	{
		get 
		{
			if ( _referencingSpawnObject == null )
			{
				_referencingSpawnObject = gameObject.GetComponent<AISpawnObject>();
			}
			return _referencingSpawnObject;
		}
	}
	
	public override bool CompleteCondition 
	{
		get 
		{
			return ReferencingSpawnObject.DestroyedAllSpawned;			
		}
	}
	
	public override bool FailedCondition 
	{
		get 
		{		
			return false;
		}
	}
}
