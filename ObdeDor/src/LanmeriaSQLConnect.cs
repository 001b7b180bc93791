using Microsoft.Win32;

namespace ObdeDor
{
    /// <summary>
    /// 注册表中的畅捷通产品信息: keys under HKLM\SOFTWARE (the 32-bit view on a 64-bit system).
    /// </summary>
    public class LanmeriaSQLConnect
    {
        public bool IsRegeditExist(string name, string path)
        {
            using (RegistryKey key = DBS.RegistryHelper.Open("SOFTWARE", @"\" + path))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        /// <summary>
        /// Points SqlCompose at the server T3 logs in to (the first of the Login\GL servers), else
        /// at this machine.
        /// </summary>
        public static void ReadServerFromRegistry()
        {
            string server = new LanmeriaSQLConnect().GetRegistData("Server", @"UFSOFT\UF2000\2.0\Login\GL").Split(',')[0];
            SqlCompose.ConnectionString = "server=" + (server == "" ? "." : server) + ";database=UFSystem;integrated security=SSPI;Connection Timeout=5";
        }

        public string GetRegistData(string name, string path)
        {
            return new DBS.RegistryHelper().GetRegistData(name, @"\" + path, "SOFTWARE");
        }
    }
}
