/*
 * Queues up to 12 score popups and shows them one at a time, scaling each text down from 3x to 1x.
 * SetText adds an entry to a fixed pool of PopupTextInfo objects. The entry's delay is the
 * requested time minus the running countdown and minus every delay already queued. Update takes
 * the head entry when the countdown reaches zero and counts down by frame time. It writes the text
 * once, when the countdown enters the last popupTime seconds, and animates the scale until the
 * countdown hits zero. Entry objects are reused by rotating them to the end of the array.
 */
using UnityEngine;

public class HUD_PopupText : HUD_Element
{
	protected SpriteText _text;
	protected SpriteText _shadow;

	float _popupTime;
	float _curTime;
	
	int _lastScore;
	string _score;
	bool _newScoreApplayed;

	/// <summary>
	/// Caps the queue length; SetText drops calls once this many entries are waiting.
	/// </summary>
	private static int MaxPopupTexts = 12;
	
	PopupTextInfo[] _textInfos;
	/// <summary>
	/// Number of live entries at the front of _textInfos; slots past it hold spare instances.
	/// </summary>
	int _lenghtTextInfo;
	
	protected override void Create()
	{
		base.Create();

		Transform innerTransform = transform.FindChild("text");
		if (innerTransform != null)
			_text = innerTransform.GetComponent<SpriteText>();
		
		innerTransform = _text.gameObject.transform.FindChild("shadow");
		if (innerTransform != null)
			_shadow = innerTransform.GetComponent<SpriteText>();
		
		_textInfos = new PopupTextInfo[HUD_PopupText.MaxPopupTexts];
		for (int i = 0; i < HUD_PopupText.MaxPopupTexts; ++i)
			_textInfos[i] = new PopupTextInfo();
		_lenghtTextInfo = 0;
	}

	protected override void Init()
	{
		_popupTime = 0f;
		_curTime = 0f;
		_lastScore = 0;
		_newScoreApplayed = false;
	}

	public void SetText(SurvivalHudInfo scoreHudInfo)
	{
		if (_lenghtTextInfo == HUD_PopupText.MaxPopupTexts)
			return;
		
		// A call repeating the last stored score queues nothing.
		if (_lastScore == scoreHudInfo.score)
			return;
		
		_lastScore = Mathf.FloorToInt(scoreHudInfo.score);
		// Worked example: requested time 10, countdown 3, queued delays 2 and 4 give 10 - 3 - 2 -
		// 4 = 1 second of delay for the new entry.
		float time = scoreHudInfo.time - _curTime;
		for (int i = 0; i < _lenghtTextInfo; ++i)
			time -= _textInfos[i].time;
		_textInfos[_lenghtTextInfo].score = scoreHudInfo.score.ToString();
		_textInfos[_lenghtTextInfo].time = time;
		_textInfos[_lenghtTextInfo].popupTime = 0.2f;
		++_lenghtTextInfo;
	}

	void Update()
	{
		if (_curTime <= 0f)
		{
			if (_lenghtTextInfo == 0)
				return;
			_popupTime = _textInfos[0].popupTime;
			// The countdown covers the entry's delay followed by its 0.2 second popup window.
			_curTime = _textInfos[0].time + _textInfos[0].popupTime;
			_score = _textInfos[0].score;
			_newScoreApplayed = false;
			// Shifts the whole array left and moves the consumed instance into the last slot.
			PopupTextInfo consumed = _textInfos[0];
			for (int i = 1; i < _textInfos.Length; i++)
				_textInfos[i-1] = _textInfos[i];
			_textInfos[_textInfos.Length - 1] = consumed;
			--_lenghtTextInfo;
		}
		_curTime -= Time.deltaTime;
		if (_curTime <= _popupTime)
		{
			if (!_newScoreApplayed)
			{
				_newScoreApplayed = true;
				_text.Text = _score;
				if (_shadow != null)
					_shadow.Text = _score;
			}
			// Clamping to zero keeps the scale at exactly 1 and makes the next frame dequeue the
			// following entry.
			if (_curTime < 0f)
				_curTime = 0f;
			
			// With popupTime 0.2 and 0.1 left, the lerp factor is 0.5 and the scale is 2; at zero
			// the scale is 1.
			float scale = Mathf.Lerp(3f, 1f, 1f - (_curTime / _popupTime));
			_text.transform.localScale = Vector3.one * scale;
		}
	}
	
	public override EHUDElementState Visibility
	{
		set
		{
			if (CheckNewVisibleState(value) == false)
				return;
			
			switch (value)
			{
			case EHUDElementState.Active:
				{
					SetEnable(true);
					break;
				}
			case EHUDElementState.Disabled:
				{
					SetEnable(true);
					break;
				}
			case EHUDElementState.Hidden:
				{
	     			SetEnable(false);
					break;
				}
			}
			SaveVisibleState(value);
		}
	}	
}
