using System.Collections.Generic;
using static AStats;

/// <summary>
/// Wrapper that logs events and sessions to Kontagent
/// </summary>
public static class Kontagent {
		
	/// <summary>
	/// Logs the Event.This method is updated to have a more easy way to call the event
	/// </summary>
	/// <param name="name">Event Name.</param>
	public static void LogEvent(string name,string st1, string st2, string st3, int? level, int? val)
	{
		// Passing null data means only the five fixed pairs are sent.
		LogEvent(name, st1, st2, st3, level, val, null);
	}

	/// <summary>
	/// Logs the Event with custom data so it can be easier to call a event with extra data
	/// </summary>
	/// <param name="name">Event name.</param>
	/// <param name="st1">the first sub type.</param>
	/// <param name="st2">the 2nd sub type</param>
	/// <param name="st3">the 3rd sub type.</param>
	/// <param name="level">player level</param>
	/// <param name="val">event value</param>
	/// <param name="data">the extra data.</param>
	public static void LogEvent(string name,string st1, string st2, string st3, int? level, int? val, Dictionary<string, string> data)
	{
		// Parameters are a flat list of alternating keys and values, so every Add of a key must be
		// followed by its value to keep the pairs aligned.
		List<string> parameters = new List<string>();

		parameters.Add("st1");
		parameters.Add(st1);
		
		parameters.Add("st2");
		parameters.Add(st2);
		
		parameters.Add("st3");
		parameters.Add(st3);

		parameters.Add("l");
		// A null level or value becomes an empty string, because ToString on an empty nullable
		// returns an empty string; the pair is still sent.
		parameters.Add(level.ToString());
		
		parameters.Add("v");
		parameters.Add(val.ToString());

        if (data != null)
        {
            // Extra data is appended after the fixed pairs. A key such as "l" would be sent twice
            // rather than replaced.
            foreach (string key in data.Keys)
            {
                parameters.Add(key);
                parameters.Add(data[key]);
            }
        }

        AStats.Kontagent.LogEvent(name, parameters.ToArray());
	}
	
	public static void RevenueTracking(int val)
	{   
		AStats.Kontagent.RevenueTracking(val);
	}

    /// <summary>
    /// sessionName is not passed on; every session starts the same way.
    /// </summary>
    public static void StartSession(string sessionName)
    {
        AStats.Kontagent.StartSession();
    }

    public static void StopSession()
    {
        AStats.Kontagent.EndSession();
    }
}
