using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using ObdeDor;
using Xunit;

public class RobotMessageTests
{
    const string Site = "service.robot-update.example/robot/api/";

    static void Send(string json)
    {
        using (var c = new TcpClient("127.0.0.1", 5421))
        {
            byte[] b = Encoding.UTF8.GetBytes(json);
            c.GetStream().Write(b, 0, b.Length);
        }
    }

    static bool WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(100);
        return done();
    }

    static void DoNotDisturb(string value)
    {
        RobotStartTests.Exec("DELETE FROM RallaTixConfig WHERE item='免打扰'", "INSERT INTO RallaTixConfig (item, value) VALUES ('免打扰', '" + value + "')");
    }

    static string Msg() { return string.Join(",", rallatixMain.t3_msg.Select(kv => kv.Key + "=" + kv.Value)) + "|" + rallatixMain.cAcc_Id + "|" + rallatixMain.product + "|" + rallatixMain.T6SQLLike; }

    [Fact]
    public void AMessageToTheRunningRobotBecomesItsLaunchMessageAndIsReported()
    {
        var lan = new lanviria.Lanviria_Class();
        using (var r = Robot.Start(new string[0]))
        {
            int before = Stub.Posts(Site + "ambush/rallatix-ambushv1").Count;
            string t3 = lan.Json("T3msg", "005", "2024", "demo", "GL", "1", "T3", "t", "c", "e1", "e2", "e3");
            Send(t3.Substring(0, t3.IndexOf(",\"code\"")) + "}");
            Assert.True(WaitFor(() => r.Read(() => Msg()).StartsWith("cAcc_Id=005,iYear=2024,cUser_Id=demo,cSub_id=GL,cAuth=1,cSource=T3,cTime=t|005|T3|")));
            Assert.True(WaitFor(() => Stub.Posts(Site + "ambush/rallatix-ambushv1").Count > before));

            Send(lan.Json("T6msg", "006", "2025", "u6", "GL", "1", "T6", "t", "c", "e1", "ufdata_006%", "e3"));
            Assert.True(WaitFor(() => r.Read(() => Msg()).EndsWith("expand3=e3|006|T6|ufdata_006%")));

            Send("{\"msgsource\":\"T3msg\",\"cAcc_Id\":\"007\"}");
            Send(t3.Replace("005", "008"));
            Assert.True(WaitFor(() => r.Read(() => Msg()).Contains("|008|T3|")));
        }
        var infos = Stub.Posts("data.service.example/fubaodata/api/rallatix-soft/rallatix-infos");
        Assert.Contains(infos, p => (string)p["type"] == "start");
        Assert.Contains(infos, p => (string)p["type"] == "exit");
    }

    static bool SendT3() { return new Usage_info { CAcc_Id = "009", IYear = "2024", CUser_Id = "demo", Content = "T3 report" }.Send_out(); }
    static bool SendT6() { return new Usage_info { CAcc_Id = "010", IYear = "2025", CUser_Id = "u6", RallatixID = "T6", CPUID = "cpu" }.T6Send_out(); }
    static bool StartT6() { rallatixMain.product_ver = "T6"; new Usage_info { CAcc_Id = "011" }.Start(); return true; }
    static bool Others()
    {
        new Usage_info { Product = "T3bz", Last_id = "L1", Click = "1" }.Rallatix_click();
        new Usage_info { TtoTcInfo = new TtoTcInfo { action = "expand", to_product = "T+" } }.Send_TtoTc();
        new Usage_info { type = "probe" }.Send_Start_Exit();
        return true;
    }

    [Fact]
    public void ReportsReachTheSiteInTheT3AndT6Forms()
    {
        using (var r = Robot.Start(new string[0]))
        {
            DoNotDisturb("0");
            Assert.True(r.Read(() => SendT3()));
            string plain = Usage_info.AesDecrypt((string)Stub.Posts(Site + "ambush/rallatix-ambushv1").Last()["toolsdata"], "PLACEHOLDER_KEY!");
            var t3 = JObject.Parse(plain);
            Assert.Equal("009", (string)t3["cacc_id"]);
            Assert.Equal("T3 report", (string)t3["content"]);
            Assert.Equal("V6.3.6-", (string)t3["userdepth"]);

            DoNotDisturb("1");
            Assert.True(r.Read(() => SendT6()));
            var t6 = Stub.Posts(Site + "ambush/t6-ambush").Last();
            Assert.Equal("010", (string)t6["cacc_id"]);
            Assert.Equal("V6.3.6-免打扰", (string)t6["userdepth"]);
            Assert.True(r.Read(() => StartT6()));
            Assert.Equal("011", (string)Stub.Posts(Site + "ambush/t6-ambush").Last()["cacc_id"]);

            Stub.Merge(new { site_refuses = true });
            try
            {
                Assert.False(r.Read(() => SendT3()));
                Assert.False(r.Read(() => SendT6()));
            }
            finally { Stub.Merge(new { site_refuses = false }); }

            Assert.True(r.Read(() => Others()));
            Assert.Equal("L1", (string)Stub.Posts(Site + "followrich/rallatix-click").Last()["user_id"]);
            Assert.Equal("T+", (string)Stub.Posts(Site + "tplus-expand/t3-expand-tplus").Last()["to_product"]);
            var probe = Stub.Posts("data.service.example/fubaodata/api/rallatix-soft/rallatix-infos").Last();
            Assert.Equal("probe", (string)probe["type"]);
            Assert.Equal("1", (string)probe["silent"]);
            Assert.Equal(Environment.MachineName, (string)probe["pcname"]);
            DoNotDisturb("0");
        }
    }
}
