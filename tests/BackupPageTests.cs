using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObdeDor;
using ObdeDor.DBS;
using Xunit;

public class BackupPageTests
{
    static readonly string Software = Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\";

    // Calls a function of the dbs page from the main window's browser, as the page script does.
    static string CallDbs(string function, string arg)
    {
        var browser = ((RallatixForm)Application.OpenForms["RallatixForm"]).Browser;
        var page = browser.Pages.OfType<ObdeDor.Pages.dbs>().First();
        browser.Call(page, typeof(ObdeDor.Pages.dbs).GetMethod(function), new[] { arg });
        Application.DoEvents();
        return browser.LogLines.Last();
    }

    [Fact]
    public void NewAccountFoldersAreMadePerYearThroughThePage()
    {
        string inst = Path.Combine(Path.GetTempPath(), "t3-" + Guid.NewGuid().ToString("N"));
        Registry.LocalMachine.DeleteSubKeyTree(Software + @"UFSOFT\WF\V8.520\Appearance", false);
        using (var k = Registry.LocalMachine.CreateSubKey(Software + @"UFSOFT\UF2000\2.0\PluginManage"))
            k.SetValue("PortalCaption", "畅捷通T3 标准版 10.8plus1");
        using (var k = Registry.LocalMachine.CreateSubKey(Software + @"UFSOFT\UF2000\2.0\Install\CurrentInst"))
            k.SetValue("UFOCONFIGFILE", inst);
        try
        {
            using (var r = Robot.Start(new string[0]))
            {
                Assert.Equal("InvokeJS: ng_dbs.actions.setNewDataResult(012)", r.Read(() => CallDbs("Command_NewData", "{\"newdatanum\":\"012\",\"year\":[2024,2025]}")));
                Assert.True(Directory.Exists(Path.Combine(inst, "Admin", "ZT012", "2024")));
                Assert.True(Directory.Exists(Path.Combine(inst, "Admin", "ZT012", "2025")));
                Assert.Equal("InvokeJS: ng_dbs.actions.setNewDataResult()", r.Read(() => CallDbs("Command_NewData", "not json")));
            }
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(Software + @"UFSOFT\UF2000\2.0\PluginManage", false);
            Registry.LocalMachine.DeleteSubKeyTree(Software + @"UFSOFT\UF2000\2.0\Install\CurrentInst", false);
        }
    }

    [Fact]
    public void APackedAccountReadsBackAndIsHandedBackForARestore()
    {
        var t = new DataTable("UA_Account");
        t.Columns.Add("cAcc_Id");
        t.Columns.Add("cAcc_Name");
        t.Rows.Add("001", "演示账套");
        string json = JsonConvert.SerializeObject(new T3UFsystem { UA_Account = t, UA_Period = t.Copy(), UA_Account_sub = t.Copy(), UA_User = t.Copy(), UA_HoldAuth = t.Copy() });
        string info = Convert.ToBase64String(InfoHelper.Compress(Encoding.UTF8.GetBytes(json)));
        Assert.Equal(json, Encoding.UTF8.GetString(InfoHelper.Decompress(Convert.FromBase64String(info))));

        // What SendAcc posts for an org, then what a restore on another machine reads.
        string org = "ORG" + Guid.NewGuid().ToString("N").Substring(0, 6);
        var sent = new DBS_AccList { org_id = org, product = "T3bz", content = new System.Collections.Generic.List<Details> { new Details { DsName = "001", Info = info } } };
        using (var wc = new System.Net.WebClient { Encoding = Encoding.UTF8 })
            wc.UploadString(rallatixMain.domain + "/robot/api/dbs/accounts", JsonConvert.SerializeObject(sent));
        var restored = JObject.Parse(InfoHelper.Restore_account_Get_information(org, "001", "T3bz"));
        var tables = JObject.Parse(Encoding.UTF8.GetString(InfoHelper.Decompress(Convert.FromBase64String((string)restored["data"]["content"]))));
        Assert.Equal("演示账套", (string)tables["UA_Account"][0]["cAcc_Name"]);
        Assert.Throws<System.Net.WebException>(() => InfoHelper.Restore_account_Get_information("other", "001", "T3bz"));
    }

    [Fact]
    public void HelpersBuildConditionsAndReadTheTPlusConfig()
    {
        Assert.Equal(" and (cAcc_Num='001' or cAcc_Num='0''2')", InfoHelper.multi_condition("cAcc_Num", "001,0'2"));
        Assert.Equal("", InfoHelper.multi_condition("cAcc_Num", ""));
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<config><db dsname=\"other\"><server>x</server></db><db dsname=\"default\" type=\"sql\"><server>srv</server><instance>UFTSystem</instance><user>sa</user><password>" + Convert.ToBase64String(Encoding.ASCII.GetBytes("pw")) + "</password></db></config>");
        config c = InfoHelper.GetRecordChildren<config>(path, "db", "dsname", "default");
        Assert.Equal("srv", c.db.server);
        Assert.Equal("sql", c.db.type);
        Assert.Equal("UFTSystem", c.db.instance);
        Assert.Equal("pw", InfoHelper.Base64Decode(Encoding.ASCII, c.db.password));
        Assert.Equal("not base64!", InfoHelper.Base64Decode(Encoding.ASCII, "not base64!"));
        Assert.False(InfoHelper.CheckDataSetNotEmpty(new DataSet()));
    }
}
