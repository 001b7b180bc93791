using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace ObdeDor.DBS
{
    /// <summary>
    /// 账套备份的公共方法
    /// </summary>
    public static class InfoHelper
    {
        public static byte[] Compress(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                    zip.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }

        public static byte[] Decompress(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream ms = new MemoryStream())
            {
                zip.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// DBCC CHECKDB of each database; Result is "正常" or the error SQL Server gives.
        /// </summary>
        public static List<dbs_dbcclist> Check_DBS_DBCC(IEnumerable<dbs_dbcclist> list, string connsql)
        {
            List<dbs_dbcclist> results = new List<dbs_dbcclist>();
            foreach (dbs_dbcclist db in list)
            {
                string result;
                try
                {
                    SQLHelper.SqlHelper.ExecuteNonQuery(connsql, CommandType.Text, "DBCC CHECKDB([" + db.DsName.Replace("]", "]]") + "]) WITH NO_INFOMSGS");
                    result = "正常";
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
                results.Add(new dbs_dbcclist { DsName = db.DsName, Name = db.Name, Result = result });
            }
            return results;
        }

        /// <summary>
        /// The packed account the site holds for this org (identify) and account number.
        /// </summary>
        public static string Restore_account_Get_information(string identify, string datanum, string version)
        {
            using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                return wc.DownloadString(rallatixMain.domain + "/robot/api/dbs/restore?identify=" + Uri.EscapeDataString(identify)
                    + "&datanum=" + Uri.EscapeDataString(datanum) + "&version=" + Uri.EscapeDataString(version));
            }
        }

        /// <summary>
        /// Tells the site the number the restored account got.
        /// </summary>
        public static string Restore_account_Set_cAcc_Num(string taskId, string cacc_num, string DBName)
        {
            using (WebClient wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return wc.UploadString(rallatixMain.domain + "/robot/api/dbs/restore-acc-num", "taskId=" + Uri.EscapeDataString(taskId)
                    + "&cacc_num=" + Uri.EscapeDataString(cacc_num) + "&DBName=" + Uri.EscapeDataString(DBName));
            }
        }

        /// <summary>
        /// Reads the record element whose key attribute has this value from an XML file into a T
        /// whose properties are filled, one level deep, from the record's child elements or attributes.
        /// </summary>
        public static T GetRecordChildren<T>(string path, string record, string key, string value) where T : new()
        {
            XElement found = XDocument.Load(path).Descendants(record).First(e => (string)e.Attribute(key) == value);
            T result = new T();
            foreach (var p in typeof(T).GetProperties())
            {
                object target = p.PropertyType == typeof(string) ? null : p.GetValue(result, null);
                if (target == null)
                    continue;
                foreach (var inner in p.PropertyType.GetProperties().Where(i => i.PropertyType == typeof(string)))
                {
                    string v = (string)found.Element(inner.Name) ?? (string)found.Attribute(inner.Name);
                    if (v != null)
                        inner.SetValue(target, v, null);
                }
            }
            return result;
        }

        public static string Base64Decode(Encoding encodeType, string result)
        {
            return Lanmeria.TP.DataExport.Common.CommonHelper.Base64Decode(encodeType, result);
        }

        public static bool CheckDataSetNotEmpty(DataSet ds)
        {
            return SystemMedical.System_Medical.CheckDataSetNotEmpty(ds);
        }

        /// <summary>
        /// " and (column='a' or column='b')" for a comma-separated list of values.
        /// </summary>
        public static string multi_condition(string column, string values)
        {
            string[] list = (values ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (list.Length == 0)
                return "";
            return " and (" + string.Join(" or ", list.Select(v => column + "='" + v.Trim().Replace("'", "''") + "'")) + ")";
        }
    }

    /// <summary>
    /// 注册表读取: name under HKLM\root\path (the 32-bit view on a 64-bit system).
    /// </summary>
    public class RegistryHelper
    {
        public string GetRegistData(string name, string path, string root)
        {
            using (RegistryKey key = Open(root, path))
            {
                return key == null ? "" : Convert.ToString(key.GetValue(name));
            }
        }

        /// <summary>HKLM\root\path in the 32-bit view; null when missing.</summary>
        internal static RegistryKey Open(string root, string path)
        {
            return Registry.LocalMachine.OpenSubKey((Environment.Is64BitOperatingSystem ? root + @"\Wow6432Node" : root) + path);
        }
    }
}
