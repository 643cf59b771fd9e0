// Stands in for the Android tools plugin (files path, build properties, native alerts and
// strings, signature check, relaunch), the device checks (rooted / jailbroken), the plugin
// licences text, the expansion-file downloader, and push / local notifications. The machine is
// reported as it is: build properties come from environment variables, the files path is
// Application.persistentDataPath, and "rooted" means this process runs with superuser rights.
using System;
using System.IO;
using UnityEngine;

public static class AJavaTools
{
    public static void Init(string listener) { Debug.Log("[AJavaTools] Init"); }

    public static class GameInfo
    {
        public static string GetFilesPath() { return Application.persistentDataPath; }
        public static string GetVersionName() { return typeof(AJavaTools).Assembly.GetName().Version.ToString(); }
    }

    public static class Properties
    {
        /// <summary>A build property: the environment variable of that name, else the fallback.</summary>
        public static string GetProperty(string key, string fallback) { return Environment.GetEnvironmentVariable(key) ?? fallback; }
        public static string GetBuildType() { return GetProperty("BUILD_TYPE", string.Empty); }
        public static bool IsBuildGoogle() { return GetBuildType() == "google"; }
        public static bool IsBuildAmazon() { return GetBuildType() == "amazon"; }
        public static bool IsBuildFortumo() { return GetBuildType() == "fortumo"; }
        public static bool IsBuildTStore() { return GetBuildType() == "tstore"; }
    }

    public static class UI
    {
        static string _listener, _callback;

        /// <summary>The app's string resources are the game's strings table: the resource's text by its name.</summary>
        public static string GetString(string name) { return Zenmetor.Localization.Strings.GetString(name); }

        /// <summary>Logs the alert and waits for an answer; the listener's callback gets the button.</summary>
        public static void ShowAlert(string listener, string callback, string title, string message, string positive, string negative, string neutral)
        {
            _listener = listener;
            _callback = callback;
            Debug.Log("[Alert] " + title + ": " + message + " [" + positive + "|" + negative + "|" + neutral + "]");
        }

        /// <summary>A test's call: presses a button of the open alert ("-1" positive, "-2" negative, "-3" neutral).</summary>
        public static void Answer(string button)
        {
            GameObject listener = _listener == null ? null : GameObject.Find(_listener);
            if (listener != null) listener.SendMessage(_callback, button);
            _listener = null;
        }
    }

    public static class Util
    {
        public static void VerifySignature() { Debug.Log("[AJavaTools] signature not verified: no signed package here"); }
        public static void LogEventOBB() { Debug.Log("[AJavaTools] OBB event"); }
        public static void LogEventDataRestored() { Debug.Log("[AJavaTools] data restored event"); }
        public static void RelaunchGame(int delayMs) { Debug.Log("[AJavaTools] relaunch in " + delayMs + " ms: quitting"); Application.Quit(); }
    }
}

public static class DeviceInfo
{
    public static bool IsDeviceRooted() { return Environment.IsPrivilegedProcess; }
}

namespace LitJSON
{
    public static class Integrity
    {
        public static bool IsJailbroken() { return Environment.IsPrivilegedProcess; }
    }
}

namespace Zenmetor.Plugins
{
    public static class AJavaTools_Private
    {
        public static class Licensing
        {
            /// <summary>No plugin library is bundled in this build, so there are no licences to list.</summary>
            public static string GetPluginsLicenses() { return string.Empty; }
        }
    }
}

namespace Zenmetor.Plugins.AGooglePlayDownloader
{
    // Imported by Singleton.cs; nothing of it is used.
}

public static class PushNotificationsManager
{
    static string OffFile { get { return Path.Combine(Application.persistentDataPath, "push_notifications_off"); } }

    public static void Init() { Debug.Log("[Push] Init, enabled " + NotificationsEnable); }

    /// <summary>On unless the player turned it off; the choice is kept in a file.</summary>
    public static bool NotificationsEnable
    {
        get { return !File.Exists(OffFile); }
        set
        {
            if (value) { if (File.Exists(OffFile)) File.Delete(OffFile); }
            else File.WriteAllText(OffFile, string.Empty);
        }
    }
}

public static class ANotificationManager
{
    public static void Init(string listener) { Debug.Log("[Notifications] Init"); }
}
