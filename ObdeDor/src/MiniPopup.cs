/*
 * Shows a short-lived, always-on-top message bubble beside the mascot window, sized from the
 * message length and then scaled for screen DPI. The constructor disposes any earlier bubble,
 * builds the controls, sizes and places the new one, and starts an 8-second timer whose tick
 * closes it. Hovering the form, the label or the button stops that timer, and leaving any of them
 * restarts it. Usage is reported through usageinfo with code "1" when the bubble is built, "2" on
 * a click and "3" when the form closes. A click on the label or the button also raises fubaoshow
 * and then disposes the bubble.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObdeDor
{
    public class MiniPopup : DSkin.Forms.DSkinForm
    {
        private System.ComponentModel.IContainer components;
        private DSkin.Controls.DSkinHtmlLabel dSkinHtmlLabel1;
        private DSkin.Controls.DSkinButton dSkinButton1;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Win32 ReleaseCapture from user32.dll releases the mouse capture held by a window of the
        /// calling thread.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        //发送消息
        public static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        public string SetUrl { get; set; }

        /// <summary>
        /// Sent as Modal_url in every usage report.
        /// </summary>
        public string OpenUrl { get; set; }
        /// <summary>
        /// usageinfo sends nothing while this is empty.
        /// </summary>
        private string Msg { get; set; }
        public string Menu_code { get; set; } = "";
        public string Modal_id { get; set; }
        public MiniPopup(string msg = "", string menu_code = "", string modal_id = "")
        {
            this.Menu_code = menu_code;
            this.Modal_id = modal_id;
            // Msg must be set before usageinfo("1") below, which returns early when it is empty.
            this.Msg = msg;
            try
            {
                // This runs before InitializeComponent sets this form's Name, so the lookup by
                // "MiniPopup" can only find an earlier bubble, and a new bubble replaces it.
                Form fm = Application.OpenForms["MiniPopup"];
                if (fm != null)
                {
                    fm.Dispose();
                }
                InitializeComponent();
                // Width grows in steps of 5 px per full 10 characters, using integer division: 25
                // characters give 25/10*5 = 10, so 290x96; 45 characters give 20, so 310x104.
                // Messages of 20 characters or fewer keep the designer size of 291x93.
                if (msg.Length > 20 && msg.Length <= 30)
                {
                    this.Size = new System.Drawing.Size(msg.Length / 10 * 5 + 280, 96);
                    this.Location = new System.Drawing.Point(this.Location.X - msg.Length / 10 * 5, this.Location.Y);

                }
                else if (msg.Length > 30)
                {
                    this.Size = new System.Drawing.Size(msg.Length / 10 * 5 + 290, 104);
                    this.Location = new System.Drawing.Point(this.Location.X - msg.Length / 10 * 5, this.Location.Y);
                }
                this.dSkinHtmlLabel1.Text = msg;
                usageinfo("1");

                // Overrides the designer interval of 1000 ms; the tick handler closes the bubble.
                timer1.Interval = 8000;
                timer1.Enabled = true;
                timer1.Start();
                using (var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    // At 144 DPI this is 1.5, so 291x93 becomes 436x139.
                    float dpi = graphics.DpiX / 96f;
                    this.Size = new Size((int)(this.Width * dpi), (int)(this.Height * dpi));
                    if (dpi != 1)
                    {
                        // The button grows by dpi and is moved up and left by its new size times
                        // (dpi − 1): at 1.5, the 86x21 button becomes 129x31 and shifts about 64
                        // px left and 15 px up.
                        this.dSkinButton1.Size = new Size((int)(this.dSkinButton1.Width * dpi), (int)(this.dSkinButton1.Height * dpi));
                        this.dSkinButton1.Location = new System.Drawing.Point(
                            (int)(this.dSkinButton1.Location.X - this.dSkinButton1.Width * (dpi - 1)),
                            (int)(this.dSkinButton1.Location.Y - this.dSkinButton1.Height * (dpi - 1)));
                    }
                }
                // Placement is done last, after all resizing, because GetDetailFormMoveLocation
                // uses this form's final Width and Height.
                Form fm2 = Application.OpenForms["MiniRallaTix"];
                if (fm2 != null)
                {
                    MiniRallaTix miniRallaTix = fm2 as MiniRallaTix;
                    this.Location = GetDetailFormMoveLocation(miniRallaTix);
                }
                else
                {
                    // Without a mascot the bubble takes the same spot where MiniRallaTix starts.
                    this.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Width - 390, 50);
                }
            }
            catch (Exception ex)
            {
                // Errors are written to the Windows event log and not rethrown, so the constructor
                // still returns a form.
                System.Diagnostics.EventLog Logger = new System.Diagnostics.EventLog();
                Logger.Source = "服宝智能机器人";
                Logger.WriteEntry(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Packs the message, product version, ids, click code and OpenUrl into a Usage_info and
        /// runs Send_MiniPopup on a background thread, so the UI never waits on it and the thread
        /// cannot keep the process alive.
        /// </summary>
        private void usageinfo(string click)
        {
            if (Msg.IsNullOrEmpty())
            {
                return;
            }
            Usage_info info = new Usage_info
            {
                Title = Msg,
                Product = rallatixMain.product_ver,
                Modal_id = Modal_id,
                Menu_code = Menu_code,
                Click = click,
                Modal_url = OpenUrl
            };
            new System.Threading.Thread(new System.Threading.ThreadStart(info.Send_MiniPopup)) { IsBackground = true }.Start();
        }
        /// <summary>
        /// Scales the position and size of each direct child by zoom; at 1.25 the button at
        /// (198,63) moves to (247,78).
        /// </summary>
        public void GetControls(float zoom)
        {
            foreach (Control con in this.Controls)
            {
                con.Location = new System.Drawing.Point((int)(con.Location.X * zoom), (int)(con.Location.Y * zoom));
                con.Size = new Size((int)(con.Width * zoom), (int)(con.Height * zoom));
            }
        }


        private void dSkinHtmlLabel1_MouseDown(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// By default the popup sits left of the mascot, overlapping it by 18 px. It moves right
        /// near the left edge and flips up or down near the top or bottom. The right-edge test is
        /// an exact match with the snap position set in MiniRallaTix_MouseLeave.
        /// </summary>
        private System.Drawing.Point GetDetailFormMoveLocation(MiniRallaTix mascot)
        {
            // With the mascot at X = 1000, the default x is 1000 − 291 + 18 = 727. The bottom test
            // is checked after the top test, so it wins when both hold.
            int x = mascot.Location.X - this.Width + 18, y = mascot.Location.Y + this.Height / 3;
            if (mascot.Location.X <= this.Width + 20)
            {
                x = mascot.Location.X + mascot.Width / 3 + 20;
            }
            if (mascot.Location.X == Screen.PrimaryScreen.WorkingArea.Width - mascot.Width)
            {
                x = mascot.Location.X + 82 - this.Width;
            }
            if (mascot.Location.Y <= this.Height + 20)
            {
                y = mascot.Location.Y + mascot.Height / 3;
            }
            if (Screen.PrimaryScreen.WorkingArea.Height - mascot.Location.Y <= this.Height + 20)
            {
                y = mascot.Location.Y - mascot.Height;
            }
            return new Point(x, y);
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Close raises FormClosed, which reports code "3".
            this.Close();
        }

        private void MiniPopup_MouseLeave(object sender, EventArgs e)
        {
            // Restarting gives the full interval again. Moving from the form onto a child fires
            // this leave and then the child's enter, which stops the timer again.
            this.timer1.Start();
        }

        private void MiniPopup_MouseEnter(object sender, EventArgs e)
        {
            this.timer1.Stop();
        }

        private void dSkinHtmlLabel1_MouseEnter(object sender, EventArgs e)
        {
            this.timer1.Stop();
        }

        private void dSkinHtmlLabel1_MouseLeave(object sender, EventArgs e)
        {
            this.timer1.Start();
        }

        private void dSkinButton1_MouseEnter(object sender, EventArgs e)
        {
            this.timer1.Stop();
        }

        private void dSkinButton1_MouseLeave(object sender, EventArgs e)
        {
            this.timer1.Start();
        }

        private void dSkinButton1_Click(object sender, EventArgs e)
        {
            // The click is reported before Dispose, while Msg and the ids are still readable.
            usageinfo("2");
            fubaoshow?.Invoke(this, e);
            this.Dispose();
        }

        private void dSkinHtmlLabel1_SizeChanged(object sender, EventArgs e)
        {
            // The label grows only in height as text wraps. It is centred 6 px above the middle
            // when it is at least 4 px shorter than the form: form 93, label 40 gives y = 46 − 20
            // − 6 = 20.
            if ((this.Height - this.dSkinHtmlLabel1.Height) > 3)
            {
                this.dSkinHtmlLabel1.Location = new System.Drawing.Point(this.dSkinHtmlLabel1.Location.X, this.Height / 2 - this.dSkinHtmlLabel1.Height / 2 - 6);
            }
        }

        /// <summary>
        /// Raised on a label or button click with this bubble as sender, just before it disposes
        /// itself.
        /// </summary>
        public event Fubaoshow fubaoshow;
        public delegate void Fubaoshow(object sender, EventArgs e);
        private void MiniPopup_FormClosed(object sender, FormClosedEventArgs e)
        {
            usageinfo("3");
        }

        private void dSkinHtmlLabel1_Click(object sender, EventArgs e)
        {
            // Same path as the button click.
            usageinfo("2");
            fubaoshow?.Invoke(this, e);
            this.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds timer1, so disposing it also stops and frees the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MiniPopup));
            this.dSkinHtmlLabel1 = new DSkin.Controls.DSkinHtmlLabel();
            this.dSkinButton1 = new DSkin.Controls.DSkinButton();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // dSkinHtmlLabel1
            // 
            this.dSkinHtmlLabel1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.dSkinHtmlLabel1.AutoSize = false;
            this.dSkinHtmlLabel1.AutoSizeHeightOnly = true;
            this.dSkinHtmlLabel1.BaseStylesheet = null;
            this.dSkinHtmlLabel1.IsContextMenuEnabled = false;
            this.dSkinHtmlLabel1.IsSelectionEnabled = false;
            this.dSkinHtmlLabel1.Location = new System.Drawing.Point(18, 12);
            this.dSkinHtmlLabel1.Name = "dSkinHtmlLabel1";
            this.dSkinHtmlLabel1.Size = new System.Drawing.Size(240, 20);
            this.dSkinHtmlLabel1.TabIndex = 0;
            this.dSkinHtmlLabel1.Text = "dSkinHtmlLabel1";
            this.dSkinHtmlLabel1.SizeChanged += new System.EventHandler(this.dSkinHtmlLabel1_SizeChanged);
            this.dSkinHtmlLabel1.Click += new System.EventHandler(this.dSkinHtmlLabel1_Click);
            this.dSkinHtmlLabel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dSkinHtmlLabel1_MouseDown);
            this.dSkinHtmlLabel1.MouseEnter += new System.EventHandler(this.dSkinHtmlLabel1_MouseEnter);
            this.dSkinHtmlLabel1.MouseLeave += new System.EventHandler(this.dSkinHtmlLabel1_MouseLeave);
            // 
            // dSkinButton1
            // 
            this.dSkinButton1.AdaptImage = true;
            this.dSkinButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.dSkinButton1.BackgroundImage = ObdeDor.Properties.Resources.点击详情;
            this.dSkinButton1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.dSkinButton1.BaseColor = System.Drawing.Color.Transparent;
            this.dSkinButton1.ButtonBorderColor = System.Drawing.Color.Gray;
            this.dSkinButton1.ButtonBorderWidth = 1;
            this.dSkinButton1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.dSkinButton1.HoverColor = System.Drawing.Color.Empty;
            this.dSkinButton1.HoverImage = null;
            this.dSkinButton1.IsPureColor = true;
            this.dSkinButton1.Location = new System.Drawing.Point(198, 63);
            this.dSkinButton1.Name = "dSkinButton1";
            this.dSkinButton1.NormalImage = null;
            this.dSkinButton1.PressColor = System.Drawing.Color.Empty;
            this.dSkinButton1.PressedImage = null;
            this.dSkinButton1.Radius = 10;
            this.dSkinButton1.ShowButtonBorder = false;
            this.dSkinButton1.Size = new System.Drawing.Size(86, 21);
            this.dSkinButton1.TabIndex = 1;
            this.dSkinButton1.Text = "dSkinButton1";
            this.dSkinButton1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dSkinButton1.TextPadding = 0;
            this.dSkinButton1.Click += new System.EventHandler(this.dSkinButton1_Click);
            this.dSkinButton1.MouseEnter += new System.EventHandler(this.dSkinButton1_MouseEnter);
            this.dSkinButton1.MouseLeave += new System.EventHandler(this.dSkinButton1_MouseLeave);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MiniPopup
            // 
            this.ActiveFocus = false;
            this.AllowDrop = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = ObdeDor.Properties.Resources.服宝弹窗;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.Transparent;
            this.CaptionShowMode = DSkin.TextShowModes.None;
            this.ClientSize = new System.Drawing.Size(291, 93);
            this.CloseBox.HoverBackColor = System.Drawing.Color.Transparent;
            this.CloseBox.NormalColor = System.Drawing.Color.FromArgb(97, 115, 136);
            this.CloseBox.PressBackColor = System.Drawing.Color.Transparent;
            this.CloseBox.Radius = 39;
            this.CloseBox.Size = new System.Drawing.Size(40, 40);
            this.Controls.Add(this.dSkinButton1);
            this.Controls.Add(this.dSkinHtmlLabel1);
            this.DoubleClickMaximized = false;
            this.DragChangeBackImage = false;
            this.DrawIcon = false;
            this.ForeColor = System.Drawing.Color.Transparent;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MiniPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "服宝弹窗";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MiniPopup_FormClosed);
            this.MouseEnter += new System.EventHandler(this.MiniPopup_MouseEnter);
            this.MouseLeave += new System.EventHandler(this.MiniPopup_MouseLeave);
            this.ResumeLayout(false);
        }
    }
}
