/*
 * Talks to a remote reporting service over HTTP. Each public call first trades a user name and
 * password for an access token, then either posts report data for a tax number and period or
 * queries report statuses. Values are put into URL templates with string.Format. A failed token
 * request yields an empty token rather than an exception, and the following request still runs
 * with it. Uploads return a bool; status queries return a name-to-status map or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReportTax.Log;
using System.Text.RegularExpressions;
using System.Web;

namespace ReportTax
{
    class MCPMethod
    {

        static readonly string urlGetToken = "http://auth.example/internal_api/client_authentication_with_userInfo?client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET";

        /// <summary>
        /// Placeholders are {0} the tax number, {1} the access token and {2} the period.
        /// </summary>
        static readonly string urlUpload = "https://mcp.example/rpt/upload?taxNo={0}&accessToken={1}&period={2}&source=T3";

        /// <summary>
        /// The period is appended later by QueryMultiStatus, and only when it is non-empty.
        /// </summary>
        static readonly string urlGetStatus = "https://mcp.example/rpt/queryMultiStatus?accessToken={0}";
        /// <summary>
        /// Null user name or password becomes an empty string in the posted form. The token is an
        /// empty string when the response lacks an access_token field or the request throws.
        /// </summary>
        static string GetToken(string userName, string passwd)
        {
            // The credentials go in the POST body, not in the URL.
            Dictionary<string, string> credentials = new Dictionary<string, string>();
            credentials.Add("auth_username", userName ?? "");
            credentials.Add("password", passwd ?? "");
            string strtoken = string.Empty;
            try
            {
                strtoken = HTTPTool.CreatePostHttpResponse(urlGetToken, credentials);
                // The lazy group takes the first quoted access_token value, so
                // {"access_token":"abc","expires_in":7200} yields abc.
                string regstr = ".*?\"access_token\":\"(.+?)\".*";
                if (!Regex.IsMatch(strtoken, regstr))
                {
                    LoggerAdapter.Error(string.Format("GetToken response:{0}", strtoken));
                    return "";
                }
                Match mat = Regex.Match(strtoken, regstr);
                strtoken = mat.Groups[1].ToString();
            }
            catch (Exception ex)
            {

                LoggerAdapter.Error("获取token异常：" + ex.Message);
                strtoken = "";
            }

            return strtoken;
        }

        /// <summary>
        /// 上传数据到国地税
        /// </summary>
        /// <param name="userName">用户名</param>
        /// <param name="passwd">密码</param>
        /// <param name="period">申报期，格式为YYYYMM，例如201504</param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool Upload(string taxno, string userName, string passwd, string period, string data)
        {
            // Errors from the upload POST itself are not caught here and propagate to the caller.
            string access_token = GetToken(userName, passwd);
            string url = string.Format(urlUpload, taxno, access_token, period);

            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("data", data);
            // POST数据
            string responseStr = HTTPTool.CreatePostHttpResponse(url, dic);
            LoggerAdapter.Info(string.Format("UploadData结果:{0}", responseStr));

            // Success is a case-insensitive substring test with no space allowed: {"Result":true}
            // passes, {"result": true} does not.
            if (responseStr.ToLower().Contains("\"result\":true"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查询状态
        /// </summary>
        /// <param name="period">可以传空</param>
        /// <returns></returns>
        public static Dictionary<string, string> QueryMultiStatus(string userName, string passwd, string period = "")
        {
            string access_token = GetToken(userName, passwd);
            string url = string.Format(urlGetStatus, access_token);
            // For example, period 201504 appends &period=201504 to the status URL.
            if (!string.IsNullOrEmpty(period))
            {
                url = string.Format("{0}&period={1}", url, period);
            }

            // This call is outside the try, so network errors propagate while parse errors are
            // logged.
            string respStr = HTTPTool.GetResponseString(url);
            try
            {
                System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                // It returns the rptStatus map only when result is true. A false result, or a
                // response that fails to parse or deserializes to null, returns null.
                RptStatus rptStatusRtn = jsSerializer.Deserialize<RptStatus>(respStr);
                if (rptStatusRtn.result)
                {
                    return rptStatusRtn.rptStatus;
                }
            }
            catch (Exception)
            {
                LoggerAdapter.Error("获取状态异常,response = " + respStr);
            }
            return null;
        }
    }
}
