using System.Drawing;

namespace ObdeDor.Properties
{
    /// <summary>
    /// 图片资源: blank placeholders embedded beside this file (Properties\*.png).
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Load(string name)
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ObdeDor.Properties." + name + ".png"));
        }

        internal static Bitmap robot { get { return Load("robot"); } }
        internal static Bitmap robot_left { get { return Load("robot_left"); } }
        internal static Bitmap robot_right { get { return Load("robot_right"); } }
        internal static Bitmap robot_top { get { return Load("robot_top"); } }
        internal static Bitmap 点击详情 { get { return Load("点击详情"); } }
        internal static Bitmap 服宝弹窗 { get { return Load("服宝弹窗"); } }
    }
}
