using DSkin.Common;
using ObdeDor;
using ObdeDor.DBS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ObdeDor.DBS
{
    public class DBSTplus
    {
        public TplussystemAttribute Systeminfo;
        public string connsql = "";

        public DBSTplus()
        {
            try
            {
                TplussystemAttribute T = new TplussystemAttribute();
                RegistryHelper rh = new RegistryHelper();
                T.LastInstallPath = rh.GetRegistData("TPlus_LastInstallPath", @"\Lanmeria", "SOFTWARE");
                T.lastInstallEdition = rh.GetRegistData("TPlus_lastInstallEdition", @"\Lanmeria", "SOFTWARE");
                T.LastInstallVersion = rh.GetRegistData("TPlus_LastInstallVersion", @"\Lanmeria", "SOFTWARE");
                T.DBserverPath = rh.GetRegistData("InstalledPath", @"\Lanmeria\TPlus" + T.lastInstallEdition + @"\" + T.LastInstallVersion + @"\DBserver", "SOFTWARE");
                T.AppServerPath = rh.GetRegistData("InstalledPath", @"\Lanmeria\TPlus" + T.lastInstallEdition + @"\" + T.LastInstallVersion + @"\AppServer", "SOFTWARE");
                if (!T.AppServerPath.IsNullOrEmpty() || !T.LastInstallPath.IsNullOrEmpty())
                {
                    string configpath = T.AppServerPath.IsNullOrEmpty() ? T.LastInstallPath + @"\Appserver\config\DataBaseConfig.xml" : T.AppServerPath + @"\config\DataBaseConfig.xml";
                    if (File.Exists(configpath))
                    {
                        config the = InfoHelper.GetRecordChildren<config>(configpath, "db", "dsname", "default");
                        T.server = the.db.server;
                        T.type = the.db.type;
                        T.instance = the.db.instance;
                        T.user = the.db.user;
                        T.password = InfoHelper.Base64Decode(Encoding.ASCII, the.db.password);
                        if (T.server.IsNullOrEmpty() || T.instance.IsNullOrEmpty() || T.user.IsNullOrEmpty())
                        {
                            connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                            T.instance = @"UFTSystem";
                        }
                        else
                        {
                            connsql = "   Data Source=" + T.server + ";Initial Catalog=" + T.instance + ";User ID=" + T.user + ";Password=" + T.password + ";Persist Security Info=True;Connection Lifetime=5;";
                        }

                        T.MaxVersion = GetSysVersionNo();
                        this.Systeminfo = T;
                    }
                    else
                    {
                        connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                        T.instance = @"UFTSystem";
                        T.MaxVersion = GetSysVersionNo();
                        this.Systeminfo = T;
                    }

                }
                else
                {
                    connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                    T.instance = @"UFTSystem";
                    T.MaxVersion = GetSysVersionNo();
                    this.Systeminfo = T;
                }
            }
            catch (Exception ex)
            {
                TplussystemAttribute T = new TplussystemAttribute();
                connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                T.instance = @"UFTSystem";
                T.MaxVersion = GetSysVersionNo();
                this.Systeminfo = T;
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);
            }

        }

        #region 获取账套版本
        public string GetSysVersionNo()
        {
            try
            {
                string sql = @"SELECT SysVersionNo  FROM UFTSystem..EAP_ConfigPath";
                DataSet ds = new DataSet();
                ds = SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                if (InfoHelper.CheckDataSetNotEmpty(ds))
                {
                    return ds.Tables[0].Rows[0][0].ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);

                return "";
            }

        }
        #endregion

        #region 恢复账套并插入账套



        public void UFsystemADD(string identify, string accountid, string taskId, string database)
        {
            try
            {
                JArray AccountList = JArray.Parse(database);
                Random ran = new Random();

                foreach (var item in AccountList)
                {
                    var DBName = item["DBName"].ToString();
                    var NewDBName = item["NewDBName"].ToString();
                    string Tpluspath = InfoHelper.Restore_account_Get_information(identify, DBName, "Tplus");
                    string cacc_num = ran.Next(1000, 9996).ToString();
                    if (!TPlusAccountINSERT(Tpluspath, DBName, NewDBName, cacc_num))
                    {
                        continue;
                    }
                    Task task = new Task(() =>
                    {
                        InfoHelper.Restore_account_Set_cAcc_Num(taskId, cacc_num, DBName);
                    });
                    task.Start();

                }
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);

            }
        }
        #endregion

        #region 获取账套和系统信息
        /// <summary>
        /// 获取账套和系统信息
        /// </summary>
        public string Tplus()
        {
            string sql = @"with fs
as
(
    select name,database_id, type, size * 8.0 / 1024 size
    from sys.master_files
)
select a.cAcc_Name,a.cAcc_Num,a.DsName,a.cAcc_Path,a.Version,a.VersionNo,SizeMB as  totalsize,a.LastLogin  from " + Systeminfo.instance + "..EAP_Account as a left join (\r\n" +
"select \r\n" +
"    name,\r\n" +
"    (select sum(size) from fs where fs.database_id = db.database_id) SizeMB\r\n" +
"from sys.databases db)b  on a.DsName=b.name collate Chinese_PRC_90_CI_AI  ORDER BY a.cAcc_Num  \r\n";


            DataSet info = new DataSet();
            info = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);

            DBS_AccInfo dBS_AccInfo = new DBS_AccInfo();

            SystemInfo systemInfo = new SystemInfo();

            systemInfo.SQLVersion = SQLHelper.SqlHelper.GetSQLServerVersion(connsql).ToString();
            DataTable dt_table = new DataTable();
            dt_table = info.Tables[0].Copy();
            dt_table.TableName = "AccList";
            dBS_AccInfo.AccList = dt_table;


            List<AccList> accLists = new List<AccList>();
            try
            {
                foreach (DataRow row in dt_table.Rows)
                {
                    AccList accList = new AccList
                    {
                        cAcc_Num = row["cAcc_Num"].ToString(),
                        cAcc_Name = row["cAcc_Name"].ToString(),
                        cAcc_Path = row["cAcc_Path"].ToString(),
                        DsName = row["DsName"].ToString(),
                        totalsize = row["totalsize"].ToFloat(),
                        Version = row["Version"].ToString(),
                        VersionNo = row["VersionNo"].ToString(),
                        LastLogin = row["LastLogin"].ToDateTime()
                    };
                    accLists.Add(accList);
                }
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);

            }

            systemInfo.Version = Systeminfo.lastInstallEdition.IsNullOrEmpty() ? accLists.Where(w => w.LastLogin == accLists.Max(m => m.LastLogin)).Select(s => s.Version).FirstOrDefault() : "TPlus" + Systeminfo.lastInstallEdition;
            systemInfo.VersionNo = Systeminfo.MaxVersion.IsNullOrEmpty() ? accLists.Where(w => w.LastLogin == accLists.Max(m => m.LastLogin)).Select(s => s.VersionNo).FirstOrDefault() : Systeminfo.MaxVersion;
            systemInfo.datapath = Systeminfo.DBserverPath.IsNullOrEmpty() ? Getdatapath(Systeminfo.instance) : (Systeminfo.DBserverPath + @"\data").Replace(@"\\", @"\");
            systemInfo.dbnamelist = (from s in accLists
                                     select s.cAcc_Num).Distinct().ToArray();
            //创建文件夹
            if (!Directory.Exists(systemInfo.datapath))
            {
                try
                {
                    Directory.CreateDirectory(systemInfo.datapath);
                }
                catch (Exception)
                {

                    systemInfo.datapath = "";
                }


            }
            dBS_AccInfo.systeminfo = systemInfo;


            return JsonConvert.SerializeObject(dBS_AccInfo);
        }
        #endregion

        #region 获取账套位置
        /// <summary>
        /// 获取账套文件位置
        /// </summary>
        public string Getdatapath(string SystemName)
        {
            try
            {
                string sql = @"select FileName from master..sysdatabases where name = '" + SystemName?.Replace("'", "''") + @"';";
                DataSet ds = new DataSet();
                ds = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                if (InfoHelper.CheckDataSetNotEmpty(ds))
                {
                    return ds.Tables[0].Rows[0][0].ToString().Replace("\\UFTSystem.mdf", "");
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);

                return "";
            }
        }
        #endregion

        #region 插入账套信息
        /// <summary>
        /// True when the account and its users were inserted.
        /// </summary>
        public bool TPlusAccountINSERT(string systemdata, string DBName, string NewDBName, string cacc_num)
        {
            try
            {
                StringBuilder sql_merge = new StringBuilder();
                string accountSql = TPlusAccountSQL(systemdata, cacc_num, NewDBName);
                if (accountSql == "")
                {
                    return false;
                }
                sql_merge.Append(accountSql);
                sql_merge.Append(" \r\n " + TPlusUserSQL(systemdata, cacc_num));
                string sql = sql_merge.ToString();
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Error);

                return false;
            }
            return true;
        }

        private string TPlusAccountSQL(string json, string cacc_num, string dsname)
        {
            try
            {

                JObject jsonEAP_Account = JObject.Parse(json);
                JObject content = JObject.Parse(jsonEAP_Account["data"]["content"].ToString());
                JObject table_EAP_Account = JObject.Parse(content["EAP_Account"].ToString());
                StringBuilder TPlusAccountINSERT = new StringBuilder();
                TPlusAccountINSERT.Append("INSERT INTO [" + Systeminfo.instance + "]..[EAP_Account] (");
                StringBuilder TPlusAccountINSERT002 = new StringBuilder();
                TPlusAccountINSERT002.Append(" VALUES ( ");
                foreach (var item in table_EAP_Account)
                {
                    if (item.Key.ToLower() == "ts") { continue; }
                    if (item.Key.ToLower() == "dsname") { TPlusAccountINSERT.Append("[" + item.Key + "],"); TPlusAccountINSERT002.Append("'" + dsname?.Replace("'", "''") + "',"); continue; }
                    if (item.Key.ToLower() == "id") { TPlusAccountINSERT.Append("[" + item.Key + "],"); TPlusAccountINSERT002.Append("'" + Guid.NewGuid().ToString() + "',"); continue; }
                    if (item.Key.ToLower() == "cacc_num") { TPlusAccountINSERT.Append("[" + item.Key + "],"); TPlusAccountINSERT002.Append("'" + cacc_num + "',"); continue; }
                    TPlusAccountINSERT.Append("[" + item.Key.Replace("]", "]]") + "],");
                    TPlusAccountINSERT002.Append(("'" + item.Value?.ToString().Replace("'", "''") + "',"));
                }
                return TPlusAccountINSERT.ToString().Trim(',') + ")" + TPlusAccountINSERT002.ToString().Trim(',') + ")";

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Warning);

                return "";
            }

        }
        private string TPlusUserSQL(string json, string cAcc_Num)
        {
            try
            {

                JObject jsonEAP_Account = JObject.Parse(json);
                JObject content = JObject.Parse(jsonEAP_Account["data"]["content"].ToString());
                JArray jarray_EAP_USER = JArray.Parse(content["EAP_User"].ToString());
                string execJson = "";
                foreach (var item in jarray_EAP_USER)
                {
                    StringBuilder TPlusUserINSERT = new StringBuilder();
                    TPlusUserINSERT.Append("INSERT INTO [" + Systeminfo.instance + "]..[EAP_User] (");
                    StringBuilder TPlusUserINSERT002 = new StringBuilder();
                    TPlusUserINSERT002.Append(" VALUES ( ");
                    foreach (var items in JObject.FromObject(item))
                    {
                        if (items.Key.ToLower() == "id".ToLower()) { continue; }
                        if (items.Key.ToLower() == "cAcc_Num".ToLower()) { TPlusUserINSERT.Append("[" + items.Key + "],"); TPlusUserINSERT002.Append("'" + cAcc_Num + "',"); continue; }
                        TPlusUserINSERT.Append("[" + items.Key.Replace("]", "]]") + "],");
                        TPlusUserINSERT002.Append(("'" + items.Value?.ToString().Replace("'", "''") + "',"));
                    }
                    execJson += "\r\n" + TPlusUserINSERT.ToString().Trim(',') + ")" + TPlusUserINSERT002.ToString().Trim(',') + ")";
                    TPlusUserINSERT.Clear();
                    TPlusUserINSERT002.Clear();
                }
                return execJson;

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Warning);

                return "";
            }

        }
        #endregion

        #region 财务体检和核算查询


        public string TplusAcc(string DsName, string orgid)
        {
            try
            {
                string sql = @"select * from " + Systeminfo.instance + @"..EAP_Account where 1=1 " + InfoHelper.multi_condition("cAcc_Num", DsName);
                DataSet MAdata = new DataSet();
                MAdata = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                List<Details> details = new List<Details>();
                JArray EAP_Account = JArray.Parse(JsonConvert.SerializeObject(MAdata.Tables[0]));
                for (var q = 0; q < EAP_Account.Count; q++)
                {
                    Details details1 = new Details();

                    details1.DsName = EAP_Account[q]["DsName"].ToString();
                    string cAcc_Num = EAP_Account[q]["cAcc_Num"].ToString();
                    string sql1 = "select * from " + Systeminfo.instance + "..EAP_User where 1=1 and cAcc_Num=@cAcc_Num";
                    DataSet MAdata1 = new DataSet();
                    using (SqlConnection conn = new SqlConnection(connsql))
                    using (SqlCommand cmd = new SqlCommand(sql1, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@cAcc_Num", cAcc_Num);
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            adapter.Fill(MAdata1);
                        }
                    }
                    JArray EAP_User = JArray.Parse(JsonConvert.SerializeObject(MAdata1.Tables[0]));


                    details1.Info = JsonConvert.SerializeObject(new UFTsystem
                    {
                        EAP_Account = EAP_Account[q].ToString(),
                        EAP_User = EAP_User
                    });
                    details.Add(details1);
                }

                return JsonConvert.SerializeObject(new DBS_AccList
                {
                    content = details,
                    org_id = orgid,
                    product = "TPlus"
                });

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Warning);

                return "";
            }

        }
        public string TplusDBCC(string DsName)
        {
            try
            {

                string sql = @"select * from " + Systeminfo.instance + @"..EAP_Account where 1=1 " + InfoHelper.multi_condition("cAcc_Num", DsName);
                DataSet MAdata = new DataSet();
                MAdata = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                List<dbs_dbcclist> details = new List<dbs_dbcclist>();
                JArray EAP_Account = JArray.Parse(JsonConvert.SerializeObject(MAdata.Tables[0]));
                for (var q = 0; q < EAP_Account.Count; q++)
                {
                    dbs_dbcclist details1 = new dbs_dbcclist();
                    details1.DsName = EAP_Account[q]["DsName"].ToString();
                    details1.Name = EAP_Account[q]["cAcc_Name"].ToString();
                    details.Add(details1);
                }
                return JsonConvert.SerializeObject(InfoHelper.Check_DBS_DBCC(details, connsql));


            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message.ToString(), EventLogEntryType.Warning);

                return "";
            }
        }

        #endregion

    }
}
