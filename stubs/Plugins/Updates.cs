// Stands in for the network time service (the machine's clock is used; no time server is
// contacted), the forced-update check, and the downloadable-content / A-B testing pipeline: there
// is nothing to update unless a test sets it.
using System;
using UnityEngine;

public class ServerTimeDefaultSNTPClient
{
    public readonly string Url;
    public ServerTimeDefaultSNTPClient(string url) { Url = url; }
}

public static class ServerTime
{
    static ServerTimeDefaultSNTPClient _client;

    public static void Init(bool synchronize, ServerTimeDefaultSNTPClient client)
    {
        _client = client;
        Debug.Log("[ServerTime] using this machine's clock; " + client.Url + " not contacted");
    }

    /// <summary>DateTime.MinValue until Init, as when no time has been fetched yet.</summary>
    public static DateTime GetCurrentUTCTime() { return _client == null ? DateTime.MinValue : DateTime.UtcNow; }
    /// <summary>The time server's local time: this machine's clock, unless a test sets Now.</summary>
    public static DateTime? Now;
    public static DateTime GetCurrentLocalTime() { return Now ?? DateTime.Now; }
}

public static class ForcedUpdate
{
    /// <summary>What the update server asked for: nothing, unless a test sets it.</summary>
    public static bool UpdateRecommended, QuitRequired;
    public static string UpdateURL = string.Empty;

    public static bool NeedToUpdate() { return UpdateRecommended; }
    public static bool NeedToQuit() { return QuitRequired; }
    public static string GetUpdateURL() { return UpdateURL; }
}

public class ABTestingResolution
{
    public string VariantId;
}

namespace Zenmetor.DynamicContentPipeline
{
    public static class DynamicContent
    {
        /// <summary>None until a test sets one.</summary>
        public static ABTestingResolution ABTestingResolution;
        /// <summary>Whether new content waits on the server: no, unless a test says so.</summary>
        public static bool UpdateAvailable;

        public static bool CheckForUpdates() { return UpdateAvailable; }
    }
}
