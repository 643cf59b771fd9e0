using System.Collections.Generic;

/// <summary>
/// Named values counted and noted during the session (kills, the cause of death, tutorial
/// counters), read back by analytics, achievements and the tutorial. A value never set reads
/// as null, 0, false or an empty string.
/// </summary>
public static class GameStatistic
{
	private static Dictionary<string, object> _values = new Dictionary<string, object>();

	/// <summary>A new mission counts its kills, deaths and combos from zero; the session's flags stay.</summary>
	public static void ClearMissionCounts()
	{
		foreach (string name in new List<string>(_values.Keys))
			if (name.StartsWith("killed_") || name.StartsWith("all_") || System.Array.IndexOf(MissionCounts, name) >= 0)
				_values.Remove(name);
	}

	private static readonly string[] MissionCounts = { "surrendered_human_enemies", "mine_explosion", "multi_kill", "count_combo", "max_level_combo", "dead" };

	public static void SetValue(string name, object value)
	{
		_values[name] = value;
	}

	public static void AddValue(string name, int amount)
	{
		_values[name] = GetValueInt(name) + amount;
	}

	public static object GetValue(string name)
	{
		object value;
		return _values.TryGetValue(name, out value) ? value : null;
	}

	public static int GetValueInt(string name)
	{
		object value = GetValue(name);
		return value == null ? 0 : System.Convert.ToInt32(value);
	}

	public static bool GetValueBool(string name)
	{
		object value = GetValue(name);
		return value != null && (bool)value;
	}

	public static string GetValueString(string name)
	{
		object value = GetValue(name);
		return value == null ? string.Empty : value.ToString();
	}
}
