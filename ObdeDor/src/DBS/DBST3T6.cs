/*
 * Detects whether the T3 or T6 product family is installed by probing registry values, fills
 * Product, Version, VersionNo and Datapath from them, and hands account listing, account details,
 * consistency checks and restores to DBST3 or DBST6. Getsystem and UFsystemADD only read Product,
 * Version and Datapath, so a caller must set them first, for example through AutoVerdictT3T6.
 * GetAccInfo and DBCCInfo run the detection themselves before delegating. Failures in Getsystem
 * and Create_Folder are written to the Windows event log and an empty string is returned.
 */
using DSkin.Common;
using ObdeDor;
using ObdeDor.DBS;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLHelper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ObdeDor.DBS
{
    public class DBST3T6
    {
        /// <summary>
        /// Local default instance with Windows authentication; used here only to read the SQL
        /// Server version.
        /// </summary>
        string connsql = @"server=.;database=master;integrated security=SSPI;Connection Timeout=60";
        public string Product { get; set; }
        public string Version { get; set; }
        public string VersionNo { get; set; }
        public string Datapath { get; set; }
        public string Getsystem()
        {
            try
            {
                DBS_AccInfo accInfo = new DBS_AccInfo();
                SystemInfo systemInfo = new SystemInfo();
                // Product must already be set; if it is null, Contains throws and the outer catch
                // returns an empty string. If it matches neither product, the account list and the
                // database name list are left unset.
                if (Product.Contains("T3"))
                {
                    DBST3 t3 = new DBST3();
                    List<AccList> accLists = t3.Getsystem(Version, VersionNo);
                    // Several rows can share an account number, so Distinct keeps each number
                    // once.
                    systemInfo.dbnamelist = (from s in accLists
                                             select s.cAcc_Num).Distinct().ToArray();
                    accInfo.AccList = accLists;
                }
                else if (Product.Contains("T6"))
                {
                    DBST6 t6 = new DBST6();
                    List<AccList> accLists = t6.Getsystem(Version, VersionNo);
                    systemInfo.dbnamelist = (from s in accLists
                                             select s.cAcc_Num).Distinct().ToArray();
                    accInfo.AccList = accLists;
                }
                systemInfo.SQLVersion = SQLHelper.SqlHelper.GetSQLServerVersion(connsql);
                systemInfo.datapath = Datapath;
                systemInfo.Version = Version;
                systemInfo.VersionNo = VersionNo;

                // If the folder cannot be created, the path is blanked so the serialized result
                // carries no unusable path instead of failing.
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
                accInfo.systeminfo = systemInfo;


                return JsonConvert.SerializeObject(accInfo);
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

                return "";
            }
        }

        #region 判断T3/T6版本信息

        /// <summary>
        /// Any result other than "T3", including the empty string returned when neither product is
        /// found, takes the T6 branch.
        /// </summary>
        public void AutoVerdictT3T6()
        {
            if (T3T6Products() == "T3")
            {
                GetT3Ver();
            }
            else
            {
                GetT6Ver();
            }
        }
        public string GetAccInfo(string caccid, string orgid)
        {

            if (T3T6Products() == "T3")
            {
                // Version is refreshed from the registry before it is passed on, so the delegate
                // always sees the installed edition.
                GetT3Ver();
                DBST3 t3 = new DBST3();
                return t3.GetAccInfo(caccid, orgid, Version);
            }
            else
            {
                GetT6Ver();
                DBST6 t6 = new DBST6();
                return t6.GetAccInfo(caccid, orgid, Version);
            }
        }
        public string DBCCInfo(string caccid)
        {
            if (T3T6Products() == "T3")
            {
                GetT3Ver();
                DBST3 t3 = new DBST3();
                return t3.DBCCInfo(caccid);
            }
            else
            {
                GetT6Ver();
                DBST6 t6 = new DBST6();
                return t6.DBCCInfo(caccid);
            }
        }
        #endregion

        #region 恢复账套并插入账套

        /// <summary>
        /// No detection is done here; Product, Version and Datapath must already be set, and when
        /// Product matches neither family the call does nothing.
        /// </summary>
        public void UFsystemADD(string identify, string accountid, string taskId, string database)
        {
            if (Product.Contains("T3"))
            {
                DBST3 t3 = new DBST3();
                t3.UFsystemADD(identify, accountid, taskId, database, Version, Datapath);
            }
            else if (Product.Contains("T6"))
            {
                DBST6 t6 = new DBST6();
                t6.UFsystemADD(identify, accountid, taskId, database, Version, Datapath);
            }
        }
        #endregion

        #region 创建账套文件夹
        /// <summary>
        /// data must hold a "year" array and a "newdatanum" value; each year entry k creates
        /// Datapath\ZT&lt;newdatanum&gt;\k. A missing "newdatanum" makes the final ToString throw,
        /// which is logged and returns an empty string.
        /// </summary>
        public string Create_Folder(string data)
        {
            try
            {


                JObject json = JObject.Parse(data);
                JArray year = JArray.Parse(json["year"].ToString());
                foreach (var k in year)
                {
                    string path = Datapath + @"\ZT" + json["newdatanum"]?.ToString() + @"\" + k.ToString();
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                return json["newdatanum"].ToString();
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

                return "";
            }



        }
        #endregion

        #region 判断T3/T6
        /// <summary>
        /// T3 is checked first, so if both registry values exist the result is T3. Product is set
        /// as a side effect.
        /// </summary>
        private string T3T6Products()
        {
            RegistryHelper rh = new RegistryHelper();
            if (!rh.GetRegistData("PortalCaption", @"\UFSOFT\UF2000\2.0\PluginManage", "SOFTWARE").IsNullOrEmpty())
            {
                this.Product = @"T3";
                return "T3";
            }
            else if (!rh.GetRegistData("Version Text Content", @"\UFSOFT\WF\V8.520\Appearance", "SOFTWARE").IsNullOrEmpty())
            {
                this.Product = @"T6";
                return "T6";
            }
            return "";
        }
        #endregion

        private void GetT3Ver()
        {

            try
            {
                RegistryHelper rh = new RegistryHelper();
                string v = rh.GetRegistData("PortalCaption", @"\UFSOFT\UF2000\2.0\PluginManage", "SOFTWARE");
                // The caption decides the edition code: a caption containing the marker substring
                // gives "T3pj", any other gives "T3bz".
                Version = v.Contains("普及") ? "T3pj" : "T3bz";
                Regex regex = new Regex(@"\d{1,3}\.\d{1,5}");
                // Takes the first number of the form digits.digits; a caption containing "10.8"
                // gives "10.8", and with no match the whole caption is kept.
                VersionNo = regex.IsMatch(v) ? regex.Match(v).Value : v;
                // The data path is the install folder read from the registry with \Admin appended.
                Datapath = rh.GetRegistData("UFOCONFIGFILE", @"\UFSOFT\UF2000\2.0\Install\CurrentInst", "SOFTWARE") + @"\Admin";
            }
            catch (Exception ex)
            {
                new EventLog { Source = "服宝智能机器人" }.WriteEntry(ex.Message, EventLogEntryType.Error);

            }

        }
        private void GetT6Ver()
        {
            RegistryHelper rh = new RegistryHelper();
            string v = "";
            string vt = rh.GetRegistData("Version Text Content", @"\UFSOFT\WF\V8.520\Appearance", "SOFTWARE");
            Regex fullVersion = new Regex(@"^\d{1,2}\.\d{1,2}\.\d{1,2}\.\d{1,5}");
            if (!fullVersion.IsMatch(vt))
            {
                Regex regex = new Regex(@"\d\.\d");
                // Otherwise the first digit.digit found is padded to the four-part form: "8.9"
                // gives "0" + "8.9" + "0.0.00000" = "08.90.0.00000".
                v = "0" + regex.Match(vt).Value + "0.0.00000";
            }
            else
            {
                v = vt;
            }
            Version = "T6";
            VersionNo = v;
            // The empty value name reads the key's default value.
            Datapath = rh.GetRegistData("", @"\UFSOFT\WF\V8.520\Install\CurrentInstPath", "SOFTWARE") + @"\Admin";
        }



    }
}
