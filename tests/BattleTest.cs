using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The fights a person starts from the screens: plunder, raid and the sect specials.
/// </summary>
public class BattleTest
{
    const string Rows = "ranks/scroll/Viewport/Content/#";

    static string[] NewGame(int origin, params string[] more) => new[] {
        "step", "call Login Login.guestLogin", "call Welcome Welcome.selectMode 0",
        "call Welcome Welcome.dropDownChange " + origin, "set Welcome/create/InputField 青云门",
        "call Welcome Welcome.beginGame 101", "call Canvas main.openView 1" }.Concat(more).ToArray();

    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

    [Fact]
    public void PlunderShowsTheFightAndRefusesATiredPupil()
    {
        using var host = new HostSession();
        var o = host.Run(NewGame(0, "call " + Rows + "1 PupilItem.more", "call Menpai Menpai.lueDuo",
            "call pupils/scroll/Viewport/Content/#1 PupilItem.operate", "show BattlePanel", "show BasePanel/InfoScroll",
            "call Canvas main.openView 1", "call " + Rows + "2 PupilItem.more", "call Menpai Menpai.lueDuo",
            "call pupils/scroll/Viewport/Content/#1 PupilItem.operate", "show Tip"));
        Assert.DoesNotContain("Exception", o);
        var panel = After(o, "show BattlePanel");
        var names = Regex.Matches(panel, @"\n\s+Name: (\S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(2, names.Length);
        Assert.Contains("使用了", panel);
        Assert.Matches(@"afterStatus: \S", panel);
        var hp = Regex.Match(panel, @"PlayerGo[\s\S]*?Text: (\d+)/(\d+)");
        bool won = panel.Contains("<color=green>" + names[0] + "</color>击败了");
        Assert.True(won || panel.Contains(names[1] + "</color>击败了") || panel.Contains("未分胜负"));
        if (won) Assert.Contains("掠夺到", After(o, "show BasePanel/InfoScroll"));
        var tip = After(o, "show Tip");
        if (int.Parse(hp.Groups[1].Value) < 0.6 * int.Parse(hp.Groups[2].Value))
            Assert.Contains("【" + names[0] + "】状态低于60%，不愿出战", tip);
        else
            Assert.DoesNotContain("不愿出战", tip);
    }

    [Fact]
    public void RaidListsReportsThatReplayAndStopsWhenNobodyIsFit()
    {
        using var host = new HostSession();
        var raids = Enumerable.Range(2, 6).SelectMany(i => new[] { "call " + Rows + i + " PupilItem.more", "call Menpai Menpai.tuXi" });
        var o = host.Run(NewGame(0, new[] { "call " + Rows + "1 PupilItem.more", "call Menpai Menpai.tuXi", "show Tuxi",
            "call Tuxi/scroll/Viewport/Content/#1 RelateItem.showBattleLog", "show BattlePanel/BattleLogic" }
            .Concat(raids).Append("show Tip").ToArray()));
        Assert.DoesNotContain("Exception", o);
        var report = After(o, "show Tuxi");
        var pname = Regex.Match(report, @"pinfo\s+name: (\S+)").Groups[1].Value;
        var ename = Regex.Match(report, @"einfo\s+name: (\S+)").Groups[1].Value;
        Assert.Matches("win: [胜败]", report);
        var replay = After(o, "show BattlePanel/BattleLogic");
        Assert.Contains("Name: " + pname, replay);
        Assert.Contains("Name: " + ename, replay);
        Assert.Matches("(击败了|未分胜负)", replay.Substring(0, replay.IndexOf("PlayerGo")));
        Assert.Contains("弟子们都不在状态，不愿出战", After(o, "show Tip"));
    }

    [Fact]
    public void SectSpecialsShowInTheLogs()
    {
        string[] plunder = { "call " + Rows + "1 PupilItem.more", "call Menpai Menpai.lueDuo",
            "call pupils/scroll/Viewport/Content/#1 PupilItem.operate", "show BattlePanel/BattleLogic/BattleLog", "show BasePanel/InfoScroll" };
        using (var host = new HostSession())
        {
            var o = host.Run(NewGame(2, plunder));
            Assert.Matches(@"】转化了灵气 \+\d+", After(o, "show BasePanel/InfoScroll"));
        }
        using (var host = new HostSession())
        {
            var o = host.Run(NewGame(4, plunder));
            Assert.Contains("</color>发动了门派秘术<color=yellow>丹鼎秘药</color>", After(o, "show BattlePanel"));
        }
    }
}
