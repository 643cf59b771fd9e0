/*
 * Counts down a time in scaled seconds and sends it as "mm:ss" to a delegate on every Update;
 * updates are skipped until a delegate is set or while the time scale is zero.
 */
using UnityEngine;

public class HUD_Timer
{
	public delegate void ApplyTime(string time);
	private float _timeSeconds;
	private ApplyTime _deleg;
	private bool _hideZero = true;
	public HUD_Timer(bool hideZero)
	{
		_hideZero = hideZero;
	}
	private string TimeSeconds
	{
		get
		{
			int time = Mathf.RoundToInt(_timeSeconds);

			// Values are rounded, so 125.4 gives "02:05"; with hideZero, anything that rounds to 0
			// gives an empty string.
			return (time > 0 || !_hideZero) ? string.Format("{0:D2}:{1:D2}", time / 60, time % 60) : string.Empty;
		}
	}
	public void Update()
	{
		if (_deleg == null)
			return;
		if (TimeManager.TimeScale <= 0.0f)
			return;
		_timeSeconds -= TimeManager.DeltaTimeScaled;
		if (_timeSeconds < 0.0f)
			_timeSeconds = 0.0f;

		_deleg(TimeSeconds);
	}



	public void SetTimer(float time)
	{
		_timeSeconds = time;
	}

	public void SetDelegate(ApplyTime deleg)
	{
		_deleg = deleg;
	}

}
