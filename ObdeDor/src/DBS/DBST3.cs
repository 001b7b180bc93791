using DSkin.Common;
using FSLib.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ObdeDor.DBS
{
    public class DBST3
    {
        private readonly String connsql = "server=.;database=UFsystem;integrated security=SSPI;Connection Timeout=60";

        /// <summary>
        /// 获取T3账套数据
        /// </summary>
        public List<AccList> Getsystem(string Version, string VersionNo)
        {
            List<AccList> acclist = new List<AccList>();

            try
            {
                // For each UFDATA_<account>_<year> database that is ONLINE, this batch adds its
                // data plus log size in MB to #temp, then returns one row per account and year.
                // Offline databases are skipped and get a null totalsize through the LEFT JOIN.
                // The inner text is run by two nested EXECs, so '''' becomes a single quote at the
                // innermost level, and each quoting layer must stay balanced.
                String sql =
                    @"use master;
if object_id('tempdb..#temp') is not null Begin drop table #temp End
create table #temp (
database_name varchar(900),
database_size float,
)

--创建一个游标
declare my_cursor cursor for     --my_cursor为游标的名称，随便起
--select name from master.dbo.SysDatabases     --这是游标my_cursor的值，这里随便发挥看业务场景
select name from (SELECT 'UFDATA_'+ CAST(sub.cAcc_Id AS varchar)+'_'+CAST(sub.iYear AS varchar) AS name    FROM UFSystem..UA_Account AS acc    LEFT JOIN UFSystem..UA_Period AS sub ON acc.cAcc_Id=sub.cAcc_Id  GROUP BY  acc.cAcc_Name,sub.cAcc_Id,sub.iYear)a where a.name is not null

--打开游标
open my_cursor                  --没什么好说的
--变量
declare   @name varchar(255)     --这里是两个变量用来接收游标的值
--循环游标
fetch next from my_cursor into @name  --获取my_cursor的下一条数据，其中为两个字段分别赋值给@id,@name
while @@FETCH_STATUS=0 --假如检索到了数据继续执行
begin

declare  @sql2 NVARCHAR(2000) 
 --定义变量

set @sql2='declare @Status nvarchar(255)  
set @Status=CONVERT(VARCHAR(20),(select databasepropertyex ('''+@name+''',''Status''))) --赋值变量
print @Status
IF @Status=''ONLINE''
BEGIN
print ''正常''
EXEC(''use '+@name+' ;  
declare @pages int  
declare @dbsize dec(15,0)  
declare @logsize dec(15)  
declare @bytesperpage dec(15,0)  
declare @pagesperMB  dec(15,0)
 select @dbsize = sum(convert(dec(15),size))  
  from dbo.sysfiles  
  where (status & 64 = 0)  
   
 select @logsize = sum(convert(dec(15),size))  
  from dbo.sysfiles  
  where (status & 64 <> 0)  
   
 select @bytesperpage = low  
  from master.dbo.spt_values  
  where number = 1  
   and type = ''''E'''' 
 select @pagesperMB = 1048576 / @bytesperpage  

insert into  #temp  select  database_name = db_name(),  
  database_size =  
   convert(float,ltrim(str((@dbsize + @logsize) / @pagesperMB,15,2)))'')

END
ELSE
BEGIN
 print ''异常''
END 
';
print @sql2
EXEC(@sql2)

fetch next from my_cursor into @name --获取下一条数据并赋值给变量
end--关闭释放游标
close my_cursor
deallocate my_cursor;


SELECT a.cAcc_Id,
        a.cAcc_Name,
        a.dbname,
        a.cAcc_Path,
        database_size AS totalsize
FROM 
    (SELECT sub.cAcc_Id,
        acc.cAcc_Name,
        acc.cAcc_Path,
        'UFDATA_'+ CAST(sub.cAcc_Id AS varchar)+'_'+CAST(sub.iYear AS varchar) AS dbname
    FROM UFSystem..UA_Account AS acc
    LEFT JOIN UFSystem..UA_Period AS sub
        ON acc.cAcc_Id=sub.cAcc_Id
    GROUP BY  acc.cAcc_Name,sub.cAcc_Id,sub.iYear,acc.cAcc_Path) AS a
LEFT JOIN 
    (select database_name ,database_size  from #temp)b
        ON a.dbname=b.database_name  collate Chinese_PRC_CI_AI 
ORDER BY  a.cAcc_Id";


                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql);
                DataTable dt = ds.Tables[0].Copy();
                foreach (DataRow item in dt.Rows)
                {
                    var cAcc_Id = item["cAcc_Id"].ToString();
                    // Rows for an account already in the list are merged into that entry. Database
                    // names are joined with commas and sizes are summed. For example, account 001
                    // with years 2023 (10.5) and 2024 (12) becomes
                    // "UFDATA_001_2023,UFDATA_001_2024" with a size of 22.5. Removing and
                    // re-adding the entry moves it to the end of the list.
                    if (acclist.Where(w => w.cAcc_Num == cAcc_Id).Select(s => s.cAcc_Num).Any())
                    {
                        var existing = acclist.Where(w => w.cAcc_Num == cAcc_Id).FirstOrDefault();
                        acclist.Remove(existing);
                        existing.DsName += "," + item["dbname"].ToString();
                        existing.totalsize += item["totalsize"].ToString().ToFloat();
                        acclist.Add(existing);
                    }
                    else
                    {
                        // The first row of an account sets its name, path and version fields.
                        // Later rows for that account only extend DsName and totalsize.
                        AccList accl = new AccList();
                        accl.cAcc_Num = item["cAcc_Id"].ToString();
                        accl.cAcc_Name = item["cAcc_Name"].ToString();
                        accl.DsName = item["dbname"].ToString();
                        accl.cAcc_Path = item["cAcc_Path"].ToString();
                        accl.totalsize = item["totalsize"].ToString().ToFloat();
                        accl.Version = Version;
                        accl.VersionNo = VersionNo;
                        acclist.Add(accl);
                    }
                }
            }
            catch (Exception e)
            {
                // On any failure the method still returns whatever was gathered before the
                // exception, which may be an empty list.
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Error);
            }

            return acclist;
        }

        /// <summary>
        /// 获取DBCC详细信息
        /// </summary>
        public string DBCCInfo(string cAcc_Id)
        {
            try
            {
                // cAcc_Id is a comma-separated list of account ids, and each one is queried on its
                // own. Name takes the form "[id]name", and dbname is one row per year of that
                // account.
                string[] accountIds = cAcc_Id.Split(',');
                List<dbs_dbcclist> Dbcclist = new List<dbs_dbcclist>();
                foreach (var item in accountIds)
                {
                    var sql3 = @"select '['+sub.cAcc_Id+']'+acc.cAcc_Name as Name,'UFDATA_'+ CAST(sub.cAcc_Id as varchar)+'_'+CAST(sub.iYear as varchar) as dbname 
from UFSystem..UA_Account as acc left join UFSystem..UA_Period as sub  on acc.cAcc_Id=sub.cAcc_Id where sub.cAcc_Id='" + SqlText(item) + @"'
 group by acc.cAcc_Name,sub.cAcc_Id,sub.iYear,acc.cAcc_Path ";
                    DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql, CommandType.Text, sql3);
                    JArray tempdbs = JArray.Parse(JsonConvert.SerializeObject(ds.Tables[0]));
                    for (int i = 0; i < tempdbs.Count; i++)
                    {
                        dbs_dbcclist tempdb = new dbs_dbcclist();
                        tempdb.DsName = tempdbs[i]["dbname"].ToString();
                        tempdb.Name = tempdbs[i]["Name"].ToString();
                        Dbcclist.Add(tempdb);
                    }
                }
                // Returns the serialized consistency-check result, or "" if anything throws.
                var result = JsonConvert.SerializeObject(InfoHelper.Check_DBS_DBCC(Dbcclist, connsql));
                return result;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return "";
            }
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        public string GetAccInfo(string cAcc_Id, string orgid, string product)
        {
            try
            {
                // Each id in the comma-separated list becomes one Details entry. Its DsName holds
                // the account id, not a database name.
                string[] accountIds = cAcc_Id.Split(',');
                List<Details> contentlist = new List<Details>();
                foreach (var item in accountIds)
                {
                    Details details = new Details();
                    details.DsName = item;
                    T3UFsystem t3 = new T3UFsystem();
                    t3.UA_Account = GetUA_Account(item);
                    t3.UA_Period = GetUA_Period(item);
                    t3.UA_Account_sub = GetUA_Account_sub(item);
                    t3.UA_User = GetUA_User(item);
                    t3.UA_HoldAuth = GetUA_HoldAuth(item);
                    var json = JsonConvert.SerializeObject(t3);
                    // Info is Base64(Compress(UTF-8 JSON)) of the five tables. AccountInsert
                    // reverses exactly this order: Base64, then decompress, then UTF-8.
                    details.Info = Convert.ToBase64String(InfoHelper.Compress(Encoding.UTF8.GetBytes(json)));
                    contentlist.Add(details);
                }
                DBS_AccList acclist = new DBS_AccList();
                acclist.content = contentlist;
                acclist.org_id = orgid;
                acclist.product = product;
                String data = JsonConvert.SerializeObject(acclist);
                return data;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                // "" on failure means the caller gets no JSON at all rather than a partial list.
                return "";
            }
        }

        /// <summary>
        /// 还原完账套全量备份
        /// </summary>
        void T3RECOVERY_FULL(string caccid)
        {
            try
            {
                // Switches every ONLINE year database of the given account to the FULL recovery
                // model. Databases in any other state are only reported as abnormal through print
                // and left unchanged.
                String updatesql =
                    @"use master
declare my_cursor cursor for 
SELECT 'UFDATA_'+ CAST(sub.cAcc_Id AS varchar)+'_'+CAST(sub.iYear AS varchar) AS name 
   FROM UFSystem..UA_Account AS acc    LEFT JOIN UFSystem..UA_Period AS sub      
  ON acc.cAcc_Id=sub.cAcc_Id  where acc.cAcc_Id='" + SqlText(caccid) + @"'  GROUP BY  acc.cAcc_Name,sub.cAcc_Id,sub.iYear
--打开游标
open my_cursor                  
--变量
declare   @name varchar(255)   
--循环游标
fetch next from my_cursor into @name  
while @@FETCH_STATUS=0
begin

declare  @sql2 NVARCHAR(2000) 

set @sql2='declare @Status nvarchar(255)
set @Status=CONVERT(VARCHAR(20),(select databasepropertyex ('''+@name+''',''Status''))) --赋值变量
print @Status
IF @Status=''ONLINE''
BEGIN
print ''正常''
ALTER DATABASE ['+@name+'] SET RECOVERY FULL
END
ELSE
BEGIN
print ''异常''
END';

EXEC(@sql2)
fetch next from my_cursor into @name 
end
close my_cursor
deallocate my_cursor;
";

                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, CommandType.Text, updatesql);
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Returns every UA_Account row for the id. An empty table means either no rows or a failed
        /// query, and both cases are serialized the same way.
        /// </summary>
        private DataTable GetUA_Account(String cAcc_Id)
        {
            try
            {
                String sql =
                    @"select * from UFSystem..UA_Account where 1=1 and cAcc_Id='" + SqlText(cAcc_Id) + "'";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql
                    , CommandType.Text
                    , sql);
                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0].Copy();
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return new DataTable();
            }
        }

        private DataTable GetUA_Account_sub(String cAcc_Id)
        {
            try
            {
                String sql =
                    @"select * from UFSystem..UA_Account_sub where 1=1 and cAcc_Id='" + SqlText(cAcc_Id) + "'";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql
                    , CommandType.Text
                    , sql);
                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0].Copy();
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return new DataTable();
            }
        }

        private DataTable GetUA_Period(String cAcc_Id)
        {
            try
            {
                String sql =
                    @"select * from UFSystem..UA_Period where 1=1 and cAcc_Id='" + SqlText(cAcc_Id) + "'";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql
                    , CommandType.Text
                    , sql);
                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0].Copy();
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return new DataTable();
            }
        }

        private DataTable GetUA_User(String cAcc_Id)
        {
            try
            {
                // Only non-admin users (iAdmin=0) who hold rights on this account are exported.
                // Users without a UA_HoldAuth row for the account are left out.
                String sql =
                    @"SELECT U.* FROM UFSystem..UA_User as U  WHERE U.iAdmin=0  and U.cUser_Id IN (SELECT H.cUser_Id  From UFSystem..UA_HoldAuth as H  where h.cAcc_Id='"+ SqlText(cAcc_Id)+"' )";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql
                    , CommandType.Text
                    , sql);
                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0].Copy();
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return new DataTable();
            }
        }

        private DataTable GetUA_HoldAuth(String cAcc_Id)
        {
            try
            {
                String sql =
                    @"select * from UFSystem..UA_HoldAuth  where 1=1 and cAcc_Id='" + SqlText(cAcc_Id) + "'";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connsql
                    , CommandType.Text
                    , sql);
                if (ds.Tables.Count > 0)
                {
                    return ds.Tables[0].Copy();
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Warning);
                return new DataTable();
            }
        }

        /// <summary>
        /// 还原账套信息
        /// </summary>
        public void UFsystemADD(string identify, string accountid, string taskId, string database,string version,string datapath)
        {
            string systemdata = "";
            string datanum = "";
            string newDataNum = "";
            try
            {
                var model = JObject.Parse(database);
                datanum = model["datanum"].ToString();
                //旧账套号
                newDataNum = model["newdatanum"].ToString();
                //新账套号
                systemdata = InfoHelper.Restore_account_Get_information(identify, datanum, version);

                // The inserts run on a background task, so this method returns before they finish.
                // Their errors are logged only inside AccountInsert and never reach the caller.
                Task task = new Task(() => { AccountInsert(systemdata, datanum, newDataNum, datapath); });
                task.Start();
             
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry("T3数据插入" + e.Message, EventLogEntryType.Error);
            }
        }

        public void AccountInsert(string systemdata, string DBName, string NewDBName,string datapath)
        {
            try
            {
                var json = JObject.Parse(systemdata);
                // Expects data.content to be Base64 of compressed UTF-8 JSON, shaped like the
                // T3UFsystem object that GetAccInfo packs.
                JObject tables = JObject.Parse(Encoding.UTF8.GetString(InfoHelper.Decompress(Convert.FromBase64String(json["data"]["content"].ToString()))));
                StringBuilder sqls = new StringBuilder();
                // UA_Account and UA_User go in one text batch that runs first. The remaining three
                // tables are written afterwards from DataTables. If the batch throws, the later
                // tables are not written.
                sqls.Append(InsertUA_Account(tables,NewDBName, datapath) + "\r\n");
                sqls.Append(InsertUA_User(tables,NewDBName) + "\r\n");
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, CommandType.Text, sqls.ToString());
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, "UA_Account_sub", InsertUA_Account_sub(tables,NewDBName));
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, "UA_Period", InsertUA_Period(tables, NewDBName));
                SQLHelper.SqlHelper.ExecuteNonQuery(connsql, "UA_HoldAuth", InsertUA_HoldAuth(tables, NewDBName));
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry("T3AccountInsert" + e.Message, EventLogEntryType.Error);
            }
        }

        private String InsertUA_Account(JObject tables, String NewDBName,string datapath)
        {
            try
            {
                // Every column is written as a quoted string literal. cAcc_Id is replaced with the
                // new account number and cAcc_Path with the new data path. A null value becomes an
                // empty string, because concatenating null yields ''.
                JArray accarray = JArray.Parse(tables["UA_Account"].ToString());
                StringBuilder columns = new StringBuilder();
                columns.Append("INSERT INTO [UFsystem]..[UA_Account] (");
                StringBuilder values = new StringBuilder();
                values.Append(" VALUES ( ");
                foreach (var item in accarray)
                {
                    foreach (KeyValuePair<string, JToken> field in (JObject)item)
                    {
                        if (field.Key.ToLower() == "cacc_id")
                        {
                            columns.Append(SqlName(field.Key) + ",");
                            values.Append("'" + SqlText(NewDBName) + "',");
                        }
                        else if (field.Key.ToLower() == "cacc_path")
                        {
                             
                            columns.Append(SqlName(field.Key) + ",");
                            values.Append("'" + SqlText(datapath) + "',");
                        }
                        else
                        {
                            columns.Append(SqlName(field.Key) + ",");
                            values.Append("'" + SqlText(field.Value?.ToString()) + "',");
                        }
                    }
                }
                // The trailing commas are trimmed from both the column list and the value list, so
                // each list closes cleanly with ")".
                return columns.ToString().Trim(',') + ")" + values.ToString().Trim(',') + ")";

            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Error);
                return "";
            }
        }


        private DataTable InsertUA_Account_sub(JObject tables, String NewDBName)
        {
            try
            {
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(tables["UA_Account_sub"].ToString());
                // Removing cAcc_Id discards the old ids. Re-adding it with DefaultValue set fills
                // every existing row with NewDBName. SetOrdinal then puts the column back in its
                // original position, so the column order matches the source. If the column is
                // missing, this throws and the caller gets an empty table.
                DataColumn dc = dt.Columns["cAcc_Id"];
                int index = dc.Ordinal;
                dt.Columns.Remove(dc);
                dc.DefaultValue = NewDBName;
                dt.Columns.Add(dc);
                dc.SetOrdinal(index);
                return dt;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Error);
                return new DataTable();
            }
        }

        private DataTable InsertUA_Period(JObject tables, String NewDBName)
        {
            try
            {
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(tables["UA_Period"].ToString());
                // Same column swap as for UA_Account_sub, so every period row is tied to the new
                // account number.
                DataColumn dc = dt.Columns["cAcc_Id"];
                int index = dc.Ordinal;
                dt.Columns.Remove(dc);
                dc.DefaultValue = NewDBName;
                dt.Columns.Add(dc);
                dc.SetOrdinal(index);
                return dt;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message, EventLogEntryType.Error);
                return new DataTable();
            }
        }

        private String InsertUA_User(JObject tables,String NewDBName)
        {
            try
            {
                JArray userArray = JArray.Parse(tables["UA_User"].ToString());
                String str = "";
                // Each user produces its own guarded INSERT, and the statements are joined with
                // line breaks into one batch.
                foreach (JObject useritem in userArray)
                {
                    StringBuilder selectstatement = new StringBuilder();
                    StringBuilder columns = new StringBuilder();
                    columns.Append("INSERT INTO [UFsystem]..[UA_User] (");
                    StringBuilder values = new StringBuilder();
                    values.Append(" VALUES ");
                    values.Append(" ( ");
                    foreach (KeyValuePair<string, JToken> field in useritem)
                    {
                        if(field.Key.ToLower() == "cuser_id")
                        {
                            // The IF NOT EXISTS guard applies only to the single INSERT that
                            // follows it, so a user id already present in UA_User is skipped
                            // rather than duplicated. It is built in a separate buffer, so the
                            // position of cUser_Id among the keys doesn't matter.
                            selectstatement.Append("if  not exists (select cUser_Id from UA_User where cUser_Id='" + SqlText(field.Value?.ToString()) + "')");
                        }
                        if (field.Key.ToLower()== "cacc_id")
                        {
                            // A cAcc_Id column in the user row, if present, is rewritten to the
                            // new account number. All other values are copied as text.
                            columns.Append(SqlName(field.Key) + ",");
                            values.Append("'" + SqlText(NewDBName) + "',");
                        }
                        else
                        {
                            columns.Append(SqlName(field.Key) + ",");
                            values.Append("'" + SqlText(field.Value?.ToString()) + "',");
                        }
                    }
                    str = str + "\r\n" + selectstatement + "\r\n" + columns.ToString().Trim(',') + ")" + values.ToString().Trim(',') + ")";
                }
                return str;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message,EventLogEntryType.Error);
                return "";
            }
        }

        private DataTable InsertUA_HoldAuth(JObject tables, String NewDBName)
        {
            try
            {
                // This parse only checks that UA_HoldAuth is a JSON array. Anything else throws,
                // and an empty table is returned.
                JArray.Parse(tables["UA_HoldAuth"].ToString());
                DataTable dt = JsonConvert.DeserializeObject<DataTable>(tables["UA_HoldAuth"].ToString());
                // Same column swap, so every rights row points at the new account number.
                DataColumn dc = dt.Columns["cAcc_Id"];
                int index = dc.Ordinal;
                dt.Columns.Remove(dc);
                dc.DefaultValue = NewDBName;
                dt.Columns.Add(dc);
                dc.SetOrdinal(index);
                return dt;
            }
            catch (Exception e)
            {
                EventLog myEventLog = new EventLog();//初始化日志
                myEventLog.Source = "sydenia";
                myEventLog.WriteEntry(e.Message,EventLogEntryType.Error);
                return new DataTable();
            }
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a '...' literal. Null is returned
            // as null, which turns into '' when concatenated.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SqlName(string name)
        {
            // Wraps a column name in brackets and doubles any ']' so that keys from the JSON stay
            // a single identifier. A null name becomes [].
            return "[" + (name ?? "").Replace("]", "]]") + "]";
        }
    }
}
