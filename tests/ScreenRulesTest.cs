using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules under the management screens, in-process on a new seeded game.</summary>
public class ScreenRulesTest
{
    static GlobalDataMgr D => GlobalDataMgr.Instance;
    static GlobalStoreMgr S => GlobalStoreMgr.Instance;
    static GlobalUiMgr U => GlobalUiMgr.Instance;

    /// <summary>A new game as the host starts one (scene root, main, guest panel, 青云门), time stopped.</summary>
    static void NewGame(int seed)
    {
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-rules-" + Guid.NewGuid().ToString("N")));
        foreach (var g in Engine.Roots) UnityEngine.Object.DestroyImmediate(g);
        UnityEngine.Random.InitState(seed);
        var root = new GameObject("Canvas");
        root.AddComponent<main>();
        root.AddComponent<Example>();
        Engine.Step();
        U.welcomeJs.transform.Find("create/InputField").GetComponent<InputField>().text = "青云门";
        U.welcomeJs.beginGame(101);
        U.changeTimeStatus(0);
    }

    static string Alert => U.tipJs.gameObject.activeSelf && U.tipJs.transform.Find("alert").gameObject.activeSelf
        ? U.tipJs.transform.Find("alert/des").GetComponent<Text>().text : null;

    static Role Pupil(int i) => D.roleIndex[D.gangs[1].pupils[i]];

    static Role Recruit(int gang = 1)
    {
        var r = new Role();
        r.initData();
        D.setRoleId(r);
        D.gangs[gang].join(r);
        return r;
    }

    /// <summary>Clicks row i of the shared role list (pupils panel).</summary>
    static void Pick(int i) => U.pupilsJs.transform.Find("scroll/Viewport/Content").GetChild(i).GetComponent<PupilItem>().operate();

    [Fact]
    public void RecruitingDrawsABatchPerIntervalAndStopsAtTheCap()
    {
        NewGame(1);
        U.pupilsJs.showNew();
        var first = D.newDizi.ToList();
        Assert.Equal(4, first.Count);
        D.commonInt["month"] = 12 * D.diziReload - 1;
        U.pupilsJs.showNew();
        Assert.Equal(first, D.newDizi);
        D.commonInt["month"] = 12 * D.diziReload;
        U.pupilsJs.showNew();
        Assert.Equal(4, D.newDizi.Count);
        Assert.Empty(D.newDizi.Intersect(first));

        while (D.gangs[1].pupils.Count < 30) Recruit();
        var applicant = D.newDizi[0];
        Pick(0);
        Assert.Equal("已达到招募上限", Alert);
        Assert.Equal(30, D.gangs[1].pupils.Count);
        Assert.NotEqual(1, applicant.SuoShu);
    }

    [Fact]
    public void PupilListSortsByEachChoice()
    {
        NewGame(2);
        for (int i = 0; i < 6; i++) Recruit().grade = i % 3 + 1;
        U.pupilsJs.show(0);
        Func<Role, int>[] keys = { r => -r.grade, r => -r.getZhanLi(), r => -(r.qili + r.wuXing + r.tiZhi + r.xingYun), r => r.maxAge - r.age, r => r.lingGen.Count };
        for (int v = 0; v < keys.Length; v++)
        {
            U.pupilsJs.dropdown.value = v;
            U.pupilsJs.chooseSort();
            var shown = D.tempRoleList.Select(keys[v]).ToList();
            Assert.Equal(shown.OrderBy(k => k), shown);
            Assert.Equal(8, shown.Count);
        }
    }

    [Fact]
    public void InviteListsFriendsOfLoyalPupilsAndCostsStones()
    {
        NewGame(3);
        Role loyal = Pupil(0), cold = Pupil(1);
        loyal.Relate = 20;
        cold.Relate = 19;
        Role rival = Recruit(3), other = Recruit(4), nest = Recruit(Gangs.MONSTER_NEST_ID);
        loyal.friends.AddRange(new[] { rival.id, nest.id });
        cold.friends.Add(other.id);
        U.pupilsJs.showInvite();
        Assert.Equal(new[] { rival, nest }.OrderBy(r => r.id), D.tempRoleList.OrderBy(r => r.id));

        int row(Role r) => D.tempRoleList.IndexOf(r);
        Pick(row(nest));
        Assert.Equal(Gangs.MONSTER_NEST_ID, nest.SuoShu);
        int cost = U.pupilsJs.getInviteValue(rival);
        D.commonInt["lingShi"] = cost;
        Pick(row(rival));
        Assert.Equal(3, rival.SuoShu);
        D.commonInt["lingShi"] = cost + 1;
        Pick(row(rival));
        Assert.Equal(1, rival.SuoShu);
        Assert.Equal(1, D.commonInt["lingShi"]);
        Assert.Equal(-20, D.gangs[3].waiJiao);
        Assert.DoesNotContain(rival, D.tempRoleList);
    }

    [Fact]
    public void ChildrenAndTheBackupFromAbove()
    {
        NewGame(4);
        var child = Recruit(-1);
        U.pupilsJs.showChild();
        Assert.Equal(new[] { child }, D.tempRoleList);

        int before = D.gangs[1].pupils.Count;
        U.pupilsJs.tianJieZhiYuan();
        Assert.Equal("上界很忙，每50年才能派一次", Alert);
        D.commonInt["canBackup"] = 7;
        U.pupilsJs.tianJieZhiYuan();
        var sent = D.gangs[1].pupils.Skip(before).Select(id => D.roleIndex[id]).ToList();
        Assert.Equal(3, sent.Count);
        Assert.All(sent, r => Assert.Equal(7, r.grade));
        Assert.Equal(0, D.commonInt["canBackup"]);
    }

    [Fact]
    public void PillsAreUsedAndCountedDownOrNothingWhenNoneIsHeld()
    {
        NewGame(5);
        Role r = Pupil(1);
        var info = U.infoJs;
        info.show(r);
        string state() => r.lingqi + "/" + r.getTupo() + "/" + r.maxAge + "/" + r.qili + r.tiZhi + r.wuXing + r.xingYun + "/" + string.Join(",", r.teXing);
        string before = state();
        foreach (int t in new[] { 0, 1, 6, 7, 9 }) info.chiYao(t);
        Assert.Equal(before, state());

        foreach (var n in new[] { "聚灵丹", "筑基丹", "洗髓丹", "逆天丹", "小还丹", "续命丹" }) S.AddItem(n, 1, 2);
        int maxAge = r.maxAge, tupo = r.getTupo();
        info.chiYao(0);
        Assert.Equal(D.maxLingQi[r.grade] * S.preloadDic["聚灵丹"].commonValue / 100, r.lingqi);
        info.chiYao(1);
        Assert.Equal(tupo + 5, r.getTupo());
        info.chiYao(9);
        info.chiYao(9);
        info.chiYao(9);
        Assert.Equal(maxAge + 2 * S.preloadDic["小还丹"].commonValue + S.preloadDic["续命丹"].commonValue, r.maxAge);
        info.chiYao(6);
        info.chiYao(7);
        foreach (var n in new[] { "聚灵丹", "筑基丹", "洗髓丹", "逆天丹", "续命丹" }) Assert.Equal(1, S.getItemNum(1, n));
        Assert.Equal(0, S.getItemNum(1, "小还丹"));

        r.tuPo = 100;
        info.chiYao(1);
        Assert.Equal("【" + r.name + "】突破率已经无法提升", Alert);
        Assert.Equal(1, S.getItemNum(1, "筑基丹"));
    }

    [Fact]
    public void ExpelOrStepDownAsMaster()
    {
        NewGame(6);
        Role master = Pupil(0), pupil = Pupil(1);
        U.infoJs.show(pupil);
        U.infoJs.quitRole();
        Assert.Equal(0, pupil.SuoShu);
        Assert.DoesNotContain(pupil.id, D.gangs[1].pupils);

        U.infoJs.show(master);
        U.infoJs.quitRole();
        Assert.Equal("没有人继承，先担任着吧", Alert);
        Assert.Equal(9, master.work);
        Role heir = Recruit();
        U.infoJs.show(master);
        U.infoJs.quitRole();
        Assert.Equal(0, master.work);
        Assert.Equal(9, heir.work);
        Assert.Equal(heir.id, D.gangs[1].master);
    }

    [Fact]
    public void SkillsFromKinAreLearnedForTheirPillAndForgottenOnConfirm()
    {
        NewGame(7);
        Role r = Pupil(1), teacher = Recruit();
        teacher.skills = new System.Collections.Generic.List<string> { "破军掌" };
        r.master = teacher.id;
        r.skills.Clear();
        U.infoJs.show(r);
        U.infoJs.showStudy();
        var row = U.infoJs.transform.Find("TianFu/sturdy/scroll/Viewport/Content").GetChild(0).GetComponent<RelateItem>();
        string pill = row.getNeedYuJian();
        row.selectSkill();
        Assert.Equal("您没有足够的 " + pill, Alert);
        S.AddItem(pill, 1, 2);
        r.skills.AddRange(new[] { "a", "b", "c", "d", "e", "f" });
        row.selectSkill();
        Assert.Equal("已经满6个功法了，请遗忘一些", Alert);
        r.skills.Clear();
        row.selectSkill();
        Assert.Equal(new[] { "破军掌" }, r.skills);
        Assert.Equal(1, S.getItemNum(1, pill));
        row.selectSkill();
        Assert.Equal("已经有这个功法，不需要再学习", Alert);
        Assert.Equal(1, S.getItemNum(1, pill));

        U.infoJs.showStudy();
        var own = U.infoJs.transform.Find("TianFu/sturdy/yongyou/Viewport/Content").GetChild(0).GetComponent<RelateItem>();
        own.deleteSkill();
        Assert.Single(r.skills);
        U.tipJs.clickYes();
        Assert.Empty(r.skills);
    }

    /// <summary>Shows the storehouse tab and clicks the shown row of that item.</summary>
    static void Choose(int tab, string item)
    {
        U.StorehouseJs.show(1);
        U.StorehouseJs.changeType(tab);
        foreach (Transform t in U.StorehouseJs.itemList.transform)
            if (t.gameObject.activeSelf && t.GetComponent<ItemRow>().item.Name == item) t.GetComponent<ItemRow>().itemOnclick();
    }

    [Fact]
    public void StorehouseEquipsTeachesAndAddsTraits()
    {
        NewGame(8);
        Role r = Pupil(1);
        S.AddItem("含光剑", 2, 1);
        Choose(2, "含光剑");
        Assert.Equal(S.preloadDic["含光剑"].Description, U.StorehouseJs.itemDes.text);
        var lines = U.StorehouseJs.transform.Find("DetailPannel/scroll/Viewport/Content");
        Assert.Equal(((EquipItem)S.preloadDic["含光剑"]).createDes(), Enumerable.Range(0, lines.childCount).Select(i => lines.GetChild(i)).Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Text>().text));
        U.StorehouseJs.useItem();
        Pick(D.tempRoleList.IndexOf(r));
        Assert.Equal("含光剑", r.equip);
        Assert.Equal(0, S.getItemNum(2, "含光剑"));

        S.AddItem("秘籍-破军掌", 4, 2);
        r.skills = new System.Collections.Generic.List<string> { "破军掌" };
        Choose(4, "秘籍-破军掌");
        U.StorehouseJs.useItem();
        Pick(D.tempRoleList.IndexOf(r));
        Assert.Equal("【" + r.name + "】 已经掌握破军掌", Alert);
        r.skills = new System.Collections.Generic.List<string> { "a", "b", "c", "d", "e", "f" };
        Pick(D.tempRoleList.IndexOf(r));
        Assert.Equal("【" + r.name + "】 已经满6个功法了，请遗忘一些", Alert);
        r.skills.Clear();
        Pick(D.tempRoleList.IndexOf(r));
        Assert.Equal(new[] { "破军掌" }, r.skills);
        Assert.Equal(1, S.getItemNum(4, "秘籍-破军掌"));

        S.AddItem("兽血-凤凰血脉", 4, 1);
        r.teXing = new System.Collections.Generic.List<string> { "孤僻", "圆滑" };
        Choose(4, "兽血-凤凰血脉");
        U.StorehouseJs.useItem();
        Pick(D.tempRoleList.IndexOf(r));
        Assert.Equal(new[] { "孤僻", "圆滑", "凤凰血脉" }, r.teXing);
        Assert.Equal(0, S.getItemNum(4, "兽血-凤凰血脉"));
    }

    [Fact]
    public void MarketRestocksPerIntervalAndGivesItemsFree()
    {
        NewGame(9);
        U.StorehouseJs.show(3);
        var stock = S.ItemList.Keys.ToList();
        Assert.Equal(3, stock.Count(k => D.xianShiInfo[0].Contains(k)));
        Assert.Equal(3, stock.Count(k => k.StartsWith("秘籍-")));
        D.commonInt["month"] = 12 * D.storeReload - 1;
        U.StorehouseJs.show(3);
        Assert.Equal(stock, S.ItemList.Keys);
        D.commonInt["month"] = 12 * D.storeReload;
        U.StorehouseJs.show(3);
        Assert.Equal(3, S.ItemList.Keys.Count(k => D.xianShiInfo[1].Contains(k)));

        string item = S.ItemList.Keys.First(k => !k.StartsWith("秘籍-"));
        foreach (Transform t in U.StorehouseJs.itemList.transform)
            if (t.gameObject.activeSelf && t.GetComponent<ItemRow>().item.Name == item) t.GetComponent<ItemRow>().itemOnclick();
        U.StorehouseJs.useItem();
        Assert.False(S.ItemList.ContainsKey(item));
        Assert.Equal(1, S.getItemNum(S.preloadDic[item].Type == ItemTypes.Equip ? 2 : 1, item));
        Assert.False(D.stopTime);
    }

    [Fact]
    public void MarriageCostsStonesAndNoRoleIsItsOwnMaster()
    {
        NewGame(10);
        while (D.gangs[1].pupils.Select(id => D.roleIndex[id].gender).Distinct().Count() < 2) Recruit();
        var lianYin = U.lianYinJs;
        lianYin.show(1);
        lianYin.select(0);
        Role girl = D.tempRoleList[0];
        Assert.All(D.tempRoleList, r => Assert.Equal(0, r.gender));
        Pick(0);
        lianYin.select(1);
        Role boy = D.tempRoleList[0];
        Pick(0);
        D.commonInt["lingShi"] = 10000;
        lianYin.jieHun();
        Assert.Equal("你并没有足够灵石为他们举办婚礼", Alert);
        Assert.Equal(0, girl.spouse);
        D.commonInt["lingShi"] = 10001;
        lianYin.jieHun();
        Assert.Equal(boy.id, girl.spouse);
        Assert.Equal(girl.id, boy.spouse);
        Assert.Equal(1, D.commonInt["lingShi"]);

        lianYin.show(2);
        lianYin.select(5);
        Role master = D.tempRoleList[0];
        Pick(0);
        lianYin.select(6);
        Assert.DoesNotContain(master, D.tempRoleList);
        Role pupil = D.tempRoleList[0];
        Pick(0);
        lianYin.baishi();
        Assert.Equal(master.id, pupil.master);
        Assert.Equal(new[] { pupil.id }, master.pupils);
    }

    [Fact]
    public void GoodwillRaisesRelationsForStones()
    {
        NewGame(11);
        var menpai = U.menpaiJs;
        menpai.show(D.gangs[2]);
        int need = menpai.getWaiJiaoNeed();
        D.commonInt["lingShi"] = need;
        menpai.zhengYu();
        Assert.Equal("你并没有那么多灵石", Alert);
        Assert.Equal(0, D.gangs[2].waiJiao);
        D.commonInt["lingShi"] = need + 1;
        menpai.zhengYu();
        Assert.Equal(10, D.gangs[2].waiJiao);
        Assert.Equal(1, D.commonInt["lingShi"]);
    }
}
