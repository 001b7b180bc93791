/*
 * Keeps process-wide settings and protocol byte codes as static members, with a
 * private-constructor singleton built when the type is first initialized. The base directory for
 * file paths lives in the shared field baseFilePath. Configuate and the BaseFilePath setter write
 * it, getAbsolutePath fills it lazily from the assembly location when it is empty and combines
 * relative paths against it, and the constructor tries to create that directory. The web helpers
 * read HttpContext.Current, falling back to an HttpContext stored in the remoting CallContext
 * under "Current". VirtualPath and WebPort are computed once by static initializers, so they
 * reflect whatever request context exists when the type is first touched.
 */
namespace cspinterface.Base
{
    #region using

    using System;
    using System.Web;
    using System.Collections.Generic;
    #endregion

    /// <summary> 
    /// 全局常量
    /// </summary>
    public sealed class Constants
    {
        /// <summary>
        /// Reachable only through Instance; the runtime runs it once, during static initialization,
        /// in the textual order of the static field initializers.
        /// </summary>
        private Constants()
        {
            // Runs during static initialization, before any code can have assigned baseFilePath,
            // so at this point the check inside sees null and creates nothing.
            EnsureBaseFileName();
        }

        /// <summary>
        /// 以配置的目录（未配置时为程序集所在目录下的Log目录）为基准，返回指定路径的物理路径。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getAbsolutePath(string path)
        {
            // Lazy default: when no base directory is configured, derive one from the loaded
            // assembly's file path and keep it in the shared field, so later calls and
            // BaseFilePath see the same value.
            if (baseFilePath == null || baseFilePath.Length < 1)
            {
                baseFilePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                // Swaps the file name for a Log folder, e.g. C:\app\bin\cspinterface.dll becomes
                // C:\app\bin\Log; if the assembly file has another name, nothing is replaced and
                // the full file path becomes the base.
                baseFilePath = baseFilePath.Replace("cspinterface.dll", "Log");
            }
            // Covers a base that is still empty after the fallback, e.g. Location is an empty
            // string for an assembly loaded from bytes; the caller's path is then returned
            // unchanged.
            if (baseFilePath == null || baseFilePath.Length < 1)
            {
                return path;
            }

            // Path.Combine returns path itself when path is rooted, so absolute inputs bypass the
            // base directory; no directory is created here.
            string filePath = System.IO.Path.Combine(baseFilePath, path);

            return filePath;
        }

        /// <summary>
        /// 配置
        /// </summary>
        /// <param name="path"></param>
        public static void Configuate(string path)
        {

            {
                // Only an existing directory is accepted; a null or missing path silently leaves
                // the previous base in place, unlike the BaseFilePath setter, which stores any
                // value.
                if (path != null && System.IO.Directory.Exists(path))
                {
                    baseFilePath = path;
                }
            }

        }

        /// <summary>
        /// 配置
        /// </summary>
        private void LookUpWebApplicationConfig()
        {
            // Detects hosting under ASP.NET by the presence of a current request and records its
            // root path and URL in shared static fields; failures are only written to the console.
            try
            {
                HttpContext httpContext = HttpContext.Current;
                if (httpContext != null)
                {
                    Constants.CallInWebServer = true;
                    Constants.WebRootPath = httpContext.Request.PhysicalApplicationPath;
                    WebUri = httpContext.Request.Url;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 配置
        /// </summary>
        private void lookUpBaseFileName()
        {
            try
            {
                if (CallInWebServer)
                {
                    // For a site root mapped as C:\sites\web\, the steps below produce
                    // C:\sites\appServer\, a sibling of the site folder.
                    baseFilePath = HttpContext.Current.Server.MapPath("~/");
                    // Drops the last two characters: C:\sites\web\ (13 chars) becomes C:\sites\we,
                    // removing the trailing separator and one letter of the last folder name.
                    baseFilePath = baseFilePath.Remove(baseFilePath.Length - 2);
                    string[] strs = baseFilePath.Split('\\');
                    string dir = "";
                    // Rejoins every segment except the last, so C:\sites\we becomes C:\sites, and
                    // the truncated folder name is discarded; separators go only between segments.
                    for (int i = 0; i < strs.Length - 1; i++)
                    {
                        if (i != 0)
                        {
                            dir += '\\';
                        }
                        dir += strs[i];
                    }
                    baseFilePath = dir + @"\appServer\";
                }
                // Also applies outside a web server: a base that is unset or points to a missing
                // directory, including the computed appServer folder, is replaced by the parent of
                // the application base directory.
                if (baseFilePath == null || !System.IO.Directory.Exists(baseFilePath))
                {
                    baseFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"..\");
                }
            }
            catch (Exception ex)
            {
                // Errors, such as MapPath with no current request, are swallowed, and baseFilePath
                // keeps whatever was assigned before the failure.
                Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// 配置
        /// </summary>
        private void EnsureBaseFileName()
        {

            // Whitespace-only paths count as unset, so no directory is created for them.
            if (baseFilePath != null && baseFilePath.Trim().Length > 0)
            {
                if (!System.IO.Directory.Exists(baseFilePath))
                {
                    try
                    {
                        // CreateDirectory also builds missing parent folders; a failure is ignored
                        // and the path stays configured even if the folder does not exist.
                        System.IO.Directory.CreateDirectory(baseFilePath);
                    }
                    catch (Exception)
                    {
                        // 没有权限
                    }
                }
            }

        }

        /// <summary>
        /// Shared by every method here and by outside code through BaseFilePath; null until
        /// configured or until getAbsolutePath fills it.
        /// </summary>
        private static string baseFilePath;

        /// <summary>
        /// 配置
        /// </summary>
        public static string BaseFilePath
        {

            // No validation: any string, including null or a missing directory, is stored, and a
            // null or empty value makes the next getAbsolutePath call re-derive the default.
            set { Constants.baseFilePath = value; }
            get { return Constants.baseFilePath; }
        }

        #region 服务器ip/port

        /// <summary>
        /// Public and writable, so a change affects every reader in the process from then on.
        /// </summary>
        public static int receiveBufferSize = 2048;

        #endregion


        /// <summary>
        /// 单例模式中的实例
        /// </summary>
        private static readonly Constants instance = new Constants();

        /// <summary>
        /// 获取
        /// </summary>
        public static Constants Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// TCP协议
        /// </summary>
        public const byte TCP = 0x01;

        /// <summary>
        /// PING协议
        /// </summary>
        public const byte PING = 0x03;


        /// <summary>
        /// MUTICAST组播
        /// </summary>
        public const byte MUTICAST = 0x37;

        /// <summary>
        /// UDP协议
        /// </summary>
        public const byte UDP = 0x42;

        /// <summary>
        /// 客户端注册
        /// </summary>
        public const byte REGISTER = 0x63;

        /// <summary>
        /// 客户端注册成功返回
        /// </summary>
        public const byte REGISTER_IN = 0x64;

        /// <summary>
        /// 客户端未注册返回
        /// </summary>
        public const byte REGISTER_OUT = 0x65;

        /// <summary>
        /// 请求测试通讯
        /// </summary>
        public const byte TEST = 0x4D;

        /// <summary>
        /// 通讯测试成功
        /// </summary>
        public const byte TEST_OK = 0x4F;

        /// <summary>
        /// 未使用
        /// </summary>
        public const byte NO_USE = 0x00;

        /// <summary>
        /// 长连接
        /// </summary>
        public const byte LONG_CONN = 0x66;

        /// <summary>
        /// 短连接
        /// </summary>
        public const byte SHORT_CONN = 0x67;

        /// <summary>
        /// 短连接标识
        /// </summary>
        public const byte WEBCALL = 0x68;

        /// <summary>
        /// 长连接标识
        /// </summary>
        public const byte NOT_WEBCALL = 0x69;

        /// <summary>
        /// 新连接
        /// </summary>
        public const byte NEWCONN = 0x6A;

        /// <summary>
        /// 旧连接
        /// </summary>
        public const byte NOT_NEWCONN = 0x6B;



        /// <summary>
        /// 加密标识
        /// </summary>
        public const byte ENCRYPT_FLAG_NO = 0x02;

        /// <summary>
        /// 加密标识
        /// </summary>
        public const byte ENCRYPT_FLAG_YES = 0x01;

        /// <summary>
        /// 是否压缩
        /// </summary>
        public const byte COMPRESS_FLAG_NO = 0x00;

        /// <summary>
        /// 默认压缩
        /// </summary>
        public const byte COMPRESS_FLAG_DefaultCompress = 0x01;

        /// <summary>
        /// 最大压缩
        /// </summary>
        public const byte COMPRESS_FLAG_BestCompress = 0x02;

        /// <summary>
        /// 最快速度
        /// </summary>
        public const byte COMPRESS_FLAG_BestSpeed = 0x03;

        /// <summary>
        /// 同步请求成功
        /// </summary>
        public const byte SYNC_YES = 0x01;

        /// <summary>
        /// 异步请求成功
        /// </summary>
        public const byte SYNC_NO = 0x00;

        /// <summary>
        /// 同步
        /// </summary>
        public const byte BROADCAST_YES = 0x01;

        /// <summary>
        /// 异步
        /// </summary>
        public const byte BROADCAST_NO = 0x00;

        /// <summary>
        /// 抛出异常
        /// </summary>
        public const byte THROWEXCEPTION_YES = 0x01;

        /// <summary>
        /// 未抛出异常
        /// </summary>
        public const byte THROWEXCEPTION_NO = 0x00;

        /// <summary>
        /// 进行UDP组播
        /// </summary>
        public const byte MCAST_YES = 0x01;

        /// <summary>
        /// 进行TCP广播
        /// </summary>
        public const byte MCAST_NO = 0x00;

        /// <summary>
        /// 请求成功
        /// </summary>
        public const byte SUCCESS_YES = 0x01;

        /// <summary>
        /// 请求出错
        /// </summary>
        public const byte SUCCESS_NO = 0x00;

        /// <summary>
        /// 请求成功
        /// </summary>
        public const byte REQUEST_YES = 0x01;

        /// <summary>
        /// 请求出错
        /// </summary>
        public const byte REQUEST_NO = 0x00;

        /// <summary>
        /// 第二有效验证
        /// </summary>
        public const byte VALIDLE_SECOND = 0x67;

        /// <summary>
        /// 第三有效验证
        /// </summary>
        public const byte VALIDLE_THIRD = 0x4E;

        /// <summary>
        /// 最大传输单元设置，网线，物理通道等传输所承受的最大数据，MTU通常80%传输正常
        /// </summary>
        public const int MTU = 1492;

        /// <summary>
        /// 心跳周期，一旦客户端超过这个时间没有通讯时间，将响应服务端测试，一旦出错，服务器将会将其断开
        /// 如果客户端设置心跳周期大于服务器默认的时间，将反馈错误，提示大于101秒，异常。
        /// </summary>
        public const int Peedtime = 30;



        /// <summary>
        /// Type tags take consecutive values 0x00 to 0x13 and are unique among themselves, but they
        /// overlap other groups in this class, e.g. 0x01 is also TCP and SYNC_YES.
        /// </summary>
        public const byte TYPE_OBJECT = 0x00;
        public const byte TYPE_EVENT = 0x01;
        public const byte TYPE_BYTES = 0x02;
        public const byte TYPE_BYTE = 0x03;
        public const byte TYPE_CHAR = 0x04;
        public const byte TYPE_DATETIME = 0x05;
        public const byte TYPE_DBNull = 0x06;
        public const byte TYPE_Decimal = 0x07;
        public const byte TYPE_DOUBLE = 0x08;
        public const byte TYPE_Empty = 0x09;
        public const byte TYPE_Int16 = 0x0A;
        public const byte TYPE_Int32 = 0x0B;
        public const byte TYPE_Int64 = 0x0C;
        public const byte TYPE_SByte = 0x0D;
        public const byte TYPE_Single = 0x0E;
        public const byte TYPE_String = 0x0F;
        public const byte TYPE_UInt16 = 0x10;
        public const byte TYPE_UInt32 = 0x11;
        public const byte TYPE_UInt64 = 0x12;
        public const byte TYPE_Bool = 0x13;

        #region Web部分

        /// <summary>
        /// 是否在Web服务器上运行
        /// </summary>
        public static bool CallInWebServer = false;

        /// <summary>
        /// Web服务器的根目录
        /// </summary>
        public static string WebRootPath = "";

        /// <summary>
        /// 该进程中是否包含服务容器。
        /// </summary>
        public static bool ServiceContainerInCurProcess = false;

        /// <summary>
        /// 标识是否处于设计时状态，默认为false，在VS.NET环境中应自动获得true
        /// 用于在设计时不加载资源，避免设计器出现莫名问题
        /// </summary>
        public static bool designTime = false;

        /// <summary>
        /// 服务配置文件
        /// </summary>
        public static string ServiceConfigFile = @"/config/services.xml";

        /// <summary>
        /// 加载计划任务服务：默认true，在IIS下继续加载
        /// </summary>
        public static bool LoadScheduleService = true;

        /// <summary>
        /// 保存Web应用程序的Uri
        /// </summary>
        public static Uri WebUri = null;

        /// <summary>
        /// 保存Web应用程序的虚拟路径
        /// </summary>
        public static string VirtualPath = GetVirtualPath();

        /// <summary>
        /// 保存应用程序的端口
        /// </summary>
        public static int WebPort = GetWebPort();


        /// <summary>
        /// 离线应用服务
        /// </summary>
        public static List<string> WebAppUriList = new List<string>();

        /// <summary>
        /// Web服务器IPAddress
        /// </summary>
        /// <returns></returns>
        public static string GetWebIP()
        {
            //获取本地的IP地址
            string AddressIP = string.Empty;
            // A failed DNS lookup throws out of this method, since nothing here catches it.
            string strHostName = System.Net.Dns.GetHostName();
            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);
            if (ipEntry.AddressList.Length > 0)
            {
                // No break: each IPv4 match overwrites the last, so with several IPv4 addresses
                // the final one is returned, and a host with only IPv6 addresses gets an empty
                // string.
                foreach (System.Net.IPAddress ip in ipEntry.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        AddressIP = ip.ToString();
                    }
                }
                return AddressIP;

            }
            return String.Empty;
        }

        /// <summary>
        /// Web服务器Port
        /// </summary>
        /// <returns></returns>
        public static int GetWebPort()
        {
            // 0 means no request context was found; WebPort stores this result once, at type
            // initialization.
            int iPort = 0;

            if (System.Web.HttpContext.Current != null)
            {
                iPort = System.Web.HttpContext.Current.Request.Url.Port;
            }
            else
            {
                // Fallback for code off the request thread: the as cast ignores anything stored
                // under Current that is not an HttpContext.
                System.Web.HttpContext context = System.Runtime.Remoting.Messaging.CallContext.GetData("Current") as System.Web.HttpContext;
                if (context != null)
                {
                    iPort = context.Request.Url.Port;
                }
            }

            return iPort;
        }

        /// <summary>
        /// Web应用程序的虚拟路径
        /// </summary>
        /// <returns></returns>
        public static string GetVirtualPath()
        {
            // Empty when neither HttpContext.Current nor the CallContext entry exists; like
            // WebPort, VirtualPath captures this only once.
            string ipath = "";

            if (System.Web.HttpContext.Current != null)
            {
                ipath = System.Web.HttpContext.Current.Request.ApplicationPath;
            }
            else
            {
                System.Web.HttpContext context = System.Runtime.Remoting.Messaging.CallContext.GetData("Current") as System.Web.HttpContext;
                if (context != null)
                {
                    ipath = context.Request.ApplicationPath;
                }
            }

            return ipath;
        }

        #endregion
    }
}
