using UnityEngine;

/// <summary>
/// Base of the conditions placed under a stage: the stage is complete when all of them are, and
/// failed when any of them is.
/// </summary>
public abstract class StageCompleteFailedCondition : MonoBehaviour
{
	public abstract bool CompleteCondition { get; }

	public abstract bool FailedCondition { get; }
}
