using System;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace cspinterface.Base
{
    public enum ErrorIcon
    {
        Error,
        FatalError,
        Warning,
        Information
    }

    public interface ILog
    {
        void Info(object message, Exception ex = null);
        void Warn(object message, Exception ex = null);
        void Error(object message, Exception ex = null);
    }

    /// <summary>
    /// 文件日志: each logger appends its lines to a file in the Log folder (Constants.getAbsolutePath).
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(string name)
        {
            return GetLogger("cspinterface.log", name);
        }

        public static ILog GetLogger(string logFileName, string name)
        {
            return new FileLog(Constants.getAbsolutePath(logFileName), name);
        }

        private class FileLog : ILog
        {
            private static readonly object _lock = new object();
            private readonly string _path, _name;

            public FileLog(string path, string name) { _path = path; _name = name; }

            public void Info(object message, Exception ex = null) { Write("INFO", message, ex); }
            public void Warn(object message, Exception ex = null) { Write("WARN", message, ex); }
            public void Error(object message, Exception ex = null) { Write("ERROR", message, ex); }

            private void Write(string level, object message, Exception ex)
            {
                try
                {
                    lock (_lock)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(_path));
                        File.AppendAllText(_path, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} [{2}] {3}{4}{5}", DateTime.Now, level, _name, message,
                            ex == null ? "" : Environment.NewLine + ex, Environment.NewLine));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}

namespace cspinterface
{
    using cspinterface.Base;

    public class LoggerAdapter
    {
        static readonly ILog _log = LogManager.GetLogger("cspinterface");

        public static void Info(Object message, Exception ex = null)
        {
            _log.Info(message, ex);
        }

        public static void Error(Object message, Exception ex = null)
        {
            _log.Error(message, ex);
        }
    }

    public class RegistryData
    {
        public static string GetRegistryData(RegistryKey root, string path, string name)
        {
            string registData = "";
            RegistryKey myKey = root.OpenSubKey(path, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            if (myKey != null)
            {
                registData = myKey.GetValue(name).ToString();
            }
            return registData;
        }
    }
}
