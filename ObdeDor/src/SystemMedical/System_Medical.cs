/*
 * Runs a fixed series of local health checks and reports each finding as a schedule through the
 * medicalmsg delegate: OS, memory, system-drive free space, SQL Server edition and login, backup
 * setup for each product, and DBCC CHECKDB. Start sets the order, and GetAutoBackupInfo must run
 * before Get_DBCC_CHECKDB because that step fills the Info list the database check walks. Readings
 * collect in the shared systeminfo object. After the closing Finish message, sedinfo copies them,
 * with the popup title and text, into a SystemPollingCreate and posts it over HTTP.
 */
using DSkin.DirectUI;
using FSLib.Extension;
using FSLib.Network.Http;
using ObdeDor.DB;
using ObdeDor.Properties;
using Newtonsoft.Json;
using SQLHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ObdeDor.SystemMedical
{
    /// <summary>
    /// 系统检测
    /// </summary>
    public class System_Medical
    {
        /// <summary>
        /// Receives each finding: name holds a CheckName value cast to int, level holds the grade
        /// and infor the text. In this class level 1 goes with bad findings such as no backup or a
        /// damaged database, 4 with good ones, and -1 with a check that found nothing to test or
        /// could not run.
        /// </summary>
        public delegate void MedicalMsg(schedule schedule);

        /// <summary>
        /// Every report is sent with ?.Invoke, so the checks still run when no listener is
        /// attached. A listener runs inside the check that raised it, before that check moves on.
        /// </summary>
        public MedicalMsg medicalmsg;

        /// <summary>
        /// Shared by all steps: each step writes its readings here and sedinfo reads them at the
        /// end. AutoBackupPath and AutoBackupPathFreeSpaceB are appended to and never reset, so
        /// running Start twice on one instance lists the backup paths twice.
        /// </summary>
        public Systeminfo systeminfo = new Systeminfo();

        /// <summary>
        /// Empty until GetAutoBackupInfo replaces it with a new product list. Get_DBCC_CHECKDB and
        /// sedinfo both read it, so they see no products if that step has not run.
        /// </summary>
        private List<ProductInfo> Info = new List<ProductInfo>();

        /// <summary>
        /// The title and text of the tip the robot popped during this check, if it popped one.
        /// </summary>
        public string PopupTitle { get; set; }
        /// <summary>
        /// sedinfo sends ycjj as "1" whenever PopupText is not null, and sends a null title or text
        /// as an empty string.
        /// </summary>
        public string PopupText { get; set; }

        /// <summary>
        /// 开始体检
        /// </summary>
        public void Start()
        {
            // Nothing here catches exceptions, so an exception escaping one step, such as from the
            // WMI query in GetOS, ends Start at that point. The later steps, Finish and the upload
            // then do not run.
            GetOS();
            Get_Memory();
            Get_WindowsFreeSpace();
            GetSQLInfo();
            // This step must come before Get_DBCC_CHECKDB because it is the only place that fills
            // Info, and the database check loops over that list.
            GetAutoBackupInfo();
            // Finish is raised from inside Get_DBCC_CHECKDB, also when that step fails, so the
            // completion message and the summary upload always follow.
            Get_DBCC_CHECKDB();
        }
        /// <summary>
        /// 返回最简单的容量单位
        /// </summary>
        /// <param name="size">字节大小</param>
        /// <param name="num">基数 1024</param>
        /// <returns></returns>
        public static string GetFileSize(long size, double num = 1024)
        {
            // Picks the largest power of num that the size reaches and prints one decimal in the
            // current culture's format. For example, 1536 gives 1.5K and 5,368,709,120 (5 *
            // 1024^3) gives 5.0G. Sizes below num, including 0 and negative values, print as a
            // whole number followed by B.
            if (size < num)
                return size.ToString() + "B";
            if (size < Math.Pow(num, 2))
                return (size / num).ToString("f1") + "K"; //"B"也可以省略
            if (size < Math.Pow(num, 3))
                return (size / Math.Pow(num, 2)).ToString("f1") + "M";
            if (size < Math.Pow(num, 4))
                return (size / Math.Pow(num, 3)).ToString("f1") + "G";
            return (size / Math.Pow(num, 4)).ToString("f1") + "T";
        }
        /// <summary>
        /// 检查一个数据集是否有效
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static bool CheckDataSetNotEmpty(DataSet ds)
        {
            // Only the first table is checked: a set whose first table is empty counts as empty
            // even if later tables have rows.
            if (ds == null)
                return false;
            if (ds.Tables.Count <= 0)
                return false;
            if (ds.Tables[0].Rows.Count <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 查询服务状态
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public int CheckServerState( string ServiceName)
        {
            // Fetches all services once and compares names exactly, ignoring case by upper-casing
            // both sides.
            ServiceController[] services = ServiceController.GetServices();
            bool state = false;
            bool nofind = false;
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToUpper().Equals(ServiceName.ToUpper()))
                {
                    // Despite its name, nofind becomes true when a match is found.
                    nofind = true;
                    if (services[i].Status == ServiceControllerStatus.Running)
                    {
                        state = true;
                        break;

                    }
                }
            }
            // Returns -1 when no service matched, 1 when the matching service is running, and 0
            // when it exists but is not running.
            if (!nofind)
            {
                return -1;
            }
            if (state)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 查询服务状态
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public int CheckServerStateContains(string ServiceName)
        {
            // Returns the same codes as CheckServerState, but matches on substrings, so several
            // services can match. For example, two matches, one stopped and one running, give
            // state [false, true] and the result 1. The result is 0 only when every match is
            // stopped.
            ServiceController[] services = ServiceController.GetServices();
            List<bool> state = new List<bool>();
            bool nofind = false;
            for (int i = 0; i < services.Length; i++)
            {
                if (services[i].ServiceName.ToUpper().Contains(ServiceName.ToUpper()))
                {
                    nofind = true;
                    if (services[i].Status == ServiceControllerStatus.Running)
                    {
                        state.Add(true);

                    }
                    else
                    {
                        state.Add(false);
                    }
                }
            }
            if (!nofind)
            {
                return -1;
            }
            if (state.Contains(true))
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 查询结果转为字符串
        /// </summary>
        /// <param name="ds">sqlserver返回的数据集</param>
        /// <returns></returns>
        public string DataSetToString(DataSet ds)
        {
            // Builds a quoted, comma-separated SQL list from column 0 of the first table, doubling
            // any single quotes inside values. For example, rows 001 and a'b give '001','a''b'. An
            // empty table gives "", and a set with no tables throws.
            string results = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                results += "'" + dr[0].ToString().Replace("'", "''") + "'" + ",";
            }
            return results.Trim(new char[] { ',' });
        }
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCode()
        {
            // The value read from the config database is cached in rallatixMain.code, so later
            // calls skip the database.
            if (string.IsNullOrEmpty(rallatixMain.code))
            {
                // Reads row 0, column 0 of the query through the SQLite wrapper. If that value
                // comes back null or empty, the cache stays unset and the next call queries again.
                SQLite sqlite = new SQLite("rallatix_config.db");
                return rallatixMain.code = sqlite.ExecuteReader("SELECT value FROM RallaTixConfig where item='usercode'", 0, 0);
            }
            else
            {
                return rallatixMain.code;
            }
        }
        /// <summary>
        /// 获取加密锁链接码
        /// </summary>
        /// <returns></returns>
        public static string GetDogcode()
        {
            try
            {
                // Unlike GetCode, the value is not cached: every call opens the config database,
                // and any exception returns an empty string.
                SQLite sqlite = new SQLite("rallatix_config.db");
                return sqlite.ExecuteReader("SELECT value FROM RallaTixConfig where item='Dogcode'", 0, 0);
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取服务器名称
        /// </summary>
        /// <returns></returns>
        public static string GetComputerName()
        {
            try
            {
                // Environment variable names are not case-sensitive on Windows, so this reads
                // COMPUTERNAME. An unset variable returns null rather than an empty string.
                return Environment.GetEnvironmentVariable("computername");
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        /// <returns></returns>
        public void GetOS()
        {
            // The three readers below fill FriendlyName, BuildVersion and OSVersion before
            // grading. The report text is WinVer, which joins the caption and the version with two
            // spaces.
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.OSver;
            GetOSFriendlyName();
            GetOSBuildVersion();
            GetOSVersion();
            // Below build 7600, XP captions grade 1, Home captions grade 1 with level2 2, and the
            // rest grade 3. At 7600 or above, only Home captions are downgraded; all others get 4
            // with level2 1. For example, build 7601 with a caption containing "Home" gives level
            // 1, level2 2. XP is tested first, so an XP Home caption below 7600 gets level2 1.
            if (systeminfo.BuildVersion < 7600) 
            {
                // The caption is matched on substrings, both the Chinese "家庭" and the English
                // "home" in any case, so "Home" matches it too.
                if(systeminfo.FriendlyName.Contains("XP"))
                {
                    schedule.level = 1;
                    schedule.level2 = 1;
                }
                else if(systeminfo.FriendlyName.Contains("家庭")|| systeminfo.FriendlyName.IndexOf("home", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    schedule.level = 1;
                    schedule.level2 = 2;
                }
                else
                {
                    schedule.level = 3;
                    schedule.level2 = 1;
                }
            }
            else if((systeminfo.FriendlyName.Contains("家庭")|| systeminfo.FriendlyName.IndexOf("home", StringComparison.OrdinalIgnoreCase) >= 0))
            {
                schedule.level = 1;
                schedule.level2 = 2;
            }
            else
            {
                schedule.level = 4;
                schedule.level2 = 1;
            }
            schedule.infor = systeminfo.WinVer;
            medicalmsg?.Invoke(schedule);

        }
        /// <summary>
        /// 获操作系统名称
        /// </summary>
        public void GetOSFriendlyName()
        {
            string str = string.Empty;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
            foreach (ManagementObject mo in searcher.Get())
            {
                // Keeps the first instance's Caption and stops. With no instances, FriendlyName
                // becomes "" and none of the caption tests in GetOS match.
                str = mo["Caption"].ToString();
                break;
            }
            systeminfo.FriendlyName = str;
        }
        /// <summary>
        /// 构建版本
        /// </summary>
        public void GetOSBuildVersion()
        {
            systeminfo.BuildVersion = Environment.OSVersion.Version.Build;
        }
        /// <summary>
        /// 操作系统版本
        /// </summary>
        public void GetOSVersion()
        {
            systeminfo.OSVersion = Environment.OSVersion.Version.ToString();
        }
        /// <summary>
        /// 获取内存信息
        /// </summary>
        public void Get_Memory()
        {
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.Memory;
            Get_TotalPhysicalMemory();
            // The 2 GiB bound is inclusive: 2,147,483,648 bytes or less grades 1, and more grades
            // 4. If the WMI read threw, TotalPhysicalMemory is still 0, so the check grades 1 with
            // the default text 0GB.
            if (systeminfo.TotalPhysicalMemory <= (long)(2 * Math.Pow(1024, 3)))
            {
                schedule.level = 1;
            }
            else
            {
                schedule.level = 4;
            }
            schedule.infor = systeminfo.TotalPhysicalMemoryB;
            medicalmsg?.Invoke(schedule);
        }
        /// <summary>
        /// 获取物理内存
        /// </summary>
        /// <returns></returns>
        public void Get_TotalPhysicalMemory()
        {
            try
            {
                string memory = "";
                ManagementClass computerSystem = new ManagementClass("Win32_ComputerSystem");
                ManagementObjectCollection instances = computerSystem.GetInstances();
                foreach (ManagementObject mo in instances)
                {
                    // Keeps the last instance's value. Any exception in this method, including one
                    // from the conversion, is swallowed and leaves both memory fields as they
                    // were.
                    memory = mo["TotalPhysicalMemory"].ToString();
                }
                systeminfo.TotalPhysicalMemory = memory.ToInt64();
                // The text form is what gets reported; for example, 8,589,934,592 bytes gives
                // 8.0G.
                systeminfo.TotalPhysicalMemoryB = GetFileSize(systeminfo.TotalPhysicalMemory);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 获取硬盘剩余空间
        /// </summary>
        public void Get_WindowsFreeSpace()
        {
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.WindowsFreeSpace;
            GetWindowsFreeSpace();
            // Bounds are in bytes: below 10 GiB (10,737,418,240) grades 1, from 10 GiB up to below
            // 20 GiB grades 3, and 20 GiB or more grades 4. For example, 15 GiB free gives 3. A
            // drive that was not found reads as 0 and grades 1.
            if (systeminfo.WindowsFreeSpace < (long)  (10 * Math.Pow(1024, 3)))
            {
                schedule.level = 1;
            }
            else if (systeminfo.WindowsFreeSpace >= (long)(10 * Math.Pow(1024, 3)) && systeminfo.WindowsFreeSpace < (long)(20 * Math.Pow(1024, 3)))
            {
                schedule.level = 3;
            }
            else
            {
                schedule.level = 4;
            }
            schedule.infor = systeminfo.WindowsFreeSpaceB;
            medicalmsg?.Invoke(schedule);

        }
        /// <summary>
        /// 获取Windows剩余空间
        /// </summary>
        public void GetWindowsFreeSpace()
        {
            //获取windows(系统盘)盘符
            // The root of the Windows folder, for example "C:\", matches DriveInfo.Name exactly,
            // including the trailing backslash. Where there is no Windows folder (under Mono it is
            // ""), the drive of the program folder stands for the system drive.
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string str_HardDiskName = System.IO.Path.GetPathRoot(windows == "" ? AppDomain.CurrentDomain.BaseDirectory : windows);
            systeminfo.WindowsFreeSpace = GetHardDiskFreeSpace(str_HardDiskName);
            systeminfo.WindowsFreeSpaceB = GetFileSize(systeminfo.WindowsFreeSpace);
        }
        /// <summary>
        /// 获得指定驱动器的剩余空间总大小(单位为B)
        /// </summary>
        /// <param name="str_HardDiskName">只需输入代表驱动器的字母即可 （大写）</param>
        /// <returns></returns>
        public long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            long freeSpace = 0;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // The argument must equal DriveInfo.Name exactly, meaning a root such as C:\ with
                // its trailing backslash. Any other form, or null, matches no drive and the result
                // is 0. TotalFreeSpace is all the free space on the volume, not only the part the
                // current user's quota allows.
                if (drive.Name == str_HardDiskName )
                {
                    freeSpace = drive.TotalFreeSpace;
                    return freeSpace;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取SQL信息
        /// </summary>
        public void GetSQLInfo()
        {
            // Always sends two messages, edition first and login second. When IsSQL finds no
            // running service, both carry level -1 and the text 无, and no database query is made.
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.SQLver;
            schedule SQLPassWord= new schedule();
            SQLPassWord.name = (int)CheckName.SQLPWD;
            if (IsSQL())
            {
                GetSQLVer();
                // The edition text is the part regex3 cut from @@VERSION. An edition containing
                // Express or Desktop grades 2; any other grades 4.
                if (systeminfo.SQLVer.Contains("Express") || systeminfo.SQLVer.Contains("Desktop"))
                { 
                    schedule.level = 2;
                }
                else
                {
                    schedule.level = 4;
                }
                // Joins the product name and the edition; the sample in GetSQLVer gives "Microsoft
                // SQL Server 2012 Express Edition(64 - bit)".
                schedule.infor = systeminfo.SQLVersionName + " " + systeminfo.SQLVer;
                GetSQLPassWord();
                // GetSQLPassWord sets SQLPassWord to true when its test login works. That outcome
                // is reported as the database having no password and graded 1.
                if (systeminfo.SQLPassWord)
                {
                    SQLPassWord.level = 1;
                    SQLPassWord.infor = "数据库没有密码";
                }
                else
                {
                    SQLPassWord.level = 4;
                    SQLPassWord.infor = "数据库有密码";
                }
            }
            else
            {
                schedule.level = -1;
                schedule.infor = "无";
                SQLPassWord.level = -1;
                SQLPassWord.infor = "无";
            }
            
            medicalmsg?.Invoke(schedule);
            medicalmsg?.Invoke(SQLPassWord);
        }

        /// <summary>
        /// 检查SQL是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsSQL()
        {
            // Uses a substring match, so any running service whose name contains MSSQLSERVER
            // counts. Result codes 0 (stopped) and -1 (missing) both give false.
            if (CheckServerStateContains("MSSQLSERVER") == 1){
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取数据库版本
        /// </summary>
        public void GetSQLVer()
        {
            try
            {
                // Connects to the default local instance (".") and the master database, signing in
                // with Windows authentication as the current process user.
                string conn = "server=.;database=master;integrated security=SSPI";
                string sql = "select @@VERSION";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(conn, CommandType.Text, sql);
                //返回数据集并且数据集不为空
                if (CheckDataSetNotEmpty(ds))
                {
                    //提取数据转为字符串 返回数据类型为 Microsoft SQL Server 2012 - 11.0.5058.0 (X64) 
                    //                                   Exp 7 2013   Microsoft Corporation   Express Edition(64 - bit) on Windows NT 6.1(Build 7601: Service Pack 1)
                    string ver = ds.Tables[0].Rows[0][0].ToString();
                    Regex regex1 = new Regex(@"[0-9]{1,2}\.[0-9]{1,2}\.[0-9]{1,5}\.{0,1}[0-9]{0,2}");
                    Regex regex2= new Regex(@"Microsoft SQL Server .*(?=- )");
                    Regex regex3= new Regex(@"(?<=Corporation\s*).*(?= on )");
                    // On the sample above, regex1 takes the first dotted number, 11.0.5058.0. The
                    // 2012 is skipped because no dot follows it.
                    systeminfo.SQLVersion =regex1.Match(ver).ToString();
                    // Because . stops at a line break, when the text breaks the line after (X64),
                    // as in the sample, regex2 runs up to the "- " on the first line and Trim
                    // leaves "Microsoft SQL Server 2012". On a single line it would run on to the
                    // last "- ".
                    systeminfo.SQLVersionName = regex2.Match(ver).ToString().Trim();
                    // The lookbehind allows zero spaces, so the match starts straight after
                    // Corporation and includes the spaces, which Trim then removes. It ends before
                    // the last " on " of that line, giving "Express Edition(64 - bit)" on the
                    // sample. A regex that does not match gives an empty string.
                    systeminfo.SQLVer = regex3.Match(ver).ToString().Trim();
                }
            }
            catch (Exception ex)
            {
            }

        }
        /// <summary>
        /// 获取数据库密码
        /// </summary>
        public void GetSQLPassWord()
        {
            try
            {
                string dataSource = ".";//数据源
                string initialCatalog = "master";//用户数据库名
                string userId = "sa";//登录名
                string userPswd = "";//密码
                //创建测试连接字符串
                string connectionString = @"  Data Source=" + dataSource + ";Initial Catalog=" + initialCatalog + ";User ID=" + userId + ";Password=" + userPswd + ";Persist Security Info=True;" + "Connection Lifetime=2;";
                string sql = "select @@VERSION";
                DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(connectionString, CommandType.Text, sql);
                // Reaching this line means the test login and the query both worked; the returned
                // rows are not examined.
                systeminfo.SQLPassWord = true;
            }
            catch (Exception ex)
            {
                // Any failure counts as the password being set, whether the login was refused or
                // no server answered.
                systeminfo.SQLPassWord = false;
            }
        }
        /// <summary>
        /// 获取产品信息
        /// </summary>
        public void GPI()
        {
            GetProductInfo getProductInfo = new GetProductInfo();
            List<ProductInfo> ProductInfos = getProductInfo.Info;
            foreach (var i in ProductInfos)
            {

            }
        }
        /// <summary>
        /// 检查自动备份
        /// </summary>
        public void GetAutoBackupInfo()
        {
            // Replaces Info with a new product list and checks each product in turn. A product
            // whose ProductName passes the name test is checked in the EAP tables of the database
            // named by ProductSystem; every other product is checked in the fixed UFSystem
            // database. With no products, nothing is reported for backups and isAutoBackup stays
            // as it was.
            GetProductInfo getProductInfo = new GetProductInfo();
            this.Info = getProductInfo.Info;
            foreach (var i in Info)
            {
                if(i.ProductName.Contains("TPlus"))
                {
                    TplusAutoBackup(i.ProductSQLConnect, i.ProductSystem, i.ProductName);
                }
                else
                {
                    T3AutoBackup(i.ProductSQLConnect, i.ProductName);
                }
            }        
        }
        /// <summary>
        /// Tplus 自动备份
        /// </summary>
        /// <param name="con">数据库连接</param>
        /// <param name="uftsystem">主数据库名</param>
        /// <param name="ProductName">产品名称</param>
        public void TplusAutoBackup(string con, string uftsystem, string ProductName)
        {
            // Reports through two schedule objects: s1 says whether backups cover every account,
            // and s2 is sent once for each backup path row with the free space of that path's
            // drive. The same s2 object is filled and sent for every row, so a listener that keeps
            // the reference sees only the last row's values.
            schedule s1 = new schedule();
            s1.name = (int)CheckName.AutoBackup;

            schedule s2 = new schedule();
            s2.name = (int)CheckName.AutoBackupFreeSpace;

            //获取账套的自动备份路径
            try
            {
                // Selects only plans with state=1, one row per distinct backupPath. The uftsystem
                // name is placed before .. to reach a table in that database.
                string sql1 = "select backupPath from  " + uftsystem + "..EAP_BackupPlan  where state=1  GROUP BY backupPath";
                DataSet ds1 = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql1);
                //返回数据集并且数据集不为空 并检查是否设置自动备份
                if (CheckDataSetNotEmpty(ds1))
                {               
                    // At least one plan exists, so the overload decides whether every account is
                    // covered and sends s1 itself. The overload has no catch of its own, so an
                    // error there lands in the catch below and no free-space messages are sent.
                    TplusAutoBackup(con, uftsystem, ProductName, s1);

                    //获取账套备份目录所在硬盘的剩余空间
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        // GetDirectoryName drops the last path segment; for example, D:\Bak\plan
                        // gives D:\Bak. A bare root such as D:\ gives null, which matches no
                        // drive, so that row reports 0 free and grades 1.
                        string path = System.IO.Path.GetDirectoryName(dr[0].ToString());
                        // Paths from every row, and from every product, are appended with ";"
                        // between them. This is the value later sent as databflj.
                        systeminfo.AutoBackupPath += (string.IsNullOrEmpty(systeminfo.AutoBackupPath) ? "" : ";") + path;
                        // The free space is that of the drive the path lies on (its root).
                        systeminfo.AutoBackupPathFreeSpace = GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(path));
                        string AutoBackupPathFreeSpaceB = GetFileSize(systeminfo.AutoBackupPathFreeSpace);
                        systeminfo.AutoBackupPathFreeSpaceB += AutoBackupPathFreeSpaceB;
                        // The grade uses this drive's free space, with the same 10 GiB and 20 GiB
                        // bounds as Get_WindowsFreeSpace.
                        if (systeminfo.AutoBackupPathFreeSpace < (long)(10 * Math.Pow(1024, 3)))
                        {
                            s2.level = 1;
                        }
                        else if (systeminfo.AutoBackupPathFreeSpace >= (long)(10 * Math.Pow(1024, 3)) && systeminfo.AutoBackupPathFreeSpace < (long)(20 * Math.Pow(1024, 3)))
                        {
                            s2.level = 3;
                        }
                        else
                        {
                            s2.level = 4;
                        }
                        s2.infor = ProductName + "自动备份目录" + path + "剩余：" + AutoBackupPathFreeSpaceB;
                        medicalmsg?.Invoke(s2);
                    }
                }
                else
                {
                    // No plan row exists at all, so the product grades 1 without running the
                    // per-account query.
                    s1.level = 1;
                    s1.infor = ProductName + "没有设置自动备份";
                    medicalmsg?.Invoke(s1);
                }              
            }
            catch (Exception ex)
            {
                //无对应表可以理解为没有设置自动备份
            }
        }
        /// <summary>
        /// Lists the accounts in EAP_Account that no state=1 plan covers: the left join keeps every
        /// account, and the filter keeps those with no matching plan. Any row means at least one
        /// uncovered account and grades 1; an empty result grades 4 and sets isAutoBackup. For
        /// example, accounts 001 and 002 with only 001 in a plan return 002, so the product grades
        /// 1.
        /// </summary>
        public void TplusAutoBackup(string con, string uftsystem, string ProductName,schedule AutoBackup)
        {
            //         Tplus 1604后的-自动备份
            string sql2 = @"select a.ua_cAcc_Id from
( select EAP_Account.cAcc_Num as ua_cAcc_Id
from  " + uftsystem + @"..EAP_Account)a
left outer join 
(SELECT      " + uftsystem + @"..EAP_BackupPlans.cAcc_Id
FROM          " + uftsystem + @"..EAP_BackupPlan INNER JOIN
 " + uftsystem + @"..EAP_BackupPlans ON  " + uftsystem + @"..EAP_BackupPlan.Plan_Id =  " + uftsystem + @"..EAP_BackupPlans.Plan_Id where state=1)b
 on a.ua_cAcc_Id=b.cAcc_Id where cAcc_Id is null";
            DataSet ds2 = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql2);


            if (CheckDataSetNotEmpty(ds2))
            {
                AutoBackup.level = 1;
                AutoBackup.infor = ProductName + "没有设置自动备份";
                medicalmsg?.Invoke(AutoBackup);

            }
            else
            {
                AutoBackup.level = 4;
                AutoBackup.infor = ProductName + "设置了自动备份";
                // isAutoBackup is only ever set to true in this class, so with several products it
                // ends true if any one of them is fully covered.
                systeminfo.isAutoBackup = true;
                medicalmsg?.Invoke(AutoBackup);

            }          
        }
        /// <summary>
        /// T3 自动备份
        /// </summary>
        /// <param name="con">数据库连接</param>
        /// <param name="ProductName">产品名称</param>
        public void T3AutoBackup(string con, string ProductName)
        {
            // Reports the same way as the other product branch, but reads UFSystem's plan tables
            // and filters on nstate=0.
            schedule s1 = new schedule();
            s1.name = (int)CheckName.AutoBackup;

            schedule s2 = new schedule();
            s2.name = (int)CheckName.AutoBackupFreeSpace;

            //获取账套的自动备份路径
            try
            {
                string sql1 = "select cBackupPath from UFSystem..UA_BackupPlan where nstate=0 GROUP BY cBackupPath";
                DataSet ds1 = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql1);
                //返回数据集并且数据集不为空 并检查是否设置自动备份
                if (CheckDataSetNotEmpty(ds1))
                {
                    // Plans exist, so the overload grades whether each account, or each account
                    // and year, is covered. As in the other branch, an error there skips the
                    // free-space messages.
                    T3AutoBackup(con, ProductName, s1);
                    //获取账套备份目录所在硬盘的剩余空间
                    foreach (DataRow dr in ds1.Tables[0].Rows)
                    {
                        string path = System.IO.Path.GetDirectoryName(dr[0].ToString());
                        systeminfo.AutoBackupPath += (string.IsNullOrEmpty(systeminfo.AutoBackupPath) ? "" : ";") + path;
                        systeminfo.AutoBackupPathFreeSpace = GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(path));
                        string AutoBackupPathFreeSpaceB = GetFileSize(systeminfo.AutoBackupPathFreeSpace);
                        systeminfo.AutoBackupPathFreeSpaceB += AutoBackupPathFreeSpaceB;
                        if (systeminfo.AutoBackupPathFreeSpace < (long)(10 * Math.Pow(1024, 3)))
                        {
                            s2.level = 1;
                        }
                        else if (systeminfo.AutoBackupPathFreeSpace >= (long)(10 * Math.Pow(1024, 3)) && systeminfo.AutoBackupPathFreeSpace < (long)(20 * Math.Pow(1024, 3)))
                        {
                            s2.level = 3;
                        }
                        else
                        {
                            s2.level = 4;
                        }
                        s2.infor = ProductName + "自动备份目录" + path + "剩余：" + AutoBackupPathFreeSpaceB;
                        medicalmsg?.Invoke(s2);
                    }
                    
                }
                else
                {
                    s1.level = 1;
                    s1.infor = ProductName + "没有设置自动备份";
                    medicalmsg?.Invoke(s1);
                }
            }
            catch (Exception ex)
            {
                //无对应表可以理解为没有设置自动备份
            }
        }
        /// <summary>
        /// Works in two passes. sql2 lists accounts that have no cPlanType 0 plan with nstate 0; if
        /// there are none, every account is covered and the product grades 4. Otherwise, sql3 takes
        /// each listed account's years from UA_Period and looks for a cPlanType 1 plan with the
        /// same account and year. Any account and year left over grades 1; none left grades 4.
        /// </summary>
        public void T3AutoBackup(string con, string ProductName, schedule AutoBackup)
        {
            //         U8-旧 自动备份
            string sql2 = @"select a.ua_cAcc_Id from
( select UA_Account.cAcc_Id as ua_cAcc_Id
from UFSystem..UA_Account)a
left outer join 
(SELECT     UFSystem.dbo.UA_BackupPlans.cAcc_Id, UFSystem.dbo.UA_BackupPlans.iYear, UFSystem.dbo.UA_BackupPlan.cPlanType
FROM         UFSystem.dbo.UA_BackupPlan INNER JOIN
                      UFSystem.dbo.UA_BackupPlans ON UFSystem.dbo.UA_BackupPlan.cPlan_Id = UFSystem.dbo.UA_BackupPlans.cPlan_Id
WHERE     (UFSystem.dbo.UA_BackupPlan.cPlanType = 0  and nstate=0))b on a.ua_cAcc_Id=b.cAcc_Id where cAcc_Id is null
";
            DataSet ds2 = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql2);


            // For example, suppose account 002 has no type 0 plan and has periods in two years,
            // but a type 1 plan covers only one of them. sql3 then returns the other year's row
            // and the product grades 1. DataSetToString turns the sql2 rows into the quoted IN
            // list.
            if (CheckDataSetNotEmpty(ds2))
            {

                //          U8-新 自动备份
                string sql3 = @"select * from
( select sub.cAcc_Id as sub_cAcc_Id ,sub.iYear 
from UFSystem..UA_Account as acc left join UFSystem..UA_Period as sub  on acc.cAcc_Id=sub.cAcc_Id where sub.cAcc_Id in(" + DataSetToString(ds2) + @")
 group by acc.cAcc_Name,sub.cAcc_Id,sub.iYear,acc.cAcc_Path  )a
left outer join 
(SELECT     UFSystem.dbo.UA_BackupPlans.cAcc_Id, UFSystem.dbo.UA_BackupPlans.iYear, UFSystem.dbo.UA_BackupPlan.cPlanType
FROM         UFSystem..UA_BackupPlan INNER JOIN
                      UFSystem..UA_BackupPlans ON UFSystem.dbo.UA_BackupPlan.cPlan_Id = UFSystem.dbo.UA_BackupPlans.cPlan_Id
WHERE     (UFSystem.dbo.UA_BackupPlan.cPlanType = 1  and nstate=0))b on a.sub_cAcc_Id=b.cAcc_Id and a.iYear=b.iYear  where cAcc_Id is null";

                DataSet ds3 = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql3);

                if (CheckDataSetNotEmpty(ds3))
                {
                    AutoBackup.level = 1;
                    AutoBackup.infor = ProductName + "没有设置自动备份";
                    medicalmsg?.Invoke(AutoBackup);
                }
                else
                {
                    AutoBackup.level = 4;
                    AutoBackup.infor = ProductName + "设置了自动备份";
                    systeminfo.isAutoBackup = true;
                    medicalmsg?.Invoke(AutoBackup);
                }               
            }
            else
            {
                // No account lacks a type 0 plan, so the per-year query is not needed.
                AutoBackup.level = 4;
                AutoBackup.infor = ProductName + "设置了自动备份";
                systeminfo.isAutoBackup = true;
                medicalmsg?.Invoke(AutoBackup);
            }           
        }
            /// <summary>
            /// 数据库校验-中断
            /// </summary>
            public void Get_DBCC_CHECKDB()
        {
            // Collects one result per connection string and grades them together: any false gives
            // level 1, otherwise level 4. With no products in Info, the list stays empty and the
            // check still reports level 4.
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.DBCC_CHECKDB;
            try
            {
                string con = "";
                List<Boolean> passed = new List<bool>();
                foreach (var i in Info)
                {
                    // Compares only with the previous product's connection, so equal strings are
                    // checked once only when they are adjacent; the order A, B, A checks A twice.
                    if (con != i.ProductSQLConnect)
                    {
                        con = i.ProductSQLConnect;
                        // An error while listing the databases escapes DBCC_CHECKDB and ends the
                        // loop in the catch below, which reports -1 for the whole step.
                        passed.Add(DBCC_CHECKDB(i.ProductSQLConnect));
                    }
                }
                if (passed.Contains(false))
                {
                    schedule.level = 1;
                    schedule.infor = "数据库存在损坏";
                }
                else
                {
                    schedule.level = 4;
                    schedule.infor = "数据正常";
                }
                medicalmsg?.Invoke(schedule);
                Finish();

            }
            catch (Exception e)
            {
                // The databases could not be listed: the step is reported as not done, and the
                // check still finishes.
                schedule.level = -1;
                schedule.infor = "无";
                medicalmsg?.Invoke(schedule);
                Finish();
            }
         
        }
        /// <summary>
        /// 校验数据库连接下的数据库
        /// </summary>
        /// <returns></returns>
        private bool DBCC_CHECKDB(string con)
        {
            // Lists the server's databases, one row per name, and runs DBCC CHECKDB with
            // NO_INFOMSGS on each. A database passes when the command returns without an
            // exception. The result is false if any database fails, and true when none are listed.
            List<Boolean> results = new List<bool>();
            string sql = "select name from master..sysdatabases Group BY Name";
            DataSet ds = SQLHelper.SqlHelper.ExecuteDataset(con, CommandType.Text, sql);
            if (CheckDataSetNotEmpty(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // The name is wrapped in single quotes with any inner single quotes doubled;
                    // for example, a'b becomes 'a''b'.
                    string str_sql = "dbcc checkdb('" + dr[0].ToString().Replace("'", "''") + "') with NO_INFOMSGS";
                    try
                    {
                        SQLHelper.SqlHelper.ExecuteNonQuery(con, CommandType.Text, str_sql);
                        results.Add(true);
                    }
                    catch (Exception ex)
                    {
                        // Errors that mention Ap_Vouchs or Ar_BadPara get special handling. Their
                        // lines, and "消息 2508" lines, are removed, and more than two lines
                        // remaining counts as damage. Any other error counts as damage too.
                        if (ex.ToString().Contains("Ap_Vouchs") || ex.ToString().Contains("Ar_BadPara"))
                        {
                            // The table test uses ex.ToString(), but the lines come from
                            // ex.Message, split at each carriage return.
                            List<string> s = new List<string>(ex.Message.Split('\r'));
                            for (int i = 0; i < s.Count; i++)
                            {
                                if (s[i].Contains("Ap_Vouchs") || s[i].Contains("Ar_BadPara") || s[i].Contains("消息 2508"))
                                {
                                    s.Remove(s[i]);
                                    // Removing a line shifts the next one into slot i, so i steps
                                    // back to test that line; without this step, the line after
                                    // each removed one would be skipped.
                                    i--;
                                }
                            }
                            // For example, a message of five lines with two lines naming those
                            // tables and one 消息 2508 line leaves two lines, so the database
                            // passes.
                            if (s.Count > 2)
                            {
                                results.Add(false);
                            }
                            else
                            {
                                results.Add(true);
                            }
                        }
                        else
                        {
                            results.Add(false);
                        }
                    }
                }
            }
            if (results.Contains(false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 当体检全部完成
        /// </summary>
        public void Finish()
        {
            // This is the closing message of a run and the only one sent with breakoff 0; schedule
            // otherwise defaults breakoff to 1. The upload starts after listeners have handled
            // this message.
            schedule schedule = new schedule();
            schedule.name = (int)CheckName.Finish;
            schedule.level = 1;
            schedule.infor = "完成";
            schedule.breakoff = 0;
            medicalmsg?.Invoke(schedule);
            sedinfo();
        }
        /// <summary>
        /// 把信息总结到服宝网站
        /// </summary>
        /// <returns></returns>
        public void sedinfo()
        {
            try
            {
                // Every SystemPollingCreate field not set here keeps its empty-string default.
                // Product fields come from Info[0] only and are empty when Info is empty; azparea
                // is the free space of the drive that holds that product's path.
                var http = new HttpClient();


                // By operator precedence, the sqldlkl test reads as (SQLPassWord || !IsSQL()). The
                // text is 无 when the test login worked or no running SQL Server service is found,
                // and 有 otherwise; IsSQL scans the services again here.
                SystemPollingCreate systemPollingCreate = new SystemPollingCreate()
                {
                    userid = string.IsNullOrEmpty(rallatixMain.code) ? GetCode() : rallatixMain.code,

                    cpbb = Info.Count > 0 ? Info[0].ProductName:"",
                    jmgh = GetDogcode(),
                    czxt = systeminfo.FriendlyName,
                    nc = systeminfo.TotalPhysicalMemoryB,
                    fwqname = GetComputerName(),
                    cpazp = Info.Count>0? Info[0].ProductPath : "",
                    carea = systeminfo.WindowsFreeSpaceB,
                    azparea = Info.Count > 0 ? GetFileSize(GetHardDiskFreeSpace(System.IO.Path.GetPathRoot(Info[0].ProductPath))) : "",
                    sqlbb = systeminfo.SQLVersionName,
                    sqldlkl = systeminfo.SQLPassWord || !IsSQL() ? "无" : "有",
                    databflj = systeminfo.AutoBackupPath,
                    ycjj = PopupText == null ? "" : "1",
                    rytd = PopupTitle ?? "",
                    xysd = PopupText ?? ""
                };
                // Posts the object to the system-polling create path under rallatixMain.domain and
                // does not read the response. The surrounding catch swallows any failure, whether
                // building the object or sending it, so Finish does not fail because of the
                // upload.
                http.Create<string>(
                        HttpMethod.Post,
                        rallatixMain.domain+"/partner_api/system-polling/create",

                        data: systemPollingCreate)
                    .Send();
            }
            catch (Exception ex)
            {

            }
        }

    }
}
