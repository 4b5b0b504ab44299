/*
 * Checks how HjDebugUtil's static switches gate output: EnableLog, filterParam and
 * protobufIdFilters decide what reaches the console, and EnableSend decides what LogError hands to
 * Func. The SceneTest constructor first sets EnableLog and EnableSend to false and filterParam to
 * int.MaxValue.
 */
using System.Collections.Generic;
using Xunit;

public class HjDebugUtilTests : SceneTest
{
    [Fact]
    public void logsObeyEnableLogAndFilter()
    {
        // With EnableLog still false, none of the three calls writes to standard output or
        // standard error.
        Assert.Equal(new[] { "", "" }, printed(() => { HjDebugUtil.Log("a"); HjDebugUtil.LogWarning("b"); HjDebugUtil.LogError("c"); }));

        HjDebugUtil.EnableLog = true;
        // Log and LogWarning write to standard output (index 0), and LogError writes to standard
        // error (index 1).
        string[] both = printed(() => { HjDebugUtil.Log("a"); HjDebugUtil.LogWarning("b"); HjDebugUtil.LogError("c"); });
        Assert.Contains("a", both[0]);
        Assert.Contains("b", both[0]);
        Assert.Contains("c", both[1]);

        // Once filterParam is FILTER_WWW, calls without a filter print nothing, and only calls
        // tagged FILTER_WWW get through.
        HjDebugUtil.filterParam = HjDebugUtil.FILTER_WWW;
        Assert.Equal(new[] { "", "" }, printed(() => { HjDebugUtil.Log("a"); HjDebugUtil.LogWarning("b"); HjDebugUtil.LogError("c"); }));
        Assert.Contains("w", printed(() => HjDebugUtil.Log("w", HjDebugUtil.FILTER_WWW))[0]);
    }

    [Fact]
    public void logNetWorkObeysIdList()
    {
        HjDebugUtil.EnableLog = true;
        // A null id list lets every id through. A list lets through only the ids in it, and an
        // empty list blocks all ids.
        HjDebugUtil.protobufIdFilters = null;
        Assert.Contains("any", printed(() => HjDebugUtil.LogNetWork("any", 7))[0]);

        HjDebugUtil.protobufIdFilters = new List<int> { 3 };
        Assert.Equal("", printed(() => HjDebugUtil.LogNetWork("other", 7))[0]);
        Assert.Contains("listed", printed(() => HjDebugUtil.LogNetWork("listed", 3))[0]);

        HjDebugUtil.protobufIdFilters = new List<int>();
        Assert.Equal("", printed(() => HjDebugUtil.LogNetWork("none", 3))[0]);

        HjDebugUtil.protobufIdFilters = null;
        // Turning EnableLog off silences LogNetWork even when the list is null.
        HjDebugUtil.EnableLog = false;
        Assert.Equal("", printed(() => HjDebugUtil.LogNetWork("off", 3))[0]);
    }

    [Fact]
    public void logErrorForwardsWhenEnableSendEvenWithLogOff()
    {
        List<string> sent = new List<string>();
        // Func receives only the LogError message sent while EnableSend is true and filterParam
        // allows it. Output stays empty throughout because EnableLog is off.
        HjDebugUtil.Func = sent.Add;
        HjDebugUtil.LogError("not sent");
        HjDebugUtil.EnableSend = true;
        Assert.Equal(new[] { "", "" }, printed(() => HjDebugUtil.LogError("sent")));
        HjDebugUtil.filterParam = 0;
        HjDebugUtil.LogError("filtered");
        HjDebugUtil.Func = null;
        Assert.Equal(new[] { "sent" }, sent);
    }
}
