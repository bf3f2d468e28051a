// Stand-in for UnityEngine.SystemInfo: facts about the machine the program runs on.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>A stable id for this machine and user (hex of a hash, as Unity gives on desktops).</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + Environment.MachineName;

        public static string operatingSystem => RuntimeInformation.OSDescription;

        /// <summary>Memory in megabytes.</summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
    }
}
