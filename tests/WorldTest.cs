/*
 * Tests the world panel in two ways. Some tests run host scripts and cut their output per command
 * with After. Others start a game in this process with a fixed Random seed, call the world, event
 * and pupil components directly and read the UI texts. In-process tests must destroy the root they
 * create so the next game starts fresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTest
{
    /// <summary>A new guest game in the host, with the world panel opened.</summary>
    static readonly string[] NewGame = HostSession.NewGame(0, 0, "call World World.show");

    /// <summary>What the n-th run of the command printed.</summary>
    static string After(string output, string command, int n = 0)
    {
        // Splitting on "\n> " gives one chunk per command, each starting with its command text. A
        // chunk matches if it is the command alone (no output) or the command followed by a
        // newline. ElementAt throws when the command ran fewer than n + 1 times.
        return output.Split("\n> ").Where(s => s.Trim() == command || s.StartsWith(command + "\n")).ElementAt(n);
    }

    /// <summary>A new guest game in this process, time stopped; destroy the returned root at the end.</summary>
    static GameObject NewGameInProcess()
    {
        // Each game gets its own data directory, so saves from different tests never meet.
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "world-test-" + Guid.NewGuid().ToString("N")));
        var root = new GameObject("Canvas");
        root.AddComponent<main>();
        // One engine step lets main build the panels, including the welcome menu used next.
        Engine.Step();
        var welcome = GlobalUiMgr.Instance.welcomeJs;
        welcome.transform.Find("create").Find("InputField").GetComponent<InputField>().text = "青云门";
        welcome.beginGame(101);
        GlobalUiMgr.Instance.changeTimeStatus(0);
        return root;
    }

    [Fact]
    public void WorldEventRowOpensItsChoicesAndABabyJoinsTheChildren()
    {
        using var host = new HostSession();
        // Button3 and then Button1 lead to the baby's naming text. The third "show WorldEvent"
        // prints nothing because the dialog has closed.
        var output = host.Run(NewGame.Concat(new[] {
            "call WorldEvent WorldEvent.testAdd", "step 55", "show World/eventList",
            "call World/eventList/#0 EventItem.itemOnclick", "show WorldEvent",
            "call WorldEvent/Button3 EventBtnJs.btnOnclick", "show WorldEvent",
            "call WorldEvent/Button1 EventBtnJs.btnOnclick", "show WorldEvent",
            "call pupils Pupils.showChild", "show pupils",
        }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("title: 深山洞府\n    leftTime: 剩余:2年", After(output, "show World/eventList"));
        var dialog = After(output, "show WorldEvent");
        Assert.Matches("Des: <color=green>.+</color>外出历练", dialog);
        Assert.Contains("进入洞府探寻", dialog);
        Assert.Contains("Text: 离开", dialog);
        var baby = Regex.Match(After(output, "show WorldEvent", 1), "取名<color=green>(.+?)</color>").Groups[1].Value;
        Assert.NotEqual("", baby);
        Assert.Equal("show WorldEvent", After(output, "show WorldEvent", 2).Trim());
        Assert.Contains("Text: " + baby, After(output, "show pupils"));
    }

    [Fact]
    public void EventChoicesApplyTheirResultsAndLeaveEndsTheEvent()
    {
        // A fixed seed keeps each choice path's random outcome the same on every run.
        UnityEngine.Random.InitState(6);
        var root = NewGameInProcess();
        var data = GlobalDataMgr.Instance;
        var dialog = root.transform.Find("WorldEvent").GetComponent<WorldEvent>();
        Role role = null;
        Func<int, Button> button = i => dialog.transform.Find("Button" + i).GetComponent<Button>();
        // Hidden buttons give null, so a choice screen with fewer options can be checked exactly.
        Func<int, string> label = i => button(i).gameObject.activeSelf ? button(i).transform.Find("Text").GetComponent<Text>().text : null;
        Func<int, string> click = i =>
        {
            button(i).GetComponent<EventBtnJs>().btnOnclick();
            return dialog.transform.Find("Des").GetComponent<Text>().text;
        };
        // Each path draws event 6, keeps its role, loads it and clicks the buttons in order. It
        // returns the description left after the last click.
        Func<int[], string> choose = path =>
        {
            dialog.testAdd();
            role = data.events[6].Role;
            dialog.load(6);
            var des = "";
            foreach (var b in path) des = click(b);
            return des;
        };
        Action leave = () =>
        {
            // Leaving means clicking whichever of buttons 1 to 4 is labelled 离开. That must clear
            // all events and hide the dialog.
            click(Enumerable.Range(1, 4).First(i => label(i) == "离开"));
            Assert.Empty(data.events);
            Assert.False(dialog.gameObject.activeSelf);
        };

        var inside = choose(new[] { 1 });
        Assert.Contains(role.name, inside);
        // The follow-up event 7 keeps the same role as event 6.
        Assert.Same(role, data.events[7].Role);
        var skills = role.skills.Count;
        Assert.Contains("领悟了功法", click(1));
        Assert.Equal(skills + 1, role.skills.Count);
        leave();

        Assert.Contains("得到了法宝", choose(new[] { 1, 2 }));
        // Path 1, 2 ends in event 12, whose result names the item now held once in store 2.
        Assert.Equal(1, GlobalStoreMgr.Instance.getItemNum(2, data.events[12].result));
        leave();

        data.commonInt["lingShi"] = 100;
        // With 100 lingShi the chest path is refused and nothing is deducted. With 1000 it costs
        // 500, leaving 500.
        Assert.Equal("灵石不足～", choose(new[] { 1, 3 }));
        Assert.Equal(new[] { "离开", null }, new[] { label(1), label(2) });
        Assert.Equal(100, data.commonInt["lingShi"]);
        leave();
        data.commonInt["lingShi"] = 1000;
        choose(new[] { 1, 3 });
        Assert.Equal(new[] { "打开宝箱", "离开" }, new[] { label(1), label(2) });
        Assert.Equal(500, data.commonInt["lingShi"]);
        leave();

        choose(new[] { 2 });
        var lingqi = role.lingqi;
        Assert.Contains("灵气", click(1));
        Assert.NotEqual(lingqi, role.lingqi);
        leave();
        choose(new[] { 2 });
        var tuPo = role.tuPo;
        Assert.Contains("突破率", click(2));
        Assert.NotEqual(tuPo, role.tuPo);
        leave();
        // Range(2, 7) covers sects 2 to 8. Their total relations must rise by exactly 10.
        var waiJiao = Enumerable.Range(2, 7).Sum(i => data.gangs[i].waiJiao);
        Assert.Contains("关系<color=green>提升10", choose(new[] { 2, 3 }));
        Assert.Equal(waiJiao + 10, Enumerable.Range(2, 7).Sum(i => data.gangs[i].waiJiao));
        leave();

        var baby = choose(new[] { 3 });
        // Single throws unless gang -1 holds exactly one member, the baby named in the text.
        Assert.Contains(data.roleIndex[data.gangs[-1].pupils.Single()].name, baby);
        leave();

        // A skill roll that teaches nothing says so.
        string des;
        int known;
        // Skill rolls are repeated until one adds no skill. The last description must then report
        // nothing gained.
        do { choose(new[] { 1 }); known = role.skills.Count; des = click(1); leave(); } while (role.skills.Count > known);
        Assert.Equal("一无所获", des);

        // An open event is not drawn again.
        dialog.testAdd();
        var open = data.events[6];
        dialog.testAdd();
        Assert.Same(open, data.events[6]);
        UnityEngine.Object.DestroyImmediate(root);
    }

    /// <summary>
    /// The pupil-row path, to which a row index is appended.
    /// </summary>
    static readonly string Rows = "pupils/scroll/Viewport/Content/#";

    [Fact]
    public void WorldPanelShowsTheBeastAndAWinTakesItsLoot()
    {
        using var host = new HostSession();
        var output = host.Run(NewGame.Concat(new[] {
            "call World World.addRole", "step 55", "show World/shenshou",
            "call World World.ChallengeShenShou", "call " + Rows + "0 PupilItem.operate", "show BasePanel/InfoScroll",
            "step 55", "show World/shenshou", "call StoreHouse StorehouseManager.show 1", "show StoreHouse/itemList",
        }).ToArray());
        Assert.DoesNotContain("Exception", output);
        // In this first show, the beast panel shows full status, a loot line and the years left.
        Assert.Matches("jingjie: .+\n  name\n    text: .+\n  status: 当前状态:100.0%\n  gain: 战利品：.+ \\* \\d+\n  leftTime: 剩余时间：\\d+年",
            After(output, "show World/shenshou"));
        var log = After(output, "show BasePanel/InfoScroll");
        var loot = Regex.Match(log, "获得了【(.+)】x (\\d+)");
        // The fight result is random in the host, so both outcomes are checked. A win must show
        // the beast gone and put the same item and count in the storehouse. A loss must print no
        // loot line.
        if (log.Contains("【马老师】胜利,神兽离开了"))
        {
            Assert.Contains("status: 神兽已离开", After(output, "show World/shenshou", 1));
            Assert.Contains("itemName: " + loot.Groups[1].Value + "\n    icon\n    num: " + loot.Groups[2].Value, output);
        }
        else
        {
            Assert.Contains("【马老师】战败", log);
            Assert.False(loot.Success);
        }
    }

    [Fact]
    public void WorldFightsMasterBeastMirrorAndNest()
    {
        using var host = new HostSession();
        // The mirror fight runs without enough lingShi, so it only shows the 5W tip. After a
        // month, attacking the nest opens the raid panel with both sides and a result.
        var output = host.Run(NewGame.Concat(new[] {
            "call World World.addRole", "call World World.randomFight", "call " + Rows + "0 PupilItem.operate",
            "show BattlePanel/BattleLogic/EnemyGo/name",
            "call World World.randomBossFight", "call " + Rows + "1 PupilItem.operate", "show BattlePanel/BattleLogic/EnemyGo",
            "call World World.jingXiangFight", "call " + Rows + "0 PupilItem.operate", "show Tip",
            "months 1", "call World World.attackNest", "show Tuxi",
        }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Name: ", After(output, "show BattlePanel/BattleLogic/EnemyGo/name"));
        var beast = After(output, "show BattlePanel/BattleLogic/EnemyGo");
        Assert.Contains("大乘后期", beast);
        Assert.Matches("Name: (九婴|凤凰|夔牛|混沌|烛龙|玄武|陆吾|饕餮)\n", beast);
        Assert.Contains("des: 灵石不足，需要5W灵石", After(output, "show Tip"));
        Assert.Matches("pinfo\n +name: .+(\n.*)*einfo\n +name: .+(\n.*)*win: [胜败]", After(output, "show Tuxi"));
    }

    [Fact]
    public void WorldDebugButtonsRun()
    {
        using var host = new HostSession();
        var output = host.Run(NewGame.Concat(new[] {
            "call World World.addRole", "call World World.addRole2", "call World World.testFight", "show BattlePanel/BattleLogic/PlayerGo/name",
            "call World World.testShenshou 九婴,凤凰", "show BattlePanel/BattleLogic/EnemyGo/name", "call World World.testLog",
            "call World World.testEvent", "call World World.testNestGain", "show Tip", "call pupils Pupils.show 0", "show pupils",
        }).ToArray());
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Name: 测试员", After(output, "show BattlePanel/BattleLogic/PlayerGo/name"));
        Assert.Contains("Name: 凤凰", After(output, "show BattlePanel/BattleLogic/EnemyGo/name"));
        Assert.Contains("des: 妖兽巢穴被剿灭，探索巢穴后获得", After(output, "show Tip"));
        Assert.Contains("Text: 马老师", After(output, "show pupils"));
        Assert.Contains("Text: 测试员", After(output, "show pupils"));
    }

    [Fact]
    public void DebugFightsClashEvenlyAndFollowUpAttachedSkills()
    {
        // Four hundred fights between two identical beasts under seed 1. Evenness means wins and
        // losses differ by at most 40, a tenth of the fights.
        UnityEngine.Random.InitState(1);
        var root = NewGameInProcess();
        var world = root.transform.Find("World").GetComponent<World>();
        var log = GlobalUiMgr.Instance.battleJs.BattleLog;
        int won = 0, lost = 0;
        for (int i = 0; i < 400; i++)
        {
            world.testShenshou("九婴,九婴");
            if (log.text.Contains("<color=green>九婴</color>击败了")) won++;
            if (log.text.Contains("<color=red>九婴</color>击败了")) lost++;
        }
        Assert.InRange(won - lost, -40, 40);
        world.testFight();
        // The test fight's log must include a follow-up use of an attached skill.
        Assert.Contains("附加使用了", log.text);
        UnityEngine.Object.DestroyImmediate(root);
    }

    [Fact]
    public void FightsRefuseTiredPupilsAndWinsPayOut()
    {
        // Seed 3 fixes this sequence of fights and rewards.
        UnityEngine.Random.InitState(3);
        var root = NewGameInProcess();
        var world = root.transform.Find("World").GetComponent<World>();
        var data = GlobalDataMgr.Instance;
        var pupils = GlobalUiMgr.Instance.pupilsJs;
        var alert = GlobalUiMgr.Instance.tipJs.transform.Find("alert").Find("des").GetComponent<Text>();
        world.addRole();
        var ma = data.roleIndex.Values.First(r => r.name == "马老师");

        // All sect-1 pupils are set to 0.5 status, so the nest attack is refused. A single pupil
        // below 60% is refused for the boss fight, and no battle panel opens.
        foreach (var id in data.gangs[1].pupils) data.roleIndex[id].battleStatus = 0.5f;
        world.attackNest();
        Assert.Equal("弟子们都不在状态，不愿出战", alert.text);
        world.randomBossFight();
        pupils.playSelect(ma);
        Assert.Equal("【马老师】状态低于60%，不愿出战", alert.text);
        Assert.False(GlobalUiMgr.Instance.battleJs.transform.parent.gameObject.activeSelf);

        // Raising the grade and giving a strong weapon lets 马老师 win the mirror fight within the
        // 100 tries below.
        ma.grade = 27;
        ma.battleStatus = 1;
        ma.equip = "仙人的大宝剑";
        world.jingXiangFight();
        pupils.playSelect(ma);
        Assert.Equal("灵石不足，需要5W灵石", alert.text);
        // The refused mirror fight leaves the starting 10000 lingShi untouched.
        Assert.Equal(10000, data.commonInt["lingShi"]);
        // Each try costs exactly 50000, so the balance goes from 50000 to 0. The loop stops once
        // jingxiangChallenge is nonzero.
        for (int i = 0; ma.jingxiangChallenge == 0 && i < 100; i++)
        {
            data.commonInt["lingShi"] = 50000;
            ma.battleStatus = 1;
            world.jingXiangFight();
            pupils.playSelect(ma);
            Assert.Equal(0, data.commonInt["lingShi"]);
        }
        // The reward is a skill starting with 仙·, named in the alert.
        Assert.StartsWith("仙·", ma.xianSkill);
        Assert.Contains(ma.xianSkill, alert.text);
        UnityEngine.Object.DestroyImmediate(root);
    }
}
