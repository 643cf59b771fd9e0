/*
 * Three play directions, with Toggle at zero between Reverse at -1 and Forward at 1.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1
	}
}
