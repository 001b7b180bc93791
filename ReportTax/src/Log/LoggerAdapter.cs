/*
 * Provides static logging over a cspinterface logger, and every write first runs a housekeeping
 * step. That step deletes the dated log from the same day one month earlier and rolls the current
 * log to a date-prefixed copy once it passes about 10 MB. Info messages are written at Warn level.
 * Any housekeeping error is swallowed so logging itself continues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using cspinterface.Base;

namespace ReportTax.Log
{
    public class LoggerAdapter
    {
        static readonly ILog _log = LogManager.GetLogger("ReportTaxLog.log", "ReportTax");

        public static void Info(Object message)
        {
            logBack();
            _log.Warn(message);
        }
        public static void Info(Object message, Exception ex)
        {
            logBack();
            _log.Warn(message, ex);
        }

        public static void Error(Object message)
        {
            logBack();
            _log.Error(message);
        }

        public static void Error(Object message, Exception ex)
        {
            logBack();
            _log.Error(message, ex);
        }

        private static void logBack()
        {
            try
            {
                string today = DateTime.Now.ToString("yyyyMMdd");
                // For example, a call on 20150415 deletes 20150315ReportTaxLog.log under
                // BaseFilePath, if it exists; it targets only that one date.
                string lastMonthSameDay = DateTime.Now.AddMonths(-1).ToString("yyyyMMdd");
                if (System.IO.File.Exists(Constants.BaseFilePath + "\\" + lastMonthSameDay + "ReportTaxLog.log"))
                {
                    System.IO.File.Delete(Constants.BaseFilePath + "\\" + lastMonthSameDay + "ReportTaxLog.log");
                }

                string path = Constants.getAbsolutePath("ReportTaxLog.log");
                FileInfo fl = new FileInfo(path);
                if (fl.Exists)
                {
                    // Integer division truncates, so the file must reach 11 MB (11,534,336 bytes)
                    // before mb exceeds 10; a 10.9 MB file still yields 10.
                    long mb = fl.Length / 1024 / 1024;
                    if (mb > 10)
                    {
                        // CopyTo throws if today's copy already exists, and the catch then skips
                        // the delete, so the current log keeps growing.
                        fl.CopyTo(path.Replace("ReportTaxLog.log", today + "ReportTaxLog.log"));
                        fl.Delete();
                    }
                }

            }
            catch (Exception)
            {
            }
            return;
        }
    }
}
