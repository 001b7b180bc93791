/*
 * Finds the TPlus installation through registry values and its DataBaseConfig.xml, builds a
 * connection string and a TplussystemAttribute from them, and falls back to a local
 * Windows-authenticated connection with system database UFTSystem when settings are missing or
 * reading fails. Every path through the constructor assigns connsql and Systeminfo, which all
 * other methods use: Systeminfo.instance names the database that holds the EAP_Account and
 * EAP_User tables. Tplus lists accounts with their database sizes, TplusAcc and TplusDBCC build
 * per-account details and consistency checks, and UFsystemADD copies fetched account and user rows
 * into new INSERT statements. Errors are logged to the event log, and most methods then return an
 * empty string or false.
 */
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
        /// <summary>
        /// Install paths, edition, version and database settings gathered by the constructor;
        /// instance is prefixed to every EAP_ table name in the queries below.
        /// </summary>
        public TplussystemAttribute Systeminfo;
        public string connsql = "";

        public DBSTplus()
        {
            try
            {
                TplussystemAttribute system = new TplussystemAttribute();
                RegistryHelper rh = new RegistryHelper();
                system.LastInstallPath = rh.GetRegistData("TPlus_LastInstallPath", @"\Lanmeria", "SOFTWARE");
                system.lastInstallEdition = rh.GetRegistData("TPlus_lastInstallEdition", @"\Lanmeria", "SOFTWARE");
                system.LastInstallVersion = rh.GetRegistData("TPlus_LastInstallVersion", @"\Lanmeria", "SOFTWARE");
                // The DBserver and AppServer keys are built from the edition and version just
                // read, so both depend on those two values.
                system.DBserverPath = rh.GetRegistData("InstalledPath", @"\Lanmeria\TPlus" + system.lastInstallEdition + @"\" + system.LastInstallVersion + @"\DBserver", "SOFTWARE");
                system.AppServerPath = rh.GetRegistData("InstalledPath", @"\Lanmeria\TPlus" + system.lastInstallEdition + @"\" + system.LastInstallVersion + @"\AppServer", "SOFTWARE");
                if (!system.AppServerPath.IsNullOrEmpty() || !system.LastInstallPath.IsNullOrEmpty())
                {
                    // The AppServer path is preferred; without it the config is looked for under
                    // LastInstallPath\Appserver\config.
                    string configpath = system.AppServerPath.IsNullOrEmpty() ? system.LastInstallPath + @"\Appserver\config\DataBaseConfig.xml" : system.AppServerPath + @"\config\DataBaseConfig.xml";
                    if (File.Exists(configpath))
                    {
                        // Reads the db element whose dsname is "default".
                        config dbConfig = InfoHelper.GetRecordChildren<config>(configpath, "db", "dsname", "default");
                        system.server = dbConfig.db.server;
                        system.type = dbConfig.db.type;
                        system.instance = dbConfig.db.instance;
                        system.user = dbConfig.db.user;
                        // The config stores the password Base64-encoded; it is decoded as ASCII
                        // text.
                        system.password = InfoHelper.Base64Decode(Encoding.ASCII, dbConfig.db.password);
                        // If any of server, instance or user is empty, the config is not used for
                        // the connection and the local UFTSystem defaults apply.
                        if (system.server.IsNullOrEmpty() || system.instance.IsNullOrEmpty() || system.user.IsNullOrEmpty())
                        {
                            connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                            system.instance = @"UFTSystem";
                        }
                        else
                        {
                            // SQL login built from the config; the instance becomes the initial
                            // catalog and later the database prefix in queries.
                            connsql = "   Data Source=" + system.server + ";Initial Catalog=" + system.instance + ";User ID=" + system.user + ";Password=" + system.password + ";Persist Security Info=True;Connection Lifetime=5;";
                        }

                        // Must come after connsql is assigned, because GetSysVersionNo queries
                        // through it.
                        system.MaxVersion = GetSysVersionNo();
                        this.Systeminfo = system;
                    }
                    else
                    {
                        connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                        system.instance = @"UFTSystem";
                        system.MaxVersion = GetSysVersionNo();
                        this.Systeminfo = system;
                    }

                }
                else
                {
                    connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                    system.instance = @"UFTSystem";
                    system.MaxVersion = GetSysVersionNo();
                    this.Systeminfo = system;
                }
            }
            catch (Exception ex)
            {
                // Registry values read before the failure are discarded; only the local defaults
                // are kept.
                TplussystemAttribute system = new TplussystemAttribute();
                connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
                system.instance = @"UFTSystem";
                system.MaxVersion = GetSysVersionNo();
                this.Systeminfo = system;
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);
            }

        }

        #region 获取账套版本
        /// <summary>
        /// Queries UFTSystem by name whatever Systeminfo.instance is, and returns the first row's
        /// SysVersionNo, or an empty string when there are no rows or the query fails.
        /// </summary>
        public string GetSysVersionNo()
        {
            try
            {
                string sql = @"SELECT SysVersionNo  FROM UFTSystem..EAP_ConfigPath";
                DataSet ds = SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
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
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

                return "";
            }

        }
        #endregion

        #region 恢复账套并插入账套



        public void UFsystemADD(string identify, string accountid, string taskId, string database)
        {
            try
            {
                // database is a JSON array of objects with DBName and NewDBName; each entry is
                // restored on its own.
                JArray AccountList = JArray.Parse(database);
                Random ran = new Random();

                foreach (var item in AccountList)
                {
                    var DBName = item["DBName"].ToString();
                    var NewDBName = item["NewDBName"].ToString();
                    string Tpluspath = InfoHelper.Restore_account_Get_information(identify, DBName, "Tplus");
                    // Next has an exclusive upper bound, so the new account number is between 1000
                    // and 9995.
                    string cacc_num = ran.Next(1000, 9996).ToString();
                    // When building or running the inserts fails, this account is skipped and no
                    // number is reported for it.
                    if (!TPlusAccountINSERT(Tpluspath, DBName, NewDBName, cacc_num))
                    {
                        continue;
                    }
                    // Reporting the assigned number runs on a separate task that is not awaited,
                    // so this method can return before the reports finish.
                    Task task = new Task(() =>
                    {
                        InfoHelper.Restore_account_Set_cAcc_Num(taskId, cacc_num, DBName);
                    });
                    task.Start();

                }
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

            }
        }
        #endregion

        #region 获取账套和系统信息
        /// <summary>
        /// 获取账套和系统信息
        /// </summary>
        public string Tplus()
        {
            // sys.master_files gives size in 8 KB pages, so size * 8.0 / 1024 is megabytes: 1280
            // pages give 10 MB, summed over all files of a database. Accounts join on DsName with
            // an explicit collation so both sides compare alike; an account whose database is
            // absent gets a null size. Rows are ordered by account number.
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


            DataSet info = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);

            DBS_AccInfo accInfo = new DBS_AccInfo();

            SystemInfo systemInfo = new SystemInfo();

            systemInfo.SQLVersion = SQLHelper.SqlHelper.GetSQLServerVersion(connsql);
            // The copy is renamed "AccList", the name it carries when serialized with the result.
            DataTable dt_table = info.Tables[0].Copy();
            dt_table.TableName = "AccList";
            accInfo.AccList = dt_table;


            List<AccList> accLists = new List<AccList>();
            // If a row fails to convert, the rows already added are kept, the rest are skipped,
            // and the method carries on with a shorter list.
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
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

            }

            // Without an edition in the registry, the version is taken from the account with the
            // latest LastLogin (the first such one on ties); with no accounts, Where yields
            // nothing and the value is null. Otherwise it is "TPlus" plus the edition.
            systemInfo.Version = Systeminfo.lastInstallEdition.IsNullOrEmpty() ? accLists.Where(w => w.LastLogin == accLists.Max(m => m.LastLogin)).Select(s => s.Version).FirstOrDefault() : "TPlus" + Systeminfo.lastInstallEdition;
            // Same rule as above: the stored system version wins, else the version of the most
            // recently used account.
            systemInfo.VersionNo = Systeminfo.MaxVersion.IsNullOrEmpty() ? accLists.Where(w => w.LastLogin == accLists.Max(m => m.LastLogin)).Select(s => s.VersionNo).FirstOrDefault() : Systeminfo.MaxVersion;
            // Doubled backslashes are collapsed, so a DBserver path "D:\T\" gives "D:\T\\data" and
            // then "D:\T\data"; without that path the folder is taken from the system database's
            // file location.
            systemInfo.datapath = Systeminfo.DBserverPath.IsNullOrEmpty() ? Getdatapath(Systeminfo.instance) : (Systeminfo.DBserverPath + @"\data").Replace(@"\\", @"\");
            systemInfo.dbnamelist = (from s in accLists
                                     select s.cAcc_Num).Distinct().ToArray();
            //创建文件夹
            if (!Directory.Exists(systemInfo.datapath))
            {
                // A path that cannot be created is blanked rather than failing the whole listing.
                try
                {
                    Directory.CreateDirectory(systemInfo.datapath);
                }
                catch (Exception)
                {

                    systemInfo.datapath = "";
                }


            }
            accInfo.systeminfo = systemInfo;


            return JsonConvert.SerializeObject(accInfo);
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
                // Single quotes in the name are doubled so the name stays one string literal.
                string sql = @"select FileName from master..sysdatabases where name = '" + SystemName?.Replace("'", "''") + @"';";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                if (InfoHelper.CheckDataSetNotEmpty(ds))
                {
                    // Only a file named UFTSystem.mdf is cut off: "C:\D\UFTSystem.mdf" gives
                    // "C:\D"; any other file name comes back as the full file path.
                    return ds.Tables[0].Rows[0][0].ToString().Replace("\\UFTSystem.mdf", "");
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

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
                // An empty string means the account data could not be parsed, so nothing is run
                // and the caller skips this account.
                if (accountSql == "")
                {
                    return false;
                }
                sql_merge.Append(accountSql);
                // User inserts go into the same batch as the account insert and run in one
                // ExecuteNonQuery call; if they could not be built, only the account row is
                // inserted.
                sql_merge.Append(" \r\n " + TPlusUserSQL(systemdata, cacc_num));
                string sql = sql_merge.ToString();
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, CommandType.Text, sql);
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

                return false;
            }
            return true;
        }

        /// <summary>
        /// json must hold data.content as a string that is itself JSON with an EAP_Account object.
        /// One INSERT is built from its fields: ts is dropped, dsname gets the new database name,
        /// id a fresh GUID and cacc_num the new number, with keys matched case-insensitively. For
        /// {"cAcc_Name":"A","id":"1"} the result is INSERT INTO [instance]..[EAP_Account]
        /// ([cAcc_Name],[id]) VALUES ( 'A','&lt;new guid&gt;').
        /// </summary>
        private string TPlusAccountSQL(string json, string cacc_num, string dsname)
        {
            try
            {

                JObject response = JObject.Parse(json);
                // content arrives as a JSON string, so it is parsed a second time.
                JObject content = JObject.Parse(response["data"]["content"].ToString());
                JObject table_EAP_Account = JObject.Parse(content["EAP_Account"].ToString());
                StringBuilder columns = new StringBuilder();
                columns.Append("INSERT INTO [" + Systeminfo.instance + "]..[EAP_Account] (");
                StringBuilder values = new StringBuilder();
                values.Append(" VALUES ( ");
                foreach (var item in table_EAP_Account)
                {
                    if (item.Key.ToLower() == "ts") { continue; }
                    if (item.Key.ToLower() == "dsname") { columns.Append("[" + item.Key + "],"); values.Append("'" + dsname?.Replace("'", "''") + "',"); continue; }
                    if (item.Key.ToLower() == "id") { columns.Append("[" + item.Key + "],"); values.Append("'" + Guid.NewGuid().ToString() + "',"); continue; }
                    if (item.Key.ToLower() == "cacc_num") { columns.Append("[" + item.Key + "],"); values.Append("'" + cacc_num + "',"); continue; }
                    // Closing brackets in the column name are doubled and single quotes in the
                    // value are doubled, keeping each name and value inside its delimiters; every
                    // value is written as a string literal.
                    columns.Append("[" + item.Key.Replace("]", "]]") + "],");
                    values.Append("'" + item.Value?.ToString().Replace("'", "''") + "',");
                }
                // Trim removes the trailing comma left after the last column and value.
                return columns.ToString().Trim(',') + ")" + values.ToString().Trim(',') + ")";

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Warning);

                return "";
            }

        }
        /// <summary>
        /// Builds one INSERT per object in the EAP_User array, each on its own line: id is left out
        /// and cacc_num is replaced by the new account number. An empty array yields an empty
        /// string.
        /// </summary>
        private string TPlusUserSQL(string json, string cAcc_Num)
        {
            try
            {

                JObject response = JObject.Parse(json);
                JObject content = JObject.Parse(response["data"]["content"].ToString());
                JArray jarray_EAP_USER = JArray.Parse(content["EAP_User"].ToString());
                string userSql = "";
                foreach (var item in jarray_EAP_USER)
                {
                    StringBuilder columns = new StringBuilder();
                    columns.Append("INSERT INTO [" + Systeminfo.instance + "]..[EAP_User] (");
                    StringBuilder values = new StringBuilder();
                    values.Append(" VALUES ( ");
                    // FromObject turns each array element into a JObject so its properties can be
                    // enumerated as key/value pairs.
                    foreach (var field in JObject.FromObject(item))
                    {
                        if (field.Key.ToLower() == "id") { continue; }
                        if (field.Key.ToLower() == "cacc_num") { columns.Append("[" + field.Key + "],"); values.Append("'" + cAcc_Num + "',"); continue; }
                        columns.Append("[" + field.Key.Replace("]", "]]") + "],");
                        values.Append("'" + field.Value?.ToString().Replace("'", "''") + "',");
                    }
                    userSql += "\r\n" + columns.ToString().Trim(',') + ")" + values.ToString().Trim(',') + ")";
                    columns.Clear();
                    values.Clear();
                }
                return userSql;

            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Warning);

                return "";
            }

        }
        #endregion

        #region 财务体检和核算查询


        public string TplusAcc(string DsName, string orgid)
        {
            try
            {
                // The filter on cAcc_Num is built by InfoHelper.multi_condition from the DsName
                // argument, so the argument holds account numbers.
                string sql = @"select * from " + Systeminfo.instance + @"..EAP_Account where 1=1 " + InfoHelper.multi_condition("cAcc_Num", DsName);
                DataSet accounts = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                List<Details> details = new List<Details>();
                // Json.NET writes a DataTable as an array of row objects, which lets each account
                // row be indexed by column name.
                JArray EAP_Account = JArray.Parse(JsonConvert.SerializeObject(accounts.Tables[0]));
                for (var q = 0; q < EAP_Account.Count; q++)
                {
                    Details detail = new Details();

                    detail.DsName = EAP_Account[q]["DsName"].ToString();
                    string cAcc_Num = EAP_Account[q]["cAcc_Num"].ToString();
                    // Users are loaded per account with a parameterized query on the account
                    // number.
                    string sql1 = "select * from " + Systeminfo.instance + "..EAP_User where 1=1 and cAcc_Num=@cAcc_Num";
                    DataSet users = new DataSet();
                    using (SqlConnection conn = new SqlConnection(connsql))
                    using (SqlCommand cmd = new SqlCommand(sql1, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@cAcc_Num", cAcc_Num);
                        using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                        {
                            adapter.Fill(users);
                        }
                    }
                    JArray EAP_User = JArray.Parse(JsonConvert.SerializeObject(users.Tables[0]));


                    // Each detail carries its account row and that account's users together as one
                    // JSON string.
                    detail.Info = JsonConvert.SerializeObject(new UFTsystem
                    {
                        EAP_Account = EAP_Account[q].ToString(),
                        EAP_User = EAP_User
                    });
                    details.Add(detail);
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
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Warning);

                return "";
            }

        }
        public string TplusDBCC(string DsName)
        {
            try
            {

                // Selects accounts the same way as TplusAcc, then passes each account's database
                // name and display name to InfoHelper.Check_DBS_DBCC over the same connection.
                string sql = @"select * from " + Systeminfo.instance + @"..EAP_Account where 1=1 " + InfoHelper.multi_condition("cAcc_Num", DsName);
                DataSet accounts = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                List<dbs_dbcclist> details = new List<dbs_dbcclist>();
                JArray EAP_Account = JArray.Parse(JsonConvert.SerializeObject(accounts.Tables[0]));
                for (var q = 0; q < EAP_Account.Count; q++)
                {
                    dbs_dbcclist detail = new dbs_dbcclist();
                    detail.DsName = EAP_Account[q]["DsName"].ToString();
                    detail.Name = EAP_Account[q]["cAcc_Name"].ToString();
                    details.Add(detail);
                }
                return JsonConvert.SerializeObject(InfoHelper.Check_DBS_DBCC(details, connsql));


            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Warning);

                return "";
            }
        }

        #endregion

    }
}
