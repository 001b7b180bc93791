namespace Lanmeria.TP.DataExport.Common
{
    /// <summary>
    /// 附加信息
    /// </summary>
    public class RallaTixInfo
    {
        /// <summary>
        /// 数据库安装地址
        /// </summary>
        public string strDBConnect { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string strProductCD { get; set; }

        /// <summary>
        /// 产品版本号
        /// </summary>
        public string strProductVersion { get; set; }

        /// <summary>
        /// 单据数据库名称
        /// </summary>
        public string strSystemDB { get; set; }

        /// <summary>
        /// 服务器访问userid和证书
        /// </summary>
        public string strfubaouserid { get; set; }

        /// <summary>
        /// 系统自动生成的目录安装地址
        /// </summary>
        public string strsoftdog { get; set; }
    }
}
