using System;
using System.Linq;
using ReportTax;
using Xunit;

public class ReportTaxTests
{
    [Fact]
    public void AnUploadIsThenSeenInTheStatusQuery()
    {
        string serverLog = Environment.GetEnvironmentVariable("STUB_DIR") + "/server.log";
        long logged = new System.IO.FileInfo(serverLog).Length;
        Assert.True(MCPMethod.Upload("91110000TAX0001", "demo", "demo123", "202611", "{\"vatForm4Row1Col2\":5}"));
        var status = MCPMethod.QueryMultiStatus("demo", "demo123", "202611");
        Assert.Equal("已申报", status["202611"]);
        var filing = Stub.State()["filings"].Last();
        Assert.Equal("91110000TAX0001", (string)filing["taxNo"]);
        Assert.Equal("U0000000001", (string)filing["user_id"]);
        Assert.Equal(5, (int)filing["data"]["vatForm4Row1Col2"]);
        // The token call carries the password in its body: the server's request lines never show it.
        string log = System.Text.Encoding.UTF8.GetString(System.IO.File.ReadAllBytes(serverLog).Skip((int)logged).ToArray());
        Assert.Contains("//auth.example/internal_api/", log);
        Assert.DoesNotContain("password=", log);
    }

    [Fact]
    public void AWrongPasswordGivesNoTokenAndTheUploadFails()
    {
        int before = Stub.State()["filings"]?.Count() ?? 0;
        Assert.False(MCPMethod.Upload("91110000TAX0001", "demo", "wrong", "202610", "{}"));
        Assert.Equal(before, Stub.State()["filings"]?.Count() ?? 0);
        Assert.Null(MCPMethod.QueryMultiStatus("demo", "wrong"));
        Assert.False(MCPMethod.Upload("91110000TAX0001", "demo", "demo123", "2026-10", "{}"));
    }

    [Fact]
    public void AnEmptyPeriodQueriesEveryPeriod()
    {
        Assert.True(MCPMethod.Upload("91110000TAX0002", "solo", "solo123", "202501", "{}"));
        Assert.True(MCPMethod.Upload("91110000TAX0002", "solo", "solo123", "202502", "{}"));
        var all = MCPMethod.QueryMultiStatus("solo", "solo123");
        Assert.Contains("202501", all.Keys);
        Assert.Contains("202502", all.Keys);
        Assert.Equal(new[] { "202502" }, MCPMethod.QueryMultiStatus("solo", "solo123", "202502").Keys.ToArray());
        Assert.DoesNotContain("202611", all.Keys);
    }
}
