using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using cspinterface;
using cspinterface.DTO;
using Microsoft.Win32;
using Xunit;

public class CloudPlatformTests
{
    readonly CSPWebKit kit = new CSPWebKit();
    static int serial = new Random().Next(100000);

    // Registers a new user through the platform and logs in: (mobile, login).
    (string, CloudUserDTO) NewUser()
    {
        string mobile = "150" + (serial++).ToString("D8");
        Assert.True(kit.SendRegistCode(mobile).IsSuccess);
        string code = (string)Stub.State()["regcodes"][mobile];
        Assert.True(kit.RegisterCloudUser(mobile, "pw-" + mobile, code, "n" + mobile).IsSuccess);
        var login = kit.GetCloudUserInfoByPassword(mobile, "pw-" + mobile, false);
        Assert.True(login.IsSuccess);
        return (mobile, login);
    }

    [Fact]
    public void UsersRegisterLogInAndAreFound()
    {
        var (mobile, login) = NewUser();
        Assert.StartsWith("U", login.UserID);
        Assert.Equal(login.UserID, kit.GetCloudUserInfoByPasswordTimeout(mobile, CloudAppUtility.GetMD5("pw-" + mobile).ToLower(), true, 5000).UserID);
        Assert.Equal(30000, CSPConstant.CSPTimeOut);
        var found = kit.findUserByIdentify(mobile);
        Assert.Equal("1", found.RetResult);
        Assert.Equal(login.UserID, found.UserID);
        Assert.Equal("0", kit.findUserByIdentify("nobody@x").RetResult);

        var wrong = kit.GetCloudUserInfoByPassword(mobile, "bad", false);
        Assert.Equal("20129", wrong.ErrCode);
        Assert.Equal("登录密码错误", wrong.ErrDesc);
        Assert.Equal("没有对应的云账号", kit.GetCloudUserInfoByPassword("nobody", "x", false).ErrDesc);
        Assert.Equal("20104", kit.SendRegistCode(mobile).ErrCode);
        string other = "151" + (serial++).ToString("D8");
        kit.SendRegistCode(other);
        Assert.Equal("注册码无效", kit.RegisterCloudUser(other, "p", "wrong", "x" + other).ErrDesc);
    }

    [Fact]
    public void OrgsAreCreatedJoinedAndListed()
    {
        var (mobile, owner) = NewUser();
        var (mobile2, member) = NewUser();
        var org = kit.CreateCloudOrg(owner.AccessToken, "公司" + mobile, "");
        Assert.True(org.IsSuccess);
        Assert.Equal("企业全称被占用", kit.CreateCloudOrg(owner.AccessToken, "公司" + mobile, "").ErrDesc);
        Assert.Equal(org.OrgId + "\r公司" + mobile, kit.GetCloudOrgList(owner.AccessToken).RetResult);
        Assert.Equal("用户无所属组织", kit.GetCloudOrgList(member.AccessToken).ErrDesc);

        Assert.Equal("false", kit.GetJoinedCloudUserId(org.OrgId, member.UserID).RetResult);
        Assert.True(kit.JoinCloudOrg(org.OrgId, "公司" + mobile, member.UserID).IsSuccess);
        Assert.Equal("用户已经在企业中", kit.JoinCloudOrg(org.OrgId, "", member.UserID).ErrDesc);
        Assert.Equal("企业不存在", kit.JoinCloudOrg("404", "", member.UserID).ErrDesc);
        Assert.Equal("true", kit.GetJoinedCloudUserId(org.OrgId, member.UserID).RetResult);
        Assert.Equal(owner.UserID + "," + member.UserID, kit.GetJoinedCloudUserIdList(org.OrgId, owner.UserID + ",U404," + member.UserID).RetResult);

        Assert.Contains(mobile2, kit.organizationUser("1", org.OrgId));
        Assert.Equal(mobile + " " + mobile2, kit.organizationUser1("1", org.OrgId, "mobile"));
        Assert.Equal("'" + owner.UserID + "' '" + member.UserID + "'", kit.organizationUserString("1", org.OrgId, "userId"));
        Assert.Equal("", kit.organizationUser1("1", "no-such-org", "mobile"));

        string invited = "152" + (serial++).ToString("D8"), invited2 = "153" + (serial++).ToString("D8");
        Assert.Contains("\"result\":\"true\"", kit.RegCloudUserAndJoinOrg("boss", true, invited, "inv1", org.OrgId));
        Assert.Contains(invited2, kit.RegCloudUsersAndJoinOrg("boss", true, invited + "," + invited2, "inv1,inv2", org.OrgId));
        Assert.Equal(mobile + " " + mobile2 + " " + invited + " " + invited2, kit.organizationUser1("1", org.OrgId, "mobile"));
        Assert.Equal("", kit.RegCloudUserAndJoinOrg("boss", true, "154" + serial, "x", "no-such-org"));
        string named = "155" + (serial++).ToString("D8");
        Assert.Contains(named, kit.RegCloudUserAndJoinOrg("老板", true, named, "张 三+1", org.OrgId));
        Assert.Contains(Stub.State()["users"], u => (string)u["mobile"] == named && (string)u["name"] == "张 三+1");

        var empty = kit.CreateCloudOrg(owner.AccessToken, "", "");
        Assert.Equal("4000", empty.ErrCode);
    }

    [Fact]
    public void ExternalCodesAreSetAndRead()
    {
        var (mobile, owner) = NewUser();
        var org = kit.CreateCloudOrg(owner.AccessToken, "外码" + mobile, "");
        Assert.Equal("", kit.GetCloudOrgUniqueCode(owner.AccessToken, org.OrgId).RetResult);
        Assert.True(kit.SetCloudOrgUniqueCode(owner.AccessToken, org.OrgId, "UC-" + mobile).IsSuccess);
        Assert.Equal("UC-" + mobile, kit.GetCloudOrgUniqueCode(owner.AccessToken, org.OrgId).RetResult);
        Assert.True(kit.SetCloudOrgUnique(owner.AccessToken, org.OrgId, "UC2-" + mobile, "ID-" + mobile).IsSuccess);
        Assert.True(kit.SetCloudOrgDogID(org.OrgId, "DOG-" + mobile).IsSuccess);
        Assert.Contains(mobile, kit.organizationUser("2", "DOG-" + mobile));
        Assert.Equal("20204", kit.SetCloudOrgDogID("404", "DOG").ErrCode);
        Assert.Equal("4000", kit.SetCloudOrgUniqueCode(owner.AccessToken, org.OrgId, "").ErrCode);
    }

    [Fact]
    public void SubscriptionsAreSetReadAndCancelled()
    {
        var (mobile, owner) = NewUser();
        var org = kit.CreateCloudOrg(owner.AccessToken, "订阅" + mobile, "");
        Assert.Equal("", kit.GetOrgIsSubscribeT6(owner.AccessToken, org.OrgId).RetResult);
        Assert.True(kit.SetOrgSubscribeT6(owner.AccessToken, org.OrgId).IsSuccess);
        Assert.Equal("true", kit.GetOrgIsSubscribeT6(owner.AccessToken, org.OrgId).RetResult);
        Assert.Equal("", kit.GetCloudOrgList(owner.AccessToken).RetResult);
        var detail = kit.GetOrgSubAppDetailInfo(owner.AccessToken, org.OrgId, CSPConstant.AppID);
        Assert.Equal("1", detail.Status);
        Assert.Equal(CSPConstant.AppID, detail.AppId);
        Assert.Equal("T6-ROBOT", kit.GetProductIdByAppId(CSPConstant.AppID));
        Assert.True(kit.UnsetOrgSubscribeT6(org.OrgId).IsSuccess);
        Assert.Equal("", kit.GetOrgIsSubscribeT6(owner.AccessToken, org.OrgId).RetResult);
        Assert.Null(kit.GetOrgSubAppDetailInfo(owner.AccessToken, org.OrgId, CSPConstant.AppID).Status);
    }

    [Fact]
    public void PurchaseUrlsCarryTheOrgProductAndPartner()
    {
        var (mobile, owner) = NewUser();
        Assert.Equal("AGENT-001", kit.GetPartnerBySn(owner.AccessToken, "SN-0001"));
        Assert.Equal("", kit.GetPartnerBySn(owner.AccessToken, "SN-none"));
        var url = new Uri(kit.GetBuyUrl(4, "ORG1", owner.AccessToken, "SN-0001", "KEY"));
        var q = HttpUtility.ParseQueryString(url.Query);
        Assert.Equal("T6-ROBOT", q["productId"]);
        Assert.Equal("ORG1", q["orgId"]);
        Assert.Equal("AGENT-001", q["agentCode"]);
        Assert.Equal(128, Convert.FromBase64String(q["challengeCode"]).Length);
        Assert.Equal("https://store.csp.example/activeProductByActiveCode/start?orgId=ORG1", kit.Activate(4, "ORG1"));
        Assert.Equal("https://store.csp.example/orderInfo/orgOrderListInfo?orgId=ORG1", kit.GetBuyInfoUrl(4, "ORG1"));
    }

    [Fact]
    public void AFailedRequestGivesErrCode5000()
    {
        string url = CSPConstant.CSPUrl;
        CSPConstant.CSPUrl = "http://127.0.0.1:1";
        try
        {
            Assert.Equal("5000", kit.GetCloudUserInfoByPassword("demo", "demo123", false).ErrCode);
            Assert.Equal("5000", kit.SendRegistCode("13800000009").ErrCode);
        }
        finally { CSPConstant.CSPUrl = url; }
    }

    [Fact]
    public void CredentialsAreFilledInAndMaskedInToString()
    {
        var content = new CSPRequestContent("t") { RelativeUrl = "/stub/echo", RequestType = HttpRequestTypeEnum.GET };
        content.UrlDataDic.Add("appKey", "");
        content.UrlDataDic.Add("client_secret", "caller");
        content.UrlDataDic.Add("x", "1");
        var refused = Assert.Throws<System.Net.WebException>(() => new CSPRequest(content).Execute());
        refused.Response.Close();
        Assert.Contains("404", refused.Message);
        Assert.Equal("rallatix-app-key", content.UrlDataDic["appKey"]);
        Assert.Equal("rallatix-client-secret", content.UrlDataDic["client_secret"]);
        string shown = content.ToString();
        Assert.Contains("\"appKey\":\"\"", shown);
        Assert.Contains("\"client_secret\":\"\"", shown);
        Assert.Contains("\"x\":\"1\"", shown);
        Assert.DoesNotContain("rallatix", shown);
    }

    [Fact]
    public void LogsGoToTheConfiguredFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "csplog-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        cspinterface.Base.Constants.Configuate(dir);
        try
        {
            cspinterface.Base.LogManager.GetLogger("first.log", "t").Info("one");
            cspinterface.Base.LogManager.GetLogger("second.log", "t").Info("two");
            Assert.Equal(new[] { "first.log", "second.log" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToArray());
        }
        finally { cspinterface.Base.Constants.BaseFilePath = null; }
    }

    [Fact]
    public void Des3RoundTrips()
    {
        byte[] key = RandomBuilder.BuilderRandomBytes(24), data = Encoding.UTF8.GetBytes("sn;key;org");
        byte[] enc = DES3.Encrypt(data, key);
        Assert.NotEqual(data, enc);
        Assert.Equal(data, DES3.Decrypt(enc, key));
        Assert.Throws<cspinterface.Base.BusinessException>(() => DES3.Decrypt(new byte[] { 1, 2, 3 }, key));
    }

    [Fact]
    public void ALicenceFileNotMadeWithThePlatformKeyReadsEmpty()
    {
        string dir = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "DESKTOP"));
        var own = new System.Security.Cryptography.RSACryptoServiceProvider(1024);
        var p = own.ExportParameters(false);
        byte[] body = cspinterface.RSA.EncryptByPublicKey(Encoding.UTF8.GetBytes("{\"cardNo\":\"C1\",\"cdKey\":\"K1\"}"), p.Modulus, p.Exponent);
        File.WriteAllText(Path.Combine(dir, "DESKTOP", "license.lanmeria"), Convert.ToBase64String(body) + "@@@@sig");
        using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\SELSARO\\WF\\V8.520\\Install"))
            key.SetValue("CurrentInstPath", dir);
        LicenseInfo lic = kit.ReadLicense();
        Assert.Null(lic.CardNo);
        Assert.Null(lic.CDKey);
        Assert.NotNull(kit.LicenseFileLastWriteTime);
    }
}
