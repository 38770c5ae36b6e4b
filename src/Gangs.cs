/*
 * Models one sect: its leader, diplomacy score, member list and cached combat power, and the rules
 * for joining, leaving, appointments and leader succession. Roles are never owned here; the sect
 * keeps only role ids and resolves them through the shared GlobalDataMgr singleton's roleIndex,
 * gangs and commonInt tables. Succession always runs xieRen on a role before xinRen, so the role's
 * old post slot is freed before it becomes leader. A separate path fills the monster-nest sect
 * with a generated roster scaled to a challenge level and to the player's sect.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Script.Util;
using Newtonsoft.Json;
using Script.Model;

/// <summary>
/// 帮派
/// </summary>
public class Gangs
{
    /// <summary>
    /// Compared with OUR_GANG_ID and MONSTER_NEST_ID to switch the player-sect and monster-nest
    /// rules on or off.
    /// </summary>
    public int id = new int();

    public string name;

    public string comeFrom;

    /// <summary>
    /// Role id of the leader; getMasterRole treats an id missing from roleIndex as a vacant post.
    /// </summary>
    public int master = new int();

    /// <summary>
    /// Relate of the last outgoing leader, saved by xieRen and read by xinRen when another sect's
    /// new leader is installed.
    /// </summary>
    public int tempRelate = new int();

    /// <summary>
    /// Kept within -100..100 by changeWaiJiao.
    /// </summary>
    public int waiJiao = new int();

    public int mengyou = new int();

    public bool isDead = new bool();

    public bool backup200 = new bool();

    public bool backup300 = new bool();

    public static int OUR_GANG_ID = 1;

    public static int MONSTER_NEST_ID = 99;

    public static int MONSTER_NEST_YEAR = 50;

    /// <summary>
    /// Keys 1..5 are drawn at random in createNest, so keys must stay contiguous from 1.
    /// </summary>
    private Dictionary<int, MonsterType> monsterTypeMap;

    private Dictionary<string, string> UseFor;

    public List<int> pupils;
    public int zhanLi = new int();

    public Gangs()
    {
        monsterTypeMap = new Dictionary<int, MonsterType>()
        {
            {1, new MonsterType(){ mainType="水火之怪", secType="九婴血脉" }},
            {2, new MonsterType(){ mainType="混沌异兽", secType="混沌血脉" }},
            {3, new MonsterType(){ mainType="衔烛之龙", secType="烛龙血脉" }},
            {4, new MonsterType(){ mainType="昆仑山神", secType="陆吾血脉" }},
            {5, new MonsterType(){ mainType="恶食凶兽", secType="饕餮血脉" }},
        };
        UseFor = new Dictionary<string, string>
        {
            { "station", "站点" },
            { "city", "城市"},
            { "province", "省"},
        };
        isDead = false;
        backup200 = false;
        backup200 = false;
    }

    /// <summary>
    /// 对外交的影响
    /// </summary>
    /// <param name="value"></param>
    public void changeWaiJiao(int value)
    {
        //外交增加时。可以有额外效果
        if (value > 0)
        {
            // Only gains are scaled; losses apply unchanged. The bonuses come from the player's
            // sect whichever sect is changed, e.g. 10 with both bonuses is 10 * 1.8 = 18,
            // truncated toward zero.
            double factor = 1.0;
            //无忧谷效果
            if (Singleton<GlobalDataMgr>.Instance.gangs[OUR_GANG_ID].comeFrom == "无忧谷")
            {
                factor += 0.50;
            }
            //检查掌门是否有交际花特性
            Role zhangMen = Singleton<GlobalDataMgr>.Instance.gangs[OUR_GANG_ID].getMasterRole();
            if (zhangMen != null && zhangMen.teXing.Contains("交际花"))
            {
                factor += 0.30;
            }
            // The cast truncates, so 1 with factor 1.5 stays 1.
            value = (int)(value * factor);
        }
        waiJiao += value;
        if (waiJiao > 100)
        {
            waiJiao = 100;
        }
        if (waiJiao < -100)
        {
            waiJiao = -100;
        }
    }

    /// <summary>
    /// 得到对象的主人，如果没有，更换一个
    /// </summary>
    /// <returns></returns>
    public Role getMasterRole()
    {
        // When the stored leader id no longer resolves, the strongest member is promoted.
        // tempRelate is reset so xinRen gives a non-player sect's new leader only half its own
        // Relate. The role is returned even if xinRen refused it.
        if (Singleton<GlobalDataMgr>.Instance.roleIndex.ContainsKey(master))
        {
            return Singleton<GlobalDataMgr>.Instance.roleIndex[master];
        }
        else
        {
            //挑选战力最高的人
            List<Role> rs = getZhanShi(2);
            Role role = rs.Count > 0 ? rs[0] : null;
            tempRelate = 0;
            if (role != null)
            {
                xieRen(role);
                xinRen(role);
            }
            return role;
        }
    }

    public int getZhanLi(bool reload=true)
    {
        if (reload)
        {
            // Sums current power of members still found, skipping missing ids; with reload false
            // the last stored total is returned.
            int total = 0;
            foreach (int rid in pupils)
            {
                Role r = Singleton<GlobalDataMgr>.Instance.getRole(rid);
                if (r != null)
                {
                    total += r.getZhanLi();
                }
            }
            zhanLi = total;
        }
        return zhanLi;
    }

    /// <summary>
    /// 加入
    /// </summary>
    /// <param name="r"></param>

    public void join(Role r)
    {
        // The player's sect is capped at 30 members. A rejected role whose suoShu is -1 becomes
        // unaffiliated with relate 50; other rejected roles keep their affiliation.
        if (id == OUR_GANG_ID && pupils.Count >= 30)
        {
            string message = "已达到招募上限";
            if (r.suoShu == -1)
            {
                message = message + "," + r.name + "离开了宗门，成为了散修";
                r.SuoShu = 0;
                r.relate = 50;
            }

            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(message, null);
            return;
        }
        r.SuoShu = id;
        r.work = 0;
        if (id == OUR_GANG_ID)
        {
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, "【" + r.name + "】 成功加入本门", false);
        }
    }

    /// <summary>
    /// 退出
    /// </summary>
    /// <param name="r"></param>
    public void quit(Role r)
    {
        // Affiliation is cleared first; a departing leader still goes through xieRen, so a
        // successor is chosen and installed.
        r.SuoShu = 0;
        xieRen(r);
    }

    /// <summary>
    /// 任命
    /// </summary>
    /// <param name="r"></param>
    /// <param name="work"></param>
    public void renMing(Role r, int work)
    {
        // Post 9 is the leader post. Setting it here skips xieRen and xinRen, so there is no
        // Relate change, no announcement and the previous holder's work is untouched.
        if (work == 9)
        {
            master = r.id;
        }
        r.work = work;
    }

    /// <summary>
    /// 找弟子
    /// </summary>
    public List<Role> getZhanShi(int range, float minStatus = 0)
    {
        // Each pupil id must exist in roleIndex and appear only once, or the indexer or Add
        // throws.
        Dictionary<int, Role> pupilDict = new Dictionary<int, Role>();
        foreach (int rid in pupils)
        {
            Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[rid];
            pupilDict.Add(rid, role);
        }
        //按战力排序
        List<Role> rs = new List<Role>();
        // Members are ranked by power, highest first.
        Dictionary<int, Role> sortedPupils = pupilDict.OrderByDescending(o => o.Value.getZhanLi()).ToDictionary(p => p.Key, o => o.Value);
        int countTemp = 0;
        foreach (KeyValuePair<int, Role> pair in sortedPupils)
        {
            if (countTemp >= range)
            {
                break;
            }
            // Members below minStatus are skipped without using up the range quota. With range 2,
            // minStatus 0.5 and ranked statuses 0.2, 0.9, 0.7, 1.0, the second and third are
            // returned.
            if (pair.Value.battleStatus < minStatus)
            {
                continue;
            }

            rs.Add(pair.Value);
            countTemp++;
        }
        return rs;
    }

    /// <summary>
    /// 随机一个弟子
    /// </summary>
    public Role getRandomRole()
    {
        // Unity's integer Random.Range excludes the upper bound, so every index is valid, but
        // pupils must not be empty.
        return Singleton<GlobalDataMgr>.Instance.roleIndex[pupils[Random.Range(0, pupils.Count)]];
    }

    /// <summary>
    /// 卸任职务
    /// </summary>
    /// <param name="r"></param>
    public void xieRen(Role r)
    {
        if (r.work == 9)
        {
            //掌门卸任，只有本门有掌门继承人
            int heirId = id == OUR_GANG_ID ? Singleton<GlobalDataMgr>.Instance.commonInt["work8"] : 0;
            Role inheritor = null;
            if (heirId > 0)
            {//有指定传承人
                inheritor = Singleton<GlobalDataMgr>.Instance.roleIndex[heirId];
            }
            else
            {//自动选择传承人
                // Takes the top three by power and picks the first that is not the current leader,
                // since the outgoing leader is usually among them.
                List<Role> zhanshi = getZhanShi(3);
                foreach (Role role in zhanshi)
                {
                    if (master == role.id)
                    {//如果掌门在其中
                        continue;
                    }
                    inheritor = role;
                    break;
                }
            }
            // Saved before xinRen runs, because xinRen reads it for non-player sects.
            tempRelate = r.Relate;
            if (inheritor != null)
            {
                // Clears the heir's current post, freeing its commonInt slot, before promotion.
                xieRen(inheritor);
                xinRen(inheritor);
                //清空该职位
                r.work = 0;
            }
            else
            {
                // With no successor the sect has no leader, and r keeps its work value.
                master = 0;
            }
        }
        else
        {
            if (r.work > 0)
            {//表示该职务发生变动.
                // Non-leader posts are single slots in commonInt keyed "work" plus the post
                // number, e.g. post 8 clears "work8", the heir slot read above.
                Singleton<GlobalDataMgr>.Instance.commonInt["work" + r.work] = 0;
                r.work = 0;
            }
        }
    }

    /// <summary>
    /// 新任职务
    /// </summary>
    /// <param name="r"></param>
    public void xinRen(Role r)
    {
        //必须处于同一门派
        if (r.SuoShu != id)
        {
            return;
        }
        r.work = 9;
        master = r.id;
        if (id == OUR_GANG_ID)
        {//宗门掌门上任有额外的奖励
            // The player's sect adds 100. Other sects blend with the predecessor using integer
            // division, e.g. tempRelate 40 and Relate 30 give 40 + 30 / 2 = 55.
            r.Relate += 100;
        }
        else
        {
            r.Relate = tempRelate + r.Relate / 2;
        }

        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WORLD, "<" + this.name + "> 新任掌门 【" + r.name + "】上任", false);
    }


    /// <summary>
    /// 创建一个
    /// </summary>
    public void createNest(int challengeLv)
    {
        // Only the monster-nest sect spawns a roster; other sects return at once.
        if (id != MONSTER_NEST_ID)
        {
            return;
        }
        // Both bases stop rising at 60: skill level reaches it at challenge 6, aptitude base at
        // challenge 5. Challenge 3 gives 30 and 36.
        int leadSkillLv = challengeLv * 10;
        if (leadSkillLv > 60)
        {
            leadSkillLv = 60;
        }
        int ziZhiBase = challengeLv * 12;
        if (ziZhiBase > 60)
        {
            ziZhiBase = 60;
        }
        Gangs ourGang = Singleton<GlobalDataMgr>.Instance.gangs[OUR_GANG_ID];
        int grade = 0;
        Role e = new Role();
        // Monster grades follow the highest grade among the player's members, starting from 0 when
        // there are none.
        foreach (int pupilId in ourGang.pupils)
        {
            e = Singleton<GlobalDataMgr>.Instance.roleIndex[pupilId];
            if (e.grade > grade)
            {
                grade = e.grade;
            }
        }
        // The upper bound is Count + 1 because the integer Random.Range excludes it, so all keys
        // 1..5 can be drawn.
        MonsterType monsterTypeTemp = monsterTypeMap[Random.Range(1, monsterTypeMap.Count + 1)];
        // Twelve minions one grade below the reference, never below 1. maxAge just above
        // MONSTER_NEST_YEAR and tuPo -100 keep them from aging out or breaking through.
        for (int i = 0; i < 12; i++)
        {
            Role r = new Role();
            r.initData();
            r.suoShu = MONSTER_NEST_ID;
            r.grade = grade - 1;
            if (r.grade < 1)
            {
                r.grade = 1;
            }
            r.age = 0;
            r.maxAge = MONSTER_NEST_YEAR + 1; ;//防止衰老
            r.name = "喽啰妖兽";
            r.relate = -100000000;
            r.learnSkills((int)Tools.WashPointType.teXing, leadSkillLv);
            r.initZiZhi(20 + ziZhiBase, 100);
            r.setTexing(new List<string> { monsterTypeTemp.secType });
            r.tuPo = -100;//不会突破
            r.xiShou = 0;
            r.equip = getRandomEquip(challengeLv);

            Singleton<GlobalDataMgr>.Instance.setRoleId(r);
            join(r);
        }
        // Seven elites one grade above, capped at Role.maxLv, with skill level times 1.2
        // truncated, e.g. 36 at challenge 3.
        for (int i = 0; i < 7; i++)
        {
            Role r = new Role();
            r.initData();
            r.suoShu = MONSTER_NEST_ID;
            r.grade = grade + 1;
            if (r.grade > Role.maxLv)
            {
                r.grade = Role.maxLv;
            }
            r.age = 0;
            r.maxAge = MONSTER_NEST_YEAR + 1; ;//防止衰老
            r.name = "精英妖兽";
            r.tuPo = -100;//不会突破
            r.relate = -100000000;
            r.learnSkills((int)Tools.WashPointType.teXing, (int)(leadSkillLv * 1.2));
            r.initZiZhi(20 + ziZhiBase, 120);
            r.setTexing(new List<string> { monsterTypeTemp.secType });
            r.equip = getRandomEquip(challengeLv);
            r.xiShou = 0;

            // The id is assigned before join.
            Singleton<GlobalDataMgr>.Instance.setRoleId(r);
            join(r);
        }
        // One king three grades above, with skill level times 1.5 truncated, e.g. 45 at challenge
        // 3.
        Role yaoWang = new Role();
        yaoWang.initData();
        yaoWang.suoShu = MONSTER_NEST_ID;
        yaoWang.grade = grade + 3;
        if (yaoWang.grade > Role.maxLv)
        {
            yaoWang.grade = Role.maxLv;
        }
        yaoWang.age = 0;
        yaoWang.maxAge = MONSTER_NEST_YEAR + 1; ;//防止衰老
        yaoWang.name = "妖王";
        yaoWang.relate = -100000000;
        yaoWang.learnSkills((int)Tools.WashPointType.teXing, (int)(leadSkillLv * 1.5));
        yaoWang.initZiZhi(40 + ziZhiBase, 120);
        // Above challenge 3 the king's trait list is replaced outright by the main type instead of
        // going through setTexing with the bloodline trait.
        if (challengeLv > 3)
        {
            yaoWang.teXing = new List<string> { monsterTypeTemp.mainType };
        }
        else
        {
            yaoWang.setTexing(new List<string> { monsterTypeTemp.secType });
        }

        yaoWang.equip = getRandomEquip(challengeLv);
        yaoWang.tuPo = -100;//不会突破
        yaoWang.xiShou = 0;
        Singleton<GlobalDataMgr>.Instance.setRoleId(yaoWang);
        join(yaoWang);
    }

    private string getRandomEquip(int challengeLv)
    {
        string[] array = getDropEquip(challengeLv);
        return array[Random.Range(0, array.Length)];
    }

    /// <summary>
    /// Three tiers: challenge below 4, 4 to 6, and 7 and up. Zero or negative levels fall into the
    /// first tier, and later tiers repeat some earlier items.
    /// </summary>
    public string[] getDropEquip(int challengeLv)
    {
        string[] array = new string[0];
        if (challengeLv < 4)
        {
            array = new string[] { "碧玉葫芦", "混元伞", "金箍棒", "救命毫毛", "龙鳞甲", "摄魂幡", "神行靴", "嗜血幡" };
        }
        else if (challengeLv < 7)
        {
            array = new string[] { "必杀刃", "定风珠", "风火轮", "混天绫", "捆仙绳", "镇海珠", "神行靴", "嗜血幡" };
        }
        else
        {
            array = new string[] { "万龙甲", "女娲石", "人皇剑", "盘古斧", "聚灵珠", "不灵验的戒指", "噬魂珠",
                    "诛仙剑", "混沌钟", "九转点星枪", "温灵宝玉", "风火轮", "混天绫", "捆仙绳", "镇海珠", "神行靴",
                    "嗜血幡", "必杀刃", "定风珠" };
        }
        return array;
    }
}
