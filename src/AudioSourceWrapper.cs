using UnityEngine;

/// <summary>
/// One playing slot: an AudioSource that remembers which sound id it plays, how long it has played
/// (duration), and fades in, out to a stop, or out to a pause. What it plays is scaled by the
/// player's volume setting: the music one for SoundManager's music slot, the sound one for the rest.
/// </summary>
public class AudioSourceWrapper : MonoBehaviour
{
	AudioSource _source;
	SoundInformation _info;
	string _subtitle;
	float _startTime;
	float _fadeSpeed;
	float _targetVolume;
	float _volume;
	bool _stopping;
	bool _pausing;
	bool _paused;

	AudioSource Source
	{
		get
		{
			if (_source == null)
			{
				_source = GetComponent<AudioSource>();
				if (_source == null)
					_source = gameObject.AddComponent<AudioSource>();
				_source.playOnAwake = false;
			}
			return _source;
		}
	}

	/// <summary>
	/// Seconds since the current sound started; a slot that never played reads as long done.
	/// </summary>
	public float duration
	{
		get { return _info == null ? float.MaxValue : Time.realtimeSinceStartup - _startTime; }
	}

	/// <summary>
	/// Parents the slot to its owner; without one it stays where it was made.
	/// </summary>
	public void Init(Transform parent)
	{
		if (parent == null)
			return;
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
	}

	public void Play(SoundInformation info, AudioClipWrapper clip, float fadein)
	{
		Play(info, transform.position, clip, fadein);
	}

	public void Play(SoundInformation info, Vector3 position, AudioClipWrapper clip, float fadein)
	{
		if (info == null || clip == null)
			return;
		HideSubtitle();
		_info = info;
		transform.position = position;
		AudioSource source = Source;
		source.clip = clip.clip;
		source.loop = info.loop;
		source.minDistance = info.minDistance;
		source.maxDistance = info.maxDistance;
		_targetVolume = info.volume;
		SetFade(fadein);
		_stopping = _pausing = _paused = false;
		_startTime = Time.realtimeSinceStartup;
		source.Play();
		_subtitle = clip.subtitle;
		if (!string.IsNullOrEmpty(_subtitle))
			HUD_Controller.ShowSubtitles(Zenmetor.Localization.Strings.GetString(_subtitle));
	}

	public bool Playing()
	{
		return _info != null && (Source.isPlaying || _paused);
	}

	public bool Playing(string id)
	{
		return Playing() && _info.id == id;
	}

	public bool Paused()
	{
		return _paused;
	}

	public bool Stopping()
	{
		return _stopping;
	}

	public void Stop(float fadeTime)
	{
		if (!Playing())
			return;
		_stopping = true;
		_pausing = false;
		if (_paused || fadeTime <= 0f)
			Finish();
		else
			_fadeSpeed = -_volume / fadeTime;
	}

	public void Pause(float fadeout)
	{
		if (!Playing() || _paused)
			return;
		_pausing = true;
		if (fadeout <= 0f)
			Finish();
		else
			_fadeSpeed = -_volume / fadeout;
	}

	// A resume during the fade-out to a pause cancels that pause; the source still plays.
	public void Resume(float fadein)
	{
		if (!_paused && !_pausing)
			return;
		if (_paused)
			Source.Play();
		_paused = _pausing = false;
		SetFade(fadein);
	}

	// A fade-in starts from silence.
	void SetFade(float fadeTime)
	{
		if (fadeTime > 0f)
		{
			_volume = 0f;
			_fadeSpeed = _targetVolume / fadeTime;
		}
		else
		{
			_volume = _targetVolume;
			_fadeSpeed = 0f;
		}
		ApplyVolume();
	}

	// The music slot is the one SoundManager names MusicSource.
	void ApplyVolume()
	{
		Source.volume = _volume * (gameObject.name == "MusicSource" ? SoundManager.MusicVolume : SoundManager.SoundVolume);
	}

	// A finished fade-out either pauses the source or stops it for good.
	void Finish()
	{
		_fadeSpeed = 0f;
		if (_pausing)
		{
			_pausing = false;
			_paused = true;
			Source.Pause();
			return;
		}
		Source.Stop();
		_stopping = false;
		_info = null;
		HideSubtitle();
	}

	void HideSubtitle()
	{
		if (string.IsNullOrEmpty(_subtitle))
			return;
		_subtitle = null;
		HUD_Controller.HideSubtitles();
	}

	void Update()
	{
		if (_info == null || _paused)
			return;
		if (_fadeSpeed != 0f)
		{
			_volume += _fadeSpeed * Time.unscaledDeltaTime;
			if (_fadeSpeed < 0f && _volume <= 0f)
			{
				Finish();
				return;
			}
			if (_volume >= _targetVolume)
			{
				_volume = _targetVolume;
				_fadeSpeed = 0f;
			}
		}
		ApplyVolume();
		if (!Source.isPlaying)
			Finish();
	}
}
