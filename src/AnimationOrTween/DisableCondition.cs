/*
 * Whether to disable after playing, using the same signs as Direction: -1 for reverse, 1 for
 * forward.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1
	}
}
