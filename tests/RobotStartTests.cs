using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using ObdeDor;
using Xunit;

public class RobotStartTests
{
    static readonly string Db = Path.Combine(Robot.Dir, "rallatix_config.db");
    static readonly string Ini = Path.Combine(Directory.GetParent(Robot.Dir.TrimEnd('/')).FullName, "fubaoconfig5.ini");
    static readonly string Software = Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\";

    static DataTable Query(string sql)
    {
        using (var c = new SqliteConnection("Data Source=" + Db))
        {
            c.Open();
            var t = new DataTable();
            t.Load(new SqliteCommand(sql, c).ExecuteReader());
            return t;
        }
    }

    internal static void Exec(params string[] sqls)
    {
        using (var c = new SqliteConnection("Data Source=" + Db))
        {
            c.Open();
            foreach (string sql in sqls) new SqliteCommand(sql, c).ExecuteNonQuery();
        }
    }

    static string Config(string item)
    {
        if (!File.Exists(Db)) return null;
        var rows = Query("SELECT value FROM RallaTixConfig WHERE item='" + item + "'").Rows;
        return rows.Count == 0 ? null : rows[0][0].ToString();
    }

    static void ClearProductKeys()
    {
        Registry.LocalMachine.DeleteSubKeyTree(Software + @"UFSOFT\UF2000\2.0\PluginManage", false);
        Registry.LocalMachine.DeleteSubKeyTree(Software + @"UFSOFT\WF\V8.520\Appearance", false);
    }

    static byte[] Zip(params (string name, string text)[] entries)
    {
        var ms = new MemoryStream();
        using (var zip = new ZipOutputStream(ms) { IsStreamOwner = false })
            foreach (var e in entries)
            {
                zip.PutNextEntry(new ZipEntry(e.name));
                byte[] b = Encoding.UTF8.GetBytes(e.text);
                zip.Write(b, 0, b.Length);
            }
        return ms.ToArray();
    }

    static void PutFile(string hostPath, byte[] bytes)
    {
        using (var wc = new WebClient()) wc.UploadData("http://stub.admin/files/" + hostPath, "PUT", bytes);
    }

    [Fact]
    public void FirstStartCreatesTheDatabaseAndMovesTheIniSettings()
    {
        File.Delete(Db);
        File.WriteAllText(Ini, "[ID]\nID=42\n[自动登录]\n账号=alice\n密码=pw'1\n自动登录=1\n[年结]\n通过=1\n[用户模式]\n模式=2\n时间=2026-01-01\n[其他]\nk=v\n");
        try
        {
            Assert.True(Robot.Run());
            var tables = Query("SELECT name FROM sqlite_master WHERE type='table'").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
            Assert.Subset(new HashSet<string>(tables), new HashSet<string> { "RallaTixConfig", "Record", "Record_total", "FBTOOLS" });
            Assert.Equal("42", Config("ID"));
            Assert.Equal("alice", Config("账号"));
            Assert.Equal("pw'1", Config("密码"));
            Assert.Equal("1", Config("自动登录"));
            Assert.Equal("1", Config("年结"));
            Assert.Equal("2", Config("用户模式"));
            Assert.Equal("2026-01-01", Config("用户模式选择时间"));
            var ini = new INIFileHelper(Ini);
            Assert.Equal("", ini.IniReadValue("ID", "ID"));
            Assert.Equal("", ini.IniReadValue("自动登录", "账号"));
            Assert.Equal("", ini.IniReadValue("用户模式", "时间"));
            Assert.Equal("v", ini.IniReadValue("其他", "k"));
        }
        finally { File.Delete(Ini); }
    }

    [Fact]
    public void ALaterStartUpgradesAnOldRecordTable()
    {
        File.Delete(Db);
        Exec("CREATE TABLE RallaTixConfig ( 'item', 'value' )", "CREATE TABLE Record ( 'ID' INTEGER PRIMARY KEY, cUser_Id, status )",
             "INSERT INTO Record (cUser_Id) VALUES ('old')");
        Assert.True(Robot.Run());
        string sql = (string)Query("SELECT sql FROM sqlite_master WHERE name='Record'").Rows[0][0];
        Assert.Contains("content", sql);
        Assert.Contains("description", sql);
        Assert.Equal(0, Query("SELECT * FROM Record").Rows.Count);
        Assert.Equal(1, Query("SELECT * FROM sqlite_master WHERE name='FBTOOLS'").Rows.Count);

        Exec("DROP TABLE Record", "CREATE TABLE Record ( 'ID' INTEGER PRIMARY KEY, cUser_Id )");
        Assert.True(Robot.Run());
        Assert.Contains("'Entry ID'", (string)Query("SELECT sql FROM sqlite_master WHERE name='Record'").Rows[0][0]);
    }

    [Fact]
    public void TheLaunchMessageSetsProductAndT3Msg()
    {
        ClearProductKeys();
        var lan = new lanviria.Lanviria_Class();
        string shortForm = lan.Json("T3msg", "001", "2024", "demo", "GL", "1", "T3", "t", "c", "e1", "e2", "e3");
        shortForm = shortForm.Substring(0, shortForm.IndexOf(",\"code\"")) + "}";
        using (var r = Robot.Start(new[] { "-T3msg", shortForm }))
        {
            Assert.True(r.Started);
            Assert.Equal("T3", r.Read(() => rallatixMain.product));
            Assert.Equal("cAcc_Id iYear cUser_Id cSub_id cAuth cSource cTime", r.Read(() => string.Join(" ", rallatixMain.t3_msg.Keys)));
            Assert.Equal("001", r.Read(() => rallatixMain.t3_msg["cAcc_Id"]));
        }
        using (var r = Robot.Start(new[] { "-T3msg", lan.Json("T6msg", "002", "2025", "u6", "GL", "1", "T6", "t", "c", "e1", "ufdata_002%", "e3") }))
        {
            Assert.Equal("T6", r.Read(() => rallatixMain.product));
            Assert.Equal("ufdata_002%", r.Read(() => rallatixMain.T6SQLLike));
            Assert.Equal(11, r.Read(() => rallatixMain.t3_msg.Count));
            Assert.Equal("e3", r.Read(() => rallatixMain.t3_msg["expand3"]));
        }
        Assert.False(Robot.Run("-T3msg", "{\"msgsource\":\"T3msg\",\"cAcc_Id\":\"003\"}"));
    }

    [Fact]
    public void ProductIsDetectedFromTheRegistryOrTheEdition()
    {
        ClearProductKeys();
        using (var k = Registry.LocalMachine.CreateSubKey(Software + @"UFSOFT\UF2000\2.0\PluginManage"))
            k.SetValue("PortalCaption", "畅捷通T3 标准版 10.8plus1");
        using (var r = Robot.Start(new string[0]))
            Assert.Equal("T3 10.8 T3bz", r.Read(() => rallatixMain.product + " " + rallatixMain.product_version + " " + rallatixMain.product_ver));

        ClearProductKeys();
        using (var k = Registry.LocalMachine.CreateSubKey(Software + @"UFSOFT\WF\V8.520\Appearance"))
        {
            k.SetValue("Version Text Content", "12.10");
            k.SetValue("Portal Text Content", "畅捷通T6-企业管理软件");
        }
        using (var r = Robot.Start(new string[0]))
            Assert.Equal("T6 T6 畅捷通T6-企业管理软件12.10", r.Read(() => rallatixMain.product + " " + rallatixMain.product_ver + " " + rallatixMain.product_Complete_version));

        ClearProductKeys();
        using (var r = Robot.Start(new string[0]))
            Assert.Equal("标准版 0.0 T3bz", r.Read(() => rallatixMain.version + " " + rallatixMain.product_version + " " + rallatixMain.product_ver));
    }

    // Clicks the mascot's menu item (0 隐藏弹窗, 1 显示弹窗), opens the menu and gives its checks.
    static string Menu(int item)
    {
        var mascot = Application.OpenForms["MiniRallaTix"];
        var strip = mascot.ContextMenuStrip;
        strip.Items[item].PerformClick();
        strip.Show(mascot, 0, 0);
        string checks = ((ToolStripMenuItem)strip.Items[0]).Checked + " " + ((ToolStripMenuItem)strip.Items[1]).Checked;
        strip.Close();
        return checks;
    }

    [Fact]
    public void TheMascotMenuSwitchesDoNotDisturbInTheDatabase()
    {
        using (var r = Robot.Start(new string[0]))
        {
            Assert.Equal("True False", r.Read(() => Menu(0)));
            Assert.Equal("1", Config("免打扰"));
            Assert.True(Math.Abs(long.Parse(Config("免打扰设置时间")) - rallatixMain.GetTimeStamp()) < 60);
            Assert.Equal("False True", r.Read(() => Menu(1)));
            Assert.Equal("0", Config("免打扰"));
        }
    }

    // Calls the menu page's handleSelect from the main window's browser as the page script does.
    static string Select(string index)
    {
        var browser = ((RallatixForm)Application.OpenForms["RallatixForm"]).Browser;
        var page = browser.Pages.OfType<ObdeDor.Pages.mainframe>().First();
        browser.Call(page, typeof(ObdeDor.Pages.mainframe).GetMethod("handleSelect"), new[] { index, "", "" });
        return page.activeIndex + " | " + browser.LogLines.Last();
    }

    [Fact]
    public void TheMenuPageSelectsTheIndexItIsGiven()
    {
        using (var r = Robot.Start(new string[0]))
            Assert.Equal("3 | mainframe.activeIndex = 3", r.Read(() => Select("3")));
    }

    class Mascot : MiniRallaTix
    {
        public void DoubleClickIt() { OnDoubleClick(EventArgs.Empty); }

        public void Leave(int x, int y)
        {
            Location = new System.Drawing.Point(x, y);
            OnMouseLeave(EventArgs.Empty);
        }
    }

    [Fact]
    public void TheMascotSnapsToTheEdgesItIsLeftNear()
    {
        var wa = Screen.PrimaryScreen.WorkingArea;
        using (var m = new Mascot())
        {
            var before = m.BackgroundImage;
            m.Leave(20, 300);
            Assert.Equal(new System.Drawing.Point(0, 300), m.Location);
            Assert.NotSame(before, m.BackgroundImage);
            m.Leave(wa.Width - m.Width + 5, 300);
            Assert.Equal(new System.Drawing.Point(wa.Width - m.Width, 300), m.Location);
            m.Leave(300, 20);
            Assert.Equal(new System.Drawing.Point(300, 0), m.Location);
            m.Leave(300, wa.Height - m.Height + 10);
            Assert.Equal(new System.Drawing.Point(300, wa.Height - m.Height - 2), m.Location);
            m.Leave(10, wa.Height);
            Assert.Equal(new System.Drawing.Point(0, wa.Height - m.Height - 2), m.Location);
            m.Leave(300, 200);
            Assert.Equal(new System.Drawing.Point(300, 200), m.Location);
        }
    }

    [Fact]
    public void ADoubleClickOnTheMascotPostsTheClickReport()
    {
        string key = "service.robot-update.example/robot/api/followrich/click-rallatix";
        int before = Stub.Posts(key).Count;
        using (var m = new Mascot()) m.DoubleClickIt();
        Assert.True(System.Threading.SpinWait.SpinUntil(() => Stub.Posts(key).Count > before, 10000));
    }

    [Fact]
    public void UpdatecheckComparesWithTheServiceVersion()
    {
        Stub.Merge(new { updates = new Dictionary<string, object> { ["t3/pj"] = new { version = "6.4.0", url = "x" }, ["xml"] = new { version = "6.3.6", url = "y" } } });
        string site = "https://service.robot-update.example";
        Assert.True(new AutoUpdateAuxiliary { Url = site + "/robot/api/rallatix/auto-update?product=t3&name=pj", Ver = "6.3.6" }.Updatecheck());
        Assert.False(new AutoUpdateAuxiliary { Url = site + "/robot/api/rallatix/auto-update?product=t3&name=pj", Ver = "6.4.0" }.Updatecheck());
        Assert.False(new AutoUpdateAuxiliary { Url = site + "/shop_static/rallatix/t3bao/update.xml", Ver = "6.3.6" }.Updatecheck());
        Assert.True(new AutoUpdateAuxiliary { Url = site + "/shop_static/rallatix/t3bao/update.xml", Ver = "6.3.5" }.Updatecheck());
        Assert.False(new AutoUpdateAuxiliary { Url = "http://127.0.0.1:1/update", Ver = "1.0" }.Updatecheck());
    }

    [Fact]
    public void TheStartRunsTheUpdaterWhenTheSiteHasANewerVersion()
    {
        string marker = Path.Combine(Robot.Dir, "update-marker.txt");
        File.Delete(marker);
        ClearProductKeys();
        PutFile("service.robot-update.example/robot/static/robot-9.9.9.zip", Zip(("update-marker.txt", "9.9.9")));
        Stub.Merge(new { updates = new Dictionary<string, object> { ["t3/bz"] = new { version = "9.9.9", url = "https://service.robot-update.example/robot/static/robot-9.9.9.zip" } } });
        try
        {
            using (var r = Robot.Start(new string[0], () => File.Exists(marker))) Assert.True(r.Started);
            Assert.Equal("9.9.9", File.ReadAllText(marker));
        }
        finally
        {
            Stub.Merge(new { updates = new Dictionary<string, object> { ["t3/bz"] = new { version = "6.3.6", url = "" } } });
        }
        File.Delete(marker);
        Assert.True(Robot.Run());
        System.Threading.Thread.Sleep(3000);
        Assert.False(File.Exists(marker));
    }

    static bool RefreshCorpus()
    {
        new Rallatix_ai().UpdateCorpus();
        return true;
    }

    [Fact]
    public void TheCorpusIsRefreshedOnlyWhenTheSiteHasANewerOne()
    {
        string novice = Path.Combine(Robot.Dir, "novice.xml");
        File.Delete(novice);
        if (File.Exists(Db)) Exec("DELETE FROM RallaTixConfig WHERE item='语料版本'");
        PutFile("service.robot-update.example/robot/static/corpus-2.zip", Zip(("novice.xml", "<novice v='2'/>"), ("senior.xml", "<senior/>")));
        Stub.Merge(new { corpus = new { version = "2", url = "https://service.robot-update.example/robot/static/corpus-2.zip" } });
        using (var r = Robot.Start(new string[0], () => Config("语料版本") == "2"))
        {
            Assert.Equal("<novice v='2'/>", File.ReadAllText(novice));
            Assert.Equal("2", Config("语料版本"));
            File.WriteAllText(novice, "local");
            r.Read(() => RefreshCorpus());
            Assert.Equal("local", File.ReadAllText(novice));
            Stub.Merge(new { corpus = new { version = "10", url = "https://service.robot-update.example/robot/static/corpus-2.zip" } });
            r.Read(() => RefreshCorpus());
            Assert.Equal("<novice v='2'/>", File.ReadAllText(novice));
            Assert.Equal("10", Config("语料版本"));
        }
    }

    [Fact]
    public void SharpZipRefusesAnEntryThatClimbsOut()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/", zip = dir + "../evil.zip";
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(zip, Zip(("ok.txt", "ok"), ("../evil.txt", "x")));
        Assert.Throws<InvalidDataException>(() => SharpZip.UnpackFiles(zip, dir));
        Assert.True(File.Exists(dir + "ok.txt"));
        Assert.False(File.Exists(dir + "../evil.txt"));
    }
}
