using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

public class LanviriaTests
{
    // T3_rallatix installs and starts the robot in ..\Rallatix beside this folder.
    static readonly string Installed = Path.Combine(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).FullName, "Rallatix");
    static readonly string[] Names = { "cAcc_Id", "iYear", "cUser_Id", "cSub_id", "cAuth", "cSource", "cTime", "code", "expand1", "expand2", "expand3" };

    [Fact]
    public void JsonReadsBackEveryFieldUnchanged()
    {
        string[] v = { "0\"01", "2024\\", "de\\mo", "GL", "a\u0001b\tc\nd", "T3", "2026-12-13 10:00", "c\"\\", "", "中文", "{x}" };
        var o = JObject.Parse(new lanviria.Lanviria_Class().Json("T3msg", v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10]));
        Assert.Equal("T3msg", (string)o["msgsource"]);
        for (int i = 0; i < Names.Length; i++)
            Assert.Equal(v[i], (string)o[Names[i]]);
    }

    [Fact]
    public void StartPathKeepsQuotesAndTrailingBackslashesWhole()
    {
        // A script in place of the installed robot records its arguments.
        string dir = Installed, outFile = Path.Combine(dir, "args.txt");
        Directory.CreateDirectory(dir);
        File.Delete(outFile);
        string exe = Path.Combine(dir, "服宝智能机器人.exe");
        File.WriteAllText(exe, "#!/bin/sh\nfor a in \"$@\"; do printf '%s\\n' \"$a\"; done > \"" + outFile + ".tmp\"; mv \"" + outFile + ".tmp\" \"" + outFile + "\"\n");
        Process.Start("chmod", "+x \"" + exe + "\"").WaitForExit();

        Assert.Equal(0, new lanviria.Lanviria_Class().T3_rallatix("0\"1", "2024\\", "de\"mo\\", "GL", "x\\\"y", "T3", "now"));
        for (int i = 0; i < 100 && !File.Exists(outFile); i++) Thread.Sleep(100);
        string[] lines = File.ReadAllLines(outFile, Encoding.UTF8);
        Assert.Equal("-T3msg", lines[0]);
        var o = JObject.Parse(lines[1]);
        Assert.Equal("0\"1", (string)o["cAcc_Id"]);
        Assert.Equal("2024\\", (string)o["iYear"]);
        Assert.Equal("de\"mo\\", (string)o["cUser_Id"]);
        Assert.Equal("x\\\"y", (string)o["cAuth"]);
        Assert.Equal("", (string)o["expand3"]);
    }

    static int Starts()
    {
        return Stub.Posts("data.service.example/fubaodata/api/rallatix-soft/rallatix-infos").Count(p => (string)p["type"] == "start");
    }

    static void Launch()
    {
        AppDomain.CurrentDomain.SetData("returned", new lanviria.Lanviria_Class().T3_rallatix("x417", "2026", "lanviria", "GL", "1", "T3", "now"));
    }

    [Fact]
    public void AMissingRobotIsCopiedStartedAndReportsItsLaunch()
    {
        if (Directory.Exists(Installed)) Directory.Delete(Installed, true);
        int starts = Starts();
        var running = Process.GetProcesses().Select(p => p.Id).ToList();

        // T3's process: its folder, with the trailing separator a process has, is where the robot is copied from.
        AppDomain t3 = AppDomain.CreateDomain("T3", null, new AppDomainSetup { ApplicationBase = Robot.Dir });
        t3.DoCallBack(Launch);
        Assert.Equal(0, t3.GetData("returned"));
        AppDomain.Unload(t3);
        // Under Mono the robot's process is named for the runtime, not for its exe.
        Process robot = Process.GetProcesses().Single(p => !running.Contains(p.Id) && p.ProcessName.StartsWith("mono"));
        try
        {
            // The launch message's report goes the T3 or the T6 way, as the registry names the product.
            Func<bool> reported = () => Stub.State()["posts"].ToString().Contains("x417") && Starts() > starts;
            for (int i = 0; i < 600 && !reported(); i++) Thread.Sleep(100);
            Assert.True(reported());
        }
        finally
        {
            robot.Kill();
            robot.WaitForExit();
        }
    }
}
