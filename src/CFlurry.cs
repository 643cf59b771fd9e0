/*
 * A thin static layer over the Flurry calls: it flattens event parameters into a string array,
 * tags the session with a rooted-device flag, and starts or ends the session.
 */
using static AJavaTools;
using static AStats;
using System.Collections.Generic;

public static class CFlurry
{
  public static void LogEvent(string eventTypeId, Dictionary<string, object> eventParams)
  {
    // Entries are laid out flat as key, value, key, value, so the capacity is twice the count.
    // Every value must be non-null, because ToString is called on it.
    List<string> stringList = new List<string>(eventParams.Count * 2);
    foreach (KeyValuePair<string, object> keyValuePair in eventParams)
    {
      stringList.Add(keyValuePair.Key);
      stringList.Add(keyValuePair.Value.ToString());
    }
    Flurry.LogEvent(eventTypeId, stringList.ToArray());
  }

  public static void StartSession(string apiKey)
  {
    Flurry.SetExtras(new string[2]
    {
      "rooted",
      DeviceInfo.IsDeviceRooted().ToString()
    });
    Flurry.StartSession();
  }

  public static void StopSession()
  {
    Flurry.EndSession();
  }
}
