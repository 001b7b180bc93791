using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ObdeDor;
using ObdeDor.SystemMedical;
using Xunit;

public class HealthCheckTests
{
    const string Shutter = "service.robot-update.example/robot/api/followrich/click-shutter";

    [Fact]
    public void GetFileSizeChangesUnitAtEachBoundary()
    {
        Assert.Equal("1023B", System_Medical.GetFileSize(1023));
        Assert.Equal("1.0K", System_Medical.GetFileSize(1024));
        Assert.Equal("1024.0K", System_Medical.GetFileSize(1024 * 1024 - 1));
        Assert.Equal("1.0M", System_Medical.GetFileSize(1024 * 1024));
        Assert.Equal("3.0G", System_Medical.GetFileSize(3L << 30));
        Assert.Equal("1.0T", System_Medical.GetFileSize(1L << 40));
        Assert.Equal("2048.0T", System_Medical.GetFileSize(1L << 51));
    }

    [Fact]
    public void DataSetHelpersQuoteAndCheckTheFirstTable()
    {
        var ds = new DataSet();
        Assert.False(System_Medical.CheckDataSetNotEmpty(null));
        Assert.False(System_Medical.CheckDataSetNotEmpty(ds));
        var t = ds.Tables.Add();
        t.Columns.Add("name");
        Assert.False(System_Medical.CheckDataSetNotEmpty(ds));
        Assert.Equal("", new System_Medical().DataSetToString(ds));
        t.Rows.Add("UFData_001_2024");
        t.Rows.Add("B'1");
        Assert.True(System_Medical.CheckDataSetNotEmpty(ds));
        Assert.Equal("'UFData_001_2024','B''1'", new System_Medical().DataSetToString(ds));
    }

    static string RunCheck()
    {
        var steps = new List<string>();
        var check = new System_Medical();
        check.medicalmsg = s => steps.Add(s.name + ":" + s.level + ":" + s.breakoff + ":" + s.infor);
        check.Start();
        return string.Join("\n", steps);
    }

    [Fact]
    public void TheWholeCheckReportsEveryStepInOrderAndPostsTheSummary()
    {
        int before = Stub.Posts("service.robot-update.example/partner_api/system-polling/create").Count;
        using (var r = Robot.Start(new string[0]))
        {
            string[] steps = r.Read(() => RunCheck()).Split('\n');
            Assert.Equal(new[] { "0", "1", "3", "2", "4", "7", "999" }, steps.Select(s => s.Split(':')[0]).ToArray());
            Assert.StartsWith("0:", steps[0]);
            Assert.Contains(System.IO.File.ReadAllText("/etc/os-release").Split('"')[1], steps[0]);
            Assert.Equal("2:-1:1:无", steps[3]);
            Assert.Equal("4:-1:1:无", steps[4]);
            Assert.Equal("999:1:0:完成", steps[6]);
            Assert.True(SpinWait.SpinUntil(() => Stub.Posts("service.robot-update.example/partner_api/system-polling/create").Count > before, 5000));
            var summary = Stub.Posts("service.robot-update.example/partner_api/system-polling/create").Last();
            Assert.Equal(steps[1].Split(':')[3], (string)summary["nc"]);
            Assert.Equal("无", (string)summary["sqldlkl"]);
            Assert.Equal("", (string)summary["ycjj"]);
        }
    }

    [Fact]
    public void AProductWhoseDatabaseCannotBeListedStillEndsTheCheck()
    {
        string t3 = (Environment.Is64BitOperatingSystem ? @"SOFTWARE\Wow6432Node\" : @"SOFTWARE\") + @"UFSOFT\UF2000\2.0\PluginManage";
        using (var k = Registry.LocalMachine.CreateSubKey(t3))
            k.SetValue("PortalCaption", "畅捷通T3 标准版 10.8plus1");
        try
        {
            using (var r = Robot.Start(new string[0]))
            {
                string[] steps = r.Read(() => RunCheck()).Split('\n');
                Assert.Equal(new[] { "7:-1:1:无", "999:1:0:完成" }, steps.Skip(steps.Length - 2).ToArray());
            }
        }
        finally { Registry.LocalMachine.DeleteSubKeyTree(t3, false); }
    }

    static string Tip(string text)
    {
        var mascot = Application.OpenForms["MiniRallaTix"];
        var tip = new MiniPopup(text);
        tip.Show();
        string shown = tip.Size.Width + "x" + tip.Size.Height + " " + (tip.Location.X < mascot.Location.X) + " " + (Math.Abs(tip.Location.Y - mascot.Location.Y) < 100);
        tip.Close();
        return shown;
    }

    [Fact]
    public void TheTipIsSizedToItsTextAndReportsShownAndClosed()
    {
        using (var r = Robot.Start(new string[0]))
        {
            int before = Stub.Posts(Shutter).Count;
            // Up to 20 characters the designer's size stays (as the form scales it here), as for an empty text.
            string designer = r.Read(() => Tip(""));
            Thread.Sleep(1000);
            before = Stub.Posts(Shutter).Count;
            Assert.Equal(designer, r.Read(() => Tip("内存不足")));
            Assert.EndsWith(" True True", designer);
            Assert.Equal("290x96 True True", r.Read(() => Tip(new string('盘', 25))));
            Assert.Equal("310x104 True True", r.Read(() => Tip(new string('盘', 45))));
            Assert.True(SpinWait.SpinUntil(() => Stub.Posts(Shutter).Count >= before + 6, 10000));
            var posts = Stub.Posts(Shutter).Skip(before).ToList();
            Assert.Equal(new[] { "1", "1", "1", "3", "3", "3" }, posts.Select(p => (string)p["click"]).OrderBy(c => c).ToArray());
            Assert.Contains(posts, p => (string)p["title"] == "内存不足" && (string)p["product"] == "T3bz");

            int count = Stub.Posts(Shutter).Count;
            r.Read(() => Tip(""));
            Thread.Sleep(2000);
            Assert.Equal(count, Stub.Posts(Shutter).Count);
        }
    }
}
