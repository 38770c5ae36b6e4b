/*
 * Starts fights from the game's screens by sending command scripts to the host program through
 * HostSession, then reads its printed output. Each script starts a guest game, opens view 1, and
 * then clicks rows, pages or months. Every check cuts the output at the echo of a command (After)
 * and matches names, logs and tips with regular expressions. Tire uses a beast fight to wear out a
 * chosen pupil, so the later screens must refuse that pupil.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The fights a person starts from the screens: plunder, raid and the rivals' attacks.
/// </summary>
public class BattleTest
{
    /// <summary>
    /// Both paths end in "#", and the caller appends a row index.
    /// </summary>
    const string Rows = "ranks/scroll/Viewport/Content/#";
    const string Picker = "call pupils/scroll/Viewport/Content/#";

    static string[] NewGame(int origin, params string[] more) => HostSession.NewGame(0, origin, new[] { "call / main.openView 1" }.Concat(more).ToArray());

    /// <summary>
    /// If the command was never echoed, IndexOf gives -1 and Substring throws.
    /// </summary>
    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

    /// <summary>A beast at grade 21 beats the picked pupil, leaving it under 60% status.</summary>
    static string[] Tire(int row) => new[] { "call World World.randomBossFight", Picker + row + " PupilItem.operate" };

    /// <summary>As 血煞殿, whose fights turn the opponent's lost blood into spirit energy.</summary>
    [Fact]
    public void PlunderShowsTheFightAndRefusesATiredPupil()
    {
        using var host = new HostSession();
        // Row 1 is tired first and so refused on the plunder picker; row 0 then fights.
        var o = host.Run(NewGame(2, Tire(1).Concat(new[] { "call " + Rows + "1 PupilItem.more", "call Menpai Menpai.lueDuo",
            "show pupils", Picker + "1 PupilItem.operate", "show Tip", Picker + "0 PupilItem.operate",
            "show BattlePanel", "show BasePanel/InfoScroll" }).ToArray()));
        Assert.DoesNotContain("Exception", o);
        // These are pupil names in picker order: index 1 is the refused pupil and index 0 the one
        // who fights.
        var tired = Regex.Matches(After(o, "show pupils"), @"name\s+Text: (\S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Contains("【" + tired[1] + "】状态低于60%，不愿出战", After(o, "show Tip"));
        var panel = After(o, "show BattlePanel");
        var names = Regex.Matches(panel, @"\n\s+Name: (\S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(tired[0], names[0]);
        Assert.Contains("使用了", panel);
        Assert.Matches(@"afterStatus: \S", panel);
        bool won = panel.Contains("<color=green>" + names[0] + "</color>击败了");
        // Either side may win, or there may be no winner; only a win must report loot, but blood
        // turned into spirit energy is logged in every case.
        Assert.True(won || panel.Contains(names[1] + "</color>击败了") || panel.Contains("未分胜负"));
        if (won) Assert.Contains("掠夺到", After(o, "show BasePanel/InfoScroll"));
        Assert.Matches(@"】转化了灵气 \+\d+", After(o, "show BasePanel/InfoScroll"));
    }

    [Fact]
    public void RaidListsReportsThatReplayAndStopsWhenNobodyIsFit()
    {
        using var host = new HostSession();
        // The first raid runs with row 1 and its report is replayed. Rows 1 and 0 are then tired,
        // so a raid with row 2 finds nobody fit.
        var o = host.Run(NewGame(0, new[] { "call " + Rows + "1 PupilItem.more", "call Menpai Menpai.tuXi", "show Tuxi",
            "call Tuxi/scroll/Viewport/Content/#0 RelateItem.showBattleLog", "show BattlePanel/BattleLogic" }
            .Concat(Tire(1)).Concat(Tire(0)).Concat(new[] { "call " + Rows + "2 PupilItem.more", "call Menpai Menpai.tuXi", "show Tip" }).ToArray()));
        Assert.DoesNotContain("Exception", o);
        var report = After(o, "show Tuxi");
        var pname = Regex.Match(report, @"pinfo\s+name: (\S+)").Groups[1].Value;
        var ename = Regex.Match(report, @"einfo\s+name: (\S+)").Groups[1].Value;
        Assert.Matches("win: [胜败]", report);
        var replay = After(o, "show BattlePanel/BattleLogic");
        Assert.Contains("Name: " + pname, replay);
        Assert.Contains("Name: " + ename, replay);
        // The outcome has to appear before "PlayerGo"; if that marker is missing, Substring
        // throws.
        Assert.Matches("(击败了|未分胜负)", replay.Substring(0, replay.IndexOf("PlayerGo")));
        Assert.Contains("弟子们都不在状态，不愿出战", After(o, "show Tip"));
    }

    [Fact]
    public void RivalAttacksInTheMonthsOpenTheirFightsFromTheLog()
    {
        using var host = new HostSession();
        // On view 2 the recruit picker is clicked at rows 1, 1, 1 and 0 before view 1 is opened
        // again.
        var recruit = new[] { 1, 1, 1, 0 }.Select(i => Picker + i + " PupilItem.operate");
        var raids = Enumerable.Range(1, 7).SelectMany(i => new[] { "call " + Rows + i + " PupilItem.more", "call Menpai Menpai.tuXi" });
        // Clicks are sent to the first 160 log rows so that any raid or plunder entry gets opened.
        var clicks = Enumerable.Range(0, 160).Select(i => "call BasePanel/InfoScroll/Viewport/Content/#" + i + " RelateItem.showZhanBao");
        var o = host.Run(NewGame(0, new[] { "call / main.openView 2" }.Concat(recruit).Append("call / main.openView 1").Concat(raids)
            .Append("months 130").Append("show BasePanel/InfoScroll").Append("show Tuxi").Concat(clicks)
            .Append("show Tuxi").Append("show BattlePanel").ToArray()));
        Assert.DoesNotContain("Exception", o);
        var log = After(o, "show BasePanel/InfoScroll");
        bool plunder = log.Contains("type: 掠夺战"), raid = log.Contains("type: 突袭战");
        Assert.True(plunder || raid);
        if (plunder)
        {
            // Plunders are dated in month 7 and raids in month 3, and the test checks the dates of
            // whichever kinds appear.
            Assert.Matches(@"年7月\] <\S+> 对我方领地进行掠夺", log);
            Assert.Matches("(击败了|未分胜负)", After(o, "show BattlePanel"));
        }
        if (raid)
        {
            Assert.Matches(@"年3月\] <\S+> 对本门发动突袭", log);
            var before = After(o, "show Tuxi");
            // The last Tuxi view, taken after the log clicks, must differ from the first up to the
            // next prompt, which shows that a raid's fight was opened.
            var after = o.Substring(o.LastIndexOf("> show Tuxi"));
            Assert.Matches("win: [胜败]", after);
            Assert.NotEqual(before.Substring(0, before.IndexOf("\n> ")), after.Substring(0, after.IndexOf("\n> ")));
        }
    }
}
