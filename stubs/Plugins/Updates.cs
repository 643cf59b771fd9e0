// Stands in for the network time service (no time server is contacted: the machine's clock is used,
// or the date-time that the SERVER_TIME setting gives, running on from the start), the forced-update
// check (the UPDATE_SERVER setting: `recommended` or `required`), and the downloadable-content / A-B
// testing pipeline: there is nothing to update unless a setting or a test says so.
using System;
using System.Globalization;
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
    public static DateTime GetCurrentUTCTime() { return _client == null ? DateTime.MinValue : GetCurrentLocalTime().ToUniversalTime(); }

    static readonly string Setting = Environment.GetEnvironmentVariable("SERVER_TIME");
    // How far the time server's clock is ahead of this machine's; null: they agree.
    static TimeSpan? _ahead = Setting == null ? (TimeSpan?)null : DateTime.Parse(Setting, CultureInfo.InvariantCulture) - DateTime.Now;

    /// <summary>The time server's local time when one is set (SERVER_TIME, or a test's Now), running on with
    /// this machine's clock from then; null: this machine's clock.</summary>
    public static DateTime? Now
    {
        get { return _ahead == null ? (DateTime?)null : DateTime.Now + _ahead.Value; }
        set { _ahead = value - DateTime.Now; }
    }
    public static DateTime GetCurrentLocalTime() { return Now ?? DateTime.Now; }
}

public static class ForcedUpdate
{
    /// <summary>What the update server asked for: what UPDATE_SERVER says (`recommended` or `required`), else
    /// nothing, unless a test sets it.</summary>
    public static bool UpdateRecommended = Environment.GetEnvironmentVariable("UPDATE_SERVER") == "recommended";
    public static bool QuitRequired = Environment.GetEnvironmentVariable("UPDATE_SERVER") == "required";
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
