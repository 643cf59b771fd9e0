// Stands in for the analytics SDKs (Flurry, Kontagent, MobileAppTracking and the Flurry event
// cache): each event is written to the log with UnityEngine.Debug.Log; nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public static class AStats
{
    /// <summary>Starts the analytics SDKs; their sessions start with StartSession.</summary>
    public static void Init() { Debug.Log("[AStats] Init"); }

    static class Pairs
    {
        /// <summary>Joins a flat key, value, key, value list as "key=value" items.</summary>
        public static string Join(string[] kv)
        {
            List<string> items = new List<string>();
            for (int i = 0; i + 1 < kv.Length; i += 2) items.Add(kv[i] + "=" + kv[i + 1]);
            return string.Join(", ", items);
        }
    }

    public static class Flurry
    {
        public static void StartSession() { Debug.Log("[Flurry] session start"); }
        public static void EndSession() { Debug.Log("[Flurry] session end"); }
        public static void SetExtras(string[] extras) { Debug.Log("[Flurry] extras " + Pairs.Join(extras)); }
        public static void LogEvent(string name, string[] parameters) { Debug.Log("[Flurry] " + name + " " + Pairs.Join(parameters)); }
    }

    public static class Kontagent
    {
        public static void StartSession() { Debug.Log("[Kontagent] session start"); }
        public static void EndSession() { Debug.Log("[Kontagent] session end"); }
        public static void LogEvent(string name, string[] parameters) { Debug.Log("[Kontagent] " + name + " " + Pairs.Join(parameters)); }
        public static void RevenueTracking(int value) { Debug.Log("[Kontagent] revenue " + value); }
    }

    public static class MobileAppTracking
    {
        public static void Init() { Debug.Log("[MobileAppTracking] Init"); }
        public static void TrackAction(string action) { Debug.Log("[MobileAppTracking] " + action); }
    }
}

namespace Zenmetor.MobileAppTracking
{
    public static class MobileAppTracking
    {
        public static void Init(string advertiserId, string conversionKey) { Debug.Log("[MobileAppTracking] Init " + advertiserId); }
        public static void TrackAction(string action) { Debug.Log("[MobileAppTracking] " + action); }
    }
}

public static class FlurryCache
{
    public static void Init() { Debug.Log("[FlurryCache] Init"); }

    /// <summary>Events go on to Flurry at once, so there is never anything left to flush.</summary>
    public static void LogEvent(string name, Dictionary<string, object> parameters) { CFlurry.LogEvent(name, parameters); }
    public static void Flush() { Debug.Log("[FlurryCache] flushed"); }
}
