/*
 * Counts seconds down with scaled time and reports mm:ss to a display callback each Update;
 * AddTime spreads added seconds over roughly one second rather than adding them at once, and the
 * end callback fires again on each later Update that finds time below zero.
 */
using UnityEngine;

public class ArcadeTimer
{
	private float _timeSeconds;
    private float _addingTimeSeconds;
	private float _addTime;

	public delegate void ShowTime(string time);
	public delegate void EndTime();

    private ShowTime _deleg;
	private EndTime _delegEnd;

	public ArcadeTimer(float startTime)
	{
		_timeSeconds = startTime;
	}

	private string TimeSeconds
	{
		get
		{
			int result = Mathf.RoundToInt(_timeSeconds);
			if (result >= 0)
			{
				return string.Format("{0:D2}:{1:D2}", result / 60, result % 60);
			}
			else
			{
				return string.Empty;
			}
		}
	}

    public void Update()
    {
        // Nothing runs until SetDelegate is called.
        if (_deleg == null)
            return;

        if (TimeManager.TimeScale > 0)
		{
            _timeSeconds += _addingTimeSeconds * TimeManager.DeltaTimeScaled;
			_addTime -= _addingTimeSeconds * TimeManager.DeltaTimeScaled;
				
			// Stops feeding once the remaining bonus crosses zero in its own sign, so negative
			// bonuses drain the same way.
			if (_addTime * (_addingTimeSeconds > 0 ? 1 : -1) < 0)
			{
				_addingTimeSeconds = 0;
				_addTime = 0;
			}
			_timeSeconds -= TimeManager.DeltaTimeScaled;
			if (_timeSeconds < 0)
			{
				_timeSeconds = 0;
				_delegEnd();
			}

            _deleg(TimeSeconds);
       }
    }

    public void SetTimer(float time)
	{
        _timeSeconds = time;
	}

    public void SetDelegate(ShowTime deleg)
    {
        _deleg = deleg;
	}

	public void SetDelegateEndTime(EndTime deleg)
	{
		_delegEnd = deleg;
	}

	public void AddTime(float time)
    {
        _addingTimeSeconds += time;
		_addTime += time;
    }
}
