/*
 * Shows a muzzle flash for the length of its animation clip. Play shows every child renderer and
 * restarts the animation, and Update hides them again once the timer runs out. Start must run
 * before Play, because it caches the renderers and the clip length.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	private Renderer[] _renderers;
	private float _flashDuration;
	private float _showTimeLeft;
	
	void Start()
	{
		_renderers = GetComponentsInChildren<Renderer>();
		_flashDuration = animation.clip.length;
		_showTimeLeft = 0.0f;
		this.Stop();
		this.SetVisible(false);
	}

	public void SetVisible(bool visible)
	{
		foreach (Renderer r in _renderers)
		{
			r.enabled = visible;
		}
	}

	void Update()
	{
		// Once the timer is used up, the renderers are hidden again on every frame.
		if (_showTimeLeft <= 0.0f)
			this.SetVisible(false);
		else
			_showTimeLeft -= Time.deltaTime;
	}

	public void Play()
	{
		_showTimeLeft = _flashDuration;
		this.SetVisible(true);
		animation.Rewind();
		animation.Play();
	}

	public void Play(Vector3 shotDirection)
	{
		// Turns the effect so its local X axis points along the shot.
		transform.right = shotDirection;
		Play();
	}

	public void BindTo(Transform parent)
	{
		transform.parent = parent;
		//магический трюк, чтобы эффект шел в нужном направлении.
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
	}

	public void Stop()
	{
		animation.Stop();
	}
}
