using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ReportTax.Log;

namespace ReportTax
{
    class HTTPTool
    {
        public static string GetResponseString(string url)
        {
            return Send((HttpWebRequest)WebRequest.Create(url), null);
        }

        /// <summary>
        /// POSTs the parameters as a form.
        /// </summary>
        public static string CreatePostHttpResponse(string url, IDictionary<string, string> parameters)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            string form = string.Join("&", parameters.Select(p => p.Key + "=" + System.Uri.EscapeDataString(p.Value ?? "")));
            return Send(request, Encoding.UTF8.GetBytes(form));
        }

        /// <summary>
        /// The reply text; on an HTTP error the error page's text, on no reply "".
        /// </summary>
        private static string Send(HttpWebRequest request, byte[] body)
        {
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream())
                        s.Write(body, 0, body.Length);
                }
                using (WebResponse response = request.GetResponse())
                    return new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            catch (WebException ex)
            {
                LoggerAdapter.Error("请求异常：" + request.RequestUri.GetLeftPart(System.UriPartial.Path) + " " + ex.Message);
                if (ex.Response == null)
                    return "";
                using (ex.Response)
                    return new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
        }
    }

    class RptStatus
    {
        public bool result { get; set; }
        public Dictionary<string, string> rptStatus { get; set; }
    }
}
