using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace cspinterface
{
    /// <summary>
    /// 云平台常量: read once from csp_config.xml beside cspinterface.dll.
    /// </summary>
    public static class CSPConstant
    {
        internal static readonly XElement Settings = XElement.Load(Path.Combine(Path.GetDirectoryName(typeof(CSPConstant).Assembly.Location), "csp_config.xml"));

        internal static string Value(string name)
        {
            return (string)Settings.Element(name) ?? string.Empty;
        }

        public static string CSPUrl = Value("CSPUrl");
        public static int CSPTimeOut = int.Parse(Value("CSPTimeOut"));
        public static string CSPDownLoadUrl = Value("CSPDownLoadUrl");
        public static string AppKey = Value("AppKey");
        public static string AppSecret = Value("AppSecret");
        public static string ClientID = Value("ClientID");
        public static string ClientSecret = Value("ClientSecret");
        public static string OriginCode = Value("OriginCode");
        public static string AppID = Value("AppID");
        public static string RSA_M = Value("RSA_M");
    }

    /// <summary>
    /// 产品配置: ProductId, Url and AppId of each product type.
    /// </summary>
    public static class CSPConfig
    {
        public static string GetConfigValue(int typeID, string key)
        {
            XElement product = CSPConstant.Settings.Elements("product").FirstOrDefault(p => (string)p.Attribute("type") == typeID.ToString());
            return product == null ? string.Empty : (string)product.Attribute(key) ?? string.Empty;
        }
    }

    public static class BizApiHelper
    {
        public static string Url = CSPConstant.Value("BizApiUrl");
    }

    public enum HttpRequestTypeEnum
    {
        GET,
        POST
    }
}
