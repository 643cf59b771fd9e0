/*
 * Plays a one-shot star pop. InitAndStart builds an animation clip at runtime whose scale goes
 * from 0 up to 2 at half time and settles at 1, optionally adds a flight from Transform1 to
 * Transform2, and schedules the clip after a real-time delay. Update starts it once the delay
 * passes and spawns a fire effect under Transform2 on the HUD layer. When the clip finishes,
 * Update tells the WinLoseMenu to show star NumberStar, then destroys this object.
 */
using UnityEngine;

public class CreateAnimationForStar : MonoBehaviour {
	public Transform	Transform1;
	public Transform	Transform2;

	public float	TimeOfAnimation		= 1.0f;
	public int		NumberStar			= 1;

	private bool	_start				= false;
	private bool	_init				= false;
	private float	_timeInit			= 0.0f;
	
	private const string NAME_STAR_ANIMATION = "star_animation"; 
	private const string STAR_EFFECT = "Assets/Resources/3D/SFX/MapEffects/star_map_fire.prefab";
	
	// Use this for initialization
	public void InitAndStart (float delayTime) {
		transform.localScale = Vector3.zero;
		if(animation == null)
			gameObject.AddComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		clip.wrapMode = WrapMode.Once;
		AnimationCurve curve = new AnimationCurve();
		curve.AddKey(new Keyframe(0.0f, 0.0f, 0.0f, 0.0f));
		curve.AddKey(new Keyframe(TimeOfAnimation / 2.0f, 2.0f, 0.0f, 0.0f));
		curve.AddKey(new Keyframe(TimeOfAnimation, 1.0f, 0.0f, 0.0f));
		clip.SetCurve("", typeof(Transform), "localScale.x", curve);
		clip.SetCurve("", typeof(Transform), "localScale.y", curve);
		clip.SetCurve("", typeof(Transform), "localScale.z", curve);
		CreateCurveTransform(clip);
		animation.AddClip(clip, NAME_STAR_ANIMATION);

		// Real time ignores timeScale; e.g. a delay of 0.5 at realtime 10 plays just after 10.5.
		_timeInit = Time.realtimeSinceStartup + delayTime;
		_init = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(_init && Time.realtimeSinceStartup > _timeInit)
		{
			_init = false;
			animation.PlayQueued(NAME_STAR_ANIMATION, QueueMode.PlayNow);
			_start = true;
			
			GameObject boomFire = Utils.LoadAndInstantiateAssetByPath(STAR_EFFECT);
			boomFire.transform.parent = Transform2;
			boomFire.transform.localPosition = Vector3.zero;
			Utils.SetLayerToRenderers(boomFire, Const.HUDLayer);
		}
		// _start keeps this check off until the clip was started, since isPlaying is false before
		// that too.
		if(_start && !animation.isPlaying)
		{
			WinLoseMenu winMenu = FindObjectOfType(typeof(WinLoseMenu)) as WinLoseMenu;
			if (winMenu != null)
			{
				winMenu.SetStarState(NumberStar);
			}
			Object.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Only when both transforms are set; otherwise the star scales in place. World positions are
	/// written to localPosition with z offset by -10.
	/// </summary>
	private void	CreateCurveTransform (AnimationClip clip)
	{
		if(Transform1 != null && Transform2 != null)
		{
			AnimationCurve curveX = new AnimationCurve();
			AnimationCurve curveY = new AnimationCurve();
			AnimationCurve curveZ = new AnimationCurve();
			curveX.AddKey(new Keyframe(0.0f, Transform1.position.x, 0.0f, 0.0f));
			curveY.AddKey(new Keyframe(0.0f, Transform1.position.y, 0.0f, 0.0f));
			curveZ.AddKey(new Keyframe(0.0f, Transform1.position.z - 10.0f, 0.0f, 0.0f));
			curveX.AddKey(new Keyframe(TimeOfAnimation, Transform2.position.x, 0.0f, 0.0f));
			curveY.AddKey(new Keyframe(TimeOfAnimation, Transform2.position.y, 0.0f, 0.0f));
			curveZ.AddKey(new Keyframe(TimeOfAnimation, Transform2.position.z - 10.0f, 0.0f, 0.0f));
			clip.SetCurve("", typeof(Transform), "localPosition.x", curveX);
			clip.SetCurve("", typeof(Transform), "localPosition.y", curveY);
			clip.SetCurve("", typeof(Transform), "localPosition.z", curveZ);
		}
	}
}
