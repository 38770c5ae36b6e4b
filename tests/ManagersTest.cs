/*
 * These tests drive the game in two ways. Some run command scripts through HostSession and scan
 * the returned transcript with regexes. Others call the manager singletons GlobalDataMgr,
 * GlobalStoreMgr and GlobalUiMgr directly. Host tests start from the same new game, with extra
 * commands appended by With. The direct tests reset the shared singleton state first with initData
 * or initSelf, because the singletons outlive a single test. Together they cover sect creation,
 * monthly logs and income, pausing time, elder bonuses, storehouse counting and how event log rows
 * are formatted.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ManagersTest
{
    /// <summary>
    /// Passes mode 0 and 0 to HostSession.NewGame, and the given commands run after its setup.
    /// </summary>
    static string[] With(params string[] more) => HostSession.NewGame(0, 0, more);

    /// <summary>The number after the last "label:" printed by show, e.g. "灵石:100000099".</summary>
    static long Last(string output, string label) =>
        long.Parse(Regex.Matches(output, Regex.Escape(label) + @"(\d+)").Last().Groups[1].Value);

    [Fact]
    public void NewGameMakesEightSectsWithLeaderAndElitePupilAndTimeRuns()
    {
        using var host = new HostSession();
        // The first beginGame runs before any sect name is set, so the Tip shown next should hold
        // the name prompt. Only after the InputField is filled does the second beginGame start the
        // game.
        var o = host.Run("step", "call Login Login.guestLogin", "call Welcome Welcome.selectMode 0",
            "call Welcome Welcome.dropDownChange 2", "show Welcome/create/texing", "call Welcome Welcome.beginGame 101",
            "show Tip", "set Welcome/create/InputField 青云门", "call Welcome Welcome.beginGame 101", "months 1",
            "show BasePanel/Resources", "call / main.openView 1", "show ranks", "show BasePanel/InfoScroll");
        // An exception printed anywhere in the transcript fails the test, even if the later
        // asserts pass.
        Assert.DoesNotContain("Exception", o);
        Assert.Contains("texing: 门派特性：嗜血的门派", o);
        Assert.Contains("des: 请输入门派名字", o);
        // A new sect holds its master and one elite pupil, against a cap of 30.
        Assert.Contains("pupil: 2/30", o);
        Assert.Contains("rank: 8", o);
        // Exactly eight sects are ranked, so no ninth rank line may appear.
        Assert.DoesNotContain("rank: 9", o);
        // There is one join message for each of the two starting members.
        Assert.Equal(2, Regex.Matches(o, "成功加入本门").Count);
        Assert.Contains("date: 第1年2月", o);
    }

    [Fact]
    public void MonthsLogWhatHappensAndTheResourceBarFollowsTheIncome()
    {
        using var host = new HostSession();
        // The months total 1 + 29 = 30 from 第1年1月, which is why the date checked below is 第3年7月.
        var o = host.Run(With("months 1", "call ranks Pupils.showRank 1", "show ranks", "months 29",
            "show BasePanel/Resources", "show BasePanel/InfoScroll", "show Tip"));
        Assert.DoesNotContain("Exception", o);
        Assert.Contains("action: 妖族", o);
        // Yearly entries are stamped at the turn of each year, so two turns have passed by year 3,
        // month 7.
        Assert.Contains("[2年1月] 第1年弟子俸禄支出 -", o);
        Assert.Contains("[3年1月] 第2年弟子俸禄支出 -", o);
        Assert.Contains("[2年1月] 弟子在外除魔卫道，本年上缴兽丹 +", o);
        Assert.Contains("date: 第3年7月", o);
        Assert.Contains("follower: 100", o);
        Assert.Contains("草药:", o);
        // Last reads the final 灵石 value printed, after all 30 months, and it must exceed 12000.
        Assert.True(Last(o, "灵石:") > 10000 + 2000);
        Assert.True(Last(o, "兽丹:") > 0);
    }

    [Fact]
    public void ChangeTimeStatusStopsTheMonthsAndResumesThem()
    {
        using var host = new HostSession();
        // changeTimeStatus toggles time. The first call pauses it, so months 3 leaves the date at
        // 第1年2月. The second call resumes it, so months 1 reaches 第1年3月.
        var o = host.Run(With("months 1", "call / main.changeTimeStatus", "months 3", "show BasePanel/Resources/date",
            "call / main.changeTimeStatus", "months 1", "show BasePanel/Resources/date"));
        // Exactly two date lines are expected, so no other command in the script may print
        // "date:".
        var dates = Regex.Matches(o, "date: (.*)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(new[] { "第1年2月", "第1年3月" }, dates);
    }

    [Fact]
    public void AppointedElderRaisesTheMineIncome()
    {
        using var host = new HostSession();
        // Income is read before and after appointing pupil #0 to work slot 3. The second renMing 3
        // reopens the list so its zizhi title can be checked.
        var o = host.Run(With("months 1", "show BasePanel/Resources/lingShi", "call BasePanel/build Build.renMing 3",
            "show pupils", "call pupils/scroll/Viewport/Content/#0 PupilItem.operate", "months 1", "show BasePanel/Resources/lingShi",
            "call BasePanel/build Build.renMing 3", "show pupils"));
        Assert.Contains("title: 弟子任命", o);
        // The rate comes from the first equip value after the first "> show pupils", because
        // IndexOf finds the earliest occurrence.
        long rate = long.Parse(Regex.Match(o.Substring(o.IndexOf("> show pupils")), @"equip: (\d+)").Groups[1].Value);
        Assert.True(rate > 0);
        var stones = Regex.Matches(o, @"灵石:(\d+)").Select(m => long.Parse(m.Groups[1].Value)).ToArray();
        // stones[0] is read before the month and stones[1] after it. With rate 25 the expected
        // rise is 100 * 125 / 100 = 125, using integer division.
        Assert.Equal(100 * (100 + rate) / 100, stones[1] - stones[0]);
        Assert.Contains("zizhi: 灵矿长老", o);
    }

    /// <summary>
    /// Registers a role in roleIndex and stores its id under "work" + work in commonInt, which is
    /// where monthWork finds a building's elder in this test. Any earlier entry for that id or slot
    /// is overwritten.
    /// </summary>
    static Role Elder(int id, int work, int grade)
    {
        var r = new Role { id = id, grade = grade, work = work };
        GlobalDataMgr.Instance.roleIndex[id] = r;
        GlobalDataMgr.Instance.commonInt["work" + work] = id;
        return r;
    }

    [Fact]
    public void MonthWorkPaysEachBuildingItsWorkersScaledByItsElder()
    {
        // Resets the shared data, since earlier tests may have changed the singleton.
        GlobalDataMgr.Instance.initData();
        var c = GlobalDataMgr.Instance.commonInt;
        c["lingShi"] = 0;
        // These are the worker counts that monthWork pays out for each building.
        c["yaoShan"] = 20; c["fuMo"] = 30; c["danFang"] = 40; c["qiFang"] = 50;
        Elder(11, 4, 4);                       // grade 4: 55% on the herb garden
        Elder(12, 7, 1);                       // grade 1: 5% on the forge
        // Id 99 is missing from roleIndex, so the mine pays its base amount of 100 with no elder
        // bonus.
        c["work3"] = 99;                        // a mine elder no longer in the roles: no bonus
        var build = new GameObject("build");
        // monthWork runs once on a fresh Build component, and its GameObject is destroyed right
        // after.
        build.AddComponent<Build>().monthWork();
        Object.DestroyImmediate(build);
        Assert.Equal(100, c["lingShi"]);
        // 20 * 155 / 100 = 31.
        Assert.Equal(20 * 155 / 100, c["caoYao"]);
        // Slots with no elder pay their worker count unscaled.
        Assert.Equal(30, c["caiLiao"]);
        Assert.Equal(40, c["danProgre"]);
        // 50 * 105 / 100 = 52, because integer division drops the half.
        Assert.Equal(50 * 105 / 100, c["qiProgre"]);
    }

    [Fact]
    public void StoreListsCountByTypeAndDropEmptiedItems()
    {
        // initSelf clears whatever earlier tests left in the store.
        var s = GlobalStoreMgr.Instance;
        s.initSelf();
        s.AddItem("筑基丹");
        // Together with the call above, type 1 holds 3 筑基丹, while type 2 holds none (checked
        // below). Counts are kept per type.
        s.AddItem("筑基丹", 1, 2);
        s.AddItem("桃木剑", 2);
        var book = ScriptableObject.CreateInstance<OtherItem>();
        book.Name = "秘籍-连射箭";
        book.Type = ItemTypes.SkillBook;
        // An item object can be added directly, and its SkillBook type puts it under
        // getItemType(4).
        s.AddItem(book, 2);
        Assert.Equal(3, s.getItemNum(1, "筑基丹"));
        Assert.Equal(0, s.getItemNum(2, "筑基丹"));
        Assert.Equal(2, s.getItemType(4)["秘籍-连射箭"]);
        // Removing the full count of 3 drops the key itself, and the equip list is left untouched.
        s.removeItem("筑基丹", 1, 3);
        Assert.False(s.consumableList.ContainsKey("筑基丹"));
        Assert.Single(s.equipList);
    }

    [Fact]
    public void ShowEventDatesAndColoursTextAndTurnsFightTextIntoALink()
    {
        // The Find below expects the BasePanel hierarchy to exist under root once main has been
        // added.
        var root = new GameObject("Canvas");
        var ui = GlobalUiMgr.Instance;
        ui.mainJs = root.AddComponent<main>();
        ui.infoContent = root.transform.Find("BasePanel/InfoScroll/Viewport/Content");
        GlobalDataMgr.Instance.initData();
        // Month 13 is shown as [2年2月] in the first row.
        GlobalDataMgr.Instance.commonInt["month"] = 13;
        // Type 2 adds a date prefix and red colour tags. Passing false on the next call gives the
        // bare text.
        ui.showEvent(2, "边境摩擦");
        ui.showEvent(0, "读取存档完成", false);
        // Text of the form "fight-2-5" becomes a link row with fid "5" and the label 突袭战.
        ui.showEvent(99, "fight-2-5");
        // Only the spawned rows, whose names end in "(Clone)", are taken, in sibling order.
        var rows = ui.infoContent.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToArray();
        Assert.Equal("<color=#FF0000>[2年2月] 边境摩擦</color>", rows[0].GetComponent<Text>().text);
        Assert.Equal("读取存档完成", rows[1].GetComponent<Text>().text);
        Assert.Equal("5", rows[2].GetComponent<RelateItem>().fid);
        Assert.Equal("突袭战", rows[2].Find("type").GetComponent<Text>().text);
        Object.DestroyImmediate(root);
    }
}
