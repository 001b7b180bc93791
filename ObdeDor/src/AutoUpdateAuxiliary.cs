using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ObdeDor
{
    /// <summary>
    /// 自动更新检查: asks the update service at Url for its version; the JSON services answer
    /// {"version","url"}, update.xml answers &lt;update&gt;&lt;version/&gt;&lt;url/&gt;&lt;/update&gt;.
    /// </summary>
    public class AutoUpdateAuxiliary
    {
        public string Url { get; set; }
        public string Ver { get; set; }
        /// <summary>The version and package the service named at the last check.</summary>
        public string NewVersion { get; private set; }
        public string PackageUrl { get; private set; }

        /// <summary>
        /// True when the service names a newer version than Ver; false when it names none, the same
        /// or an older one, or cannot be reached.
        /// </summary>
        public bool Updatecheck()
        {
            try
            {
                string text;
                using (var wc = new WebClient { Encoding = Encoding.UTF8 })
                    text = wc.DownloadString(Url);
                if (text.TrimStart().StartsWith("<"))
                {
                    XElement xml = XElement.Parse(text);
                    NewVersion = (string)xml.Element("version");
                    PackageUrl = (string)xml.Element("url");
                }
                else
                {
                    JObject json = JObject.Parse(text);
                    NewVersion = (string)json["version"];
                    PackageUrl = (string)json["url"];
                }
                return IsNewer(NewVersion, Ver);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares dot-separated parts, as numbers where both are numbers ("6.10" is newer than "6.9").
        /// </summary>
        private static bool IsNewer(string offered, string current)
        {
            if (string.IsNullOrEmpty(offered))
                return false;
            if (string.IsNullOrEmpty(current))
                return true;
            string[] a = offered.Split('.'), b = current.Split('.');
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                string x = i < a.Length ? a[i] : "0", y = i < b.Length ? b[i] : "0";
                long m, n;
                int c = long.TryParse(x, out m) && long.TryParse(y, out n) ? m.CompareTo(n) : string.CompareOrdinal(x, y);
                if (c != 0)
                    return c > 0;
            }
            return false;
        }
    }

    /// <summary>
    /// 更新程序: the updater (Auto_Update.exe) and the SharpZipLib it needs, embedded in the robot.
    /// </summary>
    internal static class autoupdate
    {
        private static byte[] Load(string name)
        {
            using (Stream s = typeof(autoupdate).Assembly.GetManifestResourceStream("ObdeDor.autoupdate." + name))
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        internal static byte[] Auto_Update { get { return Load("Auto_Update.exe"); } }
        internal static byte[] ICSharpCode_SharpZipLib { get { return Load("ICSharpCode.SharpZipLib.dll"); } }
    }
}
