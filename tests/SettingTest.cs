/*
 * Runs scripted sessions through HostSession and checks the printed panel trees. It also drives
 * the game singletons directly in this process. The scripts open and toggle the settings panel,
 * switch game modes, restart, and change a saved game between runs by editing its ES3 file. Sect
 * rosters are read from the loaded save objects by reflection and compared before and after a mode
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SettingTest
{
    /// <summary>
    /// Builds a script that starts a mode-0 new game and then runs the given commands.
    /// </summary>
    static string[] Play(params string[] commands) { return SaveTest.NewGame(0).Concat(commands).ToArray(); }

    /// <summary>
    /// The loaded save is typed only as object, so the public field "gangs" is read by reflection;
    /// its keys are sect ids.
    /// </summary>
    static Dictionary<int, Gangs> Sects(object save) { return (Dictionary<int, Gangs>)save.GetType().GetField("gangs").GetValue(save); }

    [Fact]
    public void SettingsPanelGuideAndChallengeModes()
    {
        using var casual = new HostSession();
        // Opening view 8 a second time closes the panel, so the second "show Setting" prints
        // nothing (checked below). In mode 0, changeMode 3 is then refused with a tip.
        var c = casual.Run(Play("call / main.openView 8", "show Setting", "call / main.openView 8", "show Setting",
            "call Setting Setting.changeMode 3", "show Tip"));
        // The empty output after the second "show Setting" proves the second openView toggled the
        // panel shut.
        Assert.Contains("> show Setting\nSetting(Clone)\n  gonglue\n    Text: 初级攻略\n> call / main.openView 8\n> show Setting\n> call", c);
        Assert.Contains("des: 成就模式才可使用", c);

        using var host = new HostSession();
        // A mode-2 game reaches the challenge button. Before year 100, changeMode 3 only shows the
        // "100年后开放" tip.
        var a = host.Run(SaveTest.NewGame(2).Concat(new[] { "call / main.openView 8", "show Setting", "call Setting Setting.ShowGonglue",
            "show Setting/chengjiu", "call Setting Setting.changeMode 3", "show Tip", "quit" }).ToArray());
        Assert.Contains("Text: 成就挑战", a);
        Assert.Contains("> show Setting/chengjiu\nchengjiu", a);
        Assert.Contains("des: 100年后开放", a);

        // The game reaches year 100; a damaged-data marker is then saved, and later cleared.
        Environment.SetEnvironmentVariable("GAME_DATA", host.GameData);
        // GAME_DATA now points at the host's data directory, so ES3 reads and writes the same save
        // the host session uses.
        var save = ES3.Load("myData", "cundang.es3");
        ((Dictionary<string, int>)save.GetType().GetField("commonInt").GetValue(save))["month"] = 1199;
        ES3.Save("myData", save, "cundang.es3");
        // A nonzero shimoney makes changeMode 3 answer with the damaged-data tip instead of
        // starting the challenge.
        ES3.Save("shimoney", 888);
        Assert.Contains("des: 数据损坏", host.Run("step", "call Setting Setting.changeMode 3", "show Tip"));
        // Resetting shimoney to zero lets the next run's changeMode 3 go through.
        ES3.Save("shimoney", 0);

        // Mode 3 posts the backup message and records the achievement with its sect and 101 years.
        // changeMode 4 then runs before quitting, and the save is written.
        var b = host.Run("step", "call Setting Setting.changeMode 3", "step", "show BasePanel",
            "call Tip Tips.showArchive", "show Tip", "call Setting Setting.changeMode 4", "quit");
        Assert.Contains("【天降神兵】", b);
        Assert.Contains("挑战 1</color>", b);
        Assert.Contains("title: 唯吾独尊(难度1)-成就达成\n    men: 使用门派: 青云门(", b);
        Assert.Contains("time: 使用时间: 101年", b);
        // The save after the run is compared with the one loaded before it.
        var sects = Sects(ES3.Load("myData", "cundang.es3"));
        // The rivals are every sect with an id above 1 except the monster nest. Each of the seven
        // must end with more pupils than it had in the earlier save.
        var rivals = Sects(save).Where(g => g.Key > 1 && g.Key != Gangs.MONSTER_NEST_ID).ToList();
        Assert.Equal(7, rivals.Count);
        Assert.All(rivals, g => Assert.True(sects[g.Key].pupils.Count > g.Value.pupils.Count));
        Assert.Contains(sects.Values, g => g.name == "鬼王宗");
    }

    [Fact]
    public void RestartAsksThenClearsTheLogAndShowsTheWelcomeMenu()
    {
        using var host = new HostSession();
        // A month is played first so there is log text to clear. ClearData only asks for
        // confirmation, and clickYes carries out the restart.
        var o = host.Run(Play("months 1", "call / main.openView 8", "call Setting Setting.ClearData", "show", "call Tip Tips.clickYes", "step", "show"));
        // This is the output between the ClearData call and the clickYes call: the confirmation
        // prompt, with the log rows still present and no welcome menu yet.
        var asked = o.Substring(o.IndexOf("ClearData"), o.IndexOf("clickYes") - o.IndexOf("ClearData"));
        Assert.Contains("des: 确定重新开始？(点击灰色区域取消)", asked);
        Assert.Contains("Text(Clone)", asked);
        Assert.DoesNotContain("Welcome(Clone)", asked);
        // Everything after clickYes must show the log rows gone, the settings panel closed and the
        // welcome menu with its mode row.
        var after = o.Substring(o.IndexOf("clickYes"));
        Assert.DoesNotContain("Text(Clone)", after);
        Assert.DoesNotContain("Setting(Clone)", after);
        Assert.Contains("Welcome(Clone)\n    mode", after);
    }

    /// <summary>A mode-3 backup hero's given traits and skills come first; its own fill in up to three traits and its old skill count.</summary>
    [Fact]
    public void BackupHeroTypesKeepThreeTraitsAndTheOldSkillCount()
    {
        // The hero starts with three traits and three skills, so "the old skill count" here is 3.
        var hero = new Role { teXing = new List<string> { "孤僻", "圆滑", "交际花" }, skills = new List<string> { "攻击", "破军掌", "寒冰掌" } };
        hero.setTexing(new List<string> { "诅咒之体", "咒怨", "狂暴" });
        Assert.Equal(new[] { "诅咒之体", "咒怨", "狂暴" }, hero.teXing);
        hero.setSkill(new List<string> { "万剑诀", "火眼金睛" });
        // Two given skills come first, then the hero's first old skill fills the list back up to
        // three.
        Assert.Equal(new[] { "万剑诀", "火眼金睛", "攻击" }, hero.skills);
        hero.setSkill(new List<string> { "凛风诀", "刺甲术", "炎爆术" });
        Assert.Equal(new[] { "凛风诀", "刺甲术", "炎爆术" }, hero.skills);
    }

    /// <summary>In mode 4 the dead join 鬼王宗, which guiSha also fights with, not the monster nest; mode 3 after it sends no backup to 鬼王宗.</summary>
    [Fact]
    public void InGhostModeTheDeadJoinTheGhostSectAndModeThreeStillSendsBackup()
    {
        // This test runs in process on a mode-4 game. The month is set to 99 × 12 = 1188, year 99,
        // before switching to mode 4.
        ScreenRulesTest.NewGame(4);
        UnityEngine.PlayerPrefs.SetInt("gameMode", 2);
        GlobalDataMgr.Instance.commonInt["month"] = 99 * 12;
        GlobalUiMgr.Instance.settingJs.changeMode(4);
        var dead = GlobalDataMgr.Instance.roleIndex[GlobalDataMgr.Instance.gangs[1].pupils[1]];
        // The second pupil of sect 1 is killed. It must appear in gang 100's roster and not in the
        // monster nest's.
        dead.dead();
        Assert.Contains(dead.id, GlobalDataMgr.Instance.gangs[100].pupils);
        Assert.DoesNotContain(dead.id, GlobalDataMgr.Instance.gangs[Gangs.MONSTER_NEST_ID].pupils);
        GlobalUiMgr.Instance.settingJs.changeMode(3);
        // Switching to mode 3 afterwards must still post the backup message in the info log.
        Assert.Contains(GlobalUiMgr.Instance.infoContent.GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text.Contains("【天降神兵】"));
    }
}
