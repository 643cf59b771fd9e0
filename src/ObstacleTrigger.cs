using UnityEngine;

/// <summary>
/// An obstacle on the run path. Its collider bounds are what the running player detects; how the
/// player gets past it depends on whether the dodge was tapped in time.
/// </summary>
public class ObstacleTrigger : MonoBehaviour
{
	public enum Reaction
	{
		Ignore,
		PlayerNoReaction,
		JumpOver25cm,
		JumpOver50cm,
		Dodge25cm,
		Dodge50cm,
		Hit25cm,
		Hit50cm
	}

	public Reaction ReactionOnDodge = Reaction.Dodge50cm;
	public Reaction ReactionWithoutDodge = Reaction.Hit50cm;

	public Reaction GetObstacleReaction(bool dodged)
	{
		return dodged ? ReactionOnDodge : ReactionWithoutDodge;
	}
}
