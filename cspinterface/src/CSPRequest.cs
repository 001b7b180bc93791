/*
 * Sends one HTTP call described by a CSPRequestContent and returns the reply body as text. The
 * address is a base URL plus the content's relative path, with the URL dictionary appended as an
 * encoded query string. The header dictionary becomes request headers, and the POST dictionary
 * becomes a form-encoded JSON body. Before each dictionary is used, SetSecretValue fills certain
 * credential keys from CSPConstant through CloudAppUtility.Decrypto, and logged text leaves those
 * values empty. Execute does the raw call; ExecuteAndGetResponse adds logging, wraps failures and
 * parses the body into a Hashtable.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace cspinterface
{
    public class CSPRequest
    {
        /// <summary>
        /// SetSecretValue writes into this object's dictionaries in place, so after a call the
        /// caller's content holds the filled credential values.
        /// </summary>
        private CSPRequestContent _requestContent;

        /// <summary>
        /// CreateHttpRequest replaces this on every Execute, so each execution uses a new
        /// HttpWebRequest.
        /// </summary>
        private HttpWebRequest _request;

        /// <summary>
        /// Passed to HttpWebRequest.Timeout, which reads it in milliseconds; only the two-argument
        /// constructor replaces the CSPConstant default.
        /// </summary>
        private int _timeOut = CSPConstant.CSPTimeOut;

        private string _requestUrl = string.Empty;

        public CSPRequest(CSPRequestContent content)
        {
            _requestContent = content;
            _requestUrl = CSPConstant.CSPUrl + _requestContent.RelativeUrl;
        }

        public CSPRequest(CSPRequestContent content,int timeOut)
        {
            _requestContent = content;
            _timeOut = timeOut;
            _requestUrl = CSPConstant.CSPUrl + _requestContent.RelativeUrl;
        }

        /// <summary>
        /// Uses the given base instead of CSPConstant.CSPUrl, still appending the relative path by
        /// plain concatenation, so base "a/" and relative "b" give "a/b".
        /// </summary>
        public CSPRequest(string requestUrl, CSPRequestContent content)
        {
            _requestContent = content;
            _requestUrl = requestUrl+ _requestContent.RelativeUrl;
        }

        /// <summary>
        /// Returns the body as UTF-8 text, or an empty string when the response is not an
        /// HttpWebResponse; a WebException from an error status or a timeout goes on to the caller.
        /// </summary>
        public string Execute()
        {
            CreateHttpRequest();
            try
            {
                using (HttpWebResponse response = _request.GetResponse() as HttpWebResponse)
                {
                    return GetResponseContent(response);
                }
            }
            catch (WebException err)
            {
                // An error status's response is closed before the exception goes on.
                err.Response?.Close();
                throw;
            }
        }

        /// <summary>
        /// A failure in sending or in parsing is logged, then rethrown wrapped in a new Exception;
        /// since every failure throws, a returned result is always marked successful with an empty
        /// error code.
        /// </summary>
        public CSPResponseContent ExecuteAndGetResponse()
        {
            string result = string.Empty;

            try
            {
                result = Execute();
            }
            catch (Exception err)
            {
                LoggerAdapter.Error(err.Message, err);
                throw new Exception("请求服务器出错", err);
            }

            // The raw body is logged before parsing, so it is on record even when Deserialize
            // fails.
            LoggerAdapter.Info("content==>" + result);

            try
            {
                System.Collections.Hashtable responseData = CloudAppUtility.Deserialize(result);

                return new CSPResponseContent(result, responseData, true, string.Empty);
            }
            catch (Exception err)
            {
                LoggerAdapter.Error(err.Message, err);
                throw new Exception("返回数据解析出错", err);
            }

        }

        private void CreateHttpRequest()
        {
            // The URL is resolved first; building it may fill credential values in the query
            // dictionary.
            string url = GetRequestUrl();
            if (url.StartsWith("https", true, null))
            {
                // ServicePointManager is process-wide, so this callback also applies to later
                // HTTPS connections made elsewhere in the application domain.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;//验证服务器证书回调自动验证  
                _request = WebRequest.CreateDefault(new Uri(url)) as HttpWebRequest;
            }
            else
            {
                _request = WebRequest.Create(url) as HttpWebRequest;
            }

            // Method, headers, timeout and keep-alive must all be set before SetPostData, because
            // opening the request stream afterwards sends the request line and headers.
            _request.Method = "GET";

            //设置Http头
            SetHeadData();

            _request.Timeout = _timeOut;
            // KeepAlive false asks for the connection to be closed after the reply instead of
            // being reused.
            _request.KeepAlive = false;

            //如果为POST模式则多一些参数
            if (_requestContent.RequestType == HttpRequestTypeEnum.POST)
            {
                _request.Method = "POST";
                // The body is written last, once everything above is set.
                SetPostData();
            }
        }

        //仅接受有效证书  
        public bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Any policy error, such as a name mismatch or an untrusted chain, rejects the
            // certificate.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Each pair is appended as "&amp;key=value" and the first "&amp;" is stripped afterwards;
        /// keys go in as they are, while values pass through HttpUtility.UrlEncode, so {a:"1", b:"x
        /// y"} gives "?a=1&amp;b=x+y".
        /// </summary>
        private string GetRequestUrl()
        {
            string url = _requestUrl;

            if (_requestContent.UrlDataDic != null && _requestContent.UrlDataDic.Count != 0)
            {
                SetSecretValue(_requestContent.UrlDataDic);
                string parms = string.Empty;
                string logParms = string.Empty;

                foreach (KeyValuePair<string, string> kv in _requestContent.UrlDataDic)
                {
                    parms = string.Format("{0}&{1}={2}", parms, kv.Key, HttpUtility.UrlEncode(kv.Value));
                    // A parallel string for the log uses an empty value for IsSecretKey names, so
                    // those values do not appear in the logged URL.
                    logParms = string.Format("{0}&{1}={2}", logParms, kv.Key, IsSecretKey(kv.Key) ? string.Empty : HttpUtility.UrlEncode(kv.Value));
                }

                if (!string.IsNullOrEmpty(parms))
                {
                    parms = parms.Substring(1);
                    url = string.Format("{0}?{1}", url, parms);
                    LoggerAdapter.Info("url==>" + string.Format("{0}?{1}", _requestUrl, logParms.Substring(1)));
                }
            }


            return url;
        }

        /// <summary>
        /// Exact, case-sensitive match on the same five names that
        /// CSPRequestContent.DictionaryToJSON writes as empty.
        /// </summary>
        private static bool IsSecretKey(string key)
        {
            return key == "appKey" || key == "appSecret"
                || key == "client_id" || key == "client_secret"
                || key == "appUniqueCode";
        }

        /// <summary>
        /// Reads the whole stream as UTF-8, whatever charset the server declares.
        /// </summary>
        private string GetResponseContent(HttpWebResponse response)
        {
            string result = string.Empty;
            if (response != null)
            {
                using (Stream responseStream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(responseStream, System.Text.Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Values are URL-encoded before being added, so the server receives them percent-encoded.
        /// A restricted name such as Content-Length makes Headers.Add throw an ArgumentException.
        /// </summary>
        private void SetHeadData()
        {
            if (_requestContent.HeadDataDic != null && _requestContent.HeadDataDic.Count != 0)
            {
                SetSecretValue(_requestContent.HeadDataDic);
                foreach (KeyValuePair<string, string> kv in _requestContent.HeadDataDic)
                {
                    _request.Headers.Add(kv.Key, HttpUtility.UrlEncode(kv.Value));
                }
            }
        }

        /// <summary>
        /// The body is a JSON object URL-encoded as a whole and optionally prefixed, so {id:"7"}
        /// with prefix "data" gives data=%7b%22id%22%3a%227%22%7d. With an empty dictionary nothing
        /// is written and the POST goes out without a body.
        /// </summary>
        private void SetPostData()
        {
            _request.ContentType = "application/x-www-form-urlencoded";
            if (_requestContent.PostDataDic != null && _requestContent.PostDataDic.Count != 0)
            {
                SetSecretValue(_requestContent.PostDataDic);
                StringBuilder sb = new StringBuilder(256);

                //此处应为json格式
                sb.Append("{");
                foreach (KeyValuePair<string, string> kv in _requestContent.PostDataDic)
                {
                    // Values are JSON-escaped, so a quote or backslash in a value stays inside it.
                    sb.Append(string.Format("\"{0}\":\"{1}\",", kv.Key, HttpUtility.JavaScriptStringEncode(kv.Value)));
                }
                // This runs only with at least one pair, so the character removed is the trailing
                // comma.
                sb.Remove(sb.Length - 1, 1);
                sb.Append("}");

                string parms = HttpUtility.UrlEncode(sb.ToString());

                if (!string.IsNullOrEmpty(_requestContent.PostDataPre))
                {
                    parms = _requestContent.PostDataPre + "=" + parms;
                }

                // URL-encoded text is ASCII, so the UTF-8 byte count equals its character count.
                byte[] datas = new UTF8Encoding().GetBytes(parms);
                _request.ContentLength = datas.Length;
                using (Stream outstream = _request.GetRequestStream())
                {
                    outstream.Write(datas, 0, datas.Length);
                }
            }
        }

        /// <summary>
        /// appKey and appSecret are filled only when present with a null or empty value, so a
        /// caller's own value is kept. client_id, client_secret, appUniqueCode and originCode are
        /// overwritten whenever the key is present, and appUniqueCode takes the same source as
        /// appKey. Absent keys are never added.
        /// </summary>
        private void SetSecretValue(Dictionary<string, string> dic)
        {

            if (dic != null && dic.Count > 0)
            {
                if (dic.ContainsKey("appKey") && string.IsNullOrEmpty(dic["appKey"]))
                    dic["appKey"] = CloudAppUtility.Decrypto(CSPConstant.AppKey);
                if (dic.ContainsKey("appSecret") && string.IsNullOrEmpty(dic["appSecret"]))
                    dic["appSecret"] = CloudAppUtility.Decrypto(CSPConstant.AppSecret);

                if (dic.ContainsKey("client_id"))
                    dic["client_id"] = CloudAppUtility.Decrypto(CSPConstant.ClientID);
                if (dic.ContainsKey("client_secret"))
                    dic["client_secret"] = CloudAppUtility.Decrypto(CSPConstant.ClientSecret);
                if (dic.ContainsKey("appUniqueCode"))
                    dic["appUniqueCode"] = CloudAppUtility.Decrypto(CSPConstant.AppKey);

                if (dic.ContainsKey("originCode"))
                    dic["originCode"] = CloudAppUtility.Decrypto(CSPConstant.OriginCode);
            }

        }
    }
}
