/*
 * Exercises BattleLogic's fight rules directly, without the host program, on units built in
 * memory. The constructor loads the stored resources and data, registers gangs 1 to 3 with fixed
 * origins, and keeps the preloaded states by name. It also seeds Random with 7 so that rolled
 * outcomes repeat on every run. Unit makes a 1000 HP unit of a given sect, and Skill wraps a
 * loaded RoleSkill for the calls under test.
 */
using System.Collections.Generic;
using Script.Battle;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The fight rules of BattleLogic, in-process and seeded.
/// </summary>
public class BattleLogicTest
{
    readonly BattleLogic logic = new BattleLogic();
    readonly Dictionary<string, BattleState> states;

    public BattleLogicTest()
    {
        GlobalStoreMgr.Instance.loadResources();
        GlobalDataMgr.Instance.initData();
        // Gang ids run from 1 to 3, matching the sect numbers that Unit(1) and Unit(2) put into
        // suoShu.
        string[] from = { "丹鼎阁", "幻岛", "无忧谷" };
        for (int i = 0; i < from.Length; i++)
            GlobalDataMgr.Instance.gangs[i + 1] = new Gangs { id = i + 1, comeFrom = from[i], pupils = new List<int>() };
        states = GlobalStoreMgr.Instance.preloadState;
        UnityEngine.Random.InitState(7);
    }

    static UnitQuick Unit(int sect) => new UnitQuick
    {
        soul = new Role { name = "甲" + sect, suoShu = sect }, unitName = "甲" + sect, maxHP = 1000, currentHP = 1000,
        texing = new List<string>(), skills = new List<RoleSkill>(), state = new List<BattleState>(), lingGen = new List<string>(),
    };

    static BattleSkill Skill(string name) => new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/" + name));

    [Fact]
    public void StatesCountDownDamageOverTimeSparesALifeAndWuYouTurnsThemBack()
    {
        UnitQuick a = Unit(2), b = Unit(2);
        logic.addState(a, b, states["眩晕"]);
        logic.addState(a, b, states["灼烧"]);
        // Adding 眩晕 a second time still leaves two entries on b, so a repeated state is not listed
        // twice.
        logic.addState(a, b, states["眩晕"]);
        Assert.Equal(2, b.state.Count);
        Assert.False(logic.canMove(b));
        Assert.True(logic.canMove(a));
        var log = new GameObject("log").AddComponent<Text>();
        // In this step 灼烧 takes 40 of 1000 HP, leaving 960, and the log line shows the 40 in red.
        logic.updateState(b, 2, log);
        Assert.Equal(960, b.currentHP);
        Assert.Contains("<color=red>40</color>灼烧伤害", log.text);
        logic.updateState(b, 1, log);
        Assert.True(logic.canMove(b));
        // At 10 HP, a long stretch of damage over time ends at 1 HP, and by then every state has
        // run out.
        b.currentHP = 10;
        logic.updateState(b, 10, log);
        Assert.Equal(1, b.currentHP);
        Assert.Empty(b.state);

        // Once b holds 无忧秘术, paralysis aimed at b is returned: addState gives back a, and only a
        // is paralysed.
        logic.addState(b, b, states["无忧秘术"]);
        Assert.Same(a, logic.addState(a, b, states["麻痹"]));
        Assert.True(logic.isParalysis(a));
        Assert.False(logic.isParalysis(b));
    }

    [Fact]
    public void EvasionCriticalsAttachedStatesAndSkills()
    {
        UnitQuick a = Unit(2), b = Unit(2);
        var attack = Skill("攻击");
        // An eva of 2 on the target makes it dodge, but a unit never dodges itself; a cri of 2
        // makes the hit critical.
        a.eva = b.eva = 2;
        a.cri = 2;
        Assert.False(logic.isEvade(a, a, attack));
        Assert.True(logic.isEvade(a, b, attack));
        Assert.True(logic.isCritical(a, b, attack));
        b.eva = a.cri = 0;
        Assert.False(logic.isEvade(a, b, attack));
        Assert.False(logic.isCritical(a, b, attack));
        Assert.Equal(0.1f, logic.setSkillAttrUp(315, 0f, Skill("九天神雷")), 3);

        // Both rates are 1, so both states land; isBack sends 战意 to the attacker, and the text
        // names it.
        attack.StateRate = new List<StateRate> {
            new StateRate { State = states["破甲"], rate = 1 }, new StateRate { State = states["战意"], rate = 1, isBack = true } };
        var text = logic.isAttachState(attack, a, b);
        Assert.Equal("破甲", b.state[0].Name);
        Assert.Equal("战意", a.state[0].Name);
        Assert.Contains(",自身获得<color=yellow>战意</color>", text);

        attack.attachSkills = new List<AttachSkill> { new AttachSkill { skill = Resources.Load<RoleSkill>("Scriptable/Role/Skill/反击"), rate = 1 } };
        // With rate 1, the attached 反击 comes back for argument 2 but not for 3.
        Assert.Equal("反击", logic.getAttachSkill(a, b, 2, attack).Name);
        Assert.Null(logic.getAttachSkill(a, b, 3, attack));
        attack.attachSkills[0].rate = 0.05f;
        // At a rate of 0.05, and with b holding 器宗秘术, twenty tries in a row give no attached
        // skill.
        logic.addState(b, b, states["器宗秘术"]);
        for (int i = 0; i < 20; i++) Assert.Null(logic.getAttachSkill(a, b, 0, attack));

        var list = new List<BattleSkill> { Skill("万剑诀"), attack, Skill("连射箭") };
        // Under seed 7, level 1 picks the plain attack every time out of the three skills.
        for (int i = 0; i < 10; i++) Assert.Same(attack, logic.getRandomSkillByLevel(1, list));
    }

    [Fact]
    public void SectSpecialsStartTheFight()
    {
        UnitQuick dan = Unit(1), huan = Unit(2);
        Assert.Contains("发动了门派秘术<color=yellow>丹鼎秘药</color>", logic.addMenpaiFeature(dan));
        // After 丹鼎秘药, a base of 100 on attribute 101 comes out as 120.
        Assert.Equal(120f, dan.setStateUp(101, 100), 3);
        Assert.Equal("", logic.addMenpaiFeature(huan));
        // Sect 2 gets no feature until challengeLv is 3; then attribute 330 rises by 0.08.
        GlobalDataMgr.Instance.commonInt["challengeLv"] = 3;
        logic.addMenpaiFeature(huan);
        Assert.Equal(0.08f, huan.setAttrUp(330), 3);
    }
}
