/*
 * Runs a world panel that shows the current divine beast, the monster nest and a list of events,
 * and starts several kinds of fight from it. FixedUpdate adds up time and calls updateView about
 * once a second. updateView reads boss, nest and event state from GlobalDataMgr into the Text
 * fields that Start looked up. The fight methods share a pattern: pupilsJs.show lets the player
 * pick a role, and its callback checks battleStatus and builds or loads an enemy. It then passes a
 * result callback to battleJs, and a win adds items through GlobalStoreMgr. attackNest chains
 * quick fights against nest members and hands the collected results to TuxiJs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Script.Battle;
using Sirenix.OdinInspector;
using Newtonsoft.Json;
using Script.Model;
public class World : MonoBehaviour
{
    private Text jingjie;
    private Text bossName;
    private Text status;
    private Text leftTime;
    private Text nestCount;
    private Text nestTime;
    private Text gain;
    private Button challengeBtn;
    private void Start()
    {
        var shenshou = transform.Find("shenshou");
        jingjie = shenshou.Find("jingjie").GetComponent<Text>();
        bossName = shenshou.Find("name").Find("text").GetComponent<Text>();
        status = shenshou.Find("status").GetComponent<Text>();
        gain = shenshou.Find("gain").GetComponent<Text>();
        leftTime = shenshou.Find("leftTime").GetComponent<Text>();
        challengeBtn = shenshou.Find("Button").GetComponent<Button>();
        var nest = transform.Find("nest");
        nestCount = nest.Find("count").GetComponent<Text>();
        nestTime = nest.Find("time").GetComponent<Text>();
    }
    public void show()
    {
        // Toggles visibility, so the same call both opens and closes the panel.
        gameObject.SetActive(!gameObject.activeSelf);
    }
    public void hide()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Starting at 0.4 brings the first refresh about 0.6 s in, instead of a full second.
    /// </summary>
    float time = 0.4f;
    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step. With a 0.02 s step, about 30
        // calls pass between refreshes.
        time += Time.deltaTime;
        if (time > 1.0)
        {
            updateView();
            time = 0;
        }
    }
    public GameObject eventList;
    void updateView()
    {
        // While stopTime is set, for example by the catch in attackNest, the panel stops
        // refreshing.
        if (GlobalDataMgr.Instance.stopTime) return;
        // Any exception is only logged. A missing key or a bad index skips the rest of this
        // refresh, which is tried again about a second later.
        try
        {
            //神兽

            if (GlobalDataMgr.Instance.bossData.defeated)
            {
                jingjie.text = "";
                bossName.text = "无";
                status.text = "神兽已离开";
                gain.text = "无";
                challengeBtn.gameObject.SetActive(false);
            }
            else
            {
                Boss boss = GlobalStoreMgr.Instance.preloadBoss[GlobalDataMgr.Instance.bossData.CurBossId];
                // The current boss's level comes from bossData.levels. The drop list reads the
                // same level, and ChallengeShenShou raises it after each win.
                jingjie.GetComponent<Text>().text = boss.getJingJie(GlobalDataMgr.Instance.bossData.levels[GlobalDataMgr.Instance.bossData.CurBossId]);
                bossName.text = boss.name;
                // battleStatus is a fraction, so 0.853 is shown as 85.3%.
                status.text = "当前状态:" + (boss.battleStatus * 100).ToString("#0.0") + "%";

                var drops = boss.getDrops(GlobalDataMgr.Instance.bossData.levels[GlobalDataMgr.Instance.bossData.CurBossId]);
                gain.text = "战利品：";
                foreach (var drop in drops)
                {
                    gain.text += GlobalDataMgr.Instance.renderString(drop.item.Name, drop.item.ItemRarity) + " * " + drop.amount;
                }
                challengeBtn.gameObject.SetActive(true);
            }

            leftTime.text = "剩余时间：" + getTime(GlobalDataMgr.Instance.bossData.leftTime);
            //剿灭妖兽
            nestCount.text = GlobalDataMgr.Instance.gangs[Gangs.MONSTER_NEST_ID].pupils.Count + "/20";
            nestTime.text = "剩余" + getTime(GlobalDataMgr.Instance.nestData.leftTime);
            //事件
            var events = GlobalDataMgr.Instance.events;
            // Event rows are pooled: all are hidden, then filled from the first child in the order
            // the events dictionary enumerates. If there are more events than children, GetChild
            // throws, the catch below handles it, and the later events stay hidden.
            foreach (Transform child in eventList.transform)
            {
                child.gameObject.SetActive(false);
            }
            int i = 0;
            foreach (var pair in events)
            {
                var obj = eventList.transform.GetChild(i);
                obj.gameObject.SetActive(true);
                var item = obj.GetComponent<EventItem>();
                item.id = pair.Value.id;
                item.title.text = pair.Value.title;
                item.leftTime.text = "剩余:" + getTime(pair.Value.leftTime);
                i++;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// Splits a month count into years and months. 14 gives "1年2个月", 12 gives "1年" and 5 gives
    /// "0年5个月".
    /// </summary>
    string getTime(int time)
    {
        int nianAdd = time / 12;
        int yueAdd = time - (nianAdd * 12);
        return nianAdd + "年" + (yueAdd != 0 ? (yueAdd + "个月") : "");
    }

    public void ChallengeShenShou()
    {
        var addText = "";
        // Does nothing once the boss is defeated. updateView also hides the challenge button in
        // that state.
        if (GlobalDataMgr.Instance.bossData.defeated) return;
        GlobalUiMgr.Instance.pupilsJs.show(101, (role) =>
        {
            // A role below 0.6 battleStatus refuses to fight. The alert shows, and because the
            // return comes before pupilsJs.hide, the picker is not hidden here.
            if (role.battleStatus < 0.6)
            {
                string info2 = "【" + role.name + "】状态低于60%，不愿出战";
                GlobalUiMgr.Instance.tipJs.showAlert(info2);
                return;
            }

            Dictionary<string, int> data = new Dictionary<string, int>();
            data["player"] = role.id;
            data["enemy"] = GlobalDataMgr.Instance.bossData.CurBossId;
            data["type"] = BattleSystemQuick.BATTALE_TYPE_BOSS;
            data["showDetail"] = 1;
            GlobalUiMgr.Instance.battleJs.fight(data, (Dictionary<string, string> data) =>
            {
               
                // The win flag arrives as the string "1" under the key "win".
                if (data["win"] == "1")
                {
                    addText = "【" + role.name + "】胜利,神兽离开了";
                    GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, addText, false);
                    var index = GlobalDataMgr.Instance.bossData.CurBossId;
                    // Drops are read at the current level before the level is raised, so the
                    // reward matches what updateView displayed.
                    var drops = GlobalStoreMgr.Instance.preloadBoss[index].getDrops(GlobalDataMgr.Instance.bossData.levels[index]);

                    foreach (DropInfo drop in drops)
                    {
                        GlobalStoreMgr.Instance.AddItem(drop.item, drop.amount);
                        addText = "获得了【" + drop.item.Name + "】x " + drop.amount;
                        GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, addText, false);
                    }
                    // Each win adds 3 levels, capped at 21: 18 becomes 21, and 20 becomes 23 and
                    // is then clamped to 21.
                    GlobalDataMgr.Instance.bossData.levels[index] += 3;
                    if (GlobalDataMgr.Instance.bossData.levels[index] >= 21)
                    {
                        GlobalDataMgr.Instance.bossData.levels[index] = 21;
                    }
                    // Copies the new level into the preloaded boss's grade so both stores agree.
                    GlobalStoreMgr.Instance.preloadBoss[index].grade = GlobalDataMgr.Instance.bossData.levels[index];
                    GlobalDataMgr.Instance.bossData.defeated = true;
                }
                else
                {
                    addText = "【" + role.name + "】战败";
                    GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, addText, false);
                }
            });
            // Hides the picker as soon as fight returns, whether or not its result callback has
            // run yet.
            GlobalUiMgr.Instance.pupilsJs.hide();
        });
    }

    public void addRole()
    {
        // Loads the RoleData asset into a new Role, gives it an id through setRoleId, and only
        // then joins it to our gang.
        var role = new Role();
        var data = Resources.Load<RoleData>("Scriptable/Role/Boss/马老师");
        role.load(data);
        GlobalDataMgr.Instance.setRoleId(role);
        GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID].join(role);
    }
    public void addRole2()
    {
        string[] prefabList = {
            "100测试员",
        };
        // Each name is loaded from the Scriptable/Role/Boss folder in the same way addRole loads
        // its asset.
        foreach (var prefabName in prefabList)
        {
            var role = new Role();
            var data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + prefabName);
            role.load(data);
            GlobalDataMgr.Instance.setRoleId(role);
            GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID].join(role);
        }
    }

    public void testFight()
    {
        var role1 = new Role();
        var data = Resources.Load<RoleData>("Scriptable/Role/Boss/100测试员");
        role1.load(data);

        var role2 = new Role();
        data = Resources.Load<RoleData>("Scriptable/Role/Boss/101测试员靶子");
        role2.load(data);
        GlobalUiMgr.Instance.battleJs.testFight(role1, role2);
    }
    public void testShenshou(string names)
    {
        // names must hold two asset names separated by a comma; with fewer, bossNames[1] throws.
        var bossNames = names.Split(',');

        Role role1 = new Role();
        var data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + bossNames[0]);
        role1.load(data);
        // Both fighters are forced to grade 27, whatever their asset holds.
        role1.grade = 27;

        Role role2 = new Role();
        data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + bossNames[1]);
        role2.load(data);
        role2.grade = 27;

        GlobalUiMgr.Instance.battleJs.testFight(role1, role2);
    }
    public void randomFight()
    {
        string[] bosss = { 
            "110马宗师",
            "111龟仙人",
            "112踏月龙王",
            "113影鼠",
            "114洪融",
            "115采飘",
            "116肖熏儿",
            "117蓝德想",
            "118愈术榴莲",
            "119蔡德狠",
            "120札斯逆",
            "122南宫雷暴",
            "125南宫玄龟",
            "124黄泉药师",
            "128范极",
        };
        // The int overload of Random.Range excludes its maximum, so any index of the array can be
        // picked.
        var boss = bosss[UnityEngine.Random.Range(0, bosss.Length)];
        // The enemy is created once, before the picker opens, so every callback from that picker
        // uses this same instance, along with any grade raised below.
        var enemy = new Role();
        var data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + boss);
        enemy.load(data);

        GlobalUiMgr.Instance.pupilsJs.show(101, (role) =>
        {
            if (role.battleStatus < 0.6)
            {
                string info2 = "【" + role.name + "】状态低于60%，不愿出战";
                GlobalUiMgr.Instance.tipJs.showAlert(info2);
                return;
            }
            // The enemy is raised to at least the chosen role's grade and is never lowered.
            if (enemy.grade < role.grade)
            {
                enemy.grade = role.grade;
            }
            // If the chosen role has no xianSkill, the enemy's is cleared too.
            if(string.IsNullOrEmpty(role.xianSkill)){
                enemy.xianSkill = "";
            }
            GlobalUiMgr.Instance.battleJs.fightBoss(role, enemy, (Dictionary<string, string> data) =>
            {
                if (data["win"] == "1")
                {
                    // A win gives a 2.5% chance of one of three items, picked evenly, added as 2
                    // copies.
                    if (UnityEngine.Random.Range(0f, 1f) < 0.025)
                    {
                        string[] items = { "破烂烧火棍", "老爷爷戒指", "聚灵珠" };
                        var itemName = items[UnityEngine.Random.Range(0, items.Length)];
                        GlobalUiMgr.Instance.tipJs.showAlert("获得了<color=red>" + itemName + "</color>");
                        GlobalStoreMgr.Instance.AddItem(itemName, 2);
                    }
                }
            });
            GlobalUiMgr.Instance.pupilsJs.hide();
        });
    }
    public void randomBossFight()
    {
        string[] bosss = { 
            "九婴",
            "凤凰",
            "夔牛",
            "混沌",
            "烛龙",
            "玄武",
            "陆吾",
            "饕餮",
        };
        var boss = bosss[UnityEngine.Random.Range(0, bosss.Length)];
        var enemy = new Role();
        var data = Resources.Load<RoleData>("Scriptable/Role/Boss/" + boss);
        enemy.load(data);
        // Every enemy picked here fights at a fixed grade of 21, whatever the chosen role's grade.
        enemy.grade = 21;
        GlobalUiMgr.Instance.pupilsJs.show(101, (role) =>
        {
            if (role.battleStatus < 0.6)
            {
                string info2 = "【" + role.name + "】状态低于60%，不愿出战";
                GlobalUiMgr.Instance.tipJs.showAlert(info2);
                return;
            }
            GlobalUiMgr.Instance.battleJs.fightBoss(role, enemy, (Dictionary<string, string> data) =>
            {
                // Each win has a 1.5% chance of one of eight items, added as 2 copies.
                if (data["win"] == "1" && UnityEngine.Random.Range(0f, 1f) < 0.015)
                {
                    string[] items = { "仙人的新衣", "不灵验的戒指", "替死鬼人偶","陈旧的龟壳", "万年老树枝", "脏脏的幸运符", "雷公锤","仙人的大宝剑" };
                    var itemName = items[UnityEngine.Random.Range(0, items.Length)];
                    GlobalUiMgr.Instance.tipJs.showAlert("获得了<color=red>" + itemName + "</color>");
                    GlobalStoreMgr.Instance.AddItem(itemName, 2);
                }
            });
            GlobalUiMgr.Instance.pupilsJs.hide();
        });
    }
    public void jingXiangFight()
    {
        GlobalUiMgr.Instance.pupilsJs.show(101, (role) =>
        {
            // The lingShi balance is checked before the role's status, and at least 50000 is
            // needed.
            if (GlobalDataMgr.Instance.commonInt["lingShi"] < 50000)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("灵石不足，需要5W灵石");
                return;
            }
            if (role.battleStatus < 0.6)
            {
                string info2 = "【" + role.name + "】状态低于60%，不愿出战";
                GlobalUiMgr.Instance.tipJs.showAlert(info2);
                return;
            }
            string[] skills = {
                "仙·落石术",
                "仙·水流术",
                "仙·风刃",
                "仙·火球术",
                "仙·惊雷术",
                "仙·强体术",
                "仙·强力术",
                "仙·敏捷术",
                "仙·气运术",
                "仙·洞察术",
                "仙·坚韧术",
                "仙·强击术",
                "仙·速攻术",
                "仙·锻体术",
                "仙·噬魂术",
                "仙·噬血术",
                "仙·玄月冥体",
            };
            string skill = skills[UnityEngine.Random.Range(0, skills.Length)];
            // The opponent is a copy of the chosen role with grade at least 21 and full
            // battleStatus. Its wuXing is multiplied by 1.6 and truncated, so 55 becomes 88, and
            // it gets the skill drawn above.
            var role2 = role.copy();
            if (role2.grade < 21)
            {
                role2.grade = 21;
            }
            role2.name = "镜像·" + role2.name;
            role2.wuXing = (int)(role2.wuXing * 1.6);
            role2.xianSkill = skill;
            role2.battleStatus = 1;
            GlobalUiMgr.Instance.battleJs.fightBoss(role, role2, (Dictionary<string, string> data) =>
            {
                // The fee is taken inside the result callback, on a win or a loss.
                GlobalDataMgr.Instance.commonInt["lingShi"] -= 50000;
                if (data["win"] == "1")
                {
                    role.xianSkill = skill;
                    // On a win the original role, not the copy, learns the skill and its
                    // jingxiangChallenge is set to 1.
                    role.jingxiangChallenge = 1;
                    GlobalUiMgr.Instance.tipJs.showAlert("挑战成功，学会了了<color=#fab27b>" + skill + "</color>");
                }
            });
            GlobalUiMgr.Instance.pupilsJs.hide();
        });
    }
    public void testUseSkillBook()
    {
    }
    public void testLog()
    {
        GlobalUiMgr.Instance.battleJs.showBattleLog(1);
    }
    public void testEvent()
    {
        // Raises challengeLv by one. showArchive and testNestGain read this value.
        GlobalDataMgr.Instance.commonInt["challengeLv"] = GlobalDataMgr.Instance.commonInt["challengeLv"]+1;
    }
    public void attackNest()
    {
        try {
            var nest = GlobalDataMgr.Instance.gangs[Gangs.MONSTER_NEST_ID];
            var pupils = GlobalDataMgr.Instance.gangs[Gangs.OUR_GANG_ID].getZhanShi(5, 0.6f);
            // An empty list from getZhanShi means there is no fighter to send.
            if (pupils.Count <= 0)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("弟子们都不在状态，不愿出战");
                return;
            }
            int pIndex = 0;
            int index = 0;
            var list = new List<Dictionary<string, string>>();
            // index indexes nest members and pIndex indexes our fighters. Both move only
            // inside the fight callback, so the loop ends only if fight calls it before returning.
            while (index < nest.pupils.Count)
            {
                if (pIndex >= pupils.Count) break;
                var enemy = GlobalDataMgr.Instance.roleIndex[nest.pupils[index]];
                // Nest members below 0.4 battleStatus are skipped without a fight.
                if (enemy.battleStatus < 0.4)
                {
                    index++;
                    continue;
                }
                var data = new Dictionary<string, int>();
                data["player"] = pupils[pIndex].id;
                data["enemy"] = enemy.id;
                data["showDetail"] = 0;
                data["type"] = BattleSystemQuick.BATTALE_TYPE_NORMAL;
                GlobalUiMgr.Instance.battleJs.fight(data, (Dictionary<string, string> data) =>
                {
                    // On a win the nest member is done, and our fighter goes on unless it is below
                    // half its HP: pchp 40 of pmhp 100 gives 0.4, so the next fighter steps in. On
                    // a loss our fighter is done, and the nest member is passed over only if it is
                    // below half its HP.
                    if (data["win"] == "1")
                    {
                        // Range(0,120) < 2 gives a 2 in 120 chance, about 1.7%, per won fight.
                        if(UnityEngine.Random.Range(0,120) < 2){
                            var allItems = new List<string>(){};
                            foreach (var item in GlobalStoreMgr.Instance.preloadFeature)
                            {
                                if (item.Value.ItemRarity > 2 && item.Value.canGet)
                                {
                                    allItems.Add(item.Value.Name);
                                }
                            }
                            // The pool holds features with ItemRarity above 2 that canGet allows.
                            // An empty pool makes this index throw.
                            var itemName = allItems[UnityEngine.Random.Range(0, allItems.Count)];
                            itemName = "兽血-" + itemName;
                            GlobalStoreMgr.Instance.AddItem(itemName, 4);
                            GlobalUiMgr.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, "获得" + itemName);
                        }
                        float pchp = float.Parse(data["pchp"]);
                        float pmhp = float.Parse(data["pmhp"]);
                        if (pchp / pmhp < 0.5)
                        {
                            pIndex++;
                        }
                        index++;
                    }
                    else
                    {
                        float echp = float.Parse(data["echp"]);
                        float emhp = float.Parse(data["emhp"]);
                        if (echp / emhp < 0.5)
                        {
                            index++;
                        }
                        pIndex++;
                    }
                    // Every fought pair's result dictionary is collected, and TuxiJs receives the
                    // whole list.
                    list.Add(data);
                });
            }
            // The list is empty when the nest was empty or every remaining member was skipped for
            // low status.
            if (list.Count <= 0)
            {
                GlobalUiMgr.Instance.tipJs.showAlert("对方选择避战，未发生战斗");
                return;
            }
            GlobalUiMgr.Instance.TuxiJs.show(list);
        }
        catch (Exception e)
        {
            // Setting stopTime halts updateView. The alert shows the message, TestLog and the
            // stack trace.
            GlobalDataMgr.Instance.stopTime = true;
            GlobalUiMgr.Instance.tipJs.showException(e.Message + "\n" + GlobalUiMgr.Instance.TestLog + "\n" + e.StackTrace);
            Debug.Log(e.Message);
        }
    }
    public void testNestGain()
    {
        var challengeLv = GlobalDataMgr.Instance.commonInt["challengeLv"];
        GlobalDataMgr.Instance.nestData.defeated = true;
        // One equip is drawn from getDropEquip for the current challengeLv and added as 2 copies.
        String[] items = GlobalDataMgr.Instance.gangs[Gangs.MONSTER_NEST_ID].getDropEquip(challengeLv);
        var equip = items[UnityEngine.Random.Range(0, items.Length)];
        var strs = new List<string>();
        strs.Add(equip);
        GlobalStoreMgr.Instance.AddItem(equip, 2);
        List<string> allItems = new List<string>();
        foreach (var item in GlobalStoreMgr.Instance.preloadFeature)
        {
            if (item.Value.ItemRarity > 2 && item.Value.canGet)
            {
                allItems.Add(item.Value.Name);
            }
        }
        // Above challengeLv 6, five extra names join the pool.
        if(challengeLv > 6){
            allItems.AddRange(new List<string>(){"九婴血脉","混沌血脉","烛龙血脉","陆吾血脉","饕餮血脉"});
        }
        // Three draws with replacement, each prefixed and added as 4 copies, so the same drop can
        // appear more than once.
        for (var i = 0; i < 3; i++)
        {
            var drop = allItems[UnityEngine.Random.Range(0, allItems.Count)];
            drop = "兽血-" + drop;
            strs.Add(drop);
            GlobalStoreMgr.Instance.AddItem(drop, 4);
        }

        // The summary lists the equip first, then the three drops.
        var log = "妖兽巢穴被剿灭，探索巢穴后获得" + string.Join(",", strs.ToArray());
        GlobalUiMgr.Instance.tipJs.showAlert(log);
    }
}
