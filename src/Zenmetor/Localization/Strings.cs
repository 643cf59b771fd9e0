using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The string table of the current locale, a gettext catalogue (msgctxt, msgid, msgstr) kept as a
	/// text asset at Assets/Localization/Strings/{locale}.txt. A "particular" string is looked up
	/// by its context and id, a plain one by id alone. An id with no translation goes through the
	/// manager's untranslated handler (by default the id itself); the decorator, when set, gets the
	/// last word on every string, given what the table or the handler gave.
	/// </summary>
	public class Strings
	{
		public delegate string UntranslatedStringHandlerDelegate(string context, string id);

		public delegate string StringDecoratorDelegate(string context, string id, string s);

		public class StringManager
		{
			public UntranslatedStringHandlerDelegate UntranslatedStringHandler = (context, id) => id;

			public StringDecoratorDelegate StringDecorator;
		}

		private const string DEFAULT_LOCALE = "en";
		private const string TABLE_PATH = "Assets/Localization/Strings/{0}.txt";

		public static readonly StringManager Manager = new StringManager();

		private static string _locale;
		private static Dictionary<string, string> _table;

		public static string Locale
		{
			get { return _locale ?? DEFAULT_LOCALE; }
			set
			{
				_locale = value;
				_table = Load(value);
			}
		}

		public static string GetString(string id)
		{
			return GetParticularString(null, id);
		}

		public static string GetStringFormat(string id, params object[] args)
		{
			return string.Format(GetString(id), args);
		}

		public static string GetParticularString(string context, string id)
		{
			if (_table == null)
				Locale = Locale;

			string s;
			if (!_table.TryGetValue(Key(context, id), out s))
				s = Manager.UntranslatedStringHandler(context, id);
			return Manager.StringDecorator != null ? Manager.StringDecorator(context, id, s) : s;
		}

		public static string GetParticularStringFormat(string context, string id, params object[] args)
		{
			return string.Format(GetParticularString(context, id), args);
		}

		private static string Key(string context, string id)
		{
			return context == null ? id : context + "\u0004" + id;
		}

		// Reads msgctxt, msgid and msgstr entries; a string may go on over following quoted lines.
		private static Dictionary<string, string> Load(string locale)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			TextAsset asset = Resources.LoadAssetAtPath(string.Format(TABLE_PATH, locale), typeof(TextAsset)) as TextAsset;
			if (asset == null)
				return table;

			string context = null, id = null, field = null;
			StringBuilder value = new StringBuilder();
			foreach (string rawLine in (asset.text + "\nmsgctxt \"\"").Split('\n'))
			{
				string line = rawLine.Trim();
				if (line.StartsWith("\""))
				{
					value.Append(Unquote(line));
					continue;
				}
				if (!line.StartsWith("msg"))
					continue;

				if (field == "msgctxt")
					context = value.ToString();
				else if (field == "msgid")
					id = value.ToString();
				else if (field == "msgstr")
				{
					if (value.Length > 0)
						table[Key(context, id)] = value.ToString();
					context = null;
				}

				int space = line.IndexOf(' ');
				field = line.Substring(0, space);
				value.Length = 0;
				value.Append(Unquote(line.Substring(space + 1).Trim()));
			}
			return table;
		}

		private static string Unquote(string quoted)
		{
			return quoted.Substring(1, quoted.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
		}
	}
}
