// Reads and feeds the stand-in server's state (host stub.admin through the proxy that tests/run sets).
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

static class Stub
{
    public static JObject State()
    {
        using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            return JObject.Parse(wc.DownloadString("http://stub.admin/state"));
    }

    public static JArray Posts(string key)
    {
        return (JArray)State()["posts"][key] ?? new JArray();
    }

    public static void Merge(object state)
    {
        using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            wc.UploadString("http://stub.admin/state", JObject.FromObject(state).ToString());
    }
}
