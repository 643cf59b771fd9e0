// Stand-in for the Unity engine's Input: keys and device state that the host feeds in (SimulateKey, deviceOrientation).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        // Stand-in only: the key goes down in the next frame and up in the one after.
        public static void SimulateKey(KeyCode key) { s_Queued.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        // Settable by the host; a desktop reports Unknown.
        public static DeviceOrientation deviceOrientation { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        internal static void NextFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Down.Clear();
            s_Down.UnionWith(s_Queued);
            s_Queued.Clear();
        }

        internal static void Reset()
        {
            s_Queued.Clear(); s_Down.Clear(); s_Up.Clear();
            deviceOrientation = DeviceOrientation.Unknown;
            multiTouchEnabled = true;
        }
    }
}
