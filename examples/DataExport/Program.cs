// Uses the data-export library as its caller does: reads the config, logs in, posts.
// Usage: DataExport.exe username password
using System;
using Lanmeria.TP.DataExport.Common;

class DataExport
{
    static void Main(string[] args)
    {
        string user = args.Length > 0 ? args[0] : "demo", pwd = args.Length > 1 ? args[1] : "demo123";
        CommonHelper.GetUrlInfo();
        Console.WriteLine("debug: " + CommonHelper.g_strDebugFlag + ", write log: " + CommonHelper.g_strWriteLog + ", login at: " + CommonHelper.UserLoginUrl);
        string id = CommonHelper.GetOrgorUserID(user, pwd);
        Console.WriteLine("org or user id of " + user + ": \"" + id + "\"");
        Console.WriteLine("with a wrong password: \"" + CommonHelper.GetOrgorUserID(user, pwd + "x") + "\"");
        ServiceReturnObject r = CommonHelper.SendPostData(CommonHelper.GetStoredProceduresUrl,
            "{\"org_id\":\"" + id + "\",\"procedure_version\":\"" + CommonHelper.procedure_version + "\"}");
        Console.WriteLine(r == null ? "post failed" : "posted: result=" + r.result + " message=" + r.message + " user_id=" + r.user_id + " session_id=" + r.session_id);
        Console.WriteLine("cpu " + CommonHelper.GetCpuID() + ", mac " + CommonHelper.GetMacAddress() + ", disk " + CommonHelper.GetDiskID() + ", board " + (CommonHelper.GetMotherBoardID() ?? "(none)"));
    }
}
