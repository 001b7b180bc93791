using System.Data;

namespace ObdeDor
{
    /// <summary>
    /// 账套数据库查询: runs SQL on the accounting product's database server (LanmeriaSQLConnect.ReadServerFromRegistry).
    /// </summary>
    public class SqlCompose
    {
        public static string ConnectionString = "server=.;database=UFSystem;integrated security=SSPI;Connection Timeout=5";

        public DataSet ExecuteSqlQuery(string sql)
        {
            return SQLHelper.SqlHelper.ExecuteDataset(ConnectionString, CommandType.Text, sql);
        }
    }

    /// <summary>账套信息</summary>
    public class CaccInfo
    {
        public string cAcc_Name { get; set; } = "";
        public string cEntType { get; set; } = "";
        public string cTradeKind { get; set; } = "";
    }

    /// <summary>T3转T+ (TC) 的推荐信息</summary>
    public class TtoTcInfo
    {
        public string action { get; set; }
        public string from_id { get; set; }
        public string url { get; set; }
        public string exptel { get; set; }
        public string expindustry { get; set; }
        public string expgroup { get; set; }
        public string to_product { get; set; }
        public string source { get; set; }
    }

    /// <summary>设备信息</summary>
    public static class DeviceID
    {
        /// <summary>
        /// The machine's id: the MD5 of its CPU id, MAC address and disk model.
        /// </summary>
        public static string deviceid()
        {
            return Lanmeria.TP.DataExport.Common.CommonHelper.UserMd5(Lanmeria.TP.DataExport.Common.CommonHelper.GetCpuID()
                + Lanmeria.TP.DataExport.Common.CommonHelper.GetMacAddress() + Lanmeria.TP.DataExport.Common.CommonHelper.GetDiskID());
        }

        public static string GetComputerName()
        {
            return System.Environment.MachineName;
        }
    }
}
