using System.IO;

namespace Lanmeria.TP.DataExport.Common
{
    public class Enums
    {
        /// <summary>
        /// 程序根目录: the folder of this library, which holds ds_url_config.xml and Logs\
        /// </summary>
        public static string GetBaseRoot
        {
            get { return Path.GetDirectoryName(typeof(Enums).Assembly.Location); }
        }
    }
}
