using FSLib.Network.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ObdeDor
{
    class Usage_info
    {
        private string rallatixID;
        private string cPUID;
        private string mACID;
        private string cAcc_Id;
        private string iYear;
        private string cUser_Id;
        private string cSub_id;
        private string cAuth;
        private string cSource;
        private string cTime;
        private string click;
        private string content;
        private string account;
        private string userdepth;
        private string product;
        private string user_id;
        private string last_id;
        private string title;
        private string modal_id;
        private string menu_code;
        private bool isSend_MiniPopup = true;
        #region 属性成员

        public string RallatixID
        {
            get
            {
                return rallatixID;
            }

            set
            {
                rallatixID = value;
            }
        }

        public string CPUID
        {
            get
            {
                return cPUID;
            }

            set
            {
                cPUID = value;
            }
        }

        public string MACID
        {
            get
            {
                return mACID;
            }

            set
            {
                mACID = value;
            }
        }

        public string CAcc_Id
        {
            get
            {
                return cAcc_Id;
            }

            set
            {
                cAcc_Id = value;
            }
        }

        public string IYear
        {
            get
            {
                return iYear;
            }

            set
            {
                iYear = value;
            }
        }

        public string CUser_Id
        {
            get
            {
                return cUser_Id;
            }

            set
            {
                cUser_Id = value;
            }
        }

        public string CSub_id
        {
            get
            {
                return cSub_id;
            }

            set
            {
                cSub_id = value;
            }
        }

        public string CAuth
        {
            get
            {
                return cAuth;
            }

            set
            {
                cAuth = value;
            }
        }

        public string CSource
        {
            get
            {
                return cSource;
            }

            set
            {
                cSource = value;
            }
        }

        public string CTime
        {
            get
            {
                return cTime;
            }

            set
            {
                cTime = value;
            }
        }

        public string Click
        {
            get
            {
                return click;
            }

            set
            {
                click = value;
            }
        }

        public string Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
            }
        }

        public string Account
        {
            get
            {
                return account;
            }

            set
            {
                account = value;
            }
        }

        public string Userdepth
        {
            get
            {
                return userdepth;
            }

            set
            {
                userdepth = value;
            }
        }
        public string Last_id
        {
            get
            {
                return last_id;
            }

            set
            {
                last_id = value;
            }
        }
        public string Product
        {
            get
            {
                return product;
            }

            set
            {
                product = value;
            }
        }
        #endregion
        public string User_id { get => user_id; set => user_id = value; }
        public string Title { get => title; set => title = value; }
        public string Modal_id { get => modal_id; set => modal_id = value; }
        public string Menu_code { get => menu_code; set => menu_code = value; }

        public string Modal_url { get; set; } = "";

        public TtoTcInfo TtoTcInfo { get; set; }

        public  string type{get;set;}

        /// <summary>
        /// 开始执行
        /// </summary>
        public  void Start()
        {
            this.RallatixID = rallatixMain.product_ver;//v or t3
            this.GetCpuID(); //cpu 唯一id
            this.GetMACAddress();//mac地址
            try
            {
                if (rallatixMain.product_ver.ToLower().Contains("t3"))
                {
                    this.Send_out();//发送接口
                }
                else
                {
                    this.T6Send_out();//发送接口
                }
            }
            catch (Exception)
            {

            }
        }

        public void Rallatix_click()
        {
            try
            {
                HttpClient hc = new HttpClient();
                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "product",this.Product},/*0*/
                    { "user_id",this.Last_id},/*1*/
                    { "click",this.Click},/*2*/
                };

                HttpContext<string> request = hc.Create<string>(
                    HttpMethod.Post,
                    rallatixMain.domain + "/robot/api/followrich/rallatix-click", null,
                    json, null,
                    null,
                    null,
                    false,
                    false);
                request.Send();
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// 发送接口
        /// </summary>
        /// <returns></returns>
        public bool Send_out()
        {
            var toolsdata = Assemble_json();

            var toolsdata1 = "{ \"toolsdata\":\"" + toolsdata + "\"}";
            try
            {
                HttpClient client = new HttpClient();
                HttpContext<string> request = client.Create<string>(HttpMethod.Post, rallatixMain.domain+"/robot/api/ambush/rallatix-ambushv1", null, toolsdata1,null, null,
                                                                      null, false, false);
                request.Send();

                if (request.ResponseContent.ToString().Contains("{\"res\":true}"))
                {
                    return true;
                }
                else {
                    return false;
                }
            }
            catch (Exception)

            {
                return false;
            }
        }

        /// <summary>
        /// TC发送接口
        /// </summary>
        /// <returns></returns>
        public bool T6Send_out()
        {
            try
            {
                HttpClient client = new HttpClient();
                if (Do_not_disturb()) {

                    this.userdepth = "V" + rallatixMain.ver + "-免打扰";

                    
                }
                else
                {
                    this.userdepth = "V" + rallatixMain.ver + "-";
                }
                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "cpu_id",this.CPUID},                    //0
                    { "mac_id",this.MACID},                    // 1
                    { "cacc_id",CAcc_Id},                      //2
                    { "iyear",IYear },                         //3
                    { "cuser_id",CUser_Id},                    //4
                    { "csub_id",CSub_id },                     //5
                    { "cauth",CAuth},                          //6
                    { "csource",CSource},                      //7
                    { "ctime",CTime},                          //8
                    { "click",rallatixMain.product_version},      //9
                    { "content",Content},                      //10
                    { "account",GetAccount()},                 //11
                    { "rallatix_id",RallatixID},                     //12
                    { "userdepth",this.userdepth},             //13
                    { "key_code",Get_key_code()}               //14
                };
                HttpContext<string> request = client.Create<string>(HttpMethod.Post, rallatixMain.domain+"/robot/api/ambush/t6-ambush", null, json,
                                     null, null,
                                      null,
                                      false,
                                      false);
                request.Send();

                if (request.ResponseContent.ToString().Contains("{\"res\":true}"))
                {
                    return true;
                }
                else {
                    return false;
                }
            }
            catch (Exception)

            {
                return false;
            }
        }

        /// <summary>
        /// 发送弹窗接口
        /// </summary>
        public void Send_MiniPopup()
        {
            try
            {
                if (Title.IsNullOrEmpty() || Product.IsNullOrEmpty())
                {
                    return;
                }
               
                if (rallatixMain.last_id.IsNullOrEmpty())
                {
                    rallatixMain.last_id = GetLastID();
                }
               
                var accountingInfo = GetcAccInfo();
                HttpClient client = new HttpClient();

                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "user_id",rallatixMain.last_id},                   //0
                    { "product",Product},                             // 1
                    { "title",Title},                                 //2
                    { "click",Click},                                 //3
                    { "modal_id",Modal_id},                           //4
                    { "menu_code",Menu_code},                         //5
                    { "dog_code",Get_key_code()},                     //6
                    { "industry",accountingInfo.cEntType},            //7
                    { "taxes_type",accountingInfo.cTradeKind},        //8
                    { "account_name",accountingInfo.cAcc_Name},       //9
                    { "rallatix_version",rallatixMain.ver},                 //10
                    { "soft_version",rallatixMain.product_version},      //11
                    { "modal_url",Modal_url},                         //12
                    { "uid",rallatixMain.code},                          //13
                };

                HttpContext<string> request = client.Create<string>(HttpMethod.Post, rallatixMain.domain+"/robot/api/followrich/click-shutter", null,
                                        json, null, null, null, false, false, null, null, null, null, null);
                request.Send();
            }
            catch (Exception ex)
            {
                EventLog log = new EventLog();
                log.Source = "服宝智能机器人";
                log.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        public void Send_TtoTc()
        {
            try
            {
                if (rallatixMain.last_id.IsNullOrEmpty())
                {
                    rallatixMain.last_id = GetLastID();
                }

                var accountingInfo = GetcAccInfo();
                HttpClient client = new HttpClient();

                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "lastid",rallatixMain.last_id},              
                    { "from_product",rallatixMain.product_ver},    
                    { "action",TtoTcInfo.action},               
                    { "from_id",TtoTcInfo.from_id},             
                    { "softdog",Get_key_code()},                
                    { "industry",accountingInfo.cEntType},      
                    { "accountsys",accountingInfo.cTradeKind},  
                    { "tenantname",accountingInfo.cAcc_Name },  
                    { "fbver",rallatixMain.ver},                   
                    { "rjver",rallatixMain.product_version},       
                    { "url",TtoTcInfo.url},                     
                    { "userid",rallatixMain.code},                 
                    { "username",rallatixMain.username},          
                    { "exptel",TtoTcInfo.exptel},               
                    { "expindustry",TtoTcInfo.expindustry},     
                    { "expgroup",TtoTcInfo.expgroup},           
                    { "to_product",TtoTcInfo.to_product},       
                    { "source",TtoTcInfo.source},               

                };
            
                HttpContext<string> request = client.Create<string>(HttpMethod.Post, rallatixMain.domain+"/robot/api/tplus-expand/t3-expand-tplus", null,
                                       json, null, null, null, false, false, null, null, null, null, null);
                request.Send();
            }
            catch (Exception ex)
            {
                EventLog log = new EventLog();
                log.Source = "服宝智能机器人";
                log.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        public  void Send_Start_Exit()
        {
            try
            {
                if (rallatixMain.last_id.IsNullOrEmpty())
                {
                    rallatixMain.last_id = GetLastID();
                }

                var accountingInfo = GetcAccInfo();
                HttpClient client = new HttpClient();

                Dictionary<string, object> json = new Dictionary<string, object>
                {
                    { "lastid",rallatixMain.last_id},              
                    { "userid",rallatixMain.code},                
                    { "softdog",Get_key_code()},                
                    { "deviceid",DeviceID.deviceid()},
                    { "product",rallatixMain.product_ver},
                    { "fubaover",rallatixMain.ver},
                    { "type",this.type},
                    {"pcname",DeviceID.GetComputerName() },
                    {"silent",Do_not_disturb()?"1":"2" }
                };

                HttpContext<string> request = client.Create<string>(HttpMethod.Post, "https://" + rallatixMain.Test_Domain() + "data.service.example/fubaodata/api/rallatix-soft/rallatix-infos", null,
                                       json, null,null,null, false, false, null, null, null, null, null);
                request.Send();
            }
            catch (Exception ex)
            {
                EventLog log = new EventLog();
                log.Source = "服宝智能机器人";
                log.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        public static string GetLastID()
        {
            if (rallatixMain.last_id.IsNullOrEmpty())
            {
                var db = new SQLite("rallatix_config.db");
                return rallatixMain.last_id = db.ExecuteReader("SELECT value FROM RallaTixConfig where item='last_id'", 0, 0);
            }
            else
            {
                return rallatixMain.last_id;
            }
        }

       public static CaccInfo GetcAccInfo()
        {
            var item = new CaccInfo();
            try
            {
                //连接TC数据库
                LanmeriaSQLConnect.ReadServerFromRegistry();
                #region 获取账套信息
                SqlCompose sql = new SqlCompose();
                string sqlstr = "select cAcc_Name,cEntType,cTradeKind from ufsystem..UA_Account where cacc_id='" + (rallatixMain.cAcc_Id ?? "").Replace("'", "''") + "' ";
                System.Data.DataSet ds = sql.ExecuteSqlQuery(sqlstr);
                if (ds.Tables.Count > 0)
                {
                    System.Data.DataTable dt = ds.Tables[0];
                    item.cAcc_Name = dt.Columns.Contains("cAcc_Name") ? dt.Rows[0]["cAcc_Name"].ToString() : "";
                    item.cEntType = dt.Columns.Contains("cEntType") ? dt.Rows[0]["cEntType"].ToString() : "";
                    item.cTradeKind = dt.Columns.Contains("cTradeKind") ? dt.Rows[0]["cTradeKind"].ToString() : "";
                    dt.Dispose();
                }
                #endregion
            }
            catch (Exception)
            {
                
            }
            return item;
        }

        /// <summary>
        /// 拼接json
        /// </summary>
        /// <returns></returns>
        /// 
        public string Assemble_json()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            if (this.Userdepth == "年结")
            {
                sb.Append("\"rallatix_id\":\"");
                sb.Append(this.RallatixID + "年结\",");
            }
            else
            {
                sb.Append("\"rallatix_id\":\"");
                sb.Append(this.RallatixID + "\",");
            }
            sb.Append("\"cpu_id\":\"");
            sb.Append(this.CPUID + "\",");
            sb.Append("\"mac_id\":\"");
            sb.Append(this.MACID + "\",");
            sb.Append("\"deviceid\":\"");
            sb.Append(DeviceID.deviceid() + "\",");
            sb.Append("\"cacc_id\":\"");
            sb.Append(this.CAcc_Id + "\",");
            sb.Append("\"iyear\":\"");
            sb.Append(this.IYear + "\",");
            sb.Append("\"cuser_id\":\"");
            sb.Append(this.CUser_Id + "\",");
            sb.Append("\"csub_id\":\"");
            sb.Append(this.CSub_id + "\",");
            sb.Append("\"cauth\":\"");
            sb.Append(this.CAuth + "\",");
            sb.Append("\"csource\":\"");
            sb.Append(this.CSource + "\",");
            sb.Append("\"ctime\":\"");
            sb.Append(this.CTime + "\",");
            sb.Append("\"click\":\"");
            sb.Append(rallatixMain.product_version + "\",");
            sb.Append("\"last_id\":\"");
            sb.Append(rallatixMain.last_id + "\",");
            sb.Append("\"content\":\"");
            sb.Append(this.Content + "\",");
            if (Do_not_disturb())
            {
                sb.Append("\"userdepth\":\"");
                sb.Append("V" + rallatixMain.ver + "-免打扰\",");
            }
            else
            {
                sb.Append("\"userdepth\":\"");
                sb.Append("V" + rallatixMain.ver + "-\",");
            }
            sb.Append("\"account\":\"");
            sb.Append(this.GetAccount() + "\",");
            sb.Append("\"key_code\":\"");
            sb.Append(Get_key_code() + "\"");
            sb.Append("}");
            return AesEncrypt(sb.ToString(), "PLACEHOLDER_KEY!");
        }

        /// <summary>
        ///是否免打扰
        /// </summary>
        /// <returns></returns>
        public static bool Do_not_disturb()
        {
            var db = new SQLite("rallatix_config.db");
            if (db.ExecuteReader("SELECT  value FROM RallaTixConfig WHERE item= '免打扰'", 0, 0) == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取加密狗编号
        /// </summary>
        /// <returns></returns>
        public static string Get_key_code()
        {
            var db = new SQLite("rallatix_config.db");
            try
            {
               var key_code = db.ExecuteReader("SELECT value FROM RallaTixConfig where item='Dogcode'", 0, 0);
                return key_code;
            }
            catch (Exception ex)
            {
                EventLog log = new EventLog();
                log.Source = "服宝智能机器人";
                log.WriteEntry(ex.ToString(), EventLogEntryType.Error);
                return "";
            }

        }
    
        /// <summary>
        /// 获取账号
        /// </summary>
        /// <returns></returns>
        private string GetAccount()
        {
            try
            {
                var db = new SQLite("rallatix_config.db");
                this.Account = db.ExecuteReader("SELECT value FROM RallaTixConfig where item='账号'", 0, 0);
                if (this.Account != "")
                {
                    return this.Account;
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 获取mac地址
        /// </summary>
        public void GetMACAddress()
        {
            string macAddress = "000000000000";
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            for (int i = 0; i < allNetworkInterfaces.Length; i++)
            {
                macAddress = allNetworkInterfaces[i].GetPhysicalAddress().ToString();
                break;
            }
            this.MACID = macAddress;
        }

        /// <summary>
        /// 获取cpu指纹
        /// </summary>
        public void GetCpuID()
        {
            try
            {
                string processorId = "";
                ManagementClass managementClass = new ManagementClass("Win32_Processor");
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject managementObject in instances)
                {
                    processorId = managementObject.Properties["ProcessorId"].Value.ToString();
                }
                CPUID = processorId + GetGUID();
            }
            catch
            {
                CPUID = "000000000000" + GetGUID();
            }
        }

        /// <summary>
        /// 记录GUID
        /// </summary>
        /// <returns></returns>
        private string GetGUID()
        {
            var db = new SQLite("rallatix_config.db");
            var str = db.ExecuteReader("SELECT value FROM RallaTixConfig where item='ID'", 0, 0);
            if (str == "")
            {
                str = Guid.NewGuid().ToString("N");
                db.ExecuteNonQuery("insert into RallaTixConfig (item, value) values ('ID', '" + str + "')");
            }
            return str;
        }

        /// <summary>  
        /// 获取指定文件夹的上级目录路径  
        /// </summary>  
        /// <returns></returns>  
        private static string GetUPPath()
        {
            DirectoryInfo dir = Directory.GetParent(AppDomain.CurrentDomain.SetupInformation.ApplicationBase.TrimEnd(Path.DirectorySeparatorChar));
            return dir.FullName;
        }
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <param name="YNnet"></param>
        /// <returns></returns>
        public static string Getime(bool YNnet)
        {
            if (YNnet)
            {
                var netTime = GetNetDate();
                if (netTime == "")
                {
                    DateTime timeStampStartTime = new DateTime(1970, 1, 1, 8, 0, 0);
                    var time = Convert.ToInt32((DateTime.Now - timeStampStartTime).TotalSeconds).ToString();
                    return time;
                }
                else
                {
                    netTime = Convert.ToDateTime(netTime).ToString("yyyy-MM-dd HH:mm:ss");
                    DateTime t0 = DateTime.ParseExact(netTime, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
                    DateTime startTime = new DateTime(1970, 1, 1, 8, 0, 0);
                    TimeSpan ts = t0 - startTime;
                    var time = Convert.ToInt32(ts.TotalSeconds);
                    return time.ToString();
                }
            }
            else
            {
                DateTime timeStampStartTime = new DateTime(1970, 1, 1, 8, 0, 0);
                var time = Convert.ToInt32((DateTime.Now - timeStampStartTime).TotalSeconds).ToString();
                return time;
            }
        }

        /// <summary>
        /// 时间戳转dateTime 本地
        /// </summary>
        public static string GetDateTime(string stimeStamp)
        {
            int sTimestamp = Convert.ToInt32(stimeStamp);
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = sTimestamp * 10000000L;
            TimeSpan tolNow = new TimeSpan(lTime);
            return dateTimeStart.Add(tolNow).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Aes加密
        /// </summary>
        /// <param name="str">明文（待加密）</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string AesEncrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="str">密文（待解密）</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string AesDecrypt(string str, string key)
        {
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Convert.FromBase64String(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return UTF8Encoding.UTF8.GetString(resultArray);
        }



        /// <summary>
        /// Retrieve the current date/time from the network
        /// </summary>
        /// <returns></returns>
        public static string GetNetDate()
        {
            System.Net.WebRequest webRq = null;
            System.Net.WebResponse webRp = null;
            System.Net.WebHeaderCollection webHC = null;
            string strDate = string.Empty;
            try
            {
                webRq = System.Net.WebRequest.Create("http://www.baidu.com");
                webRq.Timeout = 3000;
                webRq.Credentials = System.Net.CredentialCache.DefaultCredentials;
                webRp = webRq.GetResponse();
                webHC = webRp.Headers;
                foreach (string key in webHC.AllKeys)
                {
                    if (key == "Date")
                    {
                        strDate = webHC[key];
                    }
                }
                return strDate;
            }
            catch (Exception ex)
            {
                return strDate;
            }
            finally
            {
                if (webRq != null) webRq.Abort();
                if (webRp != null) webRp.Close();
                if (webHC != null) webHC.Clear();
            }
        }
    }
}
