/*
 * These tests click through the management screens via the host, as a player would. Play runs a
 * new game plus the given commands in a fresh HostSession and fails on any printed "Exception".
 * The transcript is a series of "> command" lines, each followed by the lines it printed. After
 * cuts out the block for the nth run of a command, All collects regex captures, and Name reads the
 * Text under a named slot. Assertions mostly compare blocks from different runs of the same
 * command.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The management screens, clicked through the host as a person does.</summary>
public class ScreensTest
{
    /// <summary>
    /// Admit clicks the first row of this path, whatever list the open screen put there:
    /// applicants, pupils, or the marriage and apprentice picks.
    /// </summary>
    const string Rows = "pupils/scroll/Viewport/Content/";
    static readonly string Admit = $"call {Rows}#0 PupilItem.operate";

    static string Play(params string[] commands)
    {
        using var host = new HostSession();
        var output = host.Run(HostSession.NewGame(0, 0, commands));
        Assert.DoesNotContain("Exception", output);
        return output;
    }

    /// <summary>What the nth run of a command printed.</summary>
    static string After(string output, string command, int nth = 0) =>
        Regex.Matches(output, "> " + Regex.Escape(command) + "\n((?:[^>].*\n)*)")[nth].Groups[1].Value;

    static string[] All(string text, string pattern) => Regex.Matches(text, pattern).Select(m => m.Groups[1].Value).ToArray();
    /// <summary>
    /// Takes the first Text value that directly follows the given slot line.
    /// </summary>
    static string Name(string text, string slot) => All(text, slot + @"\n\s+Text: (\S+)")[0];

    [Fact]
    public void RecruitingAdmitsAnApplicant()
    {
        var output = Play("call / main.openView 2", "show pupils", Admit, "show pupils", "show BasePanel/InfoScroll");
        // The first show lists the applicants, four of them.
        var before = All(After(output, "show pupils"), @"name\n\s+Text: (\S+)");
        Assert.Equal(4, before.Length);
        Assert.Contains("【" + before[0] + "】 成功加入本门", After(output, "show BasePanel/InfoScroll"));
        // After admitting the first applicant, the rest are listed in the same order.
        Assert.Equal(before.Skip(1), All(After(output, "show pupils", 1), @"name\n\s+Text: (\S+)"));
    }

    [Fact]
    public void PupilListSortsOpensItsListsAndRefusesTheBackupBeforeFiftyYears()
    {
        // Three admits plus the master and elite pupil make five pupils. Dropdown 3 sorts by years
        // left.
        var output = Play("call / main.openView 2", Admit, Admit, Admit, "call / main.openView 3", "set pupils/dropdown 3",
            "call pupils Pupils.chooseSort", "show pupils/scroll", "call pupils Pupils.showChild", "show pupils/title",
            "call pupils Pupils.showInvite", "show pupils/title", "call pupils Pupils.tianJieZhiYuan", "show Tip");
        // Each "age/max" pair turns into max - age through the Aggregate. For example, 20/80 gives
        // 60.
        var left = All(After(output, "show pupils/scroll"), @"age: (\d+/\d+)").Select(a => a.Split('/').Select(int.Parse).Aggregate((x, y) => y - x)).ToArray();
        Assert.Equal(5, left.Length);
        Assert.Equal(left.OrderBy(z => z), left);
        Assert.Contains("弟子子女", After(output, "show pupils/title"));
        Assert.Contains("邀请高忠诚度弟子的好友", After(output, "show pupils/title", 1));
        // A backup asked for before 50 years is refused with a tip.
        Assert.Contains("上界很忙，每50年才能派一次", After(output, "show Tip"));
    }

    /// <summary>Row 1 is the elite pupil a new sect starts with (three traits), row 2 the recruit.</summary>
    [Fact]
    public void RoleInfoShowsAPupilAndItsButtonsWork()
    {
        // The steps after more and next let the Info view redraw before it is shown. The final
        // next moves to another pupil before quitRole sends that pupil away.
        var output = Play("call / main.openView 2", Admit, "call / main.openView 3", $"call {Rows}#1 PupilItem.more", "step", "show Info",
            "call Info RoleInfo.next", "step", "show Info/base/name", "call Info RoleInfo.next prev", "call Info RoleInfo.changeView zizhi",
            "call Info RoleInfo.chiYao 1", "call Info RoleInfo.gaiMing", "set Tip/input/InputField 新名字", "call Tip Tips.clickInput",
            "step", "show Info/base", "call Info RoleInfo.showTexing 0", "show Tip", "call Info RoleInfo.next", "call Info RoleInfo.quitRole",
            "show BasePanel/InfoScroll");
        var info = After(output, "show Info");
        foreach (var label in new[] { "战力: ", "tizhiValue: ", "境界: ", "年龄: ", "俸禄: ", "灵气: ", "灵根: ", "忠诚: ", "shifu", "texing0", "Text: 连射箭" })
            Assert.Contains(label, info);
        string next = All(After(output, "show Info/base/name"), @"name: (\S+)")[0];
        // After next, the view shows a different pupil, whose name is absent from the first view.
        Assert.DoesNotContain(next, info);
        Assert.Contains("name: 新名字", After(output, "show Info/base"));
        // chiYao 1 with no pill held leaves the danyao slot unchanged.
        Assert.Equal(Name(info, "danyao"), Name(After(output, "show Info/base"), "danyao"));
        Assert.Contains("des: ", After(output, "show Tip"));
        Assert.Contains("【" + next + "】 不敢相信你的决定，愤然离开", After(output, "show BasePanel/InfoScroll"));
    }

    /// <summary>
    /// The storehouse moves each drawn row under itemList and hides the earlier ones, so the shown
    /// rows are the last: market 6 (#0-5), after the grant 5 (#6-10), the manual tab 1 (#11). The
    /// manual goes to the master, who knows no skill yet (the elite pupil knows 连射箭, which the
    /// market may offer).
    /// </summary>
    [Fact]
    public void StorehouseTeachesAManualFromTheMarket()
    {
        // Market row #3 is bought. Then storehouse row #11 is the manual, used on pupils row #0.
        var output = Play("call / main.openView 5", "call StoreHouse/itemList/#3 ItemRow.itemOnclick", "show StoreHouse/itemDes",
            "call StoreHouse StorehouseManager.useItem", "call / main.openView 4", "call StoreHouse StorehouseManager.changeType 2",
            "call StoreHouse StorehouseManager.changeType 4", "call StoreHouse/itemList/#11 ItemRow.itemOnclick",
            "call StoreHouse StorehouseManager.useItem", $"call {Rows}#0 PupilItem.operate", "show Tip",
            "call StoreHouse StorehouseManager.changeType 4", "show StoreHouse/itemList");
        // The skill name is read from the item's description.
        string skill = All(After(output, "show StoreHouse/itemDes"), @"使用后学会(\S+)，")[0];
        Assert.Matches("学会了功法 <color=#\\w+>" + skill + "<", After(output, "show Tip"));
        // Once used, the manual no longer shows on its tab.
        Assert.DoesNotContain("itemName", After(output, "show StoreHouse/itemList"));
    }

    [Fact]
    public void MarketGivesAnItemIntoTheStorehouse()
    {
        var output = Play("call / main.openView 5", "show StoreHouse/itemList", "call StoreHouse/itemList/#0 ItemRow.itemOnclick",
            "call StoreHouse StorehouseManager.useItem", "show StoreHouse/itemList", "months 1", "show BasePanel",
            "call / main.openView 4", "show StoreHouse/itemList", "call StoreHouse StorehouseManager.changeType 2", "show StoreHouse/itemList");
        var stock = All(After(output, "show StoreHouse/itemList"), @"itemName: (\S+)");
        // Six rows are stocked, three of them manuals.
        Assert.Equal(3, stock.Count(s => s.StartsWith("秘籍-")));
        // Buying the first row removes it and keeps the rest in order.
        Assert.Equal(stock.Skip(1), All(After(output, "show StoreHouse/itemList", 1), @"itemName: (\S+)"));
        // The purchase is logged under BasePanel after a month passes.
        Assert.Contains("获得了【" + stock[0] + "】", After(output, "show BasePanel"));
        Assert.Contains("date: 第1年2月", After(output, "show BasePanel"));
        // The bought item appears on either the default tab or tab 2.
        Assert.Contains("itemName: " + stock[0], After(output, "show StoreHouse/itemList", 2) + After(output, "show StoreHouse/itemList", 3));
    }

    /// <summary>
    /// Every list puts the sect's master first (all are of one grade), so the master marries the
    /// first pupil of the other sex and takes the first other pupil as apprentice.
    /// </summary>
    [Fact]
    public void MarriageAndApprenticeshipShowInRoleInfo()
    {
        // View 6 sets up the wedding with slots 0 and 1, and view 7 the apprenticeship with slots
        // 5 and 6. Info is then opened on pupils row #0, and next moves to the following pupil.
        var output = Play("months 3", "call / main.openView 2", Admit, Admit, Admit, Admit, "call / main.openView 6",
            "call LianYin LianYin.select 0", Admit, "call LianYin LianYin.select 1", Admit, "show LianYin", "call LianYin LianYin.jieHun",
            "call / main.openView 7", "call LianYin LianYin.select 5", Admit, "call LianYin LianYin.select 6", Admit, "show LianYin",
            "call LianYin LianYin.baishi", "call / main.openView 3", $"call {Rows}#0 PupilItem.more", "step", "show Info",
            "call Info RoleInfo.next", "step", "show Info");
        string wedding = After(output, "show LianYin"), teaching = After(output, "show LianYin", 1);
        string master = Name(teaching, "boy"), pupil = Name(teaching, "girl");
        string first = After(output, "show Info"), second = After(output, "show Info", 1);
        Assert.Contains("name: " + master, first);
        // The spouse shown is whichever of the wedding pair is not the master.
        Assert.Equal(Name(wedding, "boy") == master ? Name(wedding, "girl") : Name(wedding, "boy"), Name(first, "peiou"));
        Assert.Equal(pupil, Name(first, "tudi1"));
        Assert.Contains("name: " + pupil, second);
        // The apprentice's Info names the master in its shifu slot.
        Assert.Equal(master, Name(second, "shifu"));
    }

    [Fact]
    public void RankingsListSectsAndRolesAndGoodwillRaisesRelations()
    {
        var output = Play("call / main.openView 1", "show ranks", "call ranks Pupils.showRank 1", "show ranks", "call ranks Pupils.showRank 2",
            "call ranks/scroll/Viewport/Content/#7 PupilItem.more", "call Menpai Menpai.zhengYu", "call / main.changeTimeStatus", "step", "show Menpai",
            "call / main.openView 3", $"call {Rows}#0 PupilItem.more", "step", "show Info/zizhi/texing");
        var sects = After(output, "show ranks");
        // Eight sects are ranked 1 to 8 in order.
        Assert.Equal("12345678", string.Concat(All(sects, @"rank: (\d+)")));
        var power = All(sects, @"grade: (\d+)").Select(int.Parse).ToArray();
        Assert.Equal(power.OrderByDescending(p => p), power);
        // Exactly one row is marked as our own sect.
        Assert.Single(All(sects, "equip: (本门)"));
        var roles = All(After(output, "show ranks", 1), @"equip: (\d+)").Select(int.Parse).ToArray();
        // The role ranking lists nine roles, ordered by the power value under equip.
        Assert.Equal(9, roles.Length);
        Assert.Equal(roles.OrderByDescending(p => p), roles);
        // A master with 交际花 makes goodwill 30% stronger.
        Assert.Contains(After(output, "show Info/zizhi/texing").Contains("交际花") ? "关系: 13" : "关系: 10", After(output, "show Menpai"));
        // Row #7 opens another sect, so our sect's name must not appear in its view.
        Assert.DoesNotContain("青云门", After(output, "show Menpai"));
    }
}
