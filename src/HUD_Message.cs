using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The message line. Each priority holds at most one message; the highest one shown wins, and a
/// message given a time goes away by itself after it.
/// </summary>
public class HUD_Message : HUD_Text
{
	public enum MessagePriority
	{
		LOW,
		MEDIUM,
		HIGH,
		VERY_HIGH
	}

	class Entry
	{
		public string text;
		public float timeLeft;
		public Color color;
	}

	readonly Dictionary<MessagePriority, Entry> _messages = new Dictionary<MessagePriority, Entry>();
	Color _defaultColor = Color.white;

	protected override void Create()
	{
		_type = EHUDElementType.MESSAGE;
		base.Create();
		if (_text != null)
			_defaultColor = _text.Color;
	}

	public void ShowMessage(MessagePriority priority, string message)
	{
		ShowMessage(priority, message, 0f, _defaultColor);
	}

	public void ShowMessage(MessagePriority priority, string message, float time)
	{
		ShowMessage(priority, message, time, _defaultColor);
	}

	/// <summary>
	/// A time of zero or less keeps the message until it is hidden.
	/// </summary>
	public void ShowMessage(MessagePriority priority, string message, float time, Color newColor)
	{
		_messages[priority] = new Entry { text = message, timeLeft = time > 0f ? time : float.MaxValue, color = newColor };
		Refresh();
	}

	public void HideMessage(MessagePriority priority)
	{
		if (_messages.Remove(priority))
			Refresh();
	}

	public void HideAllMessages()
	{
		_messages.Clear();
		Refresh();
	}

	void Update()
	{
		List<MessagePriority> expired = null;
		foreach (KeyValuePair<MessagePriority, Entry> m in _messages)
		{
			m.Value.timeLeft -= Time.deltaTime;
			if (m.Value.timeLeft <= 0f)
			{
				if (expired == null)
					expired = new List<MessagePriority>();
				expired.Add(m.Key);
			}
		}
		if (expired == null)
			return;
		foreach (MessagePriority p in expired)
			_messages.Remove(p);
		Refresh();
	}

	void Refresh()
	{
		Entry top = null;
		for (MessagePriority p = MessagePriority.VERY_HIGH; p >= MessagePriority.LOW && top == null; p--)
			_messages.TryGetValue(p, out top);
		SetText(top != null ? top.text : string.Empty);
		if (_text != null)
			_text.SetColor(top != null ? top.color : _defaultColor);
	}
}
