/*
 * Central game state: tuning tables indexed by level or realm, item-name lists, and the live world
 * (roles, gangs, world boss and monster nest data, events, and a string-keyed table of counters
 * and resources). initData builds a fresh world, and loading a save replaces these same fields
 * from outside. setRoleId hands out ids from commonInt["maxRoleId"], RedMoney spends the lingShi
 * balance, and renderString wraps text in the level's color. The per-realm tables differ in
 * length, from 28 to 31 entries, so an index that is valid for one can be out of range for
 * another.
 */
using System.Collections.Generic;
using Script.Model;
using Sirenix.OdinInspector;
using UnityEngine;

public class GlobalDataMgr : Singleton<GlobalDataMgr>
{
    /// <summary>
    /// Reload intervals. initData also uses them to set lastReload and lastStoreReload one interval
    /// in the past, which is -20 and -50 with these values.
    /// </summary>
    public int diziReload = 20;//20
    public int storeReload = 50;//50

    /// <summary>
    /// Every role by id. setRoleId adds entries and getRole reads them.
    /// </summary>
    public Dictionary<int, Role> roleIndex;
    public WorldBossData bossData;
    public MonsterNestData nestData;
    public Dictionary<int, Gangs> gangs;
    public List<Role> tempRoleList;
    public List<Role> newDizi;//新弟子的数据

    /// <summary>
    /// Counters and resources under the names added in initData. Reading a name that was never
    /// added throws KeyNotFoundException.
    /// </summary>
    public Dictionary<string, int> commonInt;

    public int eventIndex;// 战斗事件 内部初始化时自增
    /// <summary>
    /// Events keyed by id. Loading a save that has no events resets this to an empty dictionary.
    /// </summary>
    public Dictionary<int, EventEntity> events;

    public bool stopTime = false;

    //等级颜色渲染
    public Color[] levelColor = {new Color(0.8f, 0.8f, 0.8f, 1.0f), Color.white, Color.green, Color.cyan, Color.magenta, Color.yellow, Color.red, new Color(0.7f,0.8f,0.13f,1.0f), new Color(0.94f, 0.61f, 0.2f, 1.0f)};
    //丹药的渲染
    //大乘=质量
    public string[] danyaoInfo = {"筑基丹", "结金丹", "成婴丹", "出窍丹", "洞虚丹", "大乘丹", "大乘丹", "大乘丹", "大乘丹"};
    //不同的丹药
    public string[][] xianShiInfo = {new string[]{"小还丹", "聚灵丹", "结金丹", "筑基丹", "储灵器", "含光剑"},
                                    new string[]{"成婴丹", "结金丹", "续命丹", "聚灵丹", "黑衣", "冰银环", "龙鳞甲", "神行靴", "混元伞"},
                                    new string[]{"成婴丹", "温灵宝玉", "续命丹", "摄魂幡", "龙鳞甲", "嗜血幡", "纳气丹", "出窍丹", "洗髓丹", "逆天丹"},
                                    new string[]{ "烈焰剑", "出窍丹", "九转点星枪", "续命丹", "洞虚丹", "捆仙绳", "洞虚丹", "龙皇鳞甲", "洗髓丹", "逆天丹", "大乘丹"},
                                    new string[]{ "烈焰剑", "出窍丹", "九转点星枪", "续命丹", "洞虚丹", "捆仙绳", "洞虚丹", "龙皇鳞甲", "洗髓丹", "逆天丹", "大乘丹", "聚灵珠"}};
    //等级-濒描述-丹药效果的大小确定了降低的几率
    public string[][] danyaoPinJie = {new string[]{"筑基丹", "小还丹", "练功丹"},
                                    new string[]{"结金丹", "聚灵丹", "小还丹", "筑基丹", "传功丹"},
                                    new string[]{"成婴丹", "续命丹", "结金丹", "传功丹", "聚灵丹"},
                                    new string[]{"出窍丹", "续命丹", "成婴丹", "纳气丹", "一品丹"},
                                    new string[]{"洞虚丹", "出窍丹", "续命丹", "混元丹", "纳气丹"}};
    //法宝
    public string[][] fabaoInfo = {new string[]{"便衣", "桃木剑", "木甲", "钻石镐", "玉铲"},
                                    new string[]{"护身符", "护心镜", "缩地尺", "含光剑", "锋吟剑", "乾坤鼎", "蓝色火种"},
                                    new string[]{"救命毫毛", "金箍棒", "碧玉葫芦", "龙泉剑", "雷霆剑", "紫色火种", "封魔塔", "温灵宝玉"},
                                    new string[]{"镇海珠", "混天绫", "风火轮", "定风珠", "镇海珠", "暖阳宝玉", "烈焰剑"},
                                    new string[]{"龙皇鳞甲", "九转点星枪", "诛仙剑", "捆仙绳", "暖阳宝玉", "烈焰剑", "混沌钟"},
                                    new string[]{"龙皇鳞甲", "九转点星枪", "诛仙剑", "捆仙绳", "暖阳宝玉", "烈焰剑", "混沌钟"},
                                    new string[]{"龙皇鳞甲", "九转点星枪", "诛仙剑", "捆仙绳", "暖阳宝玉", "烈焰剑", "混沌钟"}};

    //境界与基础战力
    public int[] baseZhanli = {0,100,120,140,300,350,400,800,900,1000,2000,2300,2600,6000,6600,7000,10000,11000,12000,20000,22000,24000,30000,32000,35000,50000,55000,60000,0};
    //境界寿命
    public int[] maxYear = {0,0,5,5,100,10,10,200,25,25,500,50,50,1000,100,100,2000,200,200,4000,400,400,8000,800,800,20000,2000,2000};
    //丹药上限
    public int[] maxDan = {100,500,2000,10000,30000,100000,500000};
    //突破上限
    public int[] maxLingQi = {
    0,
    500,
    1000,
    1500,
    3000,
    4000,
    5000,
    10000,
    15000,
    20000,
    80000,
    100000,
    120000,
    200000,
    250000,
    300000,
    600000,
    700000,
    800000,
    1200000,
    1400000,
    1400000,
    2400000,
    2600000,
    2800000,
    120000000,//1.2e
    140000000,//1.4e
    140000000//1.4e
    ,0
    };
    //境界突破概率
    public int[] upChance = {
    10,
    50,
    50,//
    20,
    40,
    40,//
    15,
    30,
    30,//
    10,
    20,
    20,//
    5,
    10,
    10,//
    3,
    5,
    5,//
    1,
    3,
    3,//
    0,
    100,
    100,//
    100,
    100,
    100,
    100,
    100,//
    100,
    100
    };

    //雇佣一位弟子所需要的灵石
    public int[] heroMoney = {
    0,
    30,
    40,
    50,
    80,
    100,
    120,
    200,
    220,
    240,
    350,
    400,
    450,
    600,
    700,
    800,
    1200,
    1400,
    1600,
    2500,
    2900,
    3500,
    5000,
    6000,
    7500,
    15000,
    20000,
    25000,
    15000,
    20000,
    25000,
    };
    //提示转字符
    public string renderString(string info, int lv)
    {
        // levelColor has 9 entries, so lv must be 0 to 8. ToHtmlStringRGB returns hex without a
        // leading #, so lv 2 (green) yields "<color=#00FF00>info</color>" for rich text.
        string s = "#"+ColorUtility.ToHtmlStringRGB(Singleton<GlobalDataMgr>.Instance.levelColor[lv]);
        return "<color="+ s + ">"+info+"</color>";
    }

    /// <summary>
    /// The collections are created first because initMosterNest writes into gangs. initShenShou
    /// reads GlobalStoreMgr.preloadBoss, which must already be loaded.
    /// </summary>
    public void initData()
    {
        //空间管理器初始化
        roleIndex = new Dictionary<int, Role>();
        gangs = new Dictionary<int, Gangs>();
        commonInt = new Dictionary<string, int>();
        events = new Dictionary<int, EventEntity>();

        initShenShou();
        initMosterNest();

        commonInt.Add("maxRoleId", 10);
        commonInt.Add("month", 0);
        commonInt.Add("lastReload", -diziReload);
        commonInt.Add("lastStoreReload", -storeReload);
        commonInt.Add("caoYao", 0);
        // Starting lingShi balance, spent through RedMoney.
        commonInt.Add("lingShi", 10000);
        commonInt.Add("caiLiao", 0);
        commonInt.Add("people", 100);
        commonInt.Add("daDianLv", 1);
        //职务
        commonInt.Add("work3", 0); //炼丹
        commonInt.Add("work4", 0); //炼器
        commonInt.Add("work5", 0); //钓鱼
        commonInt.Add("work6", 0);
        commonInt.Add("work7", 0); //种菜
        commonInt.Add("work8", 0); //治愈
        commonInt.Add("yaoShan", 0);//灵药培育
        commonInt.Add("lingKuang", 100);//灵矿培育
        commonInt.Add("fuMo", 0);//符箓解锁
        commonInt.Add("danFang", 0);//丹方收集
        commonInt.Add("qiFang", 0);//法器收集
        commonInt.Add("danType", 0);//丹方种类
        commonInt.Add("danProgre", 0);//丹方类的研究进度
        commonInt.Add("qiType", 0);//法器种类
        commonInt.Add("qiProgre", 0);//法器类别研究进度
        commonInt.Add("challengeLv", 0);//挑战等级
        commonInt.Add("canBackup", 0);//能否备份存档
    }

    private void initShenShou()
    {
        bossData = new WorldBossData();
        foreach(KeyValuePair<int, Boss> p in GlobalStoreMgr.Instance.preloadBoss)
        {
            // Only isShenShou bosses whose baseGrade is below 4 are tracked, each stored as bossId
            // mapped to that grade.
            if(p.Value.isShenShou && p.Value.baseGrade < 4)
            {
                bossData.levels.Add(p.Value.bossId, p.Value.baseGrade);
            }
        }
    }

    private void initMosterNest()
    {
        nestData = new MonsterNestData();
        // The nest is registered as a gang under Gangs.MONSTER_NEST_ID with an empty pupil list,
        // so gang lookups by that id work before any pupils exist.
        gangs[Gangs.MONSTER_NEST_ID] = new Gangs();
        gangs[Gangs.MONSTER_NEST_ID].id = Gangs.MONSTER_NEST_ID;
        gangs[Gangs.MONSTER_NEST_ID].pupils = new List<int>();
        gangs[Gangs.MONSTER_NEST_ID].name = "妖族";
        // A new world starts with the nest marked defeated and leftTime at 1.
        nestData.defeated = true;
        nestData.leftTime = 1;
    }

    public Role getRole(int rid)
    {
        // Returns null for an unknown id instead of throwing.
        if (roleIndex.ContainsKey(rid))
            return roleIndex[rid];
        return null;
    }

    public void setRoleId(Role r)
    {
        // The counter is raised before it is used: with maxRoleId at 10, the role gets 11 and 11
        // is stored back. Dictionary.Add throws if that id is already in roleIndex.
        int maxId = commonInt["maxRoleId"] + 1;
        commonInt["maxRoleId"] = maxId;
        r.id = maxId;
        roleIndex.Add(r.id, r);
    }

    public bool RedMoney(int v)
    {
        // The balance must stay above zero after paying. With 100 lingShi, RedMoney(99) leaves 1
        // and returns true, while RedMoney(100) changes nothing and returns false.
        if(commonInt["lingShi"] - v > 0)
        {
            commonInt["lingShi"] -= v;
            return true;
        }
        else{
            return false;
        }
    }
}
