/*
 * A panel that displays one Gangs record and runs the player's actions toward it. show stores the
 * gang in the gangs field, and FixedUpdate redraws the labels from it on every physics step,
 * including a count of its pupils per grade group. zhengYu pays getWaiJiaoNeed to raise waiJiao,
 * lueDuo sets one chosen pupil against one role of the gang, and tuXi runs a chain of quick
 * battles before calling backup and miemen. zhiYuan, addBoss, addToGangs and setRoleType build
 * Role objects and join them to a gang. gainZiYuan pays out won battles, sized by getLueDuoValue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Unity.Mathematics;
using System;

public class Menpai : BaseUI
{
    /// <summary>
    /// The gang on display. It stays null until show is called, and updateView returns early while
    /// it is null.
    /// </summary>
    Gangs gangs;
    void Start()
    {
    }

    void FixedUpdate()
    {
        // Redrawing on every physics step keeps the labels in step with waiJiao, pupil and zhanLi
        // changes made by the actions below, with no explicit refresh call.
        updateView();
    }

    public void show(Gangs g)
    {
        gameObject.SetActive(true);
        gangs = g;
        // Draws at once rather than waiting for the next FixedUpdate.
        updateView();
    }

    void updateView()
    {
        if (gangs == null)
        {
            return;
        }
        transform.Find("relate").GetComponent<Text>().text = "关系: " + gangs.waiJiao;
        transform.Find("name").GetComponent<Text>().text = gangs.name;
        transform.Find("count").GetComponent<Text>().text = "人数: " + gangs.pupils.Count;
        transform.Find("zhanli").GetComponent<Text>().text = "战力: " + gangs.getZhanLi(true);
        string mengYou = "盟友: ";
        // mengyou holds the id of an allied gang, and 0 or less means none. A waiJiao of 50 or
        // more also lists the player's own gang after it.
        if (gangs.mengyou > 0)
        {
            mengYou += GlobalDataMgr.Instance.gangs[gangs.mengyou].name;
        }
        if (gangs.waiJiao >= 50)
        {
            mengYou += " " + GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID].name;
        }
        transform.Find("mengyou").GetComponent<Text>().text = mengYou;
        Transform caozuo = transform.Find("caozuo");
        // The action group is hidden when the panel shows the player's own gang, though its cost
        // label below is still written.
        if (gangs.id == Gangs.OUR_GANG_ID)
        {
            caozuo.gameObject.SetActive(false);
        }
        else
        {
            caozuo.gameObject.SetActive(true);
        }
        caozuo.Find("need").GetComponent<Text>().text = "需灵石" + getWaiJiaoNeed();
        Dictionary<string, int> jingJieGangs = new Dictionary<string, int>();
        foreach (int rid in gangs.pupils)
        {
            Role r = GlobalDataMgr.Instance.getRole(rid);
            if (r != null)
            {
                // Three grades make one group: grades 1 to 3 map to 0, 4 to 6 map to 1, and grade
                // 21 maps to 6, the last of the seven titles below.
                int cur = (r.grade - 1) / 3;
                if (jingJieGangs.ContainsKey("jingjie" + cur))
                {
                    jingJieGangs["jingjie" + cur] += 1;
                }
                else
                {
                    jingJieGangs["jingjie" + cur] = 1;
                }
            }
        }
        string[] title = { "炼气期", "筑基期", "金丹期", "元婴期", "出窍期", "洞虚期", "大乘期" };
        // Each title fills the label named with its index, and a group with no pupils shows 0.
        for (var i = 0;i < title.Length;i++)
        {
            string st = GlobalDataMgr.Instance.renderString(title[i], i);
            if (jingJieGangs.ContainsKey("jingjie" + i))
            {
                transform.Find("jingjie (" + i + ")").GetComponent<Text>().text = st + "：" + jingJieGangs["jingjie" + i];
            }
            else
            {
                transform.Find("jingjie (" + i + ")").GetComponent<Text>().text = st + "：0";
            }
        }
    }

    public int getWaiJiaoNeed()
    {
        // shiJian is the in-game year counted from 1, so the cost gains 5000 for every 50 of
        // shiJian. Example: month 1200 gives shiJian 101 and 101/50*5000 = 10000. With waiJiao -20
        // (500 per point of either sign, 10000) the sum is 25000, and challengeLv 2 triples it to
        // 75000.
        int shiJian = GlobalDataMgr.Instance.commonInt["month"] / 12 + 1;
        return (5000 + math.abs(gangs.waiJiao) * 500 +(shiJian/50*5000)) * (1 + GlobalDataMgr.Instance.commonInt["challengeLv"]);
    }

    public void zhengYu()
    {
        // The +10 and the event message happen only when RedMoney returns true for the full cost.
        // Otherwise only an alert is shown.
        if (GlobalDataMgr.Instance.RedMoney(getWaiJiaoNeed()))
        {
            gangs.changeWaiJiao(10);
            string addText = "<" + gangs.name + "> " + "与我派关系小幅提升";
            GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
        }
        else
        {
            GlobalUiMgr.Instance.tipJs.showAlert("你并没有那么多灵石");
        }
    }
    //图谑
    public void tuXi()
    {
        // The whole sequence runs inside a try. Any exception sets stopTime and shows the message,
        // TestLog and stack trace instead of propagating.
        try
        {
            Gangs zhuGangs = GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID];
            // The player's side comes from getZhanShi(5, 0.6f). An empty list ends here, before
            // waiJiao changes.
            List<Role> zhanshis = zhuGangs.getZhanShi(5,0.6f);
            if (zhanshis.Count <= 0)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("弟子们都不在状态，不愿出战");
                return;
            }
            string addText = "<" + gangs.name + "> " + "与本门友好度大幅降低";
            GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, addText);
            // The -80 applies as soon as the player has at least one role to send, whether or not
            // any battle follows.
            gangs.changeWaiJiao(-80);
            // pIndex walks the player's roles and index walks the target's pupils. The loop stops
            // when either list runs out.
            int pIndex = 0;
            int index = 0;
            List<Dictionary<string, string>> reportList = new List<Dictionary<string, string>>();
            // Both cursors move only in the skip branch or inside the fight callback. A pass that
            // reaches fight therefore makes progress only if the callback has run by the time
            // fight returns.
            while (index < gangs.pupils.Count)
            {
                if (pIndex >= zhanshis.Count) { break; }
                Role enemy = GlobalDataMgr.Instance.roleIndex[gangs.pupils[index]];
                // Pupils under 40% battleStatus are passed over with no battle and no report
                // entry.
                if (enemy.battleStatus < 0.4)
                {
                    index++;
                    continue;
                }
                Dictionary<string, int> temp = new Dictionary<string, int>();
                temp["player"] = zhanshis[pIndex].id;
                temp["enemy"] = enemy.id;
                temp["showDetail"] = 0;
                temp["type"] = BattleSystemQuick.BATTALE_TYPE_NORMAL;
                GlobalUiMgr.Instance.battleJs.fight(temp, (Dictionary<string, string> data) => {
                    // On a win the enemy is paid out through gainZiYuan and index moves on. The
                    // player's role retires only if its hp is below half of max. On a loss the
                    // player's role retires, and index moves past the enemy only if that enemy is
                    // below half. Example: a win with 70 of 100 hp left keeps the same role for
                    // the next enemy.
                    if (data["win"] == "1")
                    {
                        gainZiYuan(enemy);
                        if (float.Parse(data["pchp"]) / float.Parse(data["pmhp"]) < 0.5) { pIndex++; }
                        index++;
                    }
                    else
                    {
                        if (float.Parse(data["echp"]) / float.Parse(data["emhp"]) < 0.5) { index++; }
                        pIndex++;
                    }
                    reportList.Add(data);
                });
            }
            // index now counts the pupils passed, both beaten and skipped, and backup receives it
            // as the hurt count.
            backup(zhuGangs, gangs, index);
            miemen(gangs);
            // An empty report means no battle took place, for example when every pupil was under
            // 40% status or the gang had none.
            if (reportList.Count <= 0)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("对方选择避战，未发生战斗");
                return;
            }
            GlobalUiMgr.Instance.TuxiJs.show(reportList);
        }
        catch(Exception ex)
        {
            GlobalDataMgr.Instance.stopTime = true;
            GlobalUiMgr.Instance.tipJs.showException(ex.Message + "\n" + GlobalUiMgr.Instance.TestLog+ "\n" + ex.StackTrace);
            Debug.Log(ex.Message);
        }
    }

    void miemen(Gangs eGangs)
    {
        // GetInt returns 0 for an unset key, so modes 0 and 1 both qualify. A gang can only be
        // marked dead after month 3600.
        int gameMode = PlayerPrefs.GetInt("gameMode");
        if (gameMode <= 1 && GlobalDataMgr.Instance.commonInt["month"] > 50 * 12 * 6)
        {
            int count = 0;
            int totalValue = 0;
            foreach (KeyValuePair<int, Gangs> pair in GlobalDataMgr.Instance.gangs)
            {
                Gangs val = pair.Value;
                if (val.isDead)
                {
                    continue;
                }
                totalValue += val.zhanLi;
                count++;
            }
            // The threshold is one third of the mean zhanLi over living gangs. Example: living
            // gangs at 3000, 6000 and 9000 give 18000/3*0.33 = 1980, so a target whose
            // getZhanLi(true) is under 1980 is marked dead.
            totalValue = (int)((double)totalValue / count * 0.33);
            // Checking isDead first makes the alert appear only once per gang.
            if (!eGangs.isDead && eGangs.getZhanLi(true) < totalValue)
            {
                eGangs.isDead = true;
                GlobalUiMgr.Instance.tipJs.showAlert("【" + eGangs.name + "】人才凋敝，宗门破落，不再有新弟子加入");
            }
        }
    }

    void backup(Gangs pGangs, Gangs eGangs, int hurtCounts)
    {
        int gameMode = PlayerPrefs.GetInt("gameMode");
        if (gameMode != 1)
        {
            return;
        }
        // Three roles are added only in gameMode 1, after month 2400, and when more than 70% of
        // the target's pupils were passed. With 10 pupils, hurtCounts must be at least 8.
        // backup200 is set afterwards so this happens once.
        if (!gangs.backup200 && GlobalDataMgr.Instance.commonInt["month"] > 2400 && hurtCounts > eGangs.pupils.Count * 0.7)
        {
            // The new roles take the highest grade among the player's pupils, or 0 if the player
            // has none.
            int gradeMax = 0;
            Role role = new Role();
            foreach (int rid in pGangs.pupils)
            {
                role = GlobalDataMgr.Instance.roleIndex[rid];
                if (role.grade > gradeMax) { gradeMax = role.grade; }
            }
            for (int i = 0; i < 3; i++)
            {
                // Each role is passed to setRoleId before join, the same order used in every
                // method here that adds roles.
                Role hero = new Role();
                hero.initData();
                hero.suoShu = -1;
                hero.grade = gradeMax;
                hero.setMaxAge();
                hero.learnSkills(6, 0);
                GlobalDataMgr.Instance.setRoleId(hero);
                eGangs.join(hero);
            }
            GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, "【" + eGangs.name + "】从上界请下3名强力修士应对门派危机");
            gangs.backup200 = true;
        }
    }

    public void zhiYuan(Gangs eGangs,int level)
    {
        Gangs pgangs = GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID];
        // gradeMax is the highest grade among the player's pupils, and each tier below is scaled
        // from it or fixed at the top grade 21.
        int gradeMax = 0;
        int gradeMin = 1;
        int gradeBoss = 21;
        Role role = new Role();
        foreach (int rid in pgangs.pupils)
        {
            role = GlobalDataMgr.Instance.roleIndex[rid];
            if (role.grade > gradeMax) { gradeMax = role.grade; }
        }
        // level picks a tier from 1 to 10, and any other value adds nothing. Example with gradeMax
        // 20: level 2 adds 25 roles at grade 17 and 5 at grade 20, and level 4 adds 10 at grade 21
        // and 20 at grade 20.
        switch (level)
        {
            case 1:
                addToGangs(eGangs, gradeMax, 2);
                // Level 1 also adds a preloaded boss chosen by gang name, one grade above gradeMax
                // and capped at 21. A name outside the eight keys throws KeyNotFoundException.
                Dictionary<string, int> bossMap = new Dictionary<string, int> { { "幻岛", 108 }, { "无忧谷", 102 }, { "血煞殿", 103 } , { "幽冥府", 107 }, { "丹鼎阁", 106 } ,{ "器宗", 104 } ,{ "迦蓝", 109 } ,{ "五行门", 105 } };
                Role bossRole = GlobalStoreMgr.Instance.preloadBoss[bossMap[eGangs.name]];
                bossRole.grade = gradeMax < 21 ? gradeMax + 1 : 21;
                bossRole.setMaxAge();
                GlobalDataMgr.Instance.setRoleId(bossRole);
                eGangs.join(bossRole);
                break;
            case 2:
                // gradeMin is three grades below the top, but never below 1.
                gradeMin = gradeMax - 3;
                if (gradeMin < 1) { gradeMin = 1; }
                addToGangs(eGangs, gradeMin, 25);
                addToGangs(eGangs, gradeMax, 5);
                break;
            case 3:
                gradeMin = gradeMax - 3;
                if (gradeMin < 1) { gradeMin = 1; }
                addToGangs(eGangs, gradeMin, 10);
                addToGangs(eGangs, gradeMax, 20);
                break;
            case 4:
                // gradeBoss is one grade above the top, but never above 21.
                gradeBoss = gradeMax + 1;
                if (gradeBoss > 21) { gradeBoss = 21; }
                addToGangs(eGangs, gradeBoss, 10);
                addToGangs(eGangs, gradeMax, 20);
                break;
            case 5:
                gradeBoss = gradeMax + 1;
                if (gradeBoss > 21) { gradeBoss = 21; }
                addToGangs(eGangs, gradeBoss, 25);
                // The optional fourth argument is a setRoleType type that applies to that group
                // only.
                addToGangs(eGangs, gradeBoss, 5, 5);
                break;
            case 6:
                addToGangs(eGangs, 21, 20);
                addToGangs(eGangs, 21, 5, 5);
                addToGangs(eGangs, 21, 5, 1);
                break;
            case 7:
                addToGangs(eGangs, 21, 15);
                addToGangs(eGangs, 21, 5, 1);
                addToGangs(eGangs, 21, 5, 2);
                addToGangs(eGangs, 21, 5, 6);
                break;
            case 8:
                addToGangs(eGangs, 21, 10);
                addToGangs(eGangs, 21, 5, 2);
                addToGangs(eGangs, 21, 5, 3);
                addToGangs(eGangs, 21, 5, 4);
                addToGangs(eGangs, 21, 5, 7);
                break;
            case 9:
                addToGangs(eGangs, 21, 5, 1);
                addToGangs(eGangs, 21, 5, 2);
                addToGangs(eGangs, 21, 5, 3);
                addToGangs(eGangs, 21, 5, 4);
                addToGangs(eGangs, 21, 5, 6);
                addToGangs(eGangs, 21, 5, 7);
                break;
            case 10:
                // Level 10 adds two boss roles ahead of six groups of five typed roles at grade
                // 21.
                addBoss(eGangs);
                addToGangs(eGangs, 21, 5, 1);
                addToGangs(eGangs, 21, 5, 2);
                addToGangs(eGangs, 21, 5, 3);
                addToGangs(eGangs, 21, 5, 4);
                addToGangs(eGangs, 21, 5, 6);
                addToGangs(eGangs, 21, 5, 7);
                break;
        }
    }

    void addBoss(Gangs eGangs)
    {
        // These defaults are used for a gang name outside the switch. Each case picks a
        // preloadBoss id, a RoleData asset name and an equip string.
        string eq = "诛仙剑";
        int bossId = 110;
        string bossName = "陆吾";
        switch (eGangs.name)
        {
            case "幻岛":
                bossId = 113;
                bossName = "陆吾";
                eq = "仙人的新衣";
                break;
            case "无忧谷":
                bossId = 110;
                bossName = "夔牛";
                eq = "不灵验的戒指";
                break;
            case "五行门":
                bossId = 114;
                bossName = "九婴";
                eq = "替死鬼人偶";
                break;
            case "迦蓝":
                bossId = 111;
                bossName = "玄武";
                eq = "陈旧的龟壳";
                break;
            case "血煞殿":
                bossId = 116;
                bossName = "饕餮";
                eq = "万年老树枝";
                break;
            case "幽冥府":
                bossId = 115;
                bossName = "混沌";
                eq = "脏脏的幸运符";
                break;
            case "丹鼎阁":
                bossId = 117;
                bossName = "凤凰";
                eq = "陈旧的龟壳";
                break;
            case "器宗":
                bossId = 112;
                bossName = "烛龙";
                eq = "仙人的大宝剑";
                break;
        }
        // The first boss is the preloaded Role itself, set to grade 21 with the chosen equip.
        Role bossRole = GlobalStoreMgr.Instance.preloadBoss[bossId];
        bossRole.grade = 21;
        bossRole.equip = eq;
        bossRole.setMaxAge();
        GlobalDataMgr.Instance.setRoleId(bossRole);
        eGangs.join(bossRole);
        Role bossRole2 = new Role();
        // The second boss is built from a RoleData asset loaded by name from Resources under
        // Scriptable/Role/Boss.
        RoleData data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + bossName);
        bossRole2.load(data);
        bossRole2.grade = 21;
        GlobalDataMgr.Instance.setRoleId(bossRole2);
        eGangs.join(bossRole2);
    }

    void addToGangs(Gangs eGangs,int lv,int count, int type = 0)
    {
        // Stats scale with challengeLv. skillValue grows 10 per level and skillInitValue 12 per
        // level, both capped at 60, and level 10 jumps to 150 and 75. Example: challengeLv 3 gives
        // 30 and 36, and challengeLv 6 gives 60 and 60.
        int level = GlobalDataMgr.Instance.commonInt["challengeLv"];
        int skillValue = level * 10;
        if (skillValue > 60) { skillValue = 60; }
        int skillInitValue = level * 12;
        if (skillInitValue > 60) { skillInitValue = 60; }
        if (level == 10)
        {
            skillInitValue = 75;
            skillValue = 150;
        }
        for (var i=0;i<count;i++)
        {
            Role hero = new Role();
            hero.initData();
            hero.suoShu = -1;
            hero.grade = lv;
            hero.setMaxAge();
            // One gang name passes 7 as the first learnSkills argument, another doubles
            // skillValue, and the rest pass 6 with skillValue.
            if (eGangs.name == "幽冥府")
            {
                hero.learnSkills(7, skillValue);
            }
            else if (eGangs.name == "无忧谷")
            {
                hero.learnSkills(6, skillValue*2);
            }
            else
            {
                hero.learnSkills(6, skillValue);
            }
            // One gang name adds 20 to the first initZiZhi argument.
            if (eGangs.name == "五行门")
            {
                hero.initZiZhi(20 + skillInitValue, 100);
            }
            else
            {
                hero.initZiZhi(skillInitValue, 100);
            }
            // The default type 0 leaves traits and skills as generated.
            if (type > 0)
            {
                setRoleType(hero, type);
            }
            // This runs after setRoleType, so it overwrites the equip a type 3 role got there. At
            // challengeLv 10 the equip follows the gang name. Below 10, only one gang gets equip,
            // and it steps up at challengeLv 2 and 5.
            if (level == 10)
            {
                string eq = "金箍棒";
                switch (eGangs.name)
                {
                    case "幻岛":
                        eq = "仙人的新衣";
                        break;
                    case "无忧谷":
                        eq = "不灵验的戒指";
                        break;
                    case "五行门":
                        eq = "替死鬼人偶";
                        break;
                    case "迦蓝":
                        eq = "陈旧的龟壳";
                        break;
                    case "血煞殿":
                        eq = "万年老树枝";
                        break;
                    case "幽冥府":
                        eq = "脏脏的幸运符";
                        break;
                    case "丹鼎阁":
                        eq = "雷公锤";
                        break;
                    case "器宗":
                        eq = "仙人的大宝剑";
                        break;
                }
                hero.equip = eq;
            } else if (eGangs.name == "器宗")
            {
                string eq = "金箍棒";
                if (level < 2)
                {
                    eq = "金箍棒";
                } else if (level < 5)
                {
                    eq = "风火轮";
                } else
                {
                    eq = "诛仙剑";
                }
                hero.equip = eq;
            }
            GlobalDataMgr.Instance.setRoleId(hero);
            eGangs.join(hero);
        }
    }

    void setRoleType(Role r,int type)
    {
        // Types 1 to 7 each set fixed traits and sometimes skills, and type 3 also sets equip.
        // Other values change nothing.
        switch (type)
        {
            case 1:
                r.setTexing(new List<string> { "爆炸狂" });
                r.setSkill(new List<string> { "血遁大法" });
                break;
            case 2:
                r.setTexing(new List<string> { "诅咒之体", "咒怨" });
                break;
            case 3:
                r.setTexing(new List<string> { "凤凰血脉", "回魂" });
                r.equip = "救命毫毛";
                break;
            case 4:
                r.setTexing(new List<string> { "狂暴" });
                r.setSkill(new List<string> { "万剑诀", "火眼金睛" });
                break;
            case 5:
                r.setTexing(new List<string> { "夔牛血脉", "持久" });
                break;
            case 6:
                r.setTexing(new List<string> { "仙灵护体" });
                r.setSkill(new List<string> { "刺甲术" });
                break;
            case 7:
                r.setTexing(new List<string> { "先声夺人", "快人一步" });
                r.setSkill(new List<string> { "凛风诀" });
                break;
        }
    }

    public void lueDuo()
    {
        // The opponent is the first role getZhanShi(1, 0.6f) returns. With none, the action ends
        // with an alert.
        List<Role> zhanshis = gangs.getZhanShi(1, 0.6f);
        if (zhanshis.Count < 1)
        {
            GlobalUiMgr.Instance.tipJs.showAlert("对方太穷了，什么也拿不到");
            return;
        }
        Role enemy = zhanshis[0];
        // Opens the pupil picker with 101. The callback runs with the role chosen there.
        GlobalUiMgr.Instance.pupilsJs.show(101, (Role role) => {
            // Returning here skips hide, so the picker stays open for another choice.
            if (role.battleStatus < 0.6)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("【" + role.name + "】状态低于60%，不愿出战");
                return;
            }
            // waiJiao drops by 5 once a role is accepted, before the battle result is known.
            int repValue = -5;
            gangs.changeWaiJiao(repValue);
            string addText = "与<" + gangs.name + "> 关系降低 " + repValue;
            GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, addText);
            Dictionary<string, int> temp = new Dictionary<string, int>();
            temp["player"] = role.id;
            temp["enemy"] = enemy.id;
            // showDetail is 1 here, against 0 for the chained battles in tuXi.
            temp["showDetail"] = 1;
            temp["type"] = BattleSystemQuick.BATTALE_TYPE_NORMAL;
            GlobalUiMgr.Instance.battleJs.fight(temp, (Dictionary<string, string> data) => {
                if (data["win"] == "1")
                {
                    gainZiYuan(enemy);
                }
                else
                {
                    addText = "【" + role.name + "】战败";
                    GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, addText);
                }
            });
            GlobalUiMgr.Instance.pupilsJs.hide();
        });
    }

    public int getLueDuoValue(Role t)
    {
        // Integer division is applied left to right: ((grade/3)*grade/3)*1000 + (grade%3)*200 +
        // 200. Example: grade 10 gives 3*10/3 = 10, so 10000 + 200 + 200 = 10400. Grade 1 gives
        // 400 and grade 21 gives 49200.
        return t.grade / 3 * t.grade / 3 * 1000 + t.grade % 3 * 200 + 200;
    }

    void gainZiYuan(Role enemy)
    {
        // Random.Range with int bounds excludes the upper bound, so gainType is 3 to 7.
        int gainType = UnityEngine.Random.Range(3, 8);
        int val = getLueDuoValue(enemy);
        string addText;
        switch (gainType)
        {
            case 3:
                addText = "掠夺到灵石 +" + val;
                GlobalDataMgr.Instance.commonInt["lingShi"] += val;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
                break;
            case 4:
                addText = "掠夺到草药 +" + val;
                GlobalDataMgr.Instance.commonInt["caoYao"] += val;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
                break;
            case 5:
                // Case 5 pays a fifth of the value.
                val = val / 5;
                addText = "掠夺到兽丹 +" + val;
                GlobalDataMgr.Instance.commonInt["caiLiao"] += val;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
                break;
            case 6:
                // The tier is grade/5 capped at 4, so grade 13 gives tier 2 and grades 20 and up
                // give 4. renderString receives the tier plus 1.
                int pIndex = enemy.grade / 5;
                if (pIndex > 4) { pIndex = 4; }
                string[] pinJieDanYao = GlobalDataMgr.Instance.danyaoPinJie[pIndex];
                int randomType = UnityEngine.Random.Range(0, pinJieDanYao.Length);
                string luoMaDanYaoType = pinJieDanYao[randomType];
                string luoMaDanYao = GlobalDataMgr.Instance.renderString(luoMaDanYaoType, pIndex + 1);
                GlobalStoreMgr.Instance.AddItem(luoMaDanYaoType, 1, 1);
                addText = "掠夺到丹药 " + luoMaDanYao;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
                break;
            case 7:
                int fIndex = enemy.grade / 5;
                if (fIndex > 4) { fIndex = 4; }
                // A tier 4 result drops to tier 3 70% of the time.
                if (UnityEngine.Random.Range(0f,1f) < 0.7 && fIndex == 4)
                {
                    fIndex = 3;
                }
                string[] pinJieFaBao = GlobalDataMgr.Instance.fabaoInfo[fIndex];
                int randomType2 = UnityEngine.Random.Range(0, pinJieFaBao.Length);
                string luoMaFaBaoType = pinJieFaBao[randomType2];
                string luoMaFaBao = GlobalDataMgr.Instance.renderString(luoMaFaBaoType, fIndex + 1);
                GlobalStoreMgr.Instance.AddItem(luoMaFaBaoType, 2, 1);
                addText = "掠夺到法宝 " + luoMaFaBao;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText);
                break;
            default:
                addText = "掠夺到灵石 +" + val;
                GlobalDataMgr.Instance.commonInt["lingShi"] += val;
                GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, addText);
                break;
        }
    }

    public void hide()
    {
        // Refreshes the rank view with type 2 before the panel is deactivated.
        GlobalUiMgr.Instance.rankJs.showRank(2);
        gameObject.SetActive(false);
    }
}
