/*
 * Static helpers shared across the export tool. GetUrlInfo reads ds_url_config.xml under the base
 * root and picks test or production service addresses from its debug flag, and the static fields
 * it fills then steer the other methods. WriteLogs appends to Logs\ErrorInfo.log only when a flag
 * is exactly "true"; SendPostData and GetOrgorUserID report failures through it and return null or
 * empty instead of throwing. CreateRSAKey fills a key pair that RSADecrypt reads later, so it must
 * run first. The hardware queries read WMI classes and return "unknown" on any failure.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Net;
using System.Security.Cryptography;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Management;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.X509;

namespace Lanmeria.TP.DataExport.Common
{
    public class CommonHelper
    {
        /// <summary>
        /// 存储过程包版本号,当前版本，默认为2
        /// </summary>
        public static string procedure_version = "2";

        /// <summary>
        /// 进度条大小
        /// </summary>
        public static int upPercent = 0;

        /// <summary>
        /// 查询公司或用户信息
        /// </summary>
        public static string OrgInfo;

        /// <summary>
        /// 开发者登录信息，url
        /// </summary>
        public static string UserLoginUrl;

        /// <summary>
        /// 同具体产品过程包下载地址
        /// </summary>
        public static string GetStoredProceduresUrl;

        /// <summary>
        /// 下载Oss包执行脚本获取地址
        /// </summary>
        public static string GetSpExecuteCommandUrl;

        /// <summary>
        /// 回归的命令地址
        /// </summary>
        public static string ClearResourceCommandUrl;

        /// <summary>
        /// 日志上传地址
        /// </summary>
        public static string UploadLogUrl;


        /// <summary>
        /// 贷款数据处理地址
        /// </summary>
        public static string UploadUserRel2OtsUrl;

        /// <summary>
        /// 贷款方数据处理日志上报
        /// </summary>
        public static string SendOtsDataUrl;

        /// <summary>
        /// 生成rsa加解密的私钥公钥
        /// </summary>
        public static string g_privateKey = string.Empty;
        /// <summary>
        /// After CreateRSAKey runs, this holds the public key as a base64 DER SubjectPublicKeyInfo,
        /// not as .NET XML.
        /// </summary>
        public static string g_publicKey = string.Empty;

        /// <summary>
        /// 是否开启debug日志
        /// </summary>
        public static string g_strDebugFlag = string.Empty;
        /// <summary>
        /// Only used by GetOrgorUserID, which substitutes it for the server's answer when debug is
        /// on and it is exactly 11 characters long.
        /// </summary>
        public static string Debug_orgid;
        public static string g_DebugProductVersion = string.Empty;
        /// <summary>
        /// Compared against the exact string "true", so "True" or "1" count as off. When it is on,
        /// it enables the log file and also makes SendPostData skip posts to UploadLogUrl.
        /// </summary>
        public static string g_strWriteLog = "false";


        /// <summary>
        /// 获取服务器信息
        /// </summary>
        public static void GetUrlInfo()
        {
            // The URL fields below stay null until this method has run, so it must be called
            // before any request helper.
            string strFileName = "ds_url_config.xml";
            string m_UrlDownload = Enums.GetBaseRoot + "\\";            
            try
            {
                // A missing file or node throws: SelectSingleNode returns null and the
                // cast-and-read fails. The catch then resets only the debug flag and org id, so
                // g_strWriteLog keeps any value read before the failure, or its default "false".
                XmlDocument m_xmldoc = CommonHelper.Load(m_UrlDownload + strFileName);
                g_strWriteLog = ((XmlElement)m_xmldoc.SelectSingleNode("/paths/g_bWriteLog")).InnerText;
                Debug_orgid = ((XmlElement)m_xmldoc.SelectSingleNode("/paths/DebugOrgID")).InnerText;
                g_strDebugFlag = ((XmlElement)m_xmldoc.SelectSingleNode("/paths/DebugFlag")).InnerText;
            }
            catch
            {
                g_strDebugFlag = "false";
                Debug_orgid = string.Empty;
            }
            try
            {
                // The version node is read in its own try so that a config without it leaves the
                // three values above intact.
                g_DebugProductVersion = ((XmlElement)CommonHelper.Load(m_UrlDownload + strFileName).SelectSingleNode("/paths/g_DebugProductVersion")).InnerText;
            }
            catch
            {
                g_DebugProductVersion = string.Empty;
            }

            // The comparison is exact and case-sensitive, so anything but "true" selects
            // production.
            if ("true" == g_strDebugFlag)
            {
                #region 开发环境
                // The login URL ends in an open query parameter; GetOrgorUserID appends the
                // escaped username and the password hash directly.
                UserLoginUrl = "http://test-auth.example/api/cia/doAuthentication/?auth_username=";                
                GetStoredProceduresUrl = "http://test-flow.example/api/v1/process-flow/getStoredProcedures";
                GetSpExecuteCommandUrl = "http://test-flow.example/api/v1/process-flow/getSpExecuteCommand";
                ClearResourceCommandUrl = "http://test-flow.example/api/v1/process-flow/clearResourceCommand";
                UploadLogUrl = "http://test-data.example/api/t3/v1/odps/data";
                UploadUserRel2OtsUrl = "http://test-flow.example/api/v1/process-flow/disposeLoanData";
                SendOtsDataUrl = "http://test-data.example/api/t3/v1/ots/data";
                #endregion
            }
            else
            {
                #region 正式环境
                UserLoginUrl = "http://auth.example/api/cia/doAuthentication/?auth_username=";
                GetStoredProceduresUrl = "http://flow.example/api/v1/process-flow/getStoredProcedures";
                GetSpExecuteCommandUrl = "http://flow.example/api/v1/process-flow/getSpExecuteCommand";
                ClearResourceCommandUrl = "http://flow.example/api/v1/process-flow/clearResourceCommand";
                UploadLogUrl = "http://data.example/api/t3/v1/odps/data";
                UploadUserRel2OtsUrl = "http://flow.example/api/v1/process-flow/disposeLoanData";
                SendOtsDataUrl = "http://data.example/api/t3/v1/ots/data";
                #endregion
            }
        }

        /// <summary>
        /// 错误日志整理,根据选择信息，如果不为空就写到文件中
        /// </summary>
        public static void WriteLogs(string errorMessage)
        {
            // Both flags are checked, so debug mode always logs, even when g_bWriteLog is false.
            if ("true" == g_strDebugFlag || "true" == g_strWriteLog)
            {
                string strfilePath = Enums.GetBaseRoot + "\\Logs\\";
                // Creates the Logs directory and an empty log file if they are missing, so
                // AppendAllText never hits a missing folder.
                ValidatePath(strfilePath, "ErrorInfo.log", true);
                try
                {
                    // The newline comes before each entry, so the file starts with a blank line.
                    // The timestamp is joined to the message with no separator.
                    File.AppendAllText(strfilePath + "ErrorInfo.log", Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + errorMessage);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 读取XML配置文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static XmlDocument Load(string path)
        {
            XmlDocument xml = new XmlDocument();
            XmlReaderSettings xmlReaderSetting = new XmlReaderSettings();
            // Comment nodes are dropped, so XPath reads of InnerText see only real content. The
            // reader is disposed once Load has consumed it.
            xmlReaderSetting.IgnoreComments = true;
            using (XmlReader reader = XmlReader.Create(path, xmlReaderSetting))
            {
                xml.Load(reader);
            }
            return xml;
        }

        /// <summary>
        /// 验证文件路径，将不存在的路径或文件创建
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileName"></param>
        /// <param name="create"></param>
        public static void ValidatePath(string filePath, string fileName, bool create)
        {
            // filePath is concatenated directly, so it must already end with a directory
            // separator.
            string path = filePath + fileName;
            CommonHelper.ValidateDirectory(filePath);
            if (!File.Exists(path))
            {
                if (create)
                {
                    // File.Create returns an open stream; disposing it at once releases the handle
                    // so later writers can open the empty file.
                    File.Create(path).Dispose();
                }
            }
        }

        /// <summary>
        /// 验证文件夹
        /// </summary>
        /// <param name="path"></param>
        public static void ValidateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// 发送post数据
        /// </summary>
        /// <param name="strURL"></param>
        /// <param name="jsonParas"></param>
        /// <returns></returns>
        public static ServiceReturnObject SendPostData(string strURL, string jsonParas)
        {
            // With write-logging on, log uploads are suppressed and the caller gets null, the same
            // value as a failed request.
            if (strURL == UploadLogUrl && "true" == g_strWriteLog)
            {
                return null;
            }
            ServiceReturnObject result = null;//存储http返回的对象
            HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(strURL);
            webReq.Method = "POST";
            webReq.ContentType = "application/json";
            //添加参数
            byte[] data = System.Text.Encoding.UTF8.GetBytes(jsonParas);
            // The length is the UTF-8 byte count, not the character count; a Chinese character
            // adds 3 bytes.
            webReq.ContentLength = data.Length;
            //写入参数
            try
            {
                using (Stream stream = webReq.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)webReq.GetResponse())
                {
                    // HttpWebRequest throws WebException on non-success status codes, so only
                    // successful replies reach the deserializer.
                    result = JsonConvert.DeserializeObject<ServiceReturnObject>(new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                (ex as WebException)?.Response?.Close();
                // Any failure, whether network, HTTP status or JSON, is logged and turned into a
                // null result.
                WriteLogs(ex.Message);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// 服务验证的password进行Md5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string UserMd5(string str)
        {
            string pwd = "";
            MD5 md5 = MD5.Create();
            byte[] s = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
            for (int i = 0; i < s.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest yields a
                // 32-character string.
                pwd = pwd + s[i].ToString("x2");
            }
            return pwd;
        }

        /// <summary>
        /// 生成2048位私钥公钥用于数据加密
        /// </summary>
        public static void CreateRSAKey()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048);
            // The private key is kept in .NET XML form because RSADecrypt loads it with
            // FromXmlString.
            g_privateKey = rsa.ToXmlString(true);
            g_publicKey = rsa.ToXmlString(false);
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(g_publicKey);

            // Sign 1 makes BouncyCastle read the base64 bytes as a positive big-endian magnitude,
            // so a leading byte of 0x80 or more is not taken as negative.
            BigInteger Modulus = new BigInteger(1,Convert.FromBase64String(xml.DocumentElement.GetElementsByTagName("Modulus")[0].InnerText));
            BigInteger Exponent = new BigInteger(1,Convert.FromBase64String(xml.DocumentElement.GetElementsByTagName("Exponent")[0].InnerText));
            AsymmetricKeyParameter Key = new RsaKeyParameters(false, Modulus, Exponent);
            // The XML public key is overwritten with the DER SubjectPublicKeyInfo encoding in
            // base64, the form a PEM public key carries between its header lines.
            g_publicKey = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(Key).ToAsn1Object().GetDerEncoded());
        }

        /// <summary>
        /// 公钥加密方式解密
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string RSADecrypt(string data)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(g_privateKey);
            // False selects PKCS#1 v1.5 padding. The plaintext is returned base64-encoded, not as
            // text.
            return Convert.ToBase64String(rsa.Decrypt(Convert.FromBase64String(data), false));
        }

        /// <summary>
        /// AES解密思想
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string AesDecrypt(string str, string key)
        {
            // Null or empty input returns null without touching the key.
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Convert.FromBase64String(str);

            // The key bytes are the UTF-8 bytes of the key string and must total 16, 24 or 32
            // bytes; a 16-character ASCII key gives AES-128. ECB mode needs no IV.
            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateDecryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// Decodes base64 text with the given encoding, e.g. "aGk=" with UTF-8 gives "hi". Input
        /// that is not valid base64 is returned unchanged, so callers cannot tell decoded text from
        /// a passthrough.
        /// </summary>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            string decode = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encodeType.GetString(bytes);
            }
            catch
            {
                decode = result;
            }
            return decode;
        }


        #region 获取硬件信息
        /// <summary>
        /// 获取机器mac地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacAddress()
        {
            try
            {
                string macAddress = string.Empty;
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    // Every enabled adapter overwrites the value, so the last enabled adapter in
                    // enumeration order wins. The result is empty when none are enabled.
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        macAddress = mo["MacAddress"].ToString();
                    }
                }
                return macAddress;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        public static String GetDiskID()
        {
            try
            {
                string HardDiskID = String.Empty;
                ManagementClass mc = new ManagementClass("Win32_DiskDrive");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // Each drive overwrites the value, so the model of the last enumerated drive
                    // is returned. A null property throws and yields "unknown".
                    HardDiskID = mo.Properties["Model"].Value.ToString();
                }
                return HardDiskID;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// 获取CPU序列号
        /// </summary>
        /// <returns></returns>
        public static string GetCpuID()
        {
            try
            {
                string cpuInfo = string.Empty;//cpu序列号
                ManagementClass mc = new ManagementClass("Win32_Processor");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // With several processors, the last one's ProcessorId is returned.
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
                return cpuInfo;
            }
            catch
            {
                return "unknown";
            }
        }

        /// <summary>
        /// 获取主板MainBoard 的Seriaial ( 序列号 )
        /// </summary>
        /// <returns></returns>
        public static string GetMotherBoardID()
        {
            try
            {
                ManagementClass mc = new ManagementClass("Win32_BaseBoard");
                ManagementObjectCollection moc = mc.GetInstances();
                String strMotherBoardID = null;
                foreach (ManagementObject mo in moc)
                {
                    strMotherBoardID = mo.Properties["SerialNumber"].Value.ToString();
                    // Only the first board is read; with no instances the method returns null, not
                    // "unknown".
                    break;
                }
                return strMotherBoardID;
            }
            catch
            {
                return "unknown";
            }
        }
        #endregion

        #region 获取orgid或者userid
        /// <summary>
        /// 获取orgid或者userid
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GetOrgorUserID(string username, string password)
        {
            string result = string.Empty;
            WriteLogs("GetOrgorUserID");
            try
            {
                // The username is URL-escaped; the password travels only as its MD5 hex digest.
                string url = UserLoginUrl + Uri.EscapeDataString(username) + "&password=" + CommonHelper.UserMd5(password);
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(url);//指定要请求的url地址
                // Logs the URL prefix and username only, leaving the password hash out of the log.
                WriteLogs(UserLoginUrl + username);
                webReq.Method = "GET";
                webReq.UserAgent = DefaultUserAgent;
                string responseText;
                using (WebResponse response = webReq.GetResponse())
                    responseText = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                WriteLogs(responseText);
                RootObject obj = JsonConvert.DeserializeObject<RootObject>(responseText);
                // org_id takes priority; user_id is used only when org_id is null or empty. A
                // missing data object throws, and the result stays empty.
                result = string.IsNullOrEmpty(obj.data.org_id) ? obj.data.user_id : obj.data.org_id;
            }
            catch (Exception ex)
            {
                WriteLogs(ex.Message);
            }

            // This runs after the request, so in debug mode a valid 11-character override wins
            // even over a successful server answer.
            if ("true" == g_strDebugFlag && !string.IsNullOrEmpty(Debug_orgid) && Debug_orgid.Length == 11)
            {
                result = Debug_orgid;
            }
            return result;
        }

        //该浏览器请求字符串。如果不采用该请求字符串，获取登录信息会报404错误
        private readonly static string DefaultUserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";

        /// <summary>
        /// 判断用户登录返回构造类
        /// </summary>
        public class RootObject
        {
            /// <summary>
            /// Json.NET fills these by name from the login reply; only data's two ids are read.
            /// </summary>
            public string flag { get; set; }
            public Data data { get; set; }
        }

        public class Data
        {
            public string org_id { get; set; }
            public string user_id { get; set; }
        }
        #endregion
    }
}
