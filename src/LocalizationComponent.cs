using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// Shows the string Id (with a context, or format arguments, when set) of the current locale
/// in the SpriteText beside it.
/// </summary>
public class LocalizationComponent : MonoBehaviour
{
	public string Id;

	private string _context;
	private object[] _args;

	void Start()
	{
		UpdateText();
	}

	public void SetString(string id)
	{
		Set(null, id, null);
	}

	public void SetParticularString(string context, string id)
	{
		Set(context, id, null);
	}

	public void SetStringFormat(string id, params object[] args)
	{
		Set(null, id, args);
	}

	public void UpdateText()
	{
		SpriteText text = GetComponent<SpriteText>();
		if (text == null || Id == null)
			return;
		string s = Strings.GetParticularString(_context, Id);
		text.Text = _args == null ? s : string.Format(s, _args);
	}

	private void Set(string context, string id, object[] args)
	{
		_context = context;
		Id = id;
		_args = args;
		UpdateText();
	}
}
