using UnityEngine;

/// <summary>
/// Measures the root motion of the player's animation from the "motion" bone: Offset is how far
/// the bone has moved since the current animation was selected, Delta how far it moved this
/// frame. Selecting an animation by hand, or re-evaluating, restarts the measure.
/// </summary>
public class RootMotionSynchronizer : MonoBehaviour
{
	public bool AutomaticAnimationChoosing = true;
	public Transform MotionBone;

	string _playingAnimation;
	Vector3 _start;
	Vector3 _last;

	public Vector3 Offset { get; private set; }
	public Vector3 Delta { get; private set; }

	void Start()
	{
		if (MotionBone == null)
			MotionBone = Utils.FindTransform(transform, "motion");
		ReEvaluate();
	}

	public void ManualSelectPlayingAnimation(string animName)
	{
		_playingAnimation = animName;
		ReEvaluate();
	}

	public void ReEvaluate()
	{
		if (MotionBone != null)
			_start = _last = MotionBone.localPosition;
		Offset = Delta = Vector3.zero;
	}

	void LateUpdate()
	{
		if (MotionBone == null)
			return;
		// Once a hand-picked animation has ended, the measure goes back to automatic choosing.
		if (!AutomaticAnimationChoosing && _playingAnimation != null)
		{
			Animation anim = GetComponentInChildren<Animation>();
			if (anim != null && !anim.IsPlaying(_playingAnimation))
			{
				AutomaticAnimationChoosing = true;
				_playingAnimation = null;
			}
		}
		Vector3 p = MotionBone.localPosition;
		Offset = p - _start;
		Delta = p - _last;
		_last = p;
	}
}
