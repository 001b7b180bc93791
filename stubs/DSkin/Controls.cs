// Stand-in for DSkin's forms and controls: each derives from its WinForms counterpart and takes
// the skin properties the designer code sets; the skin drawing itself is not rebuilt.
using System.Drawing;
using System.Windows.Forms;

namespace DSkin
{
    public enum TextShowModes { None, Ordinary, Halo }
}

namespace DSkin.Common
{
    public enum RoundStyle { None, All, Left, Right, Top, Bottom }
}

namespace DSkin.Forms
{
    public class ControlBoxStyle
    {
        public Color HoverBackColor { get; set; }
        public Color NormalColor { get; set; }
        public Color PressBackColor { get; set; }
        public int Radius { get; set; }
        public Size Size { get; set; }
    }

    public class DSkinForm : Form
    {
        public DSkinForm()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            FormBorderStyle = FormBorderStyle.None;
        }

        public bool ActiveFocus { get; set; }
        public bool CanResize { get; set; }
        public Color CaptionColor { get; set; }
        public TextShowModes CaptionShowMode { get; set; }
        public bool DoubleClickMaximized { get; set; }
        public bool DragChangeBackImage { get; set; }
        public bool DrawIcon { get; set; }
        public Color HaloColor { get; set; }
        public bool ShowSystemButtons { get; set; }
        public ControlBoxStyle CloseBox { get; } = new ControlBoxStyle();
    }
}

namespace DSkin.Controls
{
    using DSkin.Common;

    public class DSkinContextMenuStrip : ContextMenuStrip
    {
        public Color Arrow { get; set; }
        public Color Back { get; set; }
        public int BackRadius { get; set; }
        public Color Base { get; set; }
        public Image CheckedImage { get; set; }
        public Color DropDownImageSeparator { get; set; }
        public Color Fore { get; set; }
        public Color HoverFore { get; set; }
        public bool ItemAnamorphosis { get; set; }
        public Color ItemBorder { get; set; }
        public bool ItemBorderShow { get; set; }
        public Color ItemHover { get; set; }
        public Color ItemPressed { get; set; }
        public int ItemRadius { get; set; }
        public RoundStyle ItemRadiusStyle { get; set; }
        public Color ItemSplitter { get; set; }
        public RoundStyle RadiusStyle { get; set; }
        public bool SkinAllColor { get; set; }
        public bool TitleAnamorphosis { get; set; }
        public Color TitleColor { get; set; }
        public int TitleRadius { get; set; }
        public RoundStyle TitleRadiusStyle { get; set; }
    }

    public class DSkinButton : Button
    {
        public bool AdaptImage { get; set; }
        public Color BaseColor { get; set; }
        public Color ButtonBorderColor { get; set; }
        public int ButtonBorderWidth { get; set; }
        public Color HoverColor { get; set; }
        public Image HoverImage { get; set; }
        public bool IsPureColor { get; set; }
        public Image NormalImage { get; set; }
        public Color PressColor { get; set; }
        public Image PressedImage { get; set; }
        public int Radius { get; set; }
        public bool ShowButtonBorder { get; set; }
        public int TextPadding { get; set; }
    }

    /// <summary>
    /// Shows its HTML text with the tags taken out; with AutoSizeHeightOnly it grows to fit the text.
    /// </summary>
    public class DSkinHtmlLabel : Label
    {
        public bool AutoSizeHeightOnly { get; set; }
        public string BaseStylesheet { get; set; }
        public bool IsContextMenuEnabled { get; set; }
        public bool IsSelectionEnabled { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                if (AutoSizeHeightOnly)
                {
                    Height = TextRenderer.MeasureText(Plain, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
                }
            }
        }

        private string Plain
        {
            get { return System.Text.RegularExpressions.Regex.Replace(Text ?? "", "<[^>]*>", ""); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // HTML text is black unless a style says otherwise; a transparent ForeColor says nothing.
            TextRenderer.DrawText(e.Graphics, Plain, Font, ClientRectangle, ForeColor.A == 0 ? Color.Black : ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
