// Stand-in for FSLib.Network.Http: HttpClient.Create<T> builds a request, Send() does real HTTP
// through HttpWebRequest. A string body goes as it is; any other object as a form of its
// name/value pairs (a dictionary's entries or an object's public properties).
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace FSLib.Network.Http
{
    public enum HttpMethod
    {
        Get,
        Post,
        GET = Get,
        POST = Post
    }

    public class HttpClient
    {
        /// <summary>
        /// The arguments past keepAlive are taken and not used by this stand-in.
        /// </summary>
        public HttpContext<T> Create<T>(HttpMethod method, string uri, string refer = null, object data = null, object result = null,
            string saveToFile = null, string contentType = null, bool allowAutoRedirect = false, bool keepAlive = false, params object[] options)
        {
            return new HttpContext<T>(method, uri, refer, data, contentType, allowAutoRedirect, keepAlive);
        }
    }

    public class HttpContext<T>
    {
        readonly HttpMethod method;
        readonly string uri, refer, contentType;
        readonly object data;
        readonly bool allowAutoRedirect, keepAlive;

        internal HttpContext(HttpMethod method, string uri, string refer, object data, string contentType, bool allowAutoRedirect, bool keepAlive)
        {
            this.method = method; this.uri = uri; this.refer = refer; this.data = data;
            this.contentType = contentType; this.allowAutoRedirect = allowAutoRedirect; this.keepAlive = keepAlive;
        }

        /// <summary>The reply body; null when no reply came.</summary>
        public T ResponseContent { get; private set; }

        public HttpContext<T> Send()
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = method == HttpMethod.Post ? "POST" : "GET";
                request.AllowAutoRedirect = allowAutoRedirect;
                request.KeepAlive = keepAlive;
                if (refer != null) request.Referer = refer;
                if (method == HttpMethod.Post)
                {
                    byte[] body = Encoding.UTF8.GetBytes(data as string ?? Form(data));
                    request.ContentType = contentType ?? "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                    Read(response);
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                    using (ex.Response) Read((HttpWebResponse)ex.Response);
            }
            return this;
        }

        void Read(HttpWebResponse response)
        {
            string text = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            ResponseContent = (T)(object)text;
        }

        static string Form(object data)
        {
            if (data == null) return "";
            var pairs = data is IDictionary dic
                ? dic.Keys.Cast<object>().Select(k => Tuple.Create(k.ToString(), dic[k]))
                : data.GetType().GetProperties().Select(p => Tuple.Create(p.Name, p.GetValue(data, null)));
            return string.Join("&", pairs.Select(p => HttpUtility.UrlEncode(p.Item1) + "=" + HttpUtility.UrlEncode(Convert.ToString(p.Item2))));
        }
    }
}
