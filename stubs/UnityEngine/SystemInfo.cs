// Stand-in for the Unity engine's SystemInfo: reads this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get
            {
                const string dmi = "/sys/devices/virtual/dmi/id/product_name";
                string model = File.Exists(dmi) ? File.ReadAllText(dmi).Trim() : "";
                return model.Length > 0 ? model : Environment.MachineName;
            }
        }
    }
}
