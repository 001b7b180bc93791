/*
 * Holds fixed byte codes for message options and value-type tags, a few buffer sizes, and static
 * host settings. It also manages the base directory used for log files. The class is a singleton,
 * and its static initializers read VirtualPath and WebPort from any current web request when the
 * type is first touched. Outside a web host these stay an empty string and zero. LoggerAdapter
 * relies on BaseFilePath and getAbsolutePath, which derives a Log folder next to the executable
 * the first time it is called with no base path set.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.IO;
namespace ReportTax.Log
{
    /// <summary>
    /// Constants 的摘要说明。
    /// </summary>
    public sealed class Constants
    {
        /// <summary>
        /// Message and connection kind codes are compared by value, so changing a number breaks
        /// anything that writes or reads it.
        /// </summary>
        public const byte TCP = 1;
        public const byte PING = 3;
        public const byte MUTICAST = 55;
        public const byte UDP = 66;
        public const byte REGISTER = 99;
        public const byte REGISTER_IN = 100;
        public const byte REGISTER_OUT = 101;
        /// <summary>
        /// 表示测试
        /// </summary>
        public const byte TEST = 77;
        /// <summary>
        /// 表示测试通过,一般使用它
        /// </summary>
        public const byte TEST_OK = 79;
        /// <summary>
        /// 表示UDP通讯中不用的对象
        /// </summary>
        public const byte NO_USE = 0;

        /// <summary>
        /// 应用程序连接服务器使用长连接模式
        /// </summary>
        public const byte LONG_CONN = 102;
        /// <summary>
        /// 应用程序连接服务器使用短连接模式
        /// </summary>
        public const byte SHORT_CONN = 103;

        /// <summary>
        /// 在Web调用中使用
        /// </summary>
        public const byte WEBCALL = 104;
        /// <summary>
        /// 表示不在Web中调用，只有通过socket调用
        /// </summary>
        public const byte NOT_WEBCALL = 105;

        /// <summary>
        /// //每次都中网站上重新请求服务的得到地址
        /// </summary>
        public const byte NEWCONN = 106;

        /// <summary>
        /// 不必每次都创建
        /// </summary>
        public const byte NOT_NEWCONN = 107;

        /// <summary>
        /// 是否需要加密0
        /// </summary>
        public const byte ENCRYPT_FLAG_NO = 2;
        public const byte ENCRYPT_FLAG_YES = 1;
        /// <summary>
        /// 压缩标识位
        /// </summary>
        public const byte COMPRESS_FLAG_NO = 0;
        /// <summary>
        /// Compression levels run from 0 for none through 3 for best speed.
        /// </summary>
        public const byte COMPRESS_FLAG_DefaultCompress = 1;
        public const byte COMPRESS_FLAG_BestCompress = 2;
        public const byte COMPRESS_FLAG_BestSpeed = 3;

        /// <summary>
        /// These yes/no pairs and the ones below use 1 for yes and 0 for no.
        /// </summary>
        public const byte SYNC_YES = 1;
        public const byte SYNC_NO = 0;

        public const byte BROADCAST_YES = 1;
        public const byte BROADCAST_NO = 0;
        /// <summary>
        /// 是否抛异常
        /// </summary>
        public const byte THROWEXCEPTION_YES = 1;
        public const byte THROWEXCEPTION_NO = 0;


        public const byte MCAST_YES = 1;
        public const byte MCAST_NO = 0;

        public const byte SUCCESS_YES = 1;
        public const byte SUCCESS_NO = 0;

        public const byte REQUEST_YES = 1;
        public const byte REQUEST_NO = 0;
        /// <summary>
        /// 第二次验证码
        /// </summary>
        public const byte VALIDLE_SECOND = 103;
        /// <summary>
        /// 第三次验证码
        /// </summary>
        public const byte VALIDLE_THIRD = 78;



        //TYPE 分类
        public const byte TYPE_OBJECT   = 0;
        /// <summary>
        /// Value-type tags run consecutively from 0 for object, above, up to 19 for bool with no
        /// gaps, so a tag fits in one byte.
        /// </summary>
        public const byte TYPE_EVENT    = 1;
        public const byte TYPE_BYTES    = 2;
        public const byte TYPE_BYTE     = 3;
        public const byte TYPE_CHAR     = 4;
        public const byte TYPE_DATETIME = 5;
        public const byte TYPE_DBNull   = 6;
        public const byte TYPE_Decimal  = 7;
        public const byte TYPE_DOUBLE   = 8;
        public const byte TYPE_Empty    = 9;
        public const byte TYPE_Int16    = 10;
        public const byte TYPE_Int32    = 11;
        public const byte TYPE_Int64    = 12;
        public const byte TYPE_SByte    = 13;
        public const byte TYPE_Single   = 14;
        public const byte TYPE_String   = 15;
        public const byte TYPE_UInt16   = 16;
        public const byte TYPE_UInt32   = 17;
        public const byte TYPE_UInt64   = 18;
        public const byte TYPE_Bool = 19;

        /// <summary>
        /// UDP时用到的缓冲区大小
        /// </summary>
        public const int MTU = 1492;
        public const int Peedtime = 30;

        /// <summary>
        /// Mutable static default for the receive buffer, 2048 bytes.
        /// </summary>
        public static int receiveBufferSize = 2048;//2*1024

        #region 系统widows运行模式以及配置
        /// <summary>
        /// 应用程序运行在服务器上
        /// </summary>
        public static bool CallInWebServer = false;

        /// <summary>
        /// please be attention the "CallInWebServer" ,one is the webroot  ,a other one is simillar but it is binGG
        /// </summary>
        public static string WebRootPath = "";

        /// <summary>
        /// true前提是认为进程中能够找到所有被引用的外部资源

        /// </summary>
        public static bool ServiceContainerInCurProcess = false;
        /// <summary>
        /// whether work in design time
        /// </summary>
        public static bool designTime = false;
        /// <summary>
        /// what's the config file for the webapp
        /// </summary>
        public static string ServiceConfigFile = "/config/services.xml";//web config file
        /// <summary>
        /// is load the schedule service
        /// </summary>
        public static bool LoadScheduleService = true;

        /// <summary>
        /// This stays null unless LookUpWebApplicationConfig finds a current HTTP context.
        /// </summary>
        public static Uri WebUri = null;

        /// <summary>
        /// Static initializers run once, on first use of the type, so these capture whatever
        /// request context exists at that moment and are not refreshed later.
        /// </summary>
        public static  string VirtualPath = GetVirtualPath();
        public static int WebPort = GetWebPort();

        public static List<string> WebAppUriList = new List<string>();
        #endregion

        //单件
        private static readonly Constants instance = new Constants();
        /// <summary>
        /// A single instance is created during type initialization, after the static fields
        /// declared above it.
        /// </summary>
        public static Constants Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// The constructor only ensures the base directory exists; at that point baseFilePath has
        /// not been assigned yet.
        /// </summary>
        private Constants()
        {
            EnsureBaseFileName();
        }

        #region operate web server
        /// <summary>
        /// When a current HTTP context exists, it marks the process as web-hosted and records the
        /// physical application root and request URL. Any exception goes only to the console.
        /// </summary>
        private void LookUpWebApplicationConfig()
        {
            try
            {
                System.Web.HttpContext context = System.Web.HttpContext.Current;
                if(context != null)
                {
                    CallInWebServer = true;
                    WebRootPath = context.Request.PhysicalApplicationPath;
                    WebUri = context.Request.Url;
                }                           
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
        #endregion
        /// <summary>
        /// if the log is to store in the file , we have to get the dictory where the file will to put on.
        /// </summary>
        private void lookUpBaseFileName()
        {
            // In web mode the site root is mapped, its last two characters are dropped and the
            // final path segment is removed, giving a sibling appServer folder. For example,
            // C:\sites\app\ becomes C:\sites\ap, then C:\sites, then C:\sites\appServer\.
            try
            {
                if (CallInWebServer)
                {
                    baseFilePath = System.Web.HttpContext.Current.Server.MapPath("~/");
                    baseFilePath = baseFilePath.Remove(baseFilePath.Length - 2);
                    string[] split = baseFilePath.Split('\\');
                    string dire = "";
                    for (int i = 0; i < split.Length - 1; i++)
                    {
                        if (i != 0)
                            dire += "\\";
                        dire += split[i];
                    }
                    baseFilePath = dire + "\\appServer\\";
                }

                // If no folder was set, or the computed one does not exist, it falls back to the
                // parent of the application's base directory.
                if (baseFilePath == null || !Directory.Exists(baseFilePath))
                {
                    //get the default path.
                    baseFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Configure baseFilePath with the setting value, if it was 
        /// not set yet(is null), it will be dectected automatically.
        /// </summary>
        private void EnsureBaseFileName()
        {
            // It acts only when a non-blank path is already set, and creation errors are
            // swallowed, so the directory can still be missing afterwards.
            if (baseFilePath != null && baseFilePath.Trim().Length > 0) //if the property does not set-up, it was null.
            {
                if (!Directory.Exists(baseFilePath))
                {
                    try
                    {
                        Directory.CreateDirectory(baseFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Shared backing field, null until it is set through BaseFilePath, Configuate or the first
        /// call to getAbsolutePath.
        /// </summary>
        private static string baseFilePath;

        public static string BaseFilePath
        {
            get
            {
                return baseFilePath;
            }
            set
            {
                baseFilePath = value;
            }
        }


        /// <summary>
        /// With no base path, it takes the executing assembly's full path and replaces
        /// ReportTax.exe with Log, so C:\App\ReportTax.exe becomes C:\App\Log. The result is cached
        /// in baseFilePath and also used by LoggerAdapter for later calls.
        /// </summary>
        public static string getAbsolutePath(string path)
        {
            if (baseFilePath == null || baseFilePath.Length < 1)
            {
                baseFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                baseFilePath = baseFilePath.Replace("ReportTax.exe", "Log");
            }
            // Assembly.Location can be empty, and in that case the relative path is returned
            // unchanged.
            if (baseFilePath == null || baseFilePath.Length < 1)//在读写xml时不在windows环境下时用
                return path;


            // Path.Combine returns path as given when it is already rooted, ignoring the base.
            string newpath = Path.Combine(baseFilePath, path);
            return newpath;
        }

        /// <summary>
        /// Only an existing directory is accepted; null or missing paths leave the current base
        /// unchanged.
        /// </summary>
        public static void Configuate(string path)
        {
            if (path != null && Directory.Exists(path))
            {
                baseFilePath = path;
            }
        }

        /// <summary>
        /// It resolves the local host name and keeps overwriting ipStr, so the last IPv4 address in
        /// the list wins, or the result is an empty string when there is none.
        /// </summary>
        public static string GetWebIP()
        {
            string Address = System.Net.Dns.GetHostName();//将本机名存入Address
            System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(Address);//根据主机名或IP地址获取IPHostEntry
            string ipStr = string.Empty;//将ipStr初始为空
            if (ipHostEntry.AddressList.Length > 0)
            {
                for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
                {
                    if (ipHostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipStr = ipHostEntry.AddressList[i].ToString();//IP的字符串形式
                    }
                }
            }
            return ipStr;
        }

        /// <summary>
        /// It prefers HttpContext.Current and otherwise looks for a context stored in the remoting
        /// CallContext under Current; it returns 0 when neither exists.
        /// </summary>
        public static int GetWebPort()
        {
            int port = 0;
            if (System.Web.HttpContext.Current != null)
            {
                port = System.Web.HttpContext.Current.Request.Url.Port;
            }
            else
            {
                //当在WebService中时：

                System.Web.HttpContext currentContext = System.Runtime.Remoting.Messaging.CallContext.GetData("Current") as System.Web.HttpContext;
                if (currentContext != null)
                {
                    port = currentContext.Request.Url.Port;
                }

            }
            return port;
        }

        /// <summary>
        /// Same lookup order as GetWebPort; the result is an empty string outside any request.
        /// </summary>
        public static string GetVirtualPath()
        {
            string virtualpath = "";

            if (System.Web.HttpContext.Current != null)
            {
                 virtualpath = System.Web.HttpContext.Current.Request.ApplicationPath;
            }
            else
            {
                System.Web.HttpContext currentContext = System.Runtime.Remoting.Messaging.CallContext.GetData("Current") as System.Web.HttpContext;
                if (currentContext != null)
                {
                     virtualpath = currentContext.Request.ApplicationPath;
                }
            }
            return virtualpath;
        }
    }
}
