using System;
using Microsoft.Win32;

namespace ObdeDor
{
    /// <summary>
    /// 注册表中的畅捷通产品信息: keys under HKLM\SOFTWARE (the 32-bit view on a 64-bit system).
    /// </summary>
    public class LanmeriaSQLConnect
    {
        private static string Software
        {
            get { return Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\"; }
        }

        public bool IsRegeditExit(string name, string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Software + path))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        /// <summary>
        /// Points SqlCompose at the server T3 logs in to (the first of the Login\GL servers), else
        /// at this machine.
        /// </summary>
        public static void Rreg()
        {
            string server = new LanmeriaSQLConnect().GetRegistData("Server", @"UFSOFT\UF2000\2.0\Login\GL").Split(',')[0];
            SqlCompose.ConnectionString = "server=" + (server == "" ? "." : server) + ";database=UFSystem;integrated security=SSPI;Connection Timeout=5";
        }

        public string GetRegistData(string name, string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Software + path))
            {
                return key == null ? "" : Convert.ToString(key.GetValue(name));
            }
        }
    }
}
