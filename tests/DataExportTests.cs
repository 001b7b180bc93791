using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Lanmeria.TP.DataExport.Common;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;
using Xunit;

public class DataExportTests : IDisposable
{
    static readonly string Config = Path.Combine(Enums.GetBaseRoot, "ds_url_config.xml");
    readonly string saved = File.ReadAllText(Config);

    public void Dispose()
    {
        File.WriteAllText(Config, saved);
        CommonHelper.GetUrlInfo();
    }

    static void Configure(string debug, string writeLog, string orgId)
    {
        File.WriteAllText(Config, "<paths><DebugFlag>" + debug + "</DebugFlag><g_bWriteLog>" + writeLog + "</g_bWriteLog><DebugOrgID>" + orgId + "</DebugOrgID></paths>");
        CommonHelper.GetUrlInfo();
    }

    [Fact]
    public void GetUrlInfoPicksTestOrProductionUrls()
    {
        Configure("true", "false", "");
        Assert.StartsWith("http://test-auth.example/", CommonHelper.UserLoginUrl);
        Assert.StartsWith("http://test-data.example/", CommonHelper.UploadLogUrl);
        Configure("false", "false", "");
        Assert.StartsWith("http://auth.example/", CommonHelper.UserLoginUrl);
        File.Delete(Config);
        CommonHelper.GetUrlInfo();
        Assert.Equal("false", CommonHelper.g_strDebugFlag);
        Assert.StartsWith("http://flow.example/", CommonHelper.GetStoredProceduresUrl);
    }

    [Fact]
    public void WriteLogsAppendsOnlyWhenDebugOrWriteLogIsOn()
    {
        string log = Path.Combine(Enums.GetBaseRoot, "Logs", "ErrorInfo.log");
        File.Delete(log);
        Configure("false", "false", "");
        CommonHelper.WriteLogs("quiet");
        Assert.False(File.Exists(log));
        Configure("false", "true", "");
        CommonHelper.WriteLogs("loud-1");
        Configure("true", "false", "");
        CommonHelper.WriteLogs("loud-2");
        string text = File.ReadAllText(log);
        Assert.Contains("loud-1", text);
        Assert.Contains("loud-2", text);
    }

    [Fact]
    public void GetOrgorUserIDLogsInWithTheMd5OfThePassword()
    {
        Configure("false", "false", "");
        Assert.Equal("90000000001", CommonHelper.GetOrgorUserID("demo", "demo123"));
        Assert.Equal("U0000000002", CommonHelper.GetOrgorUserID("solo", "solo123"));
        Assert.Equal("", CommonHelper.GetOrgorUserID("demo", "wrong"));
        Stub.Merge(new { users = new[] { new { username = "li+t3@example.com", password = "pw&1", user_id = "U0000000077", org_id = "90000000077" } } });
        Assert.Equal("90000000077", CommonHelper.GetOrgorUserID("li+t3@example.com", "pw&1"));
        // The configured org id stands in for the login only in debug mode.
        Configure("false", "false", "12345678901");
        Assert.Equal("", CommonHelper.GetOrgorUserID("demo", "wrong"));
        Assert.Equal("90000000001", CommonHelper.GetOrgorUserID("demo", "demo123"));
        Configure("true", "false", "12345678901");
        Assert.Equal("12345678901", CommonHelper.GetOrgorUserID("demo", "wrong"));
        Configure("true", "false", "1234");
        Assert.Equal("", CommonHelper.GetOrgorUserID("demo", "wrong"));
    }

    [Fact]
    public void SendPostDataReturnsTheServiceAnswerOrNull()
    {
        Configure("false", "false", "");
        var r = CommonHelper.SendPostData(CommonHelper.GetSpExecuteCommandUrl, "{\"org_id\":\"90000000001\",\"step\":\"1\"}");
        Assert.True(r.result);
        Assert.Equal("90000000001", r.user_id);
        Assert.Contains(Stub.Posts("flow.example/api/v1/process-flow/getSpExecuteCommand"), p => (string)p["step"] == "1");
        Assert.Null(CommonHelper.SendPostData(CommonHelper.ClearResourceCommandUrl, "not json"));
        Assert.Null(CommonHelper.SendPostData("http://127.0.0.1:1/none", "{}"));

        int before = Stub.Posts("data.example/api/t3/v1/odps/data").Count;
        Configure("false", "true", "");
        Assert.Null(CommonHelper.SendPostData(CommonHelper.UploadLogUrl, "{\"log\":\"x\"}"));
        Assert.Equal(before, Stub.Posts("data.example/api/t3/v1/odps/data").Count);
    }

    [Fact]
    public void CryptoHelpersRoundTrip()
    {
        CommonHelper.CreateRSAKey();
        var publicKey = (Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters)PublicKeyFactory.CreateKey(Convert.FromBase64String(CommonHelper.g_publicKey));
        Assert.Equal(2048, publicKey.Modulus.BitLength);
        var engine = new Pkcs1Encoding(new RsaEngine());
        engine.Init(true, publicKey);
        byte[] plain = Encoding.UTF8.GetBytes("aes-key-0123456789");
        byte[] cipher = engine.ProcessBlock(plain, 0, plain.Length);
        Assert.Equal(Convert.ToBase64String(plain), CommonHelper.RSADecrypt(Convert.ToBase64String(cipher)));

        string key = "0123456789abcdef";
        var aes = new RijndaelManaged { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        byte[] data = Encoding.UTF8.GetBytes("账套数据");
        string enc = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        Assert.Equal("账套数据", CommonHelper.AesDecrypt(enc, key));
        Assert.Null(CommonHelper.AesDecrypt("", key));
        Assert.Equal("e10adc3949ba59abbe56e057f20f883e", CommonHelper.UserMd5("123456"));
        Assert.Equal("服宝", CommonHelper.Base64Decode(Encoding.UTF8, Convert.ToBase64String(Encoding.UTF8.GetBytes("服宝"))));
    }

    [Fact]
    public void HardwareIdsAnswerThisMachine()
    {
        var up = Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo" && File.ReadAllText(d + "/operstate").Trim() == "up")
            .Select(d => File.ReadAllText(d + "/address").Trim().ToUpperInvariant()).ToList();
        string mac = CommonHelper.GetMacAddress();
        Assert.True(up.Count == 0 ? mac == "" : up.Contains(mac), mac);
        if (File.ReadAllText("/proc/cpuinfo").Contains("cpu family"))
            Assert.Matches("^[0-9A-F]{16}$", CommonHelper.GetCpuID());
        Assert.NotEqual("unknown", CommonHelper.GetDiskID());
        string board = "/sys/class/dmi/id/board_serial";
        Assert.Equal(File.Exists(board) ? File.ReadAllText(board).Trim() : null, CommonHelper.GetMotherBoardID());
    }
}
