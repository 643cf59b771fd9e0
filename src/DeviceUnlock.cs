using System;
using UnityEngine;

/// <summary>
/// Hidden switch on a window: a quick run of taps anywhere while it is open unlocks it once and
/// raises UnlockedEvent.
/// </summary>
public class DeviceUnlock : MonoBehaviour
{
	private const int TAPS_TO_UNLOCK = 7;
	private const float MAX_TAP_INTERVAL = 0.5f;

	public event Action UnlockedEvent;

	private int _taps;
	private float _lastTapTime;
	private bool _unlocked;

	private void OnEnable()
	{
		UIManager.instance.AddMouseTouchPtrListener(OnPointer);
	}

	private void OnDisable()
	{
		if (UIManager.Exists())
		{
			UIManager.instance.RemoveMouseTouchPtrListener(OnPointer);
		}
	}

	/// <summary>
	/// A pause longer than MAX_TAP_INTERVAL starts the count again.
	/// </summary>
	private void OnPointer(POINTER_INFO ptr)
	{
		if (_unlocked || ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
		{
			return;
		}

		float now = Time.realtimeSinceStartup;
		_taps = (now - _lastTapTime <= MAX_TAP_INTERVAL) ? _taps + 1 : 1;
		_lastTapTime = now;

		if (_taps >= TAPS_TO_UNLOCK)
		{
			_unlocked = true;
			if (UnlockedEvent != null)
			{
				UnlockedEvent();
			}
		}
	}
}
