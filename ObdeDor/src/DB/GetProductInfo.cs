using System.Collections.Generic;

namespace ObdeDor.DB
{
    /// <summary>已安装的畅捷通产品</summary>
    public class ProductInfo
    {
        public string ProductName { get; set; }
        /// <summary>Connection string of the product's database server</summary>
        public string ProductSQLConnect { get; set; }
        /// <summary>The product's system database (UFSystem, UFTSystem)</summary>
        public string ProductSystem { get; set; }
        public string ProductPath { get; set; }
    }

    /// <summary>
    /// 获取产品信息: the accounting products the registry names (T3, T6, T+).
    /// </summary>
    public class GetProductInfo
    {
        public List<ProductInfo> Info { get; } = new List<ProductInfo>();

        public GetProductInfo()
        {
            LanmeriaSQLConnect reg = new LanmeriaSQLConnect();
            const string local = "server=.;database=master;integrated security=SSPI;Connection Timeout=5";
            if (reg.IsRegeditExist("PortalCaption", @"UFSOFT\UF2000\2.0\PluginManage"))
            {
                Info.Add(new ProductInfo
                {
                    ProductName = reg.GetRegistData("PortalCaption", @"UFSOFT\UF2000\2.0\PluginManage"),
                    ProductSQLConnect = local,
                    ProductSystem = "UFSystem",
                    ProductPath = reg.GetRegistData("UFOCONFIGFILE", @"UFSOFT\UF2000\2.0\Install\CurrentInst")
                });
            }
            if (reg.IsRegeditExist("Version Text Content", @"UFSOFT\WF\V8.520\Appearance"))
            {
                Info.Add(new ProductInfo
                {
                    ProductName = reg.GetRegistData("Portal Text Content", @"UFSOFT\WF\V8.520\Appearance"),
                    ProductSQLConnect = local,
                    ProductSystem = "UFSystem",
                    ProductPath = reg.GetRegistData("", @"UFSOFT\WF\V8.520\Install\CurrentInstPath")
                });
            }
            if (reg.IsRegeditExist("TPlus_LastInstallPath", "Lanmeria"))
            {
                Info.Add(new ProductInfo
                {
                    ProductName = "TPlus" + reg.GetRegistData("TPlus_lastInstallEdition", "Lanmeria"),
                    ProductSQLConnect = local,
                    ProductSystem = "UFTSystem",
                    ProductPath = reg.GetRegistData("TPlus_LastInstallPath", "Lanmeria")
                });
            }
        }
    }
}
