/*
 * Provides static helpers shared across the app. These are a Win32 import that brings a window to
 * the front, local and remote registry reads, and the current user and account set during startup.
 * A call to a COM component created from a fixed class id completes the set. Errors in the remote
 * registry read and the COM call are logged and swallowed, so callers get an empty string or
 * nothing at all.
 */
using Microsoft.Win32;
using ReportTax.Log;
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace ReportTax
{
    class Common
    {
        /// <summary>  
        /// 找到应用程序的第一个实例的主句柄后，设置应用程序为前端窗口,并根据参数显示情况  
        /// </summary>  
        /// <param name="hWnd">应用程序的主句柄</param>  
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Passes straight through to cspinterface.RegistryData, so its behaviour on missing keys
        /// is whatever that library does.
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string path, string name)
        {
            return cspinterface.RegistryData.GetRegistryData(root, path, name);
        }

        /// <summary>
        /// Opens HKEY_LOCAL_MACHINE on the named server and reads one value. The result is an empty
        /// string if the key is missing. If the value is missing, ToString on null throws, and the
        /// exception is caught and logged, so the result is also an empty string.
        /// </summary>
        public static string GetRemoteRegistryData(string path, string name, string server)
        {
            string registData = "";
            try
            {
                using (RegistryKey baseRegKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, server))
                using (RegistryKey myKey = baseRegKey.OpenSubKey(path,
                                    RegistryKeyPermissionCheck.ReadSubTree, System.Security.AccessControl.RegistryRights.FullControl))
                {
                    if (myKey != null)
                    {
                        registData = myKey.GetValue(name).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error("获取远程注册表异常：" + ex.Message);
            }
            return registData;
        }

        /// <summary>
        /// Both are assigned in App.Application_Startup from the command-line arguments and stay
        /// null until then.
        /// </summary>
        public static UserObject User { get; set; }
        public static AccObject Account { get; set; }

        public static void AliUpload(string dogId)
        {
            try
            {
                // The COM class is resolved by class id and cast to the AliUpload interface;
                // creation, cast or call failures are only logged.
                var ali = (AliUpload.ClsAliUpload)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("BBA85A4E-6E2D-4DC6-8DC9-AE397B2632BF")));
                ali.AliUpload(dogId, "T3", "GL", "2", "1");
            }
            catch (Exception ex)
            {
                LoggerAdapter.Error("埋点异常:" + ex.Message);
            }
        }
    }
}
