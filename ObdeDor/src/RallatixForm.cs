using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DSkin.DirectUI;

namespace ObdeDor
{
    /// <summary>
    /// 服宝主窗口: shows the page URL in the browser with the pages of ObdeDor.Pages.
    /// </summary>
    public class RallatixForm : DSkin.Forms.DSkinForm
    {
        public MiniblinkBrowser Browser { get; } = new MiniblinkBrowser { Dock = DockStyle.Fill };

        public RallatixForm(string url)
        {
            Name = "RallatixForm";
            Text = "服宝智能机器人";
            FormBorderStyle = FormBorderStyle.Sizable;
            ClientSize = new System.Drawing.Size(900, 620);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(Browser);
            Browser.LoadUrl(url);
            SocketServer server = new SocketServer();
            server.T3msginput += T3msginput;
            server.Start();
            if (rallatixMain.t3_msg.Count > 0)
            {
                Report(rallatixMain.t3_msg);
            }
            new Thread(new Usage_info { type = "start" }.Send_Start_Exit) { IsBackground = true }.Start();
            FormClosed += (s, e) => new Usage_info { type = "exit" }.Send_Start_Exit();
        }

        /// <summary>
        /// A T3/T6 message while the robot runs: it becomes the launch message, is reported, and
        /// the window comes forward.
        /// </summary>
        private void T3msginput(object t3msg)
        {
            Dictionary<string, string> msg = new Dictionary<string, string>((Dictionary<string, string>)t3msg);
            rallatixMain.t3_msg = msg;
            Report(msg);
            BeginInvoke(new Action(() =>
            {
                WindowState = FormWindowState.Normal;
                Activate();
            }));
        }

        /// <summary>
        /// Sends the usage report of a launch message, off the UI thread.
        /// </summary>
        private static void Report(Dictionary<string, string> msg)
        {
            rallatixMain.cAcc_Id = msg["cAcc_Id"];
            Usage_info info = new Usage_info
            {
                CAcc_Id = msg["cAcc_Id"],
                IYear = msg["iYear"],
                CUser_Id = msg["cUser_Id"],
                CSub_id = msg["cSub_id"],
                CAuth = msg["cAuth"],
                CSource = msg["cSource"],
                CTime = msg["cTime"]
            };
            new Thread(info.Start) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        public static void DeleteDir(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
