/*
 * Drives the main game screen: it wires up the UI panels, runs the monthly game clock and saves
 * progress. Start, or setSavePath on iPhone, fixes the save paths and calls checkInit, which
 * registers this object and each prefab panel with GlobalUiMgr, then opens welcome, login or the
 * user fetch according to the stored token. FixedUpdate refreshes the header and, per 1.3 seconds
 * of unpaused time, advances the month and runs cultivation, tribulation, the yearly step, events
 * and the boss and nest timers. Exceptions there stop the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class main : MonoBehaviour
{
    /// <summary>
    /// Created in Start and given each game month's year and month.
    /// </summary>
    private EventHappen eventHappen;

    /// <summary>
    /// Set in initUI; the monthly tick finds the date label through it.
    /// </summary>
    private Transform BasePanel;

    /// <summary>
    /// 弟子数量
    /// </summary>
    private Text textPupil;
    /// <summary>
    /// 人口数量
    /// </summary>
    private Text textFollower;
    /// <summary>
    /// 仙职人口数量
    /// </summary>
    private Text textXianZhi;
    /// <summary>
    /// 草药数量
    /// </summary>
    private Text textCaoYao;
    /// <summary>
    /// 灵石数量
    /// </summary>
    private Text textLingShi;
    /// <summary>
    /// 兽丹数量
    /// </summary>
    private Text textShouDan;
    /// <summary>
    /// 挑战等级
    /// </summary>
    private Text textLv;

    void Start()
    {
        eventHappen = new EventHappen();
        // On iPhone nothing here sets the save paths or runs checkInit; setSavePath does both for
        // a directory passed to it. Elsewhere the save file is persistentDataPath plus
        // "/save.json".
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            PlatformMgr.getRealPath();
        }
        else 
        { 
            Singleton<GlobalSaveMgr>.Instance.savePath = Application.persistentDataPath + "/save.json";
            Singleton<GlobalSaveMgr>.Instance.filePath = Application.persistentDataPath;
            checkInit();
        }
    }

    /// <summary>
    /// 显示文本信息 文本中包含 fight 显示为战斗点击选项
    /// </summary>
    /// <param name="info"></param>
    public void showMessage(string info)
    {
        //是不是弟子相关 显示选项内容
        if (info.Contains("fight"))
        {
            // Text containing "fight" becomes a clickable entry cloned from the "pupilItem" child
            // of the info content; other text clones the "Text" child. Scale is reset because
            // SetParent keeps world scale by default.
            GameObject content = Instantiate(Singleton<GlobalUiMgr>.Instance.infoContent.Find("pupilItem").gameObject);
            content.transform.SetParent(Singleton<GlobalUiMgr>.Instance.infoContent);
            content.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            content.SetActive(true);
            
            // Needs at least three '-'-separated parts: "fight-1-7" gives fightType "1" (shown as
            // 掠夺战) and fid "7"; any other type shows 突袭战.
            string[] item = info.Split('-');
            var relate = content.GetComponent<RelateItem>();
            relate.fightType = item[1];
            relate.fid = item[2];
            if (item[1] == "1")
            {
                content.transform.Find("type").GetComponent<Text>().text = "掠夺战";
            }
            else
            {
                content.transform.Find("type").GetComponent<Text>().text = "突袭战";
            }
        }
        else
        {
            GameObject content = Instantiate(Singleton<GlobalUiMgr>.Instance.infoContent.Find("Text").gameObject);
            content.transform.SetParent(Singleton<GlobalUiMgr>.Instance.infoContent);
            content.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            content.SetActive(true);
            content.GetComponent<Text>().text = info;
        }

        // Layout is forced before scrolling so the new entry counts in the content height;
        // position 0 is the bottom, keeping the newest line in view.
        ScrollRect scroll = transform.Find("BasePanel").Find("InfoScroll").GetComponent<ScrollRect>();
        Canvas.ForceUpdateCanvases();
        scroll.verticalNormalizedPosition = 0;
        Canvas.ForceUpdateCanvases();
    }
    /// <summary>
    /// 清空历史内容
    /// </summary>
    /// <param name="store"></param>
    void destroyInfo(int store)
    {
        Transform content = Singleton<GlobalUiMgr>.Instance.infoContent;
        // The first two children are never removed, and the last store children are kept.
        if (content.childCount <= store + 2)
        {
            return;
        }
        // Destroy takes effect at the end of the frame, so childCount stays fixed during the loop:
        // with 110 children and store 100, indices 2 to 9 go, leaving 102.
        for (int i = 2; i < content.childCount - store; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 检查页面初始化
    /// </summary>
    void checkInit()
    { 
        // showMessage, FixedUpdate and openView rely on the references registered here and in
        // initUI.
        Singleton<GlobalUiMgr>.Instance.mainJs = this;
        Transform BasePanel = transform.Find("BasePanel");
        Singleton<GlobalUiMgr>.Instance.buildJs = BasePanel.Find("build").GetComponent<Build>();
        Singleton<GlobalUiMgr>.Instance.infoContent = BasePanel.Find("InfoScroll").Find("Viewport").Find("Content");

        GameObject welcome = loadPartView("Welcome");
        Singleton<GlobalUiMgr>.Instance.welcomeJs = welcome.GetComponent<Script.Scene.Welcome>();

        GameObject login = loadPartView("Login");
        Singleton<GlobalUiMgr>.Instance.loginJs = login.GetComponent<Login>();
        
        initUI();
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);
        //弹出开始界面
        string token = PlayerPrefs.GetString("token");
        // PlayerPrefs returns an empty string for a missing key, so a first launch opens the login
        // panel; the guest token goes straight to the welcome menu, and any other token fetches
        // the user's info.
        if (token == Login.GUEST_TOKEN)
        {
            Singleton<GlobalUiMgr>.Instance.welcomeJs.showMenu(true);
        }
        else if (token == null || token == "")
        {
            Singleton<GlobalUiMgr>.Instance.loginJs.gameObject.SetActive(true);
        }
        else
        {//获取token进入游戏
            Singleton<GlobalUiMgr>.Instance.loginJs.getUserInfo();
        }
        //加载队伍
        Singleton<GlobalBattleMgr>.Instance.init();
        // Requires an Example component on this same object.
        gameObject.GetComponent<Example>().LoadRewardAd();
    }

    /// <summary>
    /// 设置游戏进度存储目录
    /// </summary>
    /// <param name="path"></param>
    public void setSavePath(string path)
    {
        // Same file layout as Start's non-iPhone branch, for a directory chosen elsewhere, and it
        // also triggers the whole UI setup through checkInit.
        Singleton<GlobalSaveMgr>.Instance.savePath = path + "/save.json";
        Singleton<GlobalSaveMgr>.Instance.filePath = path;
        checkInit();
    }
    /// <summary>
    /// 初始化ui
    /// </summary>
    public void initUI()
    {
        //加载界面元素
        BasePanel = transform.Find("BasePanel");
      
        // Each panel prefab is loaded hidden by loadPartView and its script is registered on
        // GlobalUiMgr, so other code reaches it through the singleton.
        GameObject ranks = loadPartView("ranks");
        Singleton<GlobalUiMgr>.Instance.rankJs = ranks.GetComponent<Pupils>();

        GameObject setting = loadPartView("Setting");
        Singleton<GlobalUiMgr>.Instance.settingJs = setting.GetComponent<Setting>();

        GameObject web = loadPartView("myWebView");
        Singleton<GlobalUiMgr>.Instance.webJs = web.GetComponent<WebManager>();
        Singleton<GlobalUiMgr>.Instance.webJs.init(); 
        
        GameObject store = loadPartView("StoreHouse");
        Singleton<GlobalUiMgr>.Instance.StorehouseJs = store.GetComponent<StorehouseManager>();

        GameObject Menpai = loadPartView("Menpai");
        Singleton<GlobalUiMgr>.Instance.menpaiJs = Menpai.GetComponent<Menpai>();

        GameObject lianYin = loadPartView("LianYin");
        Singleton<GlobalUiMgr>.Instance.lianYinJs = lianYin.GetComponent<LianYin>();
        
        GameObject Pupil = loadPartView("pupils");
        Singleton<GlobalUiMgr>.Instance.pupilsJs = Pupil.GetComponent<Pupils>();
        
        GameObject Info = loadPartView("Info");
        Singleton<GlobalUiMgr>.Instance.infoJs = Info.GetComponent<RoleInfo>();
        
        GameObject Tuxi = loadPartView("Tuxi");
        Singleton<GlobalUiMgr>.Instance.TuxiJs = Tuxi.GetComponent<Tuxi>();

        GameObject Tips = loadPartView("Tip");
        Singleton<GlobalUiMgr>.Instance.tipJs = Tips.GetComponent<Tips>();

        GameObject BattlePanel = loadPartView("BattlePanel");
        // The battle script sits on a BattleLogic child of the panel, not on its root.
        Singleton<GlobalUiMgr>.Instance.battleJs = BattlePanel.transform.Find("BattleLogic").GetComponent<BattleSystemQuick>();

        // Wide screens get a 46-unit left inset on the info scroll, and the "Text" template is
        // narrowed by 46 on the right, so messages cloned from it keep the narrower width.
        if (Screen.width > 1600)
        {
            Transform scroll = BasePanel.Find("InfoScroll");
            scroll.GetComponent<RectTransform>().offsetMin = new Vector2(46, 0);
            RectTransform rightTransform = scroll.Find("Viewport").Find("Content").Find("Text").GetComponent<RectTransform>();
            rightTransform.offsetMax = new Vector2(rightTransform.offsetMax.x - 46, 0);

        }

        Singleton<GlobalStoreMgr>.Instance.loadResources();

        //头部三个数据
        Transform Resources = BasePanel.Find("Resources");
        // These header labels stay null until here; updateView's try/catch turns earlier use into
        // a logged message.
        this.textPupil = Resources.Find("pupil").GetComponent<Text>();
        this.textFollower = Resources.Find("follower").GetComponent<Text>();
        this.textXianZhi = Resources.Find("xianZhi").GetComponent<Text>();
        this.textCaoYao = Resources.Find("caoYao").GetComponent<Text>();
        this.textLingShi = Resources.Find("lingShi").GetComponent<Text>();
        this.textShouDan = Resources.Find("shouDan").GetComponent<Text>();
        this.textLv = Resources.Find("lvl").Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// 弹出组件
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    GameObject loadPartView(string name)
    {
        // Prefabs come from Resources under "Prefebs/Main/"; a missing prefab makes Instantiate
        // throw. Each copy is parented here, hidden and stretched to fill its parent with zero
        // offsets.
        GameObject item = Instantiate(Resources.Load<GameObject>("Prefebs/Main/" + name));
        item.transform.SetParent(transform);
        item.SetActive(false);
        RectTransform rec = item.GetComponent<RectTransform>();
        rec.offsetMax = new Vector2(0, 0);
        rec.offsetMin = new Vector2(0, 0);
        rec.localScale = new Vector3(1, 1, 1);
        return item;
    }

    /// <summary>
    /// 初始化内部数据
    /// </summary>
    private void initData()
    {
        // Used by ClearData; it makes the same clock call with 0 as startup, then calls showMenu
        // with false rather than the true used for guests.
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);
        Singleton<GlobalUiMgr>.Instance.welcomeJs.showMenu(false);
    }
    /// <summary>
    /// 通过按钮点击改变游戏运行 (点击暂停按钮)
    /// </summary>
    public void changeTimeStatus()
    {
        // Button handler passing -1 where startup passes 0; the actual toggle is left to
        // GlobalUiMgr.
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(-1);
    }

    /// <summary>
    /// 存储进度
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        // Progress is saved each time the app is paused; resuming does nothing here.
        if (pauseStatus)
        {
            Singleton<GlobalSaveMgr>.Instance.SaveGame();

        }
    }

    /// <summary>
    /// Starts above the 1.3 threshold so the first running tick advances a month at once; it resets
    /// to 0 after each month, dropping any overshoot.
    /// </summary>
    private float time = 1.5f;
    /// <summary>
    /// 游戏主循环
    /// </summary>
    void FixedUpdate()
    { 
        // The header refresh runs first; while stopTime is set the clock below does not move and
        // time keeps its value.
        try
        { 
            updateView();
            //游戏暂停中
            if (Singleton<GlobalDataMgr>.Instance.stopTime)
            {
                return;
            }

            // Inside FixedUpdate, Time.deltaTime is the fixed step, so months follow game time
            // rather than frame rate.
            time += Time.deltaTime;
            //每1.3秒过1月
            if (time >= 1.3f)
            {
                //增加月份数
                Singleton<GlobalDataMgr>.Instance.commonInt["month"] = Singleton<GlobalDataMgr>.Instance.commonInt["month"] + 1;
                int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
                time = 0f;

                Text date = BasePanel.Find("Resources").Find("date").GetComponent<Text>();

                // Month 25 gives year 25/12+1 = 3 and m 25%12+1 = 2; month 12 gives year 2, m 1,
                // which triggers oneYear(2).
                int year = month / 12 + 1;
                int m = month % 12 + 1;
                date.text = "第" + year + "年" + m + "月";

                //建筑每月回manay 计算
                Singleton<GlobalUiMgr>.Instance.buildJs.monthWork();
                // Every role in the index cultivates each month, not only ours; leiJie limits
                // itself to our gang.
                foreach (var d in Singleton<GlobalDataMgr>.Instance.roleIndex)
                {
                    Role role = d.Value;

                    //修炼
                    study(role, 1);

                    leiJie(role, m);
                }
                if (m == 1)
                {//过年操作
                    oneYear(year);
                }
                eventHappen.eventYearMonth(year, m);
                // Autosave once a year, in month 9.
                if (m == 9)
                {
                    Singleton<GlobalSaveMgr>.Instance.SaveGame();
                }
                
                
                // These run after the yearly step, so that year's deaths and departures come
                // first.
                updateRoleBattleStatus();
                updateBossStatus();
                updateNestStatus();
            }
        }
        catch (Exception e)
        {
            // Any exception in the month step freezes the clock and shows the stack text; the
            // month counter may already have advanced.
            Singleton<GlobalDataMgr>.Instance.stopTime = true;
            Singleton<GlobalUiMgr>.Instance.tipJs.showException(e.ToString());
        }
    }
    /// <summary>
    /// 世界事件回合更新
    /// </summary>
    private void updateWorldEvent(int month)
    {
        Dictionary<int, Script.Model.EventEntity> events = Singleton<GlobalDataMgr>.Instance.events;
        int currEvent = events.Count;
        // Each call has a 10% chance to add an event while fewer than 4 exist.
        float x = UnityEngine.Random.Range(0f, 1f);
        if (currEvent < 4 && x < 0.1)
        {
            Singleton<Script.Scene.SheShi.EventLogic>.Instance.addEvent();
        }
        List<int> clear = new List<int>();
        foreach (var v in events)
        {
            v.Value.leftTime--;
            // Every event loses one leftTime per call, but only context events are removed, one
            // call after leftTime reaches 0.
            if (v.Value.leftTime<0 && v.Value.eventType == Script.Model.EventType.context)
            {
                clear.Add(v.Key);
            }
        }
        // Removal waits for a separate pass because a Dictionary cannot be changed during its
        // foreach.
        foreach (var c in clear)
        {
            events.Remove(c);
        }
    }
    /// <summary>
    /// 更新弟子战斗状态 每月增加0.01
    /// </summary>
    private void updateRoleBattleStatus()
    {
        foreach (var v in Singleton<GlobalDataMgr>.Instance.roleIndex)
        {
            // Recovers 0.01 per month, capped at 1: from 0.5 it takes 50 months to reach full.
            v.Value.battleStatus = v.Value.battleStatus + 0.01f;
            if (v.Value.battleStatus > 1)
            {
                v.Value.battleStatus = 1;
            }
        }
    }
    /// <summary>
    /// 更新player的boss状态
    /// </summary>
    private void updateBossStatus()
    {
        foreach (var v in Singleton<GlobalStoreMgr>.Instance.preloadBoss)
        {
            // Bosses recover at half the role rate, 0.005 per month, so 200 months from 0 to full.
            v.Value.battleStatus = v.Value.battleStatus + 0.005f;
            if (v.Value.battleStatus > 1)
            {
                v.Value.battleStatus = 1;
            }
        }
        // leftTime counts months; on reaching 0 it restarts at 360, which is 30 years, and a new
        // boss is drawn.
        Singleton<GlobalDataMgr>.Instance.bossData.leftTime--;
        if (Singleton<GlobalDataMgr>.Instance.bossData.leftTime <= 0)
        {
            Singleton<GlobalDataMgr>.Instance.bossData.leftTime = 30 * 12;
            int curBoss = Singleton<GlobalDataMgr>.Instance.bossData.CurBossId;
            List<int> sheng = new List<int>();
            foreach (var v in Singleton<GlobalStoreMgr>.Instance.preloadBoss)
            {
                // Candidates are divine beasts below base grade 4 other than the current boss, so
                // the same boss is never picked twice in a row. The int Random.Range excludes its
                // upper bound.
                if (v.Key != curBoss && v.Value.isShenShou && v.Value.baseGrade < 4)
                {
                    sheng.Add(v.Key);
                }
            }
            int random = UnityEngine.Random.Range(0, sheng.Count);
            Singleton<GlobalDataMgr>.Instance.bossData.CurBossId = sheng[random];
            Singleton<GlobalDataMgr>.Instance.bossData.defeated = false;
        }
    }
    /// <summary>
    /// 更新player据点状态
    /// </summary>
    private void updateNestStatus()
    {
        // Counts down one month each tick, whether or not the nest was cleared.
        Singleton<GlobalDataMgr>.Instance.nestData.leftTime--;
        //如果被打死了
        if (!Singleton<GlobalDataMgr>.Instance.nestData.defeated && Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].pupils.Count == 0)
        {
            // Clearing the nest pays out once: defeated is set, so later months skip this block
            // until the respawn below resets it.
            int lv = Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"];
            Singleton<GlobalDataMgr>.Instance.nestData.defeated = true;
            string[] item = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].getDropEquip(lv);
            // One equipment id is drawn from the level's drop list and added with type 2; the
            // three bloodline draws below use type 4.
            string selectItem = item[UnityEngine.Random.Range(0,item.Length)];
            List<string> message = new List<string>();
            message.Add(selectItem);
            Singleton<GlobalStoreMgr>.Instance.AddItem(selectItem, 2, 1);
            //兽血
            List<string> featureDrops = new List<string>();
            // The pool holds obtainable feature names with rarity above 3, plus five fixed
            // bloodlines above challenge level 6. Draws are with replacement, so one bloodline can
            // come up more than once.
            foreach (var f in Singleton<GlobalStoreMgr>.Instance.preloadFeature)
            {
                if (f.Value.ItemRarity > 3 && f.Value.canGet)
                {
                    featureDrops.Add(f.Value.Name);
                }
            }
            if (lv > 6)
            {
                featureDrops.AddRange( new List<string> { "九婴血脉", "混沌血脉", "烛龙血脉", "陆吾血脉", "饕餮血脉" });
            }
            for (int i = 0; i < 3; i++)
            {
                string xueMai = featureDrops[UnityEngine.Random.Range(0, featureDrops.Count)];
                xueMai = "兽血-" + xueMai;
                message.Add(xueMai);
                Singleton<GlobalStoreMgr>.Instance.AddItem(xueMai, 4, 1);
            }
            string text = "妖兽巢穴被剿灭，探索巢穴后获得"+ string.Join(",",message.ToArray());
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(text);
        }

        //如果已经降世 刷新
        if (Singleton<GlobalDataMgr>.Instance.nestData.leftTime <= 0)
        {
            // The timer is in months, so a MONSTER_NEST_YEAR of 5 gives 60. The gang record is
            // created on first use, then refilled by createNest at the current challenge level.
            Singleton<GlobalDataMgr>.Instance.nestData.leftTime = Gangs.MONSTER_NEST_YEAR * 12;
            Singleton<GlobalDataMgr>.Instance.nestData.defeated = false;
            if (!Singleton<GlobalDataMgr>.Instance.gangs.ContainsKey(Gangs.MONSTER_NEST_ID))
            {
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID] = new Gangs();
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].id = Gangs.MONSTER_NEST_ID;
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].pupils = new List<int>();
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].name = "妖族";
            }
            Singleton<GlobalDataMgr>.Instance.gangs[Gangs.MONSTER_NEST_ID].createNest(Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"]);
        }
    }

    /// <summary>
    /// 每年的处理事项
    /// </summary>
    /// <param name="year"></param>
    void oneYear(int year)
    {
        // Keeps the newest 100 messages plus the first two children.
        destroyInfo(100);//清除记录
        
        //可以被背叛 50年一次 minYear =  1年
        if (year > 49 && year % 50 == 1)
        {
            //玩家宗派
            Gangs player = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID];
            // In years 51, 101, 151 and so on, records the highest grade among our pupils, capped
            // at 22, as canBackup; with no pupils it stores 0.
            int maxGrade = 0;
            Role role = new Role();
            foreach (var pid in player.pupils)
            {
                role = Singleton<GlobalDataMgr>.Instance.roleIndex[pid];
                if (role.grade > maxGrade)
                {
                    maxGrade = role.grade;
                }
                if (maxGrade > 22)
                {
                    maxGrade = 22;
                }
            }
            if (!Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("canBackup"))
            {
                Singleton<GlobalDataMgr>.Instance.commonInt.Add("canBackup", maxGrade);
            }
            else
            {
                Singleton<GlobalDataMgr>.Instance.commonInt["canBackup"] = maxGrade;
            }
        }
        // Notices fire when year mod the interval is 1, so an interval of 10 gives years 11, 21,
        // 31.
        if (year % Singleton<GlobalDataMgr>.Instance.diziReload == 1)
        {
            string text = "有新的弟子申请入门";
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, text);
        }
        if (year % Singleton<GlobalDataMgr>.Instance.storeReload == 1)
        {
            string text = "仙市物品更新了";
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, text);
        }
        // Ids of roles that reach their lifespan are collected here and die after the loop.
        List<int> itemList = new List<int>();
        bool isBad = false;
        int sumMoney = 0;//弟子薪水
        int caiLiao = 0;//人族弟子收入收入

        //更新每个人的年龄
        foreach (var r in Singleton<GlobalDataMgr>.Instance.roleIndex)
        {
            Role role = r.Value;
            // Every role in the index ages one year, in all gangs.
            role.age++;

            //成年 加入仙盟
            if (role.age == 18 && role.SuoShu == -1)
            {
                // Unaffiliated roles (SuoShu -1) are handed to our gang at exactly 18.
                string text = "【" + role.name + "】 成年了";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, text);
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].join(role);
            }

            if (role.SuoShu == Gangs.OUR_GANG_ID)
            {
                //人族
                if (role.age + 3 >= role.maxAge)
                {
                    // The lifespan pill is tried only when autoXumin is on, because of
                    // short-circuiting. The warning shows when that is off or the pill fails, and
                    // only while age is below maxAge: age 98 of 100 reports 2 years.
                    if ((!role.autoXumin || !Singleton<GlobalUiMgr>.Instance.infoJs.ageDanUse(role ,true) ) && role.age != role.maxAge && role.age < role.maxAge)
                    {
                        string text = "【" + role.name + "】只剩" + (role.maxAge - role.age) + "年寿命";
                        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, text);
                    }    
                }

                // Salary is looked up by grade. When RedMoney returns false, relation drops 5, and
                // below -50 the role leaves unless its work is 9.
                int money = Singleton<GlobalDataMgr>.Instance.heroMoney[role.grade];
                if (Singleton<GlobalDataMgr>.Instance.RedMoney(money))
                {
                    sumMoney += money;
                }
                else
                {
                    role.Relate = role.Relate - 5;
                    isBad = true;
                    if (role.Relate < -50 && role.work != 9)
                    {
                        Singleton<GlobalDataMgr>.Instance.gangs[role.SuoShu].quit(role);
                        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, "【" + role.name + "】对门派欠薪做法不满，选择离开");
                    }
                }
                int zhanli = role.getZhanLi();
                // Integer division: a combat power of 400 adds 5 materials, and anything under 80
                // adds nothing.
                caiLiao += zhanli / 80;
            }
            // Checked for every role after aging; age equal to maxAge counts as death.
            if (role.age >= role.maxAge)
            {
                //死亡
                itemList.Add(role.id);
            }
        }
        // Reports the year that just ended, since oneYear runs in the first month of the new one.
        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, "第"+(year - 1)+"年弟子俸禄支出 -" + sumMoney);
        //播报
        if (Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].comeFrom == "器宗")
        {
            // Origin 器宗 raises the total by 30%, truncated, so 10 becomes 13.
            caiLiao = (int)(caiLiao * 1.3);
        }
        if (caiLiao > 0)
        {
            Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"] += caiLiao;
            string text = "弟子在外除魔卫道，本年上缴兽丹 +" + caiLiao;
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, text);
        }
        if (isBad)
        {
            string text = "门派入不敷出，弟子们开始抱怨";
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, text);
        }
        // The ContainsKey check skips ids no longer in the index.
        foreach (var v in itemList)
        {
            if (Singleton<GlobalDataMgr>.Instance.roleIndex.ContainsKey(v))
            {
                Singleton<GlobalDataMgr>.Instance.roleIndex[v].dead();
            }
        }

        int gameMode = PlayerPrefs.GetInt("gameMode");
        // Runs in years 16, 36, 56 and so on, for gangs with id above 1 other than the nest.
        if (year % 20 == 16)
        {//威望逐渐降低
            foreach (var d in Singleton<GlobalDataMgr>.Instance.gangs)
            {
                Gangs gang = d.Value;
                if (gang.id <= 1 || gang.id == Gangs.MONSTER_NEST_ID)
                    continue;
                // In modes 1 and above, each pupil of those gangs gains 30 years of lifespan.
                if (gameMode >= 1)
                {
                    foreach (var pid in d.Value.pupils)
                    {
                        Singleton<GlobalDataMgr>.Instance.roleIndex[pid].maxAge += 30;
                    }
                }
                
                //边境缘故
                if (UnityEngine.Random.Range(0, 100) >= 80)
                {
                    // Random.Range(0,100) yields 0 to 99, so this is a 20% roll. A gang with
                    // relation below 80 loses 10, and the return ends oneYear, so at most one gang
                    // is hit per such year and gangs after it skip the lifespan bonus.
                    if (gang.waiJiao < 80)
                    {
                        int add = -10;
                        gang.changeWaiJiao(add);
                        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, "<" + gang.name + "> 与我派边境发生摩擦，关系降低" + add);
                        return;
                    }
                }
            }
        }
    }

    void updateView()
    {
        // Skipped while paused, so the header keeps its last values.
        if (Singleton<GlobalDataMgr>.Instance.stopTime)
        {
            return;
        }
        try
        {
            // Pupil count is shown against a fixed 30.
            textPupil.text = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils.Count + "/30";
            Dictionary<string, int> commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
            // Unassigned population is people minus the five job counts: 50 - 10 - 8 - 5 - 3 - 2
            // gives 22.
            int work = commonInt["people"] - commonInt["yaoShan"] - commonInt["lingKuang"] - commonInt["fuMo"] - commonInt["danFang"] - commonInt["qiFang"];
            textFollower.text = commonInt["people"] + "";
            textXianZhi.text = work.ToString();
            textCaoYao.text = "草药:" + Singleton<GlobalDataMgr>.Instance.commonInt["caoYao"];
            textLingShi.text = "灵石:" + Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"];
            textShouDan.text = "兽丹:" + Singleton<GlobalDataMgr>.Instance.commonInt["caiLiao"];

            setChallengeLv();
        }
        catch (Exception e)
        {
            // A missing commonInt key or an unset label only logs, and FixedUpdate carries on with
            // the clock.
            Debug.Log(e.Message);
        }
    }

    private void setChallengeLv()
    {
        string color = "white";
        int challengeLv = 0;
        if (Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("challengeLv"))
        {
            challengeLv = Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"];
        }
        // Bands: 0-1 white, 2-3 "#7fb80e", 4-5 blue, 6-7 purple, 8 yellow, 9 and up red; a missing
        // key counts as 0.
        if (challengeLv < 2)
        {
            color = "white";
        }
        else if (challengeLv < 4)
        {
            color = "#7fb80e";
        }
        else if (challengeLv < 6)
        {
            color = "blue";
        }
        else if (challengeLv < 8)
        {
            color = "purple";
        }
        else if(challengeLv < 9)
        {
            color = "yellow";
        }else{
            color = "red";
        }
        // Unity rich text; mode 0 shows the 休闲 label without a level.
        textLv.text = "<color=" + color + ">" + (PlayerPrefs.GetInt("gameMode") == 0 ? "休闲" : "挑战 " + challengeLv) + "</color>";
    }

    private void leiJie(Role r, int month)
    {
        // Tribulation happens only in month 4 of a year in which age is a multiple of 1000, and
        // only for our gang.
        if (month != 4)
        {
            return;
        }
        if (r.age % 1000 != 0)
        {
            return;
        }
        if (r.SuoShu == Gangs.OUR_GANG_ID)
        {
            int rate = 30;
            string[] buffName = new string[2]
            {
                "天命之子",
                "天谴之子"
            };
            rate += r.getCommontArr(buffName);
            // Random.Range(1,100) gives 1 to 99, and success needs a roll below rate. The base 30
            // therefore wins on 29 of 99 rolls, plus whatever getCommontArr adds for the two named
            // buffs. Failure calls zhanBai.
            if (UnityEngine.Random.Range(1, 100) < rate)
            {
                //渡劫成功
                string text = "【" + r.name + "】 轻松渡过雷劫";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, text);
            }
            else
            {
                //渡劫失败
                string text = "【" + r.name + "】 经历了雷劫";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, text);
                r.zhanBai();
            }
        }
    }


    /// <summary>
    /// 修行
    /// </summary>
    /// <param name="r"></param>
    /// <param name="type"></param>
    void study(Role r, int type)
    {
        // Roles under 18 gain nothing.
        if (r.age < 18)
        {
            return;
        }
        int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
        int gameMode = PlayerPrefs.GetInt("gameMode");
        // Our gang, and every role in mode 0, gain only getXiShou. Other gangs in challenge modes
        // get month/120 + 5 extra, so month 600 adds 10.
        if (r.SuoShu == Gangs.OUR_GANG_ID || gameMode < 1)
        {
            r.lingqi += r.getXiShou();
        }
        else
        {
            r.lingqi += r.getXiShou() + month / 120 + 5;
        }

        // Passing the grade's cap resets lingqi to 0 and spends it on one breakthrough roll.
        if (r.lingqi > Singleton<GlobalDataMgr>.Instance.maxLingQi[r.grade])
        {
            r.lingqi = 0;
            int add = 0;
            if (r.SuoShu != Gangs.OUR_GANG_ID && gameMode > 0)
            {
                // The rival bonus grows with time and shrinks with grade squared: month 900 at
                // grade 2 gives 9 - 4 = 5, and negative results become 0.
                add = month / 100 - r.grade * r.grade;
                if (add < 0)
                {
                    add = 0;
                }
            }
            // Random.Range(0,100) gives 0 to 99, and success needs a roll of at most getTupo() +
            // add, so a total of 30 wins 31 of 100 rolls. Failure adds 2 through addTupo and is
            // announced only for our gang.
            if (UnityEngine.Random.Range(0, 100) <= r.getTupo() + add)
            {
                //突破成功
                r.upGrade();
            }
            else
            {
                //突破失败
                int bf = 2;
                r.addTupo(bf);
                if (r.SuoShu == Gangs.OUR_GANG_ID)
                {
                    string text = "【" + r.name + "】 突破失败，下次突破率提升" + bf;
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, text);
                }
            }
        }
    }

    /// <summary>
    /// 右侧作为主面板 一些组件的切换按钮
    /// </summary>
    /// <param name="tag"></param>
    public void openView(int tag)
    {
        // Both panels are hidden first, so every tag, unknown ones included, clears them; tags 1
        // to 8 then open one view with its mode argument.
        Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
        Singleton<GlobalUiMgr>.Instance.infoJs.hide();
        switch (tag)
        {
            case 1://历史列表
                Singleton<GlobalUiMgr>.Instance.rankJs.showRank(2);
                return;
            case 2://招募弟子
                Singleton<GlobalUiMgr>.Instance.pupilsJs.showNew();
                return;
            case 3://弟子名单
                Singleton<GlobalUiMgr>.Instance.pupilsJs.show(0);
                return;
            case 4://洞府藏宝
                Singleton<GlobalUiMgr>.Instance.StorehouseJs.show(1);
                return;
            case 5://储物袋
                Singleton<GlobalUiMgr>.Instance.StorehouseJs.show(3);
                return;
            case 6://天地历险
                Singleton<GlobalUiMgr>.Instance.lianYinJs.show(1);
                return;
            case 7://福地历险
                Singleton<GlobalUiMgr>.Instance.lianYinJs.show(2);
                return;
            case 8://游戏设置
                Singleton<GlobalUiMgr>.Instance.settingJs.show();
                return;
            default:
                return;
        }
    }

    public void ClearData()
    {
        // Nothing resets unless the alert's callback runs. It then sets mode 0, removes every
        // message past the first two children, resets the clock and welcome menu and closes
        // settings.
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("确定重新开始？(点击灰色区域取消)",()=>
        {
            PlayerPrefs.SetInt("gameMode", 0);
            destroyInfo(0);
            initData();
            Singleton<GlobalUiMgr>.Instance.settingJs.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 游戏退出进行保存
    /// </summary>
    void OnApplicationQuit()
    {
        // Saving also runs on quit, besides on pause and the month-9 autosave.
        Singleton<GlobalSaveMgr>.Instance.SaveGame();
        Debug.Log("程序退出");
    }
}
