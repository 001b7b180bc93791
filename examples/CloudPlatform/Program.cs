// A user's path through the cloud service platform client, against the stand-in server:
// registration code, register, log in, create an org, list orgs, subscribe, read it, buy URL, licence.
// Usage: CloudPlatform.exe mobile password name orgName
using System;
using System.Net;
using cspinterface;
using Newtonsoft.Json.Linq;

class CloudPlatform
{
    static void Main(string[] args)
    {
        string mobile = args.Length > 0 ? args[0] : "13700000000", pwd = args.Length > 1 ? args[1] : "secret1";
        string name = args.Length > 2 ? args[2] : "用户" + mobile.Substring(mobile.Length - 4), orgName = args.Length > 3 ? args[3] : "示例公司" + mobile.Substring(mobile.Length - 4);
        var kit = new CSPWebKit();
        var sent = kit.SendRegistCode(mobile);
        Console.WriteLine("SendRegistCode: " + sent.IsSuccess + " " + sent.ErrCode + " " + sent.ErrDesc);
        // The code arrives by SMS: the stand-in server keeps it in its state.
        string code = (string)JObject.Parse(new WebClient().DownloadString("http://stub.admin/state"))["regcodes"]?[mobile];
        var reg = kit.RegisterCloudUser(mobile, pwd, code, name);
        Console.WriteLine("RegisterCloudUser: " + reg.IsSuccess + " user " + reg.UserID + " " + reg.ErrDesc);
        var login = kit.GetCloudUserInfoByPassword(mobile, pwd, false);
        Console.WriteLine("GetCloudUserInfoByPassword: " + login.IsSuccess + " user " + login.UserID + " " + login.ErrDesc);
        var org = kit.CreateCloudOrg(login.AccessToken, orgName, "");
        Console.WriteLine("CreateCloudOrg: " + org.IsSuccess + " org " + org.OrgId + " " + org.ErrDesc);
        Console.WriteLine("GetCloudOrgList (orgs not yet subscribed): " + kit.GetCloudOrgList(login.AccessToken).RetResult?.Replace("\r", " ").Replace("\n", "; "));
        var sub = kit.SetOrgSubscribeT6(login.AccessToken, org.OrgId);
        Console.WriteLine("SetOrgSubscribeT6: " + sub.IsSuccess + " " + sub.ErrDesc);
        Console.WriteLine("GetOrgIsSubscribeT6: " + kit.GetOrgIsSubscribeT6(login.AccessToken, org.OrgId).RetResult);
        var detail = kit.GetOrgSubAppDetailInfo(login.AccessToken, org.OrgId, CSPConstant.AppID);
        Console.WriteLine("GetOrgSubAppDetailInfo: " + detail.AppName + " status " + detail.Status + " " + detail.StartDate + ".." + detail.EndDate);
        Console.WriteLine("GetBuyUrl: " + kit.GetBuyUrl(4, org.OrgId, login.AccessToken, "SN-0001", "KEY-0001"));
        var lic = kit.ReadLicense();
        Console.WriteLine("ReadLicense: card \"" + lic.CardNo + "\" cdkey \"" + lic.CDKey + "\"");
    }
}
