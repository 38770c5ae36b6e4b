/*
 * These tests exercise the rules behind the management screens in process. NewGame builds a seeded
 * game in its own temporary GAME_DATA folder and stops time. Tests call screen methods directly
 * and step Engine only when months should pass. Recruit creates roles and joins them to a gang.
 * Pick clicks a role's row by its index in D.tempRoleList, so it must follow a call that filled
 * that list and drew rows in the same order. Alert reads the text of the tip alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules under the management screens, in-process on a new seeded game.</summary>
public class ScreenRulesTest
{
    /// <summary>
    /// Shortcuts to the singletons. They are read on each use, so they follow whichever game
    /// NewGame built last.
    /// </summary>
    static GlobalDataMgr D => GlobalDataMgr.Instance;
    static GlobalStoreMgr S => GlobalStoreMgr.Instance;
    static GlobalUiMgr U => GlobalUiMgr.Instance;

    /// <summary>A new game as the host starts one (青云门, its master and elite pupil), time stopped.</summary>
    internal static void NewGame(int seed)
    {
        // Each game gets its own temporary folder, so saves from other tests are not found.
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N")));
        // Removes the scene left by any earlier test.
        foreach (var g in Engine.Roots) UnityEngine.Object.DestroyImmediate(g);
        // The seed keeps recruits, market stock and traits repeatable.
        UnityEngine.Random.InitState(seed);
        new GameObject("Canvas").AddComponent<main>().gameObject.AddComponent<Example>();
        // One step runs startup, which brings up the Welcome screen used below.
        Engine.Step();
        U.welcomeJs.transform.Find("create/InputField").GetComponent<InputField>().text = "青云门";
        U.welcomeJs.beginGame(101);
        // Time is stopped, so months pass only where a test restarts time or sets the month
        // itself.
        U.changeTimeStatus(0);
    }

    static string Alert => U.tipJs.transform.Find("alert/des").GetComponent<Text>().text;
    /// <summary>
    /// Returns the role for the i-th pupil id of sect 1; index 0 is the master in the tests that
    /// use it.
    /// </summary>
    static Role Pupil(int i) => D.roleIndex[D.gangs[1].pupils[i]];

    /// <summary>
    /// initData gives the role its stats, and setRoleId gives it an id before it joins the gang.
    /// Gang defaults to 1.
    /// </summary>
    static Role Recruit(int gang = 1)
    {
        var r = new Role();
        r.initData();
        D.setRoleId(r);
        D.gangs[gang].join(r);
        return r;
    }

    /// <summary>Clicks the row of r in the shared role list.</summary>
    static void Pick(Role r) => U.pupilsJs.transform.Find("scroll/Viewport/Content").GetChild(D.tempRoleList.IndexOf(r)).GetComponent<PupilItem>().operate();

    [Fact]
    public void RecruitingDrawsABatchPerIntervalAndStopsAtTheCapAsTheBackupDoes()
    {
        NewGame(1);
        U.pupilsJs.showNew();
        // The first batch is copied, because newDizi is compared after later draws.
        var first = D.newDizi.ToList();
        D.commonInt["month"] = 12 * D.diziReload - 1;
        // One month short of the interval, the batch is kept.
        U.pupilsJs.showNew();
        Assert.Equal(first, D.newDizi);
        D.commonInt["month"] = 12 * D.diziReload;
        U.pupilsJs.showNew();
        // At month 12 * diziReload, four new applicants are drawn.
        Assert.Equal(4, D.newDizi.Except(first).Count());

        while (D.gangs[1].pupils.Count < 30) Recruit();
        // With 30 pupils, picking an applicant is refused and the count stays at 30.
        Pick(D.newDizi[0]);
        Assert.Equal("已达到招募上限", Alert);
        Assert.Equal(30, D.gangs[1].pupils.Count);

        // A full sect takes no backup from above and keeps it for later.
        D.commonInt["canBackup"] = 5;
        int roles = D.roleIndex.Count;
        U.pupilsJs.tianJieZhiYuan();
        // Neither the role count nor the stored backup changes.
        Assert.Equal(new[] { roles, 5 }, new[] { D.roleIndex.Count, D.commonInt["canBackup"] });
        Assert.DoesNotContain(U.infoContent.GetComponentsInChildren<Text>(), t => t.text.Contains("上界派来了"));
    }

    [Fact]
    public void PupilListSortsByEachChoice()
    {
        NewGame(2);
        // Grades cycle 1, 2, 3, 1, 2, 3.
        for (int i = 0; i < 6; i++) Recruit().grade = i % 3 + 1;
        U.pupilsJs.show(0);
        // Keys are negated for the descending choices, so each shown list must come out ascending.
        // For example, grades 3, 2, 1 map to -3, -2, -1.
        Func<Role, int>[] keys = { r => -r.grade, r => -r.getZhanLi(), r => -(r.qili + r.wuXing + r.tiZhi + r.xingYun), r => r.maxAge - r.age, r => r.lingGen.Count };
        for (int v = 0; v < keys.Length; v++)
        {
            U.pupilsJs.dropdown.value = v;
            U.pupilsJs.chooseSort();
            var shown = D.tempRoleList.Select(keys[v]).ToList();
            Assert.Equal(shown.OrderBy(k => k), shown);
        }

        // A row given no column settings still shows its role.
        var row = U.pupilsJs.transform.Find("scroll/Viewport/Content").GetChild(0).GetComponent<PupilItem>();
        // A null column setting must still fill in the name.
        row.showMgr(null);
        Assert.Equal(row.role.name, row.transform.Find("name/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void InviteListsFriendsOfLoyalPupilsAndChildrenAreListed()
    {
        NewGame(3);
        // The nest role is recruited into the monster nest gang.
        Role loyal = Pupil(0), cold = Pupil(1), rival = Recruit(3), nest = Recruit(Gangs.MONSTER_NEST_ID);
        loyal.Relate = 20;
        // Relate 20 qualifies and 19 does not, so cold's friend must not be invited.
        cold.Relate = 19;
        loyal.friends.AddRange(new[] { rival.id, nest.id, D.gangs[2].master });
        cold.friends.Add(Recruit(4).id);
        U.pupilsJs.showInvite();
        // Only rival and nest are listed. The master of sect 2 is loyal's friend but is left out.
        Assert.Equal(new[] { rival, nest }.ToHashSet(), D.tempRoleList.ToHashSet());
        Pick(nest);
        // Picking a nest role leaves it in the nest.
        Assert.Equal(Gangs.MONSTER_NEST_ID, nest.SuoShu);
        // Stones are set to one more than the invite cost, so exactly 1 remains once rival joins.
        D.commonInt["lingShi"] = U.pupilsJs.getInviteValue(rival) + 1;
        Pick(rival);
        Assert.Equal(1, rival.SuoShu);
        Assert.Equal(1, D.commonInt["lingShi"]);
        // Inviting away sect 3's pupil lowers that sect's relation by 20.
        Assert.Equal(-20, D.gangs[3].waiJiao);

        // A role joined to gang -1 is what showChild lists.
        Role child = Recruit(-1);
        U.pupilsJs.showChild();
        Assert.Equal(new[] { child }, D.tempRoleList);
    }

    /// <summary>The turn of year 51 in the months grants the backup at the sect's top grade; it is sent once.</summary>
    [Fact]
    public void BackupFromAboveSendsTheGradeHeldOnce()
    {
        NewGame(4);
        // Time runs until month 600, which is 50 years of 12 months.
        U.changeTimeStatus(1);
        while (D.commonInt["month"] < 600) Engine.Step();
        U.changeTimeStatus(0);
        int grade = D.commonInt["canBackup"];
        Assert.True(grade > 0);
        int before = D.gangs[1].pupils.Count;
        U.pupilsJs.tianJieZhiYuan();
        // Recruits sent by the backup are appended, so skipping the earlier count isolates them.
        var sent = D.gangs[1].pupils.Skip(before).Select(id => D.roleIndex[id]).ToList();
        Assert.Equal(new[] { grade, grade, grade }, sent.Select(r => r.grade));
        // The backup is used up, and the stored grade is reset to 0.
        Assert.Equal(0, D.commonInt["canBackup"]);
    }

    [Fact]
    public void PillsAreUsedAndCountedDownOrNothingWhenNoneIsHeld()
    {
        NewGame(5);
        Role r = Pupil(1);
        U.infoJs.show(r);
        // Packs every stat a pill could touch into one string, so "nothing changed" is a single
        // comparison.
        string state() => r.lingqi + "/" + r.tuPo + "/" + r.maxAge + "/" + r.qili + r.tiZhi + r.wuXing + r.xingYun + string.Join(",", r.teXing);
        string before = state();
        // With none of these pills held, each use does nothing.
        foreach (int t in new[] { 0, 1, 6, 7, 9 }) U.infoJs.chiYao(t);
        Assert.Equal(before, state());

        string[] pills = { "聚灵丹", "筑基丹", "洗髓丹", "逆天丹", "小还丹" };
        // Two of each pill are added so that one remains after use.
        foreach (var n in pills) S.AddItem(n, 1, 2);
        int maxAge = r.maxAge, tupo = r.tuPo;
        foreach (int t in new[] { 0, 1, 6, 7, 9 }) U.infoJs.chiYao(t);
        // For example, a maxLingQi of 1000 and a commonValue of 30 give lingqi 300.
        Assert.Equal(D.maxLingQi[r.grade] * S.preloadDic["聚灵丹"].commonValue / 100, r.lingqi);
        Assert.Equal(tupo + 5, r.tuPo);
        Assert.Equal(maxAge + S.preloadDic["小还丹"].commonValue, r.maxAge);
        Assert.All(pills, n => Assert.Equal(1, S.getItemNum(1, n)));

        r.tuPo = 100;
        // With tuPo already at 100, the pill is refused and not spent.
        U.infoJs.chiYao(1);
        Assert.Equal("【" + r.name + "】突破率已经无法提升", Alert);
        Assert.Equal(1, S.getItemNum(1, "筑基丹"));
    }

    [Fact]
    public void AutoExtensionUsesALifePillInTheMonths()
    {
        NewGame(6);
        Role on = Pupil(0), off = Pupil(1);
        // Both roles start three years short of their maxAge.
        foreach (var r in new[] { on, off }) r.age = r.maxAge - 3;
        int maxAge = on.maxAge;
        U.infoJs.show(on);
        // Auto-extension is switched on only for the role shown, which is on.
        U.infoJs.checkBox(true);
        S.AddItem("续命丹", 1, 1);
        // Month 11 puts the turn of the year one step away.
        D.commonInt["month"] = 11;
        U.changeTimeStatus(1);
        for (int i = 0; i < 70; i++) Engine.Step();
        // One 续命丹 adds its commonValue to maxAge and is spent.
        Assert.Equal(maxAge + S.preloadDic["续命丹"].commonValue, on.maxAge);
        Assert.Equal(0, S.getItemNum(1, "续命丹"));
        var log = string.Join("\n", U.infoContent.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Contains("【" + on.name + "】自动使用续命丹续命", log);
        // The role without auto-extension is only warned, with two years left.
        Assert.Contains("【" + off.name + "】只剩2年寿命", log);
    }

    [Fact]
    public void SuccessionNeedsAnHeirAndARivalMasterLeavesOursAlone()
    {
        NewGame(7);
        Role master = Pupil(0);
        // With the elite pupil gone, the master has nobody to hand the post to.
        D.gangs[1].quit(Pupil(1));
        U.infoJs.show(master);
        U.infoJs.quitRole();
        Assert.Equal("没有人继承，先担任着吧", Alert);
        // The refused master keeps work 9.
        Assert.Equal(9, master.work);
        Role heir = Recruit();
        // quitRole acts on the role shown, and with a recruit present the post passes to the heir.
        U.infoJs.quitRole();
        Assert.Equal(9, heir.work);

        // A rival master's death leaves our heir in place and the rival picks its own.
        Role next = Recruit(), rival = D.gangs[2].getMasterRole();
        // Work 8 is taken by next, and the check below shows work8 holding next's id.
        next.changeWork(8);
        rival.dead();
        Assert.Equal(new[] { 8, next.id }, new[] { next.work, D.commonInt["work8"] });
        // Sect 2 fills its own master's post, while our work 8 is left as it was.
        Assert.NotEqual(rival.id, D.gangs[2].master);
    }

    [Fact]
    public void KinSkillsAreLearnedForTheirPillAndForgottenOnConfirm()
    {
        NewGame(8);
        Role r = Pupil(1), teacher = Recruit();
        teacher.skills = new List<string> { "破军掌" };
        // Making teacher r's master puts the teacher's skill in r's study list.
        r.master = teacher.id;
        r.skills.Clear();
        U.infoJs.show(r);
        U.infoJs.showStudy();
        var row = U.infoJs.transform.Find("TianFu/sturdy/scroll/Viewport/Content").GetChild(0).GetComponent<RelateItem>();
        // The row names the pill that learning needs.
        string pill = row.getNeedYuJian();
        row.selectSkill();
        Assert.Equal("您没有足够的 " + pill, Alert);
        S.AddItem(pill, 1, 2);
        // Six known skills are treated as full.
        r.skills.AddRange(new[] { "a", "b", "c", "d", "e", "f" });
        row.selectSkill();
        Assert.Equal("已经满6个功法了，请遗忘一些", Alert);
        r.skills.Clear();
        // The first select learns the skill. The second is refused as a duplicate and spends no
        // second pill.
        row.selectSkill();
        row.selectSkill();
        Assert.Equal("已经有这个功法，不需要再学习", Alert);
        Assert.Equal(new[] { "破军掌" }, r.skills);
        Assert.Equal(1, S.getItemNum(1, pill));

        U.infoJs.showStudy();
        // Deleting only opens a confirmation, and the skill is removed on clickYes.
        U.infoJs.transform.Find("TianFu/sturdy/yongyou/Viewport/Content").GetChild(0).GetComponent<RelateItem>().deleteSkill();
        Assert.Single(r.skills);
        U.tipJs.clickYes();
        Assert.Empty(r.skills);
    }

    /// <summary>Shows the storehouse tab, clicks the shown row of the item and gives it to r.</summary>
    static void Give(int tab, string item, Role r)
    {
        // Opens the storehouse in mode 1 and switches to the tab. Only active rows are matched,
        // since earlier rows stay under itemList hidden.
        U.StorehouseJs.show(1);
        U.StorehouseJs.changeType(tab);
        foreach (Transform t in U.StorehouseJs.itemList.transform)
            if (t.gameObject.activeSelf && t.GetComponent<ItemRow>().item.Name == item) t.GetComponent<ItemRow>().itemOnclick();
        U.StorehouseJs.useItem();
        Pick(r);
    }

    [Fact]
    public void StorehouseEquipsTeachesAndAddsTraits()
    {
        NewGame(9);
        Role r = Pupil(1);
        S.AddItem("含光剑", 2, 1);
        Give(2, "含光剑", r);
        var lines = U.StorehouseJs.transform.Find("DetailPannel/scroll/Viewport/Content").GetComponentsInChildren<Text>();
        // The detail pane's active lines must match the item's createDes text line for line.
        Assert.Equal(((EquipItem)S.preloadDic["含光剑"]).createDes(), lines.Where(t => t.gameObject.activeSelf).Select(t => t.text));
        Assert.Equal("含光剑", r.equip);
        Assert.Equal(0, S.getItemNum(2, "含光剑"));

        S.AddItem("秘籍-破军掌", 4, 1);
        r.skills = new List<string> { "破军掌" };
        Give(4, "秘籍-破军掌", r);
        // A known skill is refused.
        Assert.Equal("【" + r.name + "】 已经掌握破军掌", Alert);
        r.skills = new List<string> { "a", "b", "c", "d", "e", "f" };
        // The manual is still selected, so Pick alone retries the use.
        Pick(r);
        Assert.Equal("【" + r.name + "】 已经满6个功法了，请遗忘一些", Alert);
        // Both refusals leave the manual in the store.
        Assert.Equal(1, S.getItemNum(4, "秘籍-破军掌"));

        S.AddItem("兽血-凤凰血脉", 4, 1);
        r.teXing = new List<string> { "孤僻", "圆滑" };
        Give(4, "兽血-凤凰血脉", r);
        // The blood trait is appended after the existing traits.
        Assert.Equal(new[] { "孤僻", "圆滑", "凤凰血脉" }, r.teXing);
        Assert.Equal(0, S.getItemNum(4, "兽血-凤凰血脉"));
    }

    [Fact]
    public void MarketRestocksOncePerInterval()
    {
        NewGame(10);
        U.StorehouseJs.show(3);
        var stock = S.ItemList.Keys.ToList();
        // A fresh market holds three items from xianShiInfo[0] and three manuals.
        Assert.Equal(3, stock.Count(D.xianShiInfo[0].Contains));
        Assert.Equal(3, stock.Count(k => k.StartsWith("秘籍-")));
        D.commonInt["month"] = 12 * D.storeReload - 1;
        U.StorehouseJs.show(3);
        // One month before the interval, the stock keeps its keys in the same order.
        Assert.Equal(stock, S.ItemList.Keys);
        D.commonInt["month"] = 12 * D.storeReload;
        U.StorehouseJs.show(3);
        // At month 12 * storeReload, the stock is redrawn, with three items from xianShiInfo[1].
        Assert.Equal(3, S.ItemList.Keys.Count(D.xianShiInfo[1].Contains));
    }

    [Fact]
    public void WeddingAndGoodwillAreRefusedWhenStonesAreShortAndNoneIsItsOwnMaster()
    {
        NewGame(11);
        while (D.gangs[1].pupils.Select(id => D.roleIndex[id].gender).Distinct().Count() < 2) Recruit();
        U.lianYinJs.show(1);
        U.lianYinJs.select(0);
        // Each select opens a slot, and Pick fills it with the first role listed.
        Pick(D.tempRoleList[0]);
        U.lianYinJs.select(1);
        Pick(D.tempRoleList[0]);
        D.commonInt["lingShi"] = 10000;
        // 10000 stones is not enough, and no spouse is set.
        U.lianYinJs.jieHun();
        Assert.Equal("你并没有足够灵石为他们举办婚礼", Alert);
        Assert.All(D.gangs[1].pupils, id => Assert.Equal(0, D.roleIndex[id].spouse));

        U.menpaiJs.show(D.gangs[2]);
        // Exactly the amount getWaiJiaoNeed returns is refused, and the relation stays 0.
        D.commonInt["lingShi"] = U.menpaiJs.getWaiJiaoNeed();
        U.menpaiJs.zhengYu();
        Assert.Equal("你并没有那么多灵石", Alert);
        Assert.Equal(0, D.gangs[2].waiJiao);

        U.lianYinJs.show(2);
        U.lianYinJs.select(5);
        Role master = D.tempRoleList[0];
        Pick(master);
        U.lianYinJs.select(6);
        // The role chosen as master must not be offered as its own apprentice.
        Assert.DoesNotContain(master, D.tempRoleList);

        // Our master died with no one to follow: a gift still lands, and the next pupil leads.
        Role old = D.roleIndex[D.gangs[1].master];
        // Everyone but the master leaves, so the master's death leaves no successor.
        foreach (int id in D.gangs[1].pupils.ToList()) if (id != old.id) D.gangs[1].quit(D.roleIndex[id]);
        old.dead();
        Role next = Recruit();
        // Stones are twice the amount getWaiJiaoNeed returns, so the gift goes through.
        D.commonInt["lingShi"] = 2 * U.menpaiJs.getWaiJiaoNeed();
        U.menpaiJs.zhengYu();
        Assert.Equal(next.id, D.gangs[1].master);
        // The new master's 交际花 trait raises the relation from 10 to 13.
        Assert.Equal(next.teXing.Contains("交际花") ? 13 : 10, D.gangs[2].waiJiao);
    }
}
