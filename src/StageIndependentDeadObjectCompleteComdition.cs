/*
 * Stage condition that completes when the assigned enemy is no longer alive; it never fails.
 */
using UnityEngine;

public class StageIndependentDeadObjectCompleteComdition : StageCompleteFailedCondition
{
	public AIBehaviour EnemyThatMustBeDestroyed;
	
	public override bool CompleteCondition 
	{
		get 
		{
            // With no enemy assigned, or a destroyed one that fails Unity's null check, the
            // condition counts as complete at once.
            if ( EnemyThatMustBeDestroyed != null )
			return !EnemyThatMustBeDestroyed.IsAlive;
            else return true;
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
