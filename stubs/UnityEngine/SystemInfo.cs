// Stand-in for the Unity engine: SystemInfo. The device id is made once and kept in a file under
// Application.persistentDataPath, so it stays the same from run to run of the same data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string s_DeviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId != null)
                    return s_DeviceId;
                string path = Path.Combine(Application.persistentDataPath, "deviceUniqueIdentifier");
                if (File.Exists(path))
                    s_DeviceId = File.ReadAllText(path).Trim();
                if (string.IsNullOrEmpty(s_DeviceId))
                {
                    s_DeviceId = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 8);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, s_DeviceId);
                }
                return s_DeviceId;
            }
        }

        public static string deviceModel { get { return "Headless"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }
}
