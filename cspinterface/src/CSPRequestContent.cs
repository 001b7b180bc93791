/*
 * Holds everything one CSPRequest needs: header, query and POST dictionaries, an optional POST
 * prefix, the relative path and the request method. The dictionaries have getters only and are
 * returned by reference. Callers fill them in place, and CSPRequest later writes credential values
 * into them. ToString renders the whole content as one JSON-like line for logs, with credential
 * values left empty.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace cspinterface
{
    /// <summary>
    /// 请求内容
    /// </summary>
    [Serializable()]
    public class CSPRequestContent
    {
        private Dictionary<string, string> _headDataDic = new Dictionary<string, string>();
        /// <summary>
        /// Http头数据
        /// </summary>
        public Dictionary<string, string> HeadDataDic
        {
            get { return _headDataDic; }
        }

        private Dictionary<string, string> _postDataDic = new Dictionary<string, string>();
        /// <summary>
        /// Http POST参数字典
        /// </summary>
        public Dictionary<string, string> PostDataDic
        {
            get { return _postDataDic; }
        }

        /// <summary>
        /// When empty, the POST body is the encoded JSON alone; otherwise it becomes
        /// "prefix=encoded JSON".
        /// </summary>
        private string _postDataPre = string.Empty;
        /// <summary>
        /// Post数据前缀
        /// </summary>
        public string PostDataPre
        {
            get { return _postDataPre; }
            set { _postDataPre = value; }
        }


        private Dictionary<string, string> _urlDataDic = new Dictionary<string, string>();
        /// <summary>
        /// URL地址中?后加的参数字典，参数应为UTF-8编码
        /// </summary>
        public Dictionary<string, string> UrlDataDic
        {
            get { return _urlDataDic; }
        }

        private string _relativeUrl = string.Empty;
        /// <summary>
        /// 接口相对路径
        /// </summary>
        public string RelativeUrl
        {
            get { return _relativeUrl; }
            set { _relativeUrl = value; }
        }

        /// <summary>
        /// Starts at the enum's zero value; only POST changes how CSPRequest builds the call, and
        /// any other value sends a GET.
        /// </summary>
        private HttpRequestTypeEnum _requestType;
        /// <summary>
        /// 请求方式
        /// </summary>
        public HttpRequestTypeEnum RequestType
        {
            get { return _requestType; }
            set { _requestType = value; }
        }

        private string _uniqueFlag = string.Empty;
        public string UniqueFlag
        {
            get
            {
                return _uniqueFlag;
            }
        }

        private string _description = string.Empty;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public CSPRequestContent(string description)
        {
            // The current millisecond (0–999) plus a random 1–8 from Next's exclusive upper bound,
            // giving 1–1007; millisecond 500 and a draw of 3 give "503".
            _uniqueFlag = (DateTime.Now.Millisecond + new Random().Next(1, 9)).ToString();
            _description = description;
        }

        /// <summary>
        /// Writes the description in brackets and then a brace-wrapped list. For example, a content
        /// described "d" with no data and type GET starts [d]{"RelativeUrl":"","UrlDataDic":{},.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(256);

            sb.AppendFormat("[{0}]",Description);
            sb.Append("{");

            //URL信息
            sb.AppendFormat("\"RelativeUrl\":\"{0}\",",_relativeUrl);
            sb.AppendFormat("\"UrlDataDic\":{0},", DictionaryToJSON(_urlDataDic));

            //POST信息
            sb.AppendFormat("\"PostDataPre\":\"{0}\",", _postDataPre);
            sb.AppendFormat("\"PostDataDic\":{0},", DictionaryToJSON(PostDataDic));

            //HTTP头信息
            sb.AppendFormat("\"RequestType\":\"{0}\",", _requestType);
            sb.AppendFormat("\"HeadDataDic\":{0}", DictionaryToJSON(_headDataDic));

            sb.Append("}");

            return sb.ToString();
        }


        /// <summary>
        /// The listed credential keys are written with an empty value. The trailing comma is
        /// removed only when a pair was written, so a null or empty dictionary gives "{}".
        /// </summary>
        private string DictionaryToJSON(Dictionary<string, string> dic)
        {
            StringBuilder sb = new StringBuilder(128);
            sb.Append("{");
            if (dic != null && dic.Count > 0)
            {
                foreach (KeyValuePair<string, string> kv in dic)
                {
                    if (kv.Key.Equals("appKey") || kv.Key.Equals("appSecret")
                        || kv.Key.Equals("client_id") || kv.Key.Equals("client_secret")
                        || kv.Key.Equals("appUniqueCode"))
                    {
                        sb.AppendFormat("\"{0}\":\"{1}\",", kv.Key, string.Empty);
                    }
                    else
                    {
                        sb.AppendFormat("\"{0}\":\"{1}\",", kv.Key, kv.Value);
                    }
                }

                sb.Remove(sb.Length - 1, 1);
            }

            sb.Append("}");

            return sb.ToString();
        }
    }
}
