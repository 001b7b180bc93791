using System.IO;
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
        }

        /// <summary>
        /// 删除文件或文件夹
        /// </summary>
        public static void DelectDir(string path)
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
