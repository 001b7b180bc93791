/*
 * Starts the desktop program as a single instance. If another process with the same name is
 * already running, Main brings that process's window to the front and exits. Otherwise it prepares
 * the local SQLite config database, reads an optional JSON launch argument, and works out the
 * edition and product from an INI file and the registry. It then shows the splash form and runs
 * the main browser-based form. Launch state is passed through static fields of rallatixMain, so
 * the calls must run in that order. Most failures go to the Windows event log instead of stopping
 * start-up, and a background thread may download and start a separate updater; SharpZip packs and
 * unpacks zip archives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DSkin.DirectUI;
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace ObdeDor
{
    /// <summary>
    /// Static entry point. It holds the launch state read from the command line and runs the
    /// start-up steps in order.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The mutex is named "HumControl" and kept in a static field for the whole process. The
        /// single-instance check below compares process names and does not use it.
        /// </summary>
        public  static Mutex Run;
        /// <summary>
        /// One dictionary serves both the "T3msg" and "T6msg" launch sources. Json_msg clears and
        /// refills it and hands this same instance to rallatixMain.t3_msg, so any later refill
        /// changes what rallatixMain sees.
        /// </summary>
        static Dictionary<string, string> T3msg = new Dictionary<string, string>();
        /// <summary>
        /// Win32 call used only to bring the already running instance's main window to the front.
        /// </summary>
        [DllImport("User32.dll")]

        public static extern int SetForegroundWindow(IntPtr hwnd);
        /// <summary>
        /// Windows Forms needs the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                bool createdNew;
                // createdNew is true only when this call created the named mutex. With
                // initiallyOwned true, that also gives ownership to this thread.
                Run = new Mutex(true, "HumControl", out createdNew);
                // Only the instance that created the mutex owns it and may release it.
                if (createdNew)
                {
                    Run.ReleaseMutex();
                }
                // Both rendering settings must be applied before any form is created.
                // SetCompatibleTextRenderingDefault throws once a window exists.
                Application.EnableVisualStyles();

                Application.SetCompatibleTextRenderingDefault(false);

                Process thisproc = Process.GetCurrentProcess();

                // The result includes the current process, so a length above 1 means at least one
                // other copy with the same executable name is running.
                Process[] localByName = Process.GetProcessesByName(thisproc.ProcessName);

                if (localByName.Length > 1)
                {
                    // The first other process found is chosen. After this call the new instance
                    // does nothing more and leaves Main.
                    SetForegroundWindow(Array.Find(localByName, p => p.Id != thisproc.Id).MainWindowHandle);
                }
                else
                {
                    // Runs first, so the config tables exist before either form opens.
                    Database_creation_and_upgrading();
                    // Only the second argument is read as JSON and the first is ignored. With any
                    // other argument count, no launch message is parsed.
                    if (args.Length == 2)
                    {
                        // Json_msg must run before GetVer. When the accounting registry keys are
                        // missing, GetProduct falls back to the product set here.
                        Json_msg(args[1]);
                    }
                    // GetVer sets the version fields and starts the update and corpus threads
                    // before any form is shown.
                    GetVer();
                    // Shown non-modally before Application.Run, so it shares the message loop of
                    // the main form.
                    new MiniRallaTix().Show();
                    MiniblinkPInvoke.ResourceAssemblys.Add("ObdeDor", Assembly.GetExecutingAssembly());
                    MiniblinkPInvoke.PageNameSpace = "ObdeDor.Pages";
                    // Blocks until the main form closes. After that Main returns and the
                    // background threads end with the process.
                    Application.Run(new RallatixForm("res://ObdeDor/Views/index.html"));

                }
            }
            catch (Exception ex)
            {
                // Any exception from the start-up sequence ends here, including a parse error from
                // Json_msg. The rest of the start-up is then skipped and the program exits after
                // logging.
                EventLog myLog = new EventLog();
                myLog.Source = "服宝智能机器人";
                myLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);

            }
        }

        /// <summary>
        /// 获取服宝版本信息
        /// </summary>
        private static void GetVer()
        {
            try
            {
                // Hard-coded program version. CheckUpdate later uses it as Ver and as the -ver
                // argument of the updater.
                rallatixMain.ver = "6.3.6";

                INIFileHelper ini = new INIFileHelper(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\RallatixSystem.ini");
                // Edition name from RallatixSystem.ini. GetProduct uses it as a fallback, and
                // CheckUpdate chooses its update address from it.
                rallatixMain.version = ini.IniReadValue("版本", "版本");
                // Called after version is read, because the fallback branch of GetProduct derives
                // product_ver from it.
                GetProduct();

            }
            catch (Exception ex)
            {
                EventLog myLog = new EventLog();
                myLog.Source = "服宝智能机器人";
                myLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
            // Both threads are started outside the try, so they run even when reading the INI
            // failed. As background threads they do not keep the process alive after the main form
            // closes.
            Thread thr = new Thread(new ThreadStart(CheckUpdate));   //创建线程
            thr.IsBackground = true;
            thr.Start();
            // The Rallatix_ai object is created on the calling thread; only UpdateCorpus runs on
            // the new thread.
            Thread rallatix_ai = new Thread(new ThreadStart(new Rallatix_ai().UpdateCorpus));   //创建线程
            rallatix_ai.IsBackground = true;
            rallatix_ai.Start();
            


        }

        /// <summary>
        /// 获取产品和版本信息
        /// </summary>
        private static void GetProduct()
        {
            try
            {
                // Helper used for the registry lookups that decide the product.
                LanmeriaSQLConnect check=new LanmeriaSQLConnect();
                // This branch is taken when the registry value exists or Json_msg already set
                // product to "T3". It is checked first, so it wins when both kinds of registry
                // keys exist.
                if (check.IsRegeditExist("PortalCaption", @"UFSOFT\UF2000\2.0\PluginManage") || rallatixMain.product == "T3")
                {//T3.5
                    rallatixMain.product = "T3";
                    rallatixMain.product_Complete_version = check.GetRegistData("PortalCaption", @"UFSOFT\UF2000\2.0\PluginManage");
                    // Takes the first match of 1–3 digits, a dot and 1–5 digits. For example, a
                    // caption containing "11.2" gives product_version "11.2". With no match the
                    // value is an empty string.
                    Regex T3 = new Regex(@"\d{1,3}\.\d{1,5}");
                    rallatixMain.product_version = T3.Match(rallatixMain.product_Complete_version).Value;
                    // Shortver turns the caption into "T3bz", "T3pj" or an empty string.
                    rallatixMain.product_ver = Shortver(rallatixMain.product_Complete_version);
                }
                else if (check.IsRegeditExist("Version Text Content", @"UFSOFT\WF\V8.520\Appearance")|| rallatixMain.product == "T6")
                {//T6
                    rallatixMain.product = "T6";
                    // product_version keeps the raw version text from the registry.
                    rallatixMain.product_version = check.GetRegistData("Version Text Content", @"UFSOFT\WF\V8.520\Appearance");
                    string product_Complete_name = check.GetRegistData("Portal Text Content", @"UFSOFT\WF\V8.520\Appearance");
                    // product_ver becomes "T6" only when the portal text contains "T6", otherwise
                    // an empty string.
                    rallatixMain.product_ver = T6Shortver(product_Complete_name);
                    // Needs at least two digits on each side of the dot. For example, raw text
                    // "V11.10" yields "11.10", which is appended to the portal name; "12.0" yields
                    // no match, so nothing is appended.
                    Regex T6 = new Regex(@"\d{2,3}\.\d{2,3}");
                    rallatixMain.product_Complete_version = product_Complete_name + T6.Match(rallatixMain.product_version).Value;
                }
                else
                {
                    // Neither registry key nor the JSON launch message named a product. product
                    // keeps its earlier value, and the version is set to "0.0".
                    rallatixMain.product_version = "0.0";
                    // For example, version "标准版测试" contains "标准版", so the result is "T3bz". "T6测试"
                    // gives an empty Shortver and falls to T6Shortver, which returns "T6".
                    if (Shortver(rallatixMain.version).IsNullOrEmpty())
                    {
                        rallatixMain.product_ver = T6Shortver(rallatixMain.version);
                    }
                    else
                    {
                        rallatixMain.product_ver = Shortver(rallatixMain.version);
                    }

                }
            }
            catch (Exception ex)
            {
                EventLog myLog = new EventLog();
                myLog.Source = "服宝智能机器人";
                myLog.WriteEntry(ex.ToString(), EventLogEntryType.Error);
            }
        }




        /// <summary>
        /// "标准版" is tested before "普及", so text containing both yields "T3bz". Text containing
        /// neither yields an empty string.
        /// </summary>
        private static string Shortver(string version)
        {
            string verStr = "";
            if (version.Contains("标准版"))
            {
                verStr = "T3bz";
            } 
            else if (version.Contains("普及"))
            {
                verStr = "T3pj";
            }
            return verStr;
        }
        /// <summary>
        /// Case-sensitive substring test: "t6" does not match.
        /// </summary>
        private static string T6Shortver(string version)
        {
            string verStr = "";
            if (version.Contains("T6"))
            {
                verStr = "T6";
            }
            return verStr;
        }


        /// <summary>
        ///  针对下载数据中心的服宝获取启用URL参数来判断是T3还是T6
        /// </summary>
        private static void Json_msg(string msg)
        {
            // Clears the shared dictionary on every call. An empty or unknown message therefore
            // leaves rallatixMain.t3_msg unchanged but with no entries, if it already points at
            // this dictionary.
            T3msg.Clear();
            // An empty argument skips parsing, so product keeps its earlier value.
            if (msg != "")
            {
                // Invalid JSON, or a missing key read below, raises an exception here. It is not
                // caught in this method and stops start-up in Main.
                JObject jo = JObject.Parse(msg);
                string msgsource = jo["msgsource"].ToString();
                // Only "T3msg" and "T6msg" are handled. Any other source leaves product unchanged.
                if (msgsource == "T3msg")//T3参数
                {
                    rallatixMain.product = "T3";
                    // The test looks at the raw message text, so "expand1" anywhere, even inside a
                    // value, selects the longer field set. That set also requires code, expand1,
                    // expand2 and expand3.
                    if (msg.Contains("expand1"))
                    {
                        T3msg.Clear();
                        T3msg.Add("cAcc_Id", jo["cAcc_Id"].ToString());
                        T3msg.Add("iYear", jo["iYear"].ToString());
                        T3msg.Add("cUser_Id", jo["cUser_Id"].ToString());
                        T3msg.Add("cSub_id", jo["cSub_id"].ToString());
                        T3msg.Add("cAuth", jo["cAuth"].ToString());
                        T3msg.Add("cSource", jo["cSource"].ToString());
                        T3msg.Add("cTime", jo["cTime"].ToString());
                        T3msg.Add("code", jo["code"].ToString());
                        T3msg.Add("expand1", jo["expand1"].ToString());
                        T3msg.Add("expand2", jo["expand2"].ToString());
                        T3msg.Add("expand3", jo["expand3"].ToString());
                        // Assigns the shared instance, not a copy.
                        rallatixMain.t3_msg = T3msg;
                        return;
                    }
                    else
                    {
                        T3msg.Clear();
                        T3msg.Add("cAcc_Id", jo["cAcc_Id"].ToString());
                        T3msg.Add("iYear", jo["iYear"].ToString());
                        T3msg.Add("cUser_Id", jo["cUser_Id"].ToString());
                        T3msg.Add("cSub_id", jo["cSub_id"].ToString());
                        T3msg.Add("cAuth", jo["cAuth"].ToString());
                        T3msg.Add("cSource", jo["cSource"].ToString());
                        T3msg.Add("cTime", jo["cTime"].ToString());
                        rallatixMain.t3_msg = T3msg;
                        return;
                    }

                }
                else if (msgsource == "T6msg")//T6参数
                {
                    // Same fields as the "T3msg" branch. Only the product value differs, plus the
                    // extra copy of expand2 below.
                    rallatixMain.product = "T6";
                    if (msg.Contains("expand1"))
                    {
                        T3msg.Clear();
                        T3msg.Add("cAcc_Id", jo["cAcc_Id"].ToString());
                        T3msg.Add("iYear", jo["iYear"].ToString());
                        T3msg.Add("cUser_Id", jo["cUser_Id"].ToString());
                        T3msg.Add("cSub_id", jo["cSub_id"].ToString());
                        T3msg.Add("cAuth", jo["cAuth"].ToString());
                        T3msg.Add("cSource", jo["cSource"].ToString());
                        T3msg.Add("cTime", jo["cTime"].ToString());
                        T3msg.Add("code", jo["code"].ToString());
                        T3msg.Add("expand1", jo["expand1"].ToString());
                        T3msg.Add("expand2", jo["expand2"].ToString());
                        // T6SQLLike is set only in this branch, when expand1 is present. In every
                        // other case it keeps its earlier value.
                        rallatixMain.T6SQLLike= jo["expand2"].ToString();
                        T3msg.Add("expand3", jo["expand3"].ToString());
                        rallatixMain.t3_msg = T3msg;
                        return;
                    }
                    else
                    {
                        T3msg.Clear();
                        T3msg.Add("cAcc_Id", jo["cAcc_Id"].ToString());
                        T3msg.Add("iYear", jo["iYear"].ToString());
                        T3msg.Add("cUser_Id", jo["cUser_Id"].ToString());
                        T3msg.Add("cSub_id", jo["cSub_id"].ToString());
                        T3msg.Add("cAuth", jo["cAuth"].ToString());
                        T3msg.Add("cSource", jo["cSource"].ToString());
                        T3msg.Add("cTime", jo["cTime"].ToString());
                        rallatixMain.t3_msg = T3msg;
                        return;
                    }

                }

            }
        }
        /// <summary>
        /// 数据库建立&合并
        /// </summary>
        private static void Database_creation_and_upgrading()
        {
            // The database file lives in the program folder.
            string db_path = AppDomain.CurrentDomain.BaseDirectory + "rallatix_config.db";
            if (!File.Exists(db_path))
            {
                // Opening a connection to a missing file makes System.Data.SQLite create an empty
                // database. The tables are then added through the SQLite helper.
                DbConnection conn = new SQLiteConnection("Data Source=" + db_path);
                conn.Open();
                conn.Close();
                try
                {
                    Thread.Sleep(100);
                    SQLite sql = new SQLite("rallatix_config.db");
                    // SQLite accepts columns without declared types, so these tables store values
                    // of any type.
                    sql.ExecuteNonQuery("CREATE TABLE RallaTixConfig ( 'item', 'value' )");

                    sql.ExecuteNonQuery("CREATE TABLE Record ( 'ID' INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,'Entry ID', 'cUser_Id', 'cAcc_Id', 'iYear' ,'cSub_id', 'cAuth', 'cSource', 'cTime', 'frequency', 'priority','status','content','description' )");
                    sql.ExecuteNonQuery("CREATE TABLE Record_total ( 'ID' INTEGER NOT NULL, 'cSub_id', 'cAuth', 'priority', PRIMARY KEY ( 'ID' ) )");
                    sql.ExecuteNonQuery("CREATE TABLE FBTOOLS (  'id' Integer primary key,  'url' text); ");
                    // Old INI settings are imported only when the database is first created. An
                    // existing database never re-imports them.
                    INItoSQLite();
                }
                catch (Exception e)
                {
                    EventLog myLog = new EventLog();
                    myLog.Source = "服宝智能机器人";
                    myLog.WriteEntry(e.ToString(), EventLogEntryType.Error);
                }
            }
            else
            {
                try
                {
                    SQLite sql = new SQLite("rallatix_config.db");
                    // An empty Record table is dropped and recreated with the current column list.
                    // It therefore gains content and description without any ALTER.
                    if (sql.ExecuteReader("SELECT COUNT(*) FROM Record", 0, 0).ToInt32() == 0)
                    {
                        sql.ExecuteNonQuery("DROP TABLE Record ");
                        sql.ExecuteNonQuery("CREATE TABLE Record( ID INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, cUser_Id, cAcc_Id, iYear, cAuth, cSource, cTime, frequency, priority, 'Entry ID', cSub_id, status,content,description)");
                    }
                    else
                    {
                        // Tests the stored CREATE statement text. Any occurrence of "content" in
                        // it counts as the column being present.
                        if (sql.ExecuteReader("select count(*) from sqlite_master where name='Record' and sql LIKE'%content%'", 0, 0).ToInt32() == 0)
                        {
                            sql.ExecuteNonQuery("ALTER TABLE Record ADD content");
                            // The content column was just added, so every existing row holds NULL
                            // there. This statement therefore removes all rows that were in the
                            // table.
                            sql.ExecuteNonQuery("DELETE FROM Record where content  is null");
                        }
                        // Added only when missing; existing rows keep NULL in the new column.
                        if (sql.ExecuteReader("select count(*) from sqlite_master where name='Record' and sql LIKE'%description%'", 0, 0).ToInt32() == 0)
                        {
                            sql.ExecuteNonQuery("ALTER TABLE Record ADD description");
                        }

                    }
                  
                    // FBTOOLS is created when missing. An earlier failure in this try skips this
                    // step; the failure goes to the event log.
                    if (sql.ExecuteReader("select count(*)  from sqlite_master where type='table' and name = 'FBTOOLS';  ", 0, 0).ToInt32() == 0)
                    {
                        sql.ExecuteNonQuery("CREATE TABLE FBTOOLS (  'id' Integer primary key,  'url' text); ");
                    }
                  

                }
                catch (Exception e)
                {
                    EventLog myLog = new EventLog();
                    myLog.Source = "服宝智能机器人";
                    myLog.WriteEntry(e.ToString(), EventLogEntryType.Error);
                }

            }


        }


        /// <summary>
        /// 合并之前的数据为数据库
        /// </summary>
        private static void INItoSQLite()
        {
            // GetUPPath gives the parent of the program folder, where the older settings file is
            // looked for.
            if (File.Exists(GetUPPath()+"\\fubaoconfig5.ini"))
            {
                INIFileHelper ini = new INIFileHelper(GetUPPath()+ "\\fubaoconfig5.ini");
                SQLite sql = new SQLite("rallatix_config.db");
                // Each setting follows the same pattern. The INSERT adds a row only when the item
                // is absent. If it affects 0 rows because the item already exists, the UPDATE
                // overwrites the value. The INI entry is cleared only after the database write, so
                // an exception leaves the INI as it was.
                string id = ini.IniReadValue("ID", "ID");
                if (id != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT 'ID', '" + SqlText(id) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= 'ID')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(id) + "'  WHERE item= 'ID'");
                    }
                    // Called with null key and value after the ID value is copied.
                    ini.IniWriteValue("ID", null, null);
                }

                string account = ini.IniReadValue("自动登录", "账号");
                if (account != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '账号', '" + SqlText(account) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '账号')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(account) + "'  WHERE item= '账号'");
                    }
                    ini.IniWriteValue("自动登录", "账号", null);
                }

                string password = ini.IniReadValue("自动登录", "密码");
                if (password != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '密码', '" + SqlText(password) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '密码')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(password) + "'  WHERE item= '密码'");
                    }
                    ini.IniWriteValue("自动登录", "密码", null);
                }

                string autologin = ini.IniReadValue("自动登录", "自动登录");
                if (autologin != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '自动登录', '" + SqlText(autologin) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '自动登录')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(autologin) + "'  WHERE item= '自动登录'");
                    }
                    ini.IniWriteValue("自动登录", "自动登录", null);
                    // The auto-login section is cleared only after its last key, so account and
                    // password are handled first.
                    ini.IniWriteValue("自动登录", null, null);
                }

                // The INI key "通过" is stored under the item name "年结".
                string yearMode = ini.IniReadValue("年结", "通过");
                if (yearMode != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '年结', '" + SqlText(yearMode) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '年结')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(yearMode) + "'  WHERE item= '年结'");
                    }
                    ini.IniWriteValue("年结", null, null);
                }

                string userMode = ini.IniReadValue("用户模式", "模式");
                if (userMode != "")
                {
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '用户模式', '" + SqlText(userMode) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '用户模式')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(userMode) + "'  WHERE item= '用户模式'");
                    }
                    ini.IniWriteValue("用户模式", "模式", null);
                }

                string userModetime = ini.IniReadValue("用户模式", "时间");
                if (userModetime != "")
                {
                    // Stored under a different item name than its INI key, "用户模式选择时间".
                    if (sql.ExecuteNonQuery("INSERT INTO RallaTixConfig ( item, value ) SELECT '用户模式选择时间', '" + SqlText(userModetime) + "' WHERE NOT EXISTS (SELECT * FROM RallaTixConfig WHERE item= '用户模式选择时间')") == 0)
                    {
                        sql.ExecuteNonQuery("UPDATE RallaTixConfig SET value='" + SqlText(userModetime) + "'  WHERE item= '用户模式选择时间'");
                    }
                    ini.IniWriteValue("用户模式", "时间", null);
                    // The section is cleared only after both of its keys are moved.
                    ini.IniWriteValue("用户模式", null, null);
                }

            }

        }

        /// <summary>
        /// 转义SQL字符串字面量中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil. Null stays null, and when concatenated it adds
            // nothing between the quotes.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string GetUPPath()
        {
            // ApplicationBase ends with a separator, and without TrimEnd GetParent would return
            // the program folder itself. Example: "C:\Apps\Rallatix\" becomes "C:\Apps".
            return Directory.GetParent(AppDomain.CurrentDomain.SetupInformation.ApplicationBase.TrimEnd(Path.DirectorySeparatorChar)).FullName;
        }


        /// <summary>
        /// 检查更新
        /// </summary>
        private static void CheckUpdate()
        {

            // All leftover deletions share one try, so the first failure skips the remaining ones.
            // Errors are ignored and the update check still runs.
            try
            {
                RallatixForm.DeleteDir(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\服宝.lnk");
                RallatixForm.DeleteDir(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\服宝.exe");
                RallatixForm.DeleteDir(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\卸载服宝.exe");
                RallatixForm.DeleteDir(Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\服宝");
                // Removes the uninstall entry under the local machine hive.
                DelReg(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\服宝安装程序");
            }
            catch(Exception)
            {

            }

            // Both ver and version are assigned in GetVer before this thread starts, so the switch
            // and the Ver value below see them.
            AutoUpdateAuxiliary obj_update = new AutoUpdateAuxiliary();
            // The switch is keyed on the edition name from RallatixSystem.ini, not on the detected
            // product. Any other value, including null, falls to the XML URL in default.
            switch (rallatixMain.version)
            {
                case "普及版":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t3&name=pj";
                    break;
                case "标准版":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t3&name=bz";
                    break;
                case "普及版测试":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t3&name=pjtest";
                    break;
                case "标准版测试":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t3&name=bztest";
                    break;
                case "T6":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t6&name=t6";
                    break;
                case "T6测试":
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/robot/api/rallatix/auto-update?product=t6&name=t6test";
                    break;
                default:
                    obj_update.Url = "https://" + rallatixMain.Test_Domain() + "service.robot-update.example/shop_static/rallatix/t3bao/update.xml";
                    break;
            }
            // The current version is passed on so Updatecheck can decide whether an update is
            // offered.
            obj_update.Ver = rallatixMain.ver;

            // Only when an update is reported is the updater written out and started. Otherwise
            // the thread just ends.
            if (obj_update.Updatecheck())
            {
                // The same address chosen in the switch above is handed on to the updater.
                string url = obj_update.Url;
                // The folder's own separator is trimmed and two backslashes end the argument before
                // the closing quote, whatever separator ApplicationBase ends with (\ on Windows, /
                // under Mono). Windows argument parsing, and Mono's, read that as one backslash
                // followed by the end of the quoted path; with only one, the quote would be escaped.
                string file = "\"" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase.TrimEnd('\\', '/') + "\\\\" + "\"";
                string name = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                // A new GUID folder under the temp path is used for each run, so the two files
                // below are always written into an empty folder.
                string id = Guid.NewGuid().ToString();
                string updaterPath = Path.GetTempPath() + id + "\\";
                if (!(Directory.Exists(updaterPath)))
                {
                    Directory.CreateDirectory(updaterPath);
                }
                try
                {
                    // Writes the embedded updater and the zip library next to each other in the
                    // temp folder.
                    FileStream fstream = new FileStream(updaterPath + "Auto_Update.exe", FileMode.OpenOrCreate);
                    fstream.Write(autoupdate.Auto_Update, 0, autoupdate.Auto_Update.Length);
                    fstream.Close();

                    FileStream fs = new FileStream(updaterPath + "ICSharpCode.SharpZipLib.dll", FileMode.OpenOrCreate);
                    fs.Write(autoupdate.ICSharpCode_SharpZipLib, 0, autoupdate.ICSharpCode_SharpZipLib.Length);
                    fs.Close();

                    ProcessStartInfo info = new ProcessStartInfo();
                    info.FileName = updaterPath + "Auto_Update.exe";
                    // The address is passed unquoted and the folder argument is quoted, as built
                    // above. For a program in C:\Apps\Rallatix\, the -file part reads -file
                    // "C:\Apps\Rallatix\\".
                    info.Arguments = "-url " + url + " -ver " + rallatixMain.ver+" -file " + file + " -name " + name ;
                    info.WindowStyle = ProcessWindowStyle.Normal;
                    // Process.Start does not wait for the updater. This thread ends and the
                    // program keeps running.
                    Process.Start(info);
                }
                catch (Exception e)
                {
                    EventLog myLog = new EventLog();
                    myLog.Source = "服宝智能机器人";
                    myLog.WriteEntry(e.ToString(), EventLogEntryType.Error);
                }
            }
        }
        /// <summary>
        /// 删除注册表
        /// </summary>
        /// <param name="strkey"></param>
        private static void DelReg(string strkey)
        {
            // With throwOnMissingSubKey false, a missing key is not an error. Other failures, such
            // as lacking write access to the machine hive or a key with child keys, are swallowed
            // by the empty catch.
            try
            {
                //获得根节点。 
                Microsoft.Win32.RegistryKey regLocalKey = Microsoft.Win32.Registry.LocalMachine;
                //删除其下子节点。 
                regLocalKey.DeleteSubKey(strkey, false);
                regLocalKey.Close();
            }
            catch (Exception)
            {

            }

        }

    }
    /// <summary>
    /// 解压缩类 
    /// </summary>
    public class SharpZip
    {

        public SharpZip()
        { }
        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="filename">压缩的目标文件</param>
        /// <param name="directory">要压缩的目录</param>
        public static void PackFiles(string filename, string directory)
        {
            try
            {
                // With CreateEmptyDirectories set, empty folders are also kept as entries.
                FastZip fz = new FastZip();
                fz.CreateEmptyDirectories = true;
                //压缩
                fz.CreateZip(filename, directory, true, "");
            }
            catch (Exception)
            {
                // Rethrowing keeps the stack trace, so the caller receives the exception
                // unchanged.
                throw;
            }
        }
        /// <summary>
        /// 解压缩一个 zip 文件。 
        /// </summary>
        /// <param name="file">要解压的 zip 文件。</param>
        /// <param name="dir"></param>
        public static bool UnpackFiles(string file, string dir)
        {
            try
            {
                //判断目标解压路径是否存在 不存在就创建
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                // Entries are read one after another in archive order. Each Read below returns
                // only the bytes of the current entry.
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(file)))
                {
                    ZipEntry theEntry;

                    //解压文件到指定的目录
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Runs before any path is built, so a rejected name stops extraction.
                        // Files already written stay in place.
                        CheckEntryName(theEntry.Name);
                        //解压的目录
                        string directoryName = Path.GetDirectoryName(theEntry.Name);
                        //解压出来的文件名
                        string fileName = Path.GetFileName(theEntry.Name);
                        //创建解压目录
                        if (directoryName != String.Empty)
                            Directory.CreateDirectory(dir + directoryName);

                        //写出解压文件
                        if (fileName != String.Empty)
                        {
                            //解压出来的文件的存放路径
                            using (FileStream streamWriter = File.Create(dir + theEntry.Name))
                            {
                                // Copies in 2048-byte blocks until Read returns 0 at the end of
                                // the current entry.
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        //写入文件
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // The only return value is true. Every failure reaches the caller as an exception.
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 确认压缩包条目名称是相对路径且不包含上级目录
        /// </summary>
        private static void CheckEntryName(string name)
        {
            // Rejects absolute names such as "/x" or "C:\x".
            if (Path.IsPathRooted(name))
                throw new InvalidDataException("Invalid zip entry name: " + name);
            // Splits on both separators and compares whole segments. "docs/../x" and "..\x" are
            // rejected, while a name like "a..b" passes.
            foreach (string part in name.Split('/', '\\'))
            {
                if (part == "..")
                    throw new InvalidDataException("Invalid zip entry name: " + name);
            }
        }
    }


}
