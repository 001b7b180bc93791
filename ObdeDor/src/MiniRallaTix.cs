/*
 * Keeps a small always-on-top mascot window that MiniPopup bubbles place themselves around. It
 * starts 390 px left of the working area's right edge and 50 px down, scaled for DPI. Each time
 * the mouse leaves it, it moves flush to a nearby edge and swaps its image to match. A
 * double-click restores and activates the open RallatixForm and posts a click report on a
 * background thread. The two menu items write 免打扰 as "1" or "0", with a timestamp, and the menu
 * reads the value back each time it opens to tick the matching item.
 */
using FSLib.Network.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ObdeDor
{
    /// <summary>
    /// Always-on-top mascot. It snaps to screen edges when the mouse leaves it, and its right-click
    /// menu stores the 免打扰 flag in rallatix_config.db.
    /// </summary>
    public class MiniRallaTix : DSkin.Forms.DSkinForm
    {
        private System.ComponentModel.IContainer components;
        private DSkin.Controls.DSkinContextMenuStrip dSkinContextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 隐藏弹窗ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 显示弹窗ToolStripMenuItem;
        public MiniRallaTix()
        {
            InitializeComponent();
            this.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Width - 390, 50);
            // 获取缩放因子
            using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                float dpi = graphics.DpiX / 96f;
                this.MaximumSize = new Size((int)(this.Width * dpi), (int)(this.Width * dpi));
                // MaximumSize is raised first because the designer caps it at 147x70, which would
                // otherwise clamp this scaled size; at 1.5 the window becomes 220x105.
                this.Size = new Size((int)(this.Width * dpi), (int)(this.Height * dpi));
            }
        }

        /// <summary>
        /// The bottom test runs on its own, then only the first matching case of left, right and
        /// top applies. Near the bottom-left corner, X goes to 0 with robot_left and Y goes 2 px
        /// above the floor.
        /// </summary>
        private void MiniRallaTix_MouseLeave(object sender, System.EventArgs e)
        {
            //贴地显示
            if (this.Location.Y >= Screen.PrimaryScreen.WorkingArea.Height - this.Height)
            {
                this.BackgroundImage = ObdeDor.Properties.Resources.robot;
                this.Location = new Point(this.Location.X, Screen.PrimaryScreen.WorkingArea.Height - this.Height - 2);
            }
            if (this.Location.X <= 30)
            {
                this.BackgroundImage = ObdeDor.Properties.Resources.robot_left;
                this.Location = new Point(0, this.Location.Y);
            }
            else if (Screen.PrimaryScreen.WorkingArea.Width - this.Location.X <= this.Width)
            {
                this.BackgroundImage = ObdeDor.Properties.Resources.robot_right;
                this.Location = new Point(Screen.PrimaryScreen.WorkingArea.Width - this.Width, this.Location.Y);
            }
            else if (this.Location.Y <= 30)
            {
                this.BackgroundImage = ObdeDor.Properties.Resources.robot_top;
                this.Location = new Point(this.Location.X, 0);
            }
            else if (this.Location.X > 30)
            {
                if (Screen.PrimaryScreen.WorkingArea.Width - this.Location.X > this.Width)
                {
                    this.BackgroundImage = ObdeDor.Properties.Resources.robot;
                }
            }
        }
        private void MiniRallaTix_DoubleClick(object sender, EventArgs e)
        {
            // The form is found by its Name, and the click report below is sent whether or not it
            // is open.
            Form fm = Application.OpenForms["RallatixForm"];
            if (fm != null)
            {
                fm.WindowState = FormWindowState.Normal;
                fm.Activate();
            }
            new Thread(Click_rallatix) { IsBackground = true }.Start();
        }
        /// <summary>
        /// POSTs the product version and last user id to the click-rallatix endpoint on a
        /// background thread; any failure goes to the Windows event log.
        /// </summary>
        private void Click_rallatix()
        {
            try
            {
                HttpClient client = new HttpClient();
                Dictionary<string, object> content = new Dictionary<string, object>() {
                    { "product", rallatixMain.product_ver },
                    { "user_id", rallatixMain.last_id }
                };

                //正式
                HttpContext<string> rsp = client.Create<string>(HttpMethod.POST, rallatixMain.domain + "/robot/api/followrich/click-rallatix", null, content, null, null,
                    null, false, false, null, null, null, null, null, null);
                rsp.Send();
                var jString = rsp.ResponseContent.ToString();
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog Logger = new System.Diagnostics.EventLog();
                Logger.Source = "服宝智能机器人";
                Logger.WriteEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Sets 免打扰 to "0" by upsert: the INSERT ... WHERE NOT EXISTS adds the row only when it is
        /// missing, and a result of 0 is taken to mean it exists, so the UPDATE runs instead. The
        /// timestamp row is written the same way.
        /// </summary>
        private void 显示弹窗ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SQLite sqlite = new SQLite("rallatix_config.db");
            string sqlinsert = "INSERT INTO RallaTixConfig ( item, value ) SELECT " +
               "'免打扰', '0' WHERE NOT EXISTS (SELECT   * FROM RallaTixConfig WHERE item= '免打扰')";
            int ret = sqlite.ExecuteNonQuery(sqlinsert);
            if (ret == 0)
            {
                string update = "UPDATE RallaTixConfig SET value='0'  WHERE item= '免打扰'";
                ret = sqlite.ExecuteNonQuery(update);
            }
            //免打扰设置时间
            string sTimeStamp = rallatixMain.GetTimeStamp().ToString();
            sqlinsert = "INSERT INTO RallaTixConfig ( item, value ) SELECT " +
              "'免打扰设置时间', '" + sTimeStamp + "' WHERE NOT EXISTS (SELECT   * FROM RallaTixConfig WHERE item= '免打扰设置时间')";
            ret = sqlite.ExecuteNonQuery(sqlinsert);
            if (ret == 0)
            {
                string update = "UPDATE RallaTixConfig SET value='" + sTimeStamp + "'  WHERE item= '免打扰设置时间'";
                ret = sqlite.ExecuteNonQuery(update);
            }
        }

        /// <summary>
        /// Same upsert as 显示弹窗, but it stores "1".
        /// </summary>
        private void 隐藏弹窗ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SQLite sqlite = new SQLite("rallatix_config.db");
            string sqlinsert = "INSERT INTO RallaTixConfig ( item, value ) SELECT " +
               "'免打扰', '1' WHERE NOT EXISTS (SELECT   * FROM RallaTixConfig WHERE item= '免打扰')";
            int ret = sqlite.ExecuteNonQuery(sqlinsert);
            if (ret == 0)
            {
                string update = "UPDATE RallaTixConfig SET value='1'  WHERE item= '免打扰'";
                ret = sqlite.ExecuteNonQuery(update);
            }
            //免打扰设置时间
            string sTimeStamp = rallatixMain.GetTimeStamp().ToString();
            sqlinsert = "INSERT INTO RallaTixConfig ( item, value ) SELECT " +
              "'免打扰设置时间', '" + sTimeStamp + "' WHERE NOT EXISTS (SELECT   * FROM RallaTixConfig WHERE item= '免打扰设置时间')";
            ret = sqlite.ExecuteNonQuery(sqlinsert);
            if (ret == 0)
            {
                string update = "UPDATE RallaTixConfig SET value='" + sTimeStamp + "'  WHERE item= '免打扰设置时间'";
                ret = sqlite.ExecuteNonQuery(update);
            }
        }

        private void dSkinContextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {//RIGHT菜单-准备弹出
            SQLite sqlite = new SQLite("rallatix_config.db");
            string selectSql = "SELECT  value FROM RallaTixConfig WHERE item= '免打扰'";
            // Only an exact "1" ticks 隐藏弹窗; any other value, including no row, ticks 显示弹窗.
            string doNotDisturb = sqlite.ExecuteReader(selectSql, 0, 0);

            if (doNotDisturb == "1")
            {
                隐藏弹窗ToolStripMenuItem.Checked = true;
                显示弹窗ToolStripMenuItem.Checked = false;
            }
            else
            {
                隐藏弹窗ToolStripMenuItem.Checked = false;
                显示弹窗ToolStripMenuItem.Checked = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides the layout, this attaches the menu as ContextMenuStrip, so a right-click opens
        /// it and runs the Opening handler first.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiniRallaTix));
            this.dSkinContextMenuStrip1 = new DSkin.Controls.DSkinContextMenuStrip();
            this.隐藏弹窗ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.显示弹窗ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dSkinContextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dSkinContextMenuStrip1
            // 
            this.dSkinContextMenuStrip1.Arrow = System.Drawing.Color.Black;
            this.dSkinContextMenuStrip1.Back = System.Drawing.Color.White;
            this.dSkinContextMenuStrip1.BackRadius = 4;
            this.dSkinContextMenuStrip1.Base = System.Drawing.Color.FromArgb(105, 200, 254);
            this.dSkinContextMenuStrip1.CheckedImage = null;
            this.dSkinContextMenuStrip1.DropDownImageSeparator = System.Drawing.Color.FromArgb(197, 197, 197);
            this.dSkinContextMenuStrip1.Fore = System.Drawing.Color.Black;
            this.dSkinContextMenuStrip1.HoverFore = System.Drawing.Color.White;
            this.dSkinContextMenuStrip1.ItemAnamorphosis = false;
            this.dSkinContextMenuStrip1.ItemBorder = System.Drawing.Color.FromArgb(60, 148, 212);
            this.dSkinContextMenuStrip1.ItemBorderShow = false;
            this.dSkinContextMenuStrip1.ItemHover = System.Drawing.Color.FromArgb(60, 148, 212);
            this.dSkinContextMenuStrip1.ItemPressed = System.Drawing.Color.FromArgb(60, 148, 212);
            this.dSkinContextMenuStrip1.ItemRadius = 4;
            this.dSkinContextMenuStrip1.ItemRadiusStyle = DSkin.Common.RoundStyle.All;
            this.dSkinContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.隐藏弹窗ToolStripMenuItem,
            this.显示弹窗ToolStripMenuItem});
            this.dSkinContextMenuStrip1.ItemSplitter = System.Drawing.Color.FromArgb(60, 148, 212);
            this.dSkinContextMenuStrip1.Name = "dSkinContextMenuStrip1";
            this.dSkinContextMenuStrip1.RadiusStyle = DSkin.Common.RoundStyle.All;
            this.dSkinContextMenuStrip1.Size = new System.Drawing.Size(125, 48);
            this.dSkinContextMenuStrip1.SkinAllColor = true;
            this.dSkinContextMenuStrip1.TitleAnamorphosis = false;
            this.dSkinContextMenuStrip1.TitleColor = System.Drawing.Color.FromArgb(209, 228, 236);
            this.dSkinContextMenuStrip1.TitleRadius = 4;
            this.dSkinContextMenuStrip1.TitleRadiusStyle = DSkin.Common.RoundStyle.All;
            this.dSkinContextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.dSkinContextMenuStrip1_Opening);
            this.ContextMenuStrip = this.dSkinContextMenuStrip1;
            // 
            // 隐藏弹窗ToolStripMenuItem
            // 
            this.隐藏弹窗ToolStripMenuItem.Name = "隐藏弹窗ToolStripMenuItem";
            this.隐藏弹窗ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.隐藏弹窗ToolStripMenuItem.Text = "隐藏弹窗";
            this.隐藏弹窗ToolStripMenuItem.Click += new System.EventHandler(this.隐藏弹窗ToolStripMenuItem_Click);
            // 
            // 显示弹窗ToolStripMenuItem
            // 
            this.显示弹窗ToolStripMenuItem.Name = "显示弹窗ToolStripMenuItem";
            this.显示弹窗ToolStripMenuItem.Size = new System.Drawing.Size(124, 22);
            this.显示弹窗ToolStripMenuItem.Text = "显示弹窗";
            this.显示弹窗ToolStripMenuItem.Click += new System.EventHandler(this.显示弹窗ToolStripMenuItem_Click);
            // 
            // MiniRallaTix
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = ObdeDor.Properties.Resources.robot;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.Transparent;
            this.CaptionShowMode = DSkin.TextShowModes.None;
            this.ClientSize = new System.Drawing.Size(147, 70);
            this.DoubleClickMaximized = false;
            this.DragChangeBackImage = false;
            this.DrawIcon = false;
            this.HaloColor = System.Drawing.Color.Transparent;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(147, 70);
            this.MinimizeBox = false;
            this.Name = "MiniRallaTix";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowSystemButtons = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MiniRallaTix";
            this.TopMost = true;
            this.DoubleClick += new System.EventHandler(this.MiniRallaTix_DoubleClick);
            this.MouseLeave += new System.EventHandler(this.MiniRallaTix_MouseLeave);
            this.dSkinContextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
