/*
 * Passes a set of account and user fields, as one JSON string, to a separate executable kept in a
 * "Rallatix" folder beside this component's folder, and exposes that as a COM-callable method.
 * T3_rallatix builds the JSON with Json and JsonEscape. If a process with the executable's name is
 * running, Start opens a loopback TCP socket and ClientSendMsg writes the JSON to it. Otherwise
 * the executable is launched with the JSON as a single quoted command-line argument, and its files
 * are copied in first when the executable is missing. The socket and its background reader thread
 * live in instance fields that each Start call replaces.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;

namespace lanviria
{
    [Guid("AD7CB3E3-9B9B-44AF-A9A6-5A3AB8BFFF14")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ComVisible(true)]
    public class Lanviria_Class
    {
        /// <summary>
        /// Returns 0 on every path that completes, so the caller cannot tell whether the message
        /// was sent or the program was launched. Exceptions from Process.Start, or from Send in
        /// ClientSendMsg, are not caught and reach the caller.
        /// </summary>
        public int T3_rallatix(string cAcc_Id, string iYear, string cUser_Id, string cSub_id, string cAuth, string cSource, string cTime, string code = "", string expand1 = "", string expand2 = "", string expand3 = "")
        {

            string strUpPath = GetUPPath();
            // With a parent folder of C:\App, the path becomes C:\App\Rallatix\服宝智能机器人.exe.
            strUpPath = strUpPath + "\\Rallatix\\服宝智能机器人.exe";
            // The message always carries msgsource "T3msg" followed by the eleven arguments in a
            // fixed order.
            string s_arg = Json("T3msg", cAcc_Id, iYear, cUser_Id, cSub_id, cAuth, cSource, cTime, code, expand1, expand2, expand3);
            // The started program takes its folder from the path it is started by, so that path
            // uses the system's separator (under Mono a "\" would not count as one).
            if (File.Exists(strUpPath))
            {
                // ProcessName has no ".exe" suffix, and the match is exact. Any running process
                // with that name counts, wherever its file is, and the first match ends the
                // search.
                Process[] ps = Process.GetProcesses();
                foreach (Process p in ps)
                {
                    if (p.ProcessName == "服宝智能机器人")
                    {
                        // A failed connect is swallowed in Start, and ClientSendMsg then sends
                        // nothing, so the COM call still returns.
                        Start();
                        ClientSendMsg(s_arg);
                        return 0;
                    }
                }
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = strUpPath.Replace('\\', Path.DirectorySeparatorChar);
                // The JSON follows a "-T3msg" switch. QuoteArgument wraps it so that its quotes
                // and backslashes arrive as one unchanged argument.
                psi.Arguments = "-T3msg " + QuoteArgument(s_arg);
                psi.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(psi);
            }
            else
            {
                // Files are copied only when the executable is absent, so an existing installation
                // is never refreshed here.
                CopyRobotFiles();
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = strUpPath.Replace('\\', Path.DirectorySeparatorChar);
                psi.Arguments = "-T3msg " + QuoteArgument(s_arg);
                psi.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(psi);
            }
            return 0;
        }
        /// <summary>
        /// Copies a fixed list of files one by one. A file missing from the source folder, or a
        /// copy that fails, is skipped without notice, so the launch that follows can still fail if
        /// the executable itself was not copied.
        /// </summary>
        private void CopyRobotFiles()
        {
            List<string> list = new List<string>();
            list.Add(@"CFLite.dll");
            list.Add(@"FSLib.Extension.dll");
            list.Add(@"FSLib.Extension.xml");
            list.Add(@"FSLib.Network.dll");
            list.Add(@"FSLib.Network.xml");
            list.Add(@"RallatixSystem.ini");
            list.Add(@"novice.xml");
            list.Add(@"ICSharpCode.SharpZipLib.dll");
            list.Add(@"LayeredSkin.dll");
            list.Add(@"lemma.db");
            list.Add(@"SQLite.Interop.dll");
            list.Add(@"System.Data.SQLite.dll");
            list.Add(@"System.Data.SQLite.dll.config");
            list.Add(@"System.Data.SQLite.xml");
            list.Add(@"ThoughtWorks.QRCode.dll");
            list.Add(@"服宝福袋.exe");
            list.Add(@"senior.xml");
            list.Add(@"icudt40.dll");
            list.Add(@"icuin40.dll");
            list.Add(@"icuuc40.dll");
            list.Add(@"JavaScriptCore.dll");
            list.Add(@"libcurl.dll");
            list.Add(@"libeay32.dll");
            list.Add(@"libexslt.dll");
            list.Add(@"libxml2.dll");
            list.Add(@"libxslt.dll");
            list.Add(@"Newtonsoft.Json.dll");
            list.Add(@"Newtonsoft.Json.xml");
            list.Add(@"objc.dll");
            list.Add(@"pthreadVC2.dll");
            list.Add(@"SQLite3.dll");
            list.Add(@"ssleay32.dll");
            list.Add(@"stdole.dll");
            list.Add(@"vocabulary_entry.xml");
            list.Add(@"WebKit.dll");
            list.Add(@"WebKit.Interop.dll");
            list.Add(@"WebKitBrowser.dll");
            list.Add(@"WebKitBrowser.dll.manifest");
            list.Add(@"服宝智能机器人.exe");
            list.Add(@"DSkin.dll");
            list.Add(@"System.Management.dll");
            list.Add(@"Lanmeria.TP.DataExport.Common.dll");
            list.Add(@"BouncyCastle.Crypto.dll");
            list.Add(@"System.ServiceProcess.dll");

            string up = GetUPPath();//获取上级目录
            string dir = up + "\\Rallatix" ;
            if (!Directory.Exists(dir)) { //没有标题目录则新建之
                Directory.CreateDirectory(dir);
            }
            // The source files are taken from the folder this component loads from, while the
            // destination is a sibling "Rallatix" folder under the parent directory.
            string currentDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;//当前目录;
            foreach (string s in list)
            {
                // No separator is inserted here, so this relies on ApplicationBase ending with
                // one, as the trimming in GetUPPath also expects.
                string source = currentDir + s;
                string dest = dir + "\\" + s;
                CopyFile(source, dest);
            }
        }//更新Fubao
        /// <summary>
        /// 文件拷贝
        /// </summary>
        /// <param name="sourceFile">源文件</param>
        /// <param name="destinationFile">目标文件</param>
        private void CopyFile(string sourceFile, string destinationFile)
        {
            try
            {
                FileInfo fi = new FileInfo(sourceFile);
                if (fi.Exists)
                {
                    // Passing true overwrites a destination file that already exists.
                    fi.CopyTo(destinationFile, true);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获取当前的上级目录
        /// </summary>
        private static string GetUPPath()
        {
            // Without the trim, GetParent of "C:\App\Bin\" would return C:\App\Bin itself. Trimmed
            // to "C:\App\Bin", its parent is C:\App.
            string baseDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase.TrimEnd(Path.DirectorySeparatorChar);
            string up = Directory.GetParent(baseDir).FullName;
            return up;
        }
        // 启动时对接 即双方交互信息
        private void Start()
        {
            // The socket of an earlier call is closed, which also ends its reader thread.
            clientSocket?.Close();
            // This is an IPv4 connection to port 5421 on the local machine only.
            clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ip = IPAddress.Parse("127.0.0.1");
            IPEndPoint point = new IPEndPoint(ip, 5421);
            try
            {
                clientSocket.Connect(point);
            }
            catch
            {
            }
            // The reader thread starts even when Connect failed. Its first Receive then throws,
            // and it returns at once. As a background thread, it does not keep the host process
            // alive.
            threadServer = new Thread(RecMsg);
            threadServer.IsBackground = true;
            threadServer.Start();
        }
        // 接收服务端发送消息的方法
        private void RecMsg()
        {
            while (true)
            {
                // A single Receive returns whatever bytes have arrived, up to 1 MB, so one message
                // from the peer can span several reads.
                byte[] buff = new byte[1024 * 1024];
                int length = 0;
                try
                {
                    length = clientSocket.Receive(buff);
                }
                catch
                {
                    //这样server端是异常情况退出， 客户端直接退出
                    return;
                }
                // A zero-length read means the peer closed the connection normally.
                if (length == 0)
                {
                    return;
                }
                string msg = Encoding.UTF8.GetString(buff, 0, length);

            }
        }
        //发送信息
        private void ClientSendMsg(string msg)
        {
            byte[] buff = Encoding.UTF8.GetBytes(msg);
            // Connected reflects the last socket operation, so a failed Connect skips the send. A
            // peer that closed later is noticed only when Send throws.
            if (clientSocket.Connected)
            {
                clientSocket.Send(buff);
            }
        }
        /// <summary>
        /// These fields are replaced on each Start call, after the earlier socket is closed.
        /// </summary>
        private Socket clientSocket = null;
        private Thread threadServer = null;
        /// <summary>
        /// Applies the Windows command-line quoting rules. Backslashes stay literal unless a quote
        /// follows them. When one does, n backslashes become 2n+1 and then the quote. For example,
        /// a\"b becomes "a\\\"b" and abc\ becomes "abc\\".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append('"');
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so that the closing quote appended next is not read
            // as escaped.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '"' || c == '\\')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c < 0x20)
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装json
        /// </summary>
        public string Json(string msgsource, string cAcc_Id, string iYear, string cUser_Id, string cSub_id, string cAuth, string
        cSource, string cTime, string code, string expand1, string expand2, string expand3)
        {
            // Builds a flat JSON object with twelve keys in a fixed order. Every value is written
            // as a quoted string, iYear included. For example, cAcc_Id "001" yields
            // "cAcc_Id":"001".
            StringBuilder Json = new StringBuilder();
            Json.Append("{");
            Json.Append("\"msgsource\":\"");
            Json.Append(JsonEscape(msgsource) + "\",");

            Json.Append("\"cAcc_Id\":\"");
            Json.Append(JsonEscape(cAcc_Id) + "\",");

            Json.Append("\"iYear\":\"");
            Json.Append(JsonEscape(iYear) + "\",");

            Json.Append("\"cUser_Id\":\"");
            Json.Append(JsonEscape(cUser_Id) + "\",");

            Json.Append("\"cSub_id\":\"");
            Json.Append(JsonEscape(cSub_id) + "\",");

            Json.Append("\"cAuth\":\"");
            Json.Append(JsonEscape(cAuth) + "\",");


            Json.Append("\"cSource\":\"");
            Json.Append(JsonEscape(cSource) + "\",");


            Json.Append("\"cTime\":\"");
            Json.Append(JsonEscape(cTime) + "\",");

            Json.Append("\"code\":\"");
            Json.Append(JsonEscape(code) + "\",");

            Json.Append("\"expand1\":\"");
            Json.Append(JsonEscape(expand1) + "\",");

            Json.Append("\"expand2\":\"");
            Json.Append(JsonEscape(expand2) + "\",");

            Json.Append("\"expand3\":\"");
            // The last pair has no trailing comma, so the object stays valid JSON.
            Json.Append(JsonEscape(expand3) + "\"");

            Json.Append("}");
            string jsonString = Json.ToString();
            return jsonString;
        }
    }
}
