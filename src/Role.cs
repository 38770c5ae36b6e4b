/*
 * Role holds one character's aptitudes, age, grade, relationship ids and the string lists lingGen,
 * teXing and skills, serialized with Newtonsoft.Json. The SuoShu and Relate wrappers are
 * JsonIgnore'd, so only their backing fields are saved. A role is built by initData for a random
 * new member, by load from a RoleData, by copy, or by getTempRole/getRole. Derived stats start
 * from grade and the four aptitudes and are then passed through setAttrUp, which applies
 * numeric-typed modifiers from equip, teXing, passive skills and xianSkill. Shared state lives in
 * the GlobalDataMgr and GlobalStoreMgr singletons: gangs, roleIndex, commonInt, level tables and
 * the preload dictionaries. SuoShu, changeWork and dead keep those registries in step with the
 * role's own fields.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Newtonsoft.Json;

public class Role
{

    /// <summary>
    /// Key used in gang pupils lists, roleIndex and the commonInt "work" slots.
    /// </summary>
    public int id;
    public string name;
    public int age;
    public int maxAge;
    public bool autoXumin;
    public int gender;
    public int win;
    public int loss;
    /// <summary>
    /// Raw gang id. Writing this field directly, as load does, leaves the gangs' pupils lists
    /// untouched; use SuoShu to keep them in sync.
    /// </summary>
    public int suoShu;
    /// <summary>
    /// Index into getWork's 10 labels and the suffix of the commonInt key "work"+work; 0 holds no
    /// slot.
    /// </summary>
    public int work;
    /// <summary>
    /// Index into gradeInfo, upChance, maxYear and baseZhanli, ranging from 0 to 27
    /// (gradeInfo.Length - 1, the same as maxLv). Each three grades form one realm: (grade-1)/3.
    /// </summary>
    public int grade;
    public int lingqi;
    /// <summary>
    /// Only addTupo and RedTupo clamp this, to 2–100; direct assignments do not.
    /// </summary>
    public int tuPo;
    /// <summary>
    /// Set from the lingGen count: 1→45, 2→30, 3→20, 4→15, 5→10. It is read through getXiShou.
    /// </summary>
    public float xiShou;
    public int qili;
    public int tiZhi;
    public int wuXing;
    public int xingYun;
    /// <summary>
    /// father, mother, master and spouse hold role ids; dead treats values of 0 or less as no
    /// relation.
    /// </summary>
    public int father;
    public int mother;
    public int master;
    public int spouse;

    /// <summary>
    /// 28 labels: index 0 is the pre-grade state, then three sub-stages per realm. The last three
    /// are the top grades, which canTupo stops at.
    /// </summary>
    private string[] gradeInfo = new string[]{
        "未成年",
        "炼气前期","炼气中期","炼气后期",
        "筑基前期","筑基中期","筑基后期",
        "金丹前期","金丹中期","金丹后期",
        "元婴前期","元婴中期","元婴后期",
        "出窍前期","出窍中期","出窍后期",
        "洞虚前期","洞虚中期","洞虚后期",
        "大乘前期","大乘中期","大乘后期",
        "渡劫前期","渡劫中期","渡劫后期",
        "◥人仙前期◤", "◥人仙中期◤", "◥人仙后期◤" };



    /// <summary>
    /// lingGen entries are matched against SkillElement.ToString() in learnSkill and by element
    /// name in addTexing.
    /// </summary>
    public List<string> lingGen = new List<string>();
    public List<string> teXing = new List<string>();
    public List<string> skills = new List<string>();
    public List<int> children = new List<int>();
    public List<int> pupils = new List<int>();
    public List<int> friends = new List<int>();
    public List<int> enemies = new List<int>();

    [JsonIgnore]
    public int SuoShu
    {
        get
        {
            return suoShu;
        }
        // Moves the id from the old gang's pupils to the new one's. When gangs is null, only the
        // field is set. The target gang must already be a key in gangs for the final indexer to
        // work. Re-setting the same gang removes the id once and adds it once, so the list does
        // not gain a duplicate.
        set
        {
            if (Singleton<GlobalDataMgr>.Instance.gangs == null)
            {
                suoShu = value;
                return;
            }
            if (Singleton<GlobalDataMgr>.Instance.gangs.ContainsKey(suoShu))
            {
                Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[suoShu];
                if (g.pupils.Contains(id))
                {
                    g.pupils.Remove(id);
                }
            }
            suoShu = value;
            Singleton<GlobalDataMgr>.Instance.gangs[suoShu].pupils.Add(id);
        }
    }
    public int relate;

    [JsonIgnore]
    public int Relate
    {
        get
        {
            return relate;
        }
        // Clamps to −100..100, the range the relation thresholds in the help text refer to.
        set
        {
            relate = value;
            if (relate > 100)
            {
                relate = 100;
            }
            if (relate < -100)
            {
                relate = -100;
            }
        }
    }
    public float battleStatus = 1;

    public int jingxiangChallenge;
    public string xianSkill;
    public string equip;


    /// <summary>
    /// tuPo passed through attribute type 208, with the float result truncated.
    /// </summary>
    public int getTupo()
    {
        return (int)setAttrUp(208, tuPo);
    }


    /// <summary>
    /// Only a role with age 0 is rolled. This guard also makes getTempRole and getRole skip
    /// rerolling an existing role. createLinggen must run before addTexing, because trait rolls
    /// depend on lingGen.
    /// </summary>
    public void initData()
    {

        if (age > 0) return;
        lingqi = 0;
        grade = 1;
        tuPo = Singleton<GlobalDataMgr>.Instance.upChance[grade];
        relate = 0;
        createLinggen();

        addTexing();

        // Unity's integer Range excludes its maximum, so maxAge is 51–59 before attribute 201 and
        // age is 19–24.
        maxAge = 50 + UnityEngine.Random.Range(1, 10);
        maxAge = (int)setAttrUp(201, maxAge);

        age = 18 + UnityEngine.Random.Range(1, 7);


        initZiZhi();
        gender = UnityEngine.Random.Range(0, 2);
        name = Singleton<Tool>.Instance.getRandName(gender);
    }

    /// <summary>
    /// The upper bound is exclusive, so the defaults give 1–79 for each aptitude.
    /// </summary>
    public void initZiZhi(int min = 1, int max = 80)
    {
        qili = UnityEngine.Random.Range(min, max);
        tiZhi = UnityEngine.Random.Range(min, max);
        wuXing = UnityEngine.Random.Range(min, max);
        xingYun = UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Fills a fresh role from RoleData. The lists are appended to, not replaced, and lingqi
    /// restarts at 0. id and the relationship ids are not read from rd.
    /// </summary>
    public void load(RoleData rd)
    {
        if (age > 0) return;
        name = rd.roleName;
        lingqi = 0;
        grade = rd.grade;
        tuPo = rd.tuPo;
        relate = rd.relate;


        foreach (string lg in rd.lingGen)
        {
            lingGen.Add(lg);
        }

        foreach (string tx in rd.teXing)
        {
            teXing.Add(tx);
        }
        foreach (string ski in rd.skills)
        {
            skills.Add(ski);
        }


        maxAge = rd.maxAge;
        age = rd.age;
        qili = rd.qili;
        tiZhi = rd.tiZhi;
        wuXing = rd.wuXing;
        xingYun = rd.xingYun;
        gender = rd.gender;

        // A lingGen count outside 1–5 leaves xiShou at its previous value.
        switch (lingGen.Count)
        {
            case 1:
                xiShou = 45;
                break;
            case 2:
                xiShou = 30;
                break;
            case 3:
                xiShou = 20;
                break;
            case 4:
                xiShou = 15;
                break;
            case 5:
                xiShou = 10;
                break;
        }

        if (rd.equip != null || rd.equip != "")
        {
            equip = rd.equip;
        }
        xianSkill = rd.xianSkill;

        // A suoShu of 0 in the data keeps the current value. Assignment goes to the field, so no
        // gang pupils list changes.
        if (rd.suoShu != 0)
        {
            suoShu = rd.suoShu;
        }
    }

    /// <summary>
    /// Builds a new Role with its own list instances. Only the fields assigned below are carried
    /// over. id, gang, work, relationships and xianSkill keep their defaults, and lingqi is 0.
    /// </summary>
    public Role copy()
    {

        Role newRole = new Role();
        newRole.name = name;
        newRole.lingqi = 0;
        newRole.grade = grade;
        newRole.tuPo = tuPo;
        newRole.relate = relate;


        foreach (string lg in lingGen)
        {
            newRole.lingGen.Add(lg);
        }

        foreach (string tx in teXing)
        {
            newRole.teXing.Add(tx);
        }

        foreach (string ski in skills)
        {
            newRole.skills.Add(ski);
        }

        newRole.maxAge = maxAge;
        newRole.age = age;
        newRole.qili = qili;
        newRole.tiZhi = tiZhi;
        newRole.wuXing = wuXing;
        newRole.xingYun = xingYun;
        newRole.gender = gender;


        switch (lingGen.Count)
        {
            case 1:
                newRole.xiShou = 45;
                break;
            case 2:
                newRole.xiShou = 30;
                break;
            case 3:
                newRole.xiShou = 20;
                break;
            case 4:
                newRole.xiShou = 15;
                break;
            case 5:
                newRole.xiShou = 10;
                break;
        }

        if (equip != null || equip != "")
        {
            newRole.equip = equip;
        }


        return newRole;
    }

    /// <summary>
    /// Rebuilds teXing from scratch, capped at 3 entries. The first phase, unlocked once month
    /// exceeds 120, rolls traits tied to lingGen elements and gender. The second phase walks every
    /// preloaded feature. Rarity-5 features only become eligible once month reaches 240. Each roll
    /// succeeds for Range(1,100) values 1–5, about 5 in 99.
    /// </summary>
    public void addTexing()
    {
        teXing = new List<string>();
        int txCount = 0;
        int chance = 6;
        // Names reserved for the first phase, which the second phase skips so it cannot duplicate
        // them.
        List<string> lingGenTexing = new List<string>{
            "灵脉嗅觉",
            "玄龟血脉",
            "海之子",
            "风之子",
            "土生木",
            "炼丹术士",
            "火之力",
            "凤凰血脉",
            "天命之子",
            "夔牛血脉",
            "快男",
            "持久"
        };


        int month = Singleton<GlobalDataMgr>.Instance.commonInt["month"];
        if (month > 120)
        {

            if (txCount < 3 && lingGen.Contains("土") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "灵脉嗅觉", "玄龟血脉" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }

            if (txCount < 3 && lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "海之子" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }


            if (txCount < 3 && lingGen.Contains("风") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "风之子" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }


            // Needs both 土 and 水 present, so a role with both takes this roll as well as the two
            // single-element rolls.
            if (txCount < 3 && lingGen.Contains("土") && lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "土生木" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }

            if (txCount < 3 && lingGen.Contains("火") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "炼丹术士", "火之力", "凤凰血脉" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }


            if (txCount < 3 && lingGen.Contains("雷") && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "天命之子", "夔牛血脉" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }

            if (txCount < 3 && gender == 1 && UnityEngine.Random.Range(1, 100) < chance)
            {
                string[] assets = new string[] { "快男", "持久" };
                int randIndex = UnityEngine.Random.Range(0, assets.Length);
                teXing.Add(assets[randIndex]);
                txCount++;
            }
        }

        foreach (KeyValuePair<string, FeatureBase> kv in Singleton<GlobalStoreMgr>.Instance.preloadFeature)
        {
            string fName = kv.Value.Name;

            // The roll happens before canGet and the exclusion list are checked, so a failed
            // eligibility check still consumes that feature's chance.
            if (month >= 240 || kv.Value.ItemRarity != 5)
            {
                if (UnityEngine.Random.Range(1, 100) < chance && txCount < 3)
                {
                    if (!lingGenTexing.Contains(fName) && kv.Value.canGet)
                    {
                        teXing.Add(fName);
                        txCount++;
                    }
                }
            }
        }




    }

    /// <summary>
    /// Moves this role into job slot type. The slot's previous holder is reset to work 0, this
    /// role's old slot is cleared, and then both sides point at each other. The pupils panel is
    /// then hidden.
    /// </summary>
    public void changeWork(int type)
    {
        int holderId = Singleton<GlobalDataMgr>.Instance.commonInt["work" + type];
        if (holderId > 0)
        {
            Singleton<GlobalDataMgr>.Instance.roleIndex[holderId].work = 0;
        }

        if (work > 0)
        {
            Singleton<GlobalDataMgr>.Instance.commonInt["work" + work] = 0;
        }

        work = type;

        Singleton<GlobalDataMgr>.Instance.commonInt["work" + type] = id;
        Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
    }


    /// <summary>
    /// xiShou after attribute 202, truncated to int.
    /// </summary>
    public int getXiShou()
    {
        return (int)setAttrUp(202, xiShou);
    }

    /// <summary>
    /// Order matters: the role leaves its gang and xieRen runs before it is dropped from roleIndex,
    /// or moved to 鬼王宗 (gang 100) in game mode 4.
    /// </summary>
    public void dead()
    {

        // The role's current gang must exist in gangs. Removal from pupils and xieRen happen
        // before any move to gang 100 or removal from roleIndex.
        Gangs g = Singleton<GlobalDataMgr>.Instance.gangs[suoShu];
        g.pupils.Remove(id);
        g.xieRen(this);

        if (spouse > 0)
        {
            Role spou = Singleton<GlobalDataMgr>.Instance.getRole(spouse);
            if (spou != null && spou.suoShu == Gangs.OUR_GANG_ID)
            {
                // Range(1,100) < 40 succeeds for 39 of 99 values. Only a living spouse in our gang
                // is affected, losing 10 tuPo but never dropping below 2.
                if (UnityEngine.Random.Range(1, 100) < 40)
                {
                    spou.RedTupo(10);
                    string str = "【" + spou.name + "】 因仙侣的离去心境混乱，突破率降低";
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, str);
                }
            }
        }

        if (UnityEngine.PlayerPrefs.GetInt("gameMode") == 4)
        {
            Singleton<GlobalDataMgr>.Instance.gangs[100].join(this);
        }
        else
        {
            Singleton<GlobalDataMgr>.Instance.roleIndex.Remove(id);
        }

        if (SuoShu == Gangs.OUR_GANG_ID)
        {
            string str = "【" + name + "】 仙逝了";
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, str);
        }

    }

    /// <summary>
    /// Applies post-defeat injuries to maxAge and returns their severity: 0 none, 1 light, 2 heavy,
    /// 3 fatal. The roll i is 0–99.
    /// </summary>
    public int zhanBai()
    {
        int result = 0;
        int i = UnityEngine.Random.Range(0, 100);
        int oldMaxAge = maxAge;
        int extraReduce = 0;

        if (UnityEngine.PlayerPrefs.GetInt("gameMode") == 3)
        {
            extraReduce = 15;
        }

        // Assigned after the game-mode check, so gang membership overrides mode 3's 15.
        if (suoShu == Gangs.MONSTER_NEST_ID)
        {
            extraReduce = 40;
        }


        // Rolls 0–4 are fatal. They cap remaining life at 3 years and never raise maxAge.
        if (i < 5)
        {
            //性命攸关
            if (maxAge > age + 3)
            {
                maxAge = age + 3;
            }

            if (SuoShu == Gangs.OUR_GANG_ID)
            {
                string str = "【" + name + "】 受了致命伤,仅剩3年寿命";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, str);
            }

            result = 3;
        }
        else if (i < 10 + extraReduce)
        {
            //受了重伤
            int reduceAges = maxAge / 5;
            maxAge -= reduceAges;
            if (SuoShu == Gangs.OUR_GANG_ID)
            {
                string str = "【" + name + "】 受了重伤,寿命大量降低";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, str);
            }



            result = 2;
        }
        else if (i < 40 + extraReduce)
        {
            //受了轻伤
            int reduceAges = maxAge / 10;
            maxAge -= reduceAges;
            if (SuoShu == Gangs.OUR_GANG_ID)
            {
                string str = "【" + name + "】 受了轻伤,寿命轻微降低";
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_WARRING, str);
            }
            result = 1;
        }




        // Applies when the loss left two years or fewer but the role had more than three before,
        // which rules out the fatal branch's own age+3. Example: age 100, maxAge 110, a heavy loss
        // gives 88, and this branch sets maxAge to 102. autoXumin is tried first, and the notice
        // is shown only if that is off or ageDanUse returns false.
        if (age + 2 >= maxAge && age + 3 < oldMaxAge)
        {
            maxAge = age + 2;
            if (SuoShu == Gangs.OUR_GANG_ID)
            {
                if (!autoXumin || !Singleton<GlobalUiMgr>.Instance.infoJs.ageDanUse(this, true))
                {
                    string str = "【" + name + "】 危在旦夕，只剩2年寿命";
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, str);
                }
            }
        }

        return result;
    }


    /// <summary>
    /// Combat power: baseZhanli[grade] × (100 + average aptitude)/100 × sRate, truncated. Example:
    /// base 1000, average 50, skill rarities 3,3,5 → sRate 1.15×1.3 = 1.495, giving 1500 × 1.495 =
    /// 2242.
    /// </summary>
    public int getZhanLi()
    {
        int avgZiZhi = (qili + tiZhi + xingYun + wuXing) / 4;

        //去重
        Dictionary<int, int> skillR = new Dictionary<int, int>();
        // Skills count once per distinct rarity, each adding (rarity−1)×7.5%. Every teXing entry
        // counts without deduplication, and rarity 6 multiplies by a further 5.
        double sRate = 1;
        foreach (string s in skills)
        {
            RoleSkill rs = Singleton<GlobalStoreMgr>.Instance.preloadSkill[s];
            if (!skillR.ContainsKey(rs.ItemRarity))
            {
                sRate *= (rs.ItemRarity - 1) * 7.5 / 100 + 1;
                skillR[rs.ItemRarity] = 1;
            }

        }
        foreach (string s in teXing)
        {
            // Dumps all known feature keys and the unknown name before the lookup that follows.
            if (!Singleton<GlobalStoreMgr>.Instance.preloadFeature.ContainsKey(s))
            {
                string keys = "";
                foreach (KeyValuePair<string, FeatureBase> kv in Singleton<GlobalStoreMgr>.Instance.preloadFeature)
                {
                    keys += kv.Key + ",";
                }
                Debug.Log(keys);
                Debug.LogError("特性错误：" + s);
            }
            FeatureBase f = Singleton<GlobalStoreMgr>.Instance.preloadFeature[s];
            sRate *= (f.ItemRarity - 1) * 7.5 / 100 + 1;
            if (f.ItemRarity == 6) sRate *= 5;

        }

        // Equipment multiplies by 1 + 0.15 × rarity.
        if (!String.IsNullOrEmpty(equip))
        {
            Item e = Singleton<GlobalStoreMgr>.Instance.preloadDic[equip];
            sRate *= e.ItemRarity * 0.15 + 1;
        }
        return (int)((double)Singleton<GlobalDataMgr>.Instance.baseZhanli[grade] * (100 + avgZiZhi) / 100 * sRate);
    }

    /// <summary>
    /// A curGrade other than −1 overwrites grade itself before the lookup. re is the realm index
    /// passed with the label to renderString; for example, grade 10 gives 3.
    /// </summary>
    public string getJingJie(int curGrade = -1)
    {
        if (curGrade != -1) grade = curGrade;
        int re = (grade - 1) / 3;
        if (re < 0)
        {
            re = 0;
        }

        return Singleton<GlobalDataMgr>.Instance.renderString(gradeInfo[grade], re);
    }

    /// <summary>
    /// Attack = (L×8 + floor(L/3)²×10 + 10) × (qili+100)/100 × (wuXing/3+100)/100, where L =
    /// grade−1 is clamped at 0 and wuXing/3 uses integer division. Above L 23 the per-level factor
    /// becomes 14. Example: grade 10, qili 50, wuXing 30 → 172 × 1.5 × 1.1 = 283.8, which becomes
    /// 283 after attribute 101.
    /// </summary>
    public int GetAtk()
    {
        decimal levelFloor = grade - 1;
        if (levelFloor < 0)
        {
            levelFloor = 0;
        }
        decimal atkTemp = (levelFloor * 8 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 10 + 10) * (qili + 100) / 100 * (wuXing / 3 + 100) / 100;
        if (levelFloor > 23)
        {
            atkTemp = (levelFloor * 14 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 10 + 10) * (qili + 100) / 100 * (wuXing / 3 + 100) / 100;
        }

        atkTemp = (int)setAttrUp(101, (float)atkTemp);

        return Convert.ToInt32(atkTemp);
    }

    /// <summary>
    /// Same curve as GetAtk but scaled by (tiZhi+100)/110 and wuXing/2. L is not clamped here:
    /// grade 0 gives L −1 and floor(−1/3) = −1, so the base is −8 + 10 + 10 = 12.
    /// </summary>
    public int GetDef()
    {
        decimal levelFloor = grade - 1;
        decimal defTemp = (levelFloor * 8 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 10 + 10) * (tiZhi + 100) / 110 * (wuXing / 2 + 100) / 100;
        if (levelFloor > 23)
        {
            defTemp = (levelFloor * 14 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 10 + 10) * (tiZhi + 100) / 110 * (wuXing / 2 + 100) / 100;
        }
        defTemp = (int)setAttrUp(102, (float)defTemp);
        return Convert.ToInt32(defTemp);
    }

    /// <summary>
    /// HP uses 130 per level and 95 per squared realm from a base of 100, rising to 450 per level
    /// above L 23. It scales by (tiZhi+100)/90 and wuXing/4.
    /// </summary>
    public int getHP()
    {
        decimal levelFloor = grade - 1;
        decimal hpTemp = (levelFloor * 130 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 95 + 100) * (tiZhi + 100) / 90 * (wuXing / 4 + 100) / 100;
        if (levelFloor > 23)
        {
            hpTemp = (levelFloor * 450 + (decimal)Math.Pow((double)(Math.Floor(levelFloor / 3)), 2) * 95 + 100) * (tiZhi + 100) / 90 * (wuXing / 4 + 100) / 100;
        }
        hpTemp = (int)setAttrUp(103, (float)hpTemp);
        return Convert.ToInt32(hpTemp);
    }
    /// <summary>
    /// Crit = 0.1 + xingYun×0.001 + realm×0.012, multiplied by 1.25 for grades 25 and up. Example:
    /// xingYun 50 at grade 10 → 0.186 before attribute 104.
    /// </summary>
    public float getCRI()
    {
        float re = 0.1f + xingYun * 0.001f + (float)(Math.Floor((grade - 1) / 3f) * 0.012f);
        if (grade > 24)
        {
            re *= 1.25f;
        }
        re = setAttrUp(104, re);

        return re;
    }

    /// <summary>
    /// Evasion starts at 0.05 + xingYun×0.0015 + realm×0.012. The gang must exist in gangs. The 幻岛
    /// bonus is added before the top-grade 1.25 multiplier, so it gets scaled too.
    /// </summary>
    public float getEVA()
    {
        float re = (float)(0.05 + xingYun * 0.0015 + Math.Floor((grade - 1) / 3f) * 0.012f);
        if (Singleton<GlobalDataMgr>.Instance.gangs[SuoShu].comeFrom == "幻岛")
        {
            re += 0.1f;

        }
        if (grade > 24)
        {
            re *= 1.25f;
        }

        re = setAttrUp(105, re);

        return re;
    }

    public int getCommontArr(string[] names)
    {
        int b = 0;
        foreach (string name in names)
        {
            b += getCommontValue(name);
        }
        return b;
    }

    /// <summary>
    /// Sums commonValue for a name that is the equipped item and/or held as a trait. A name in both
    /// places counts twice.
    /// </summary>
    public int getCommontValue(string name)
    {
        int a = 0;
        if (equip == name)
        {
            a += Singleton<GlobalStoreMgr>.Instance.preloadDic[name].commonValue;
        }
        if (teXing.Contains(name))
        {
            a += Singleton<GlobalStoreMgr>.Instance.preloadFeature[name].commonValue;
        }
        return a;
    }

    /// <summary>
    /// Integer scaling: value 200 with an efficiency of 65 gives 200 × 165 / 100 = 330.
    /// </summary>
    public int getChanLiang(int type, int value)
    {
        int lv = getXiaoLv(type);

        return value * (100 + lv) / 100;
    }

    /// <summary>
    /// Production types are offset by 200 into the attribute ids. baseRate is realm×50 +
    /// sub-stage×10 + 5, so grade 10 gives 155 and grade 1 gives 5. attrRate is how far modifiers
    /// move a base of 100; for example, ×1.5 adds 50.
    /// </summary>
    public int getXiaoLv(int type)
    {
        type += 200;
        //基础效率加成
        int baseRate = (grade - 1) / 3 * 50 + ((grade - 1) % 3) * 10 + 5;
        //属性加成
        int attrRate = (int)setAttrUp(type, 100) - 100;

        return baseRate + attrRate;
    }



    /// <summary>
    /// Returns early when canTupo refuses. Otherwise it resets lingqi, takes the new grade's
    /// upChance and adds that grade's maxYear. It tries one new skill while fewer than 6 are known.
    /// </summary>
    public void upGrade()
    {
        if (!canTupo()) return;
        lingqi = 0;
        grade++;
        tuPo = Singleton<GlobalDataMgr>.Instance.upChance[grade];
        maxAge += Singleton<GlobalDataMgr>.Instance.maxYear[grade];

        if (SuoShu == Gangs.OUR_GANG_ID)
        {
            string str = "【" + name + "】 成功突破到" + getJingJie();
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, str);
        }
        if (skills.Count < 6)
        {
            learnSkill();
        }
    }

    /// <summary>
    /// Never for monster-nest members or at the top grade. Grade 21 stays blocked until commonInt
    /// challengeLv reaches 11.
    /// </summary>
    bool canTupo()
    {
        //妖兽巢穴成员
        if (suoShu == Gangs.MONSTER_NEST_ID)
        {
            return false;
        }
        //人仙到头了
        else if (grade == gradeInfo.Length - 1)
        {
            return false;
        }
        else if (Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"] < 11 && grade == 21)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Adds maxYear[0..grade−1] on top of the existing maxAge. age is then about a fifth of the
    /// total, offset by −20..19.
    /// </summary>
    public void setMaxAge()
    {
        for (int i = 0; i < grade; i++)
        {
            maxAge += Singleton<GlobalDataMgr>.Instance.maxYear[i];
        }

        age = maxAge / 5 + UnityEngine.Random.Range(-20, 20);
    }
    /// <summary>
    /// Makes grade attempts, each skipped once skills.Count reaches count. A learnSkill attempt can
    /// add nothing, so fewer skills may result.
    /// </summary>
    public void learnSkills(int count = 6, int upRate = 0)
    {
        for (int i = 0; i < grade; i++)
        {
            if (skills.Count < count)
            {
                learnSkill(upRate);
            }
        }
    }

    /// <summary>
    /// Returns a newly created empty RoleSkill unless a skill was learned by a member of our gang.
    /// In that case it returns the preloaded asset.
    /// </summary>
    public RoleSkill learnSkill(int upRate = 0)
    {
        int skillGrade = grade + upRate;
        RoleSkill s = ScriptableObject.CreateInstance<RoleSkill>();
        List<string> excludeSkills = new List<string>{"反击","自爆","停顿"};

        // Thresholds out of 100; a lower roll reaches a higher tier. With skillGrade 10 and no skills
        // they are 80, 35, 4 and 1.67, so a roll of 3 gives rarity 4 and a roll of 90 gives
        // nothing. Only tiers 2–3 shrink as more skills are known.
        float rareFormat = skillGrade * 8f / (skills.Count + 1);
        float rareFormat2 = skillGrade * 3.5f / (skills.Count + 1);
        float rareFormat3 = skillGrade / 2.5f;
        float rareFormat4 = skillGrade / 6f;

        float rand = UnityEngine.Random.Range(0f, 100f);

        // The checks run in ascending tier and each overwrites the last, so the highest tier whose
        // threshold the roll is under wins.
        int rareRate = 0;
        if (rand <= rareFormat)
        {
            rareRate = 2;

        }
        if (rand <= rareFormat2)
        {
            rareRate = 3;

        }
        if (rand <= rareFormat3)
        {
            rareRate = 4;
        }
        if (rand <= rareFormat4)
        {
            rareRate = 5;
        }

        if (rareRate != 0)
        {
            List<RoleSkill> candidates = new List<RoleSkill>();

            foreach (KeyValuePair<string, RoleSkill> kv in Singleton<GlobalStoreMgr>.Instance.preloadSkill)
            {
                if (excludeSkills.Contains(kv.Key)) continue;


                if (suoShu != Gangs.OUR_GANG_ID && kv.Value.Name == "菊花宝典")
                {
                    continue;
                }

                // A skill must match a spirit root unless its element is 无.
                if (!lingGen.Contains(kv.Value.Element.ToString()) && kv.Value.Element != SkillElement.无)
                {
                    continue;
                }

                // Known skills are skipped, so a skill is never added twice. An empty candidate
                // list means nothing is learned.
                if (kv.Value.ItemRarity == rareRate && !skills.Contains(kv.Value.Name))
                {
                    candidates.Add(kv.Value);
                }
            }

            if (candidates.Count > 0)
            {
                string key = candidates[UnityEngine.Random.Range(0, candidates.Count)].Name;

                skills.Add(key);

                if (SuoShu == Gangs.OUR_GANG_ID)
                {
                    s = Singleton<GlobalStoreMgr>.Instance.preloadSkill[key];
                    string skillName = Singleton<GlobalDataMgr>.Instance.renderString(s.name, s.ItemRarity);
                    string str = "【" + name + "】 领悟了功法 " + skillName;
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, str);
                }
            }
        }
        return s;
    }



    /// <summary>
    /// Appends to lingGen without clearing it. The count roll of 0–98 gives 1 for 0–4, 2 for 5–14,
    /// 3 for 15–29, 4 for 30–49 and 5 for 50–98.
    /// </summary>
    void createLinggen()
    {
        int count;

        int rand = UnityEngine.Random.Range(0, 99);
        if (rand < 5)
        {
            count = 1;
        }
        else if (rand < 15)
        {
            count = 2;
        }
        else if (rand < 30)
        {
            count = 3;
        }
        else if (rand < 50)
        {
            count = 4;
        }
        else
        {
            count = 5;
        }

        // Each pass tries the five elements in a fixed order at 39/99 each, skipping any already
        // held. break leaves the whole loop once count is used up, so earlier elements are
        // favoured when count is small.
        do
        {

            if (!lingGen.Contains("土") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("土");
                count--;
                if (count < 1)
                {
                    break;
                }
            }

            if (!lingGen.Contains("风") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("风");
                count--;
                if (count < 1)
                {
                    break;
                }
            }


            if (!lingGen.Contains("水") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("水");
                count--;
                if (count < 1)
                {
                    break;
                }
            }


            if (!lingGen.Contains("火") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("火");
                count--;
                if (count < 1)
                {
                    break;
                }
            }


            if (!lingGen.Contains("雷") && UnityEngine.Random.Range(1, 100) < 40)
            {
                lingGen.Add("雷");
                count--;
                if (count < 1)
                {
                    break;
                }
            }
        }
        while (count > 0);

        switch (lingGen.Count)
        {
            case 1:
                xiShou = 45;
                break;
            case 2:
                xiShou = 30;
                break;
            case 3:
                xiShou = 20;
                break;
            case 4:
                xiShou = 15;
                break;
            case 5:
                xiShou = 10;
                break;
        }
    }

    /// <summary>
    /// work must be 0–9 to index this array.
    /// </summary>
    public string getWork()
    {
        string[] works = { "内门弟子", "空", "空", "灵矿长老", "药园长老", "伏魔长老", "炼丹长老", "炼器长老", "掌门继承人", "掌门" };
        return works[work];
    }


    public void addTupo(int v)
    {
        tuPo += v;

        if (tuPo > 100)
        {
            tuPo = 100;
        }
    }


    public void RedTupo(int v)
    {
        tuPo -= v;

        if (tuPo < 2)
        {
            tuPo = 2;
        }
    }

    /// <summary>
    /// Scales v by the master's 慈眉善目/冷漠 commonValues plus this role's 白眼狼, using integer division.
    /// Example: v 10 with a sum of 20 → 12, with −50 → 5. It writes the field directly, clamping
    /// only at 100. getMasterRole must return a role.
    /// </summary>
    public void addRelate(int v)
    {
        Role r = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].getMasterRole();
        string[] names = { "慈眉善目", "冷漠" };
        int rateSum = 0;
        int rate = r.getCommontArr(names);
        rateSum += rate;
        rateSum += getCommontValue("白眼狼");

        relate += v * (100 + rateSum) / 100;
        if (relate > 100) relate = 100;
    }

    /// <summary>
    /// Folds modifiers of one attribute type into value in a fixed order: equip, then teXing, then
    /// passive skills, then xianSkill. + and × apply in listing order, so 100 with +20 then ×1.5
    /// gives 180, but reversed gives 170. Any unknown name shows an exception tip and returns 0, so
    /// callers then get a stat of 0.
    /// </summary>
    public float setAttrUp(int type, float value)
    {
        if (!String.IsNullOrEmpty(equip))
        {
            if (!Singleton<GlobalStoreMgr>.Instance.preloadDic.ContainsKey(equip))
            {
                Singleton<GlobalUiMgr>.Instance.tipJs.showException("异常装备：" + equip);
                return 0;
            }
            // The equip entry is cast to EquipItem, so it must be one.
            EquipItem e = (EquipItem)Singleton<GlobalStoreMgr>.Instance.preloadDic[equip];
            foreach (ObjectAttribute a in e.Attribute)
            {
                if (a.type == type)
                {
                    OperatorStr o = a.operatorStr;
                    switch (o)
                    {
                        case OperatorStr.加:
                            value += a.value;
                            break;
                        case OperatorStr.乘:
                            value *= a.value;
                            break;
                    }
                }
            }
        }
        if (teXing.Count != 0)
        {
            foreach (string s in teXing)
            {
                if (!Singleton<GlobalStoreMgr>.Instance.preloadFeature.ContainsKey(s))
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showException("异常特性：" + s);
                    return 0;
                }
                FeatureBase f = Singleton<GlobalStoreMgr>.Instance.preloadFeature[s];
                foreach (ObjectAttribute a in f.Attribute)
                {
                    if (a.type == type)
                    {
                        OperatorStr o = a.operatorStr;
                        switch (o)
                        {
                            case OperatorStr.加:
                                value += a.value;
                                break;
                            case OperatorStr.乘:
                                value *= a.value;
                                break;
                        }
                    }
                }
            }
        }


        if (skills.Count != 0)
        {
            foreach (string s in skills)
            {
                if (!Singleton<GlobalStoreMgr>.Instance.preloadSkill.ContainsKey(s))
                {
                    Singleton<GlobalUiMgr>.Instance.tipJs.showException("异常技能：" + s);
                    return 0;
                }
                RoleSkill rs = Singleton<GlobalStoreMgr>.Instance.preloadSkill[s];

                // Only passive skills contribute; other skill types are ignored here.
                if (rs.type == SkillTypes.被动)
                {
                    foreach (ObjectAttribute a in rs.Attribute)
                    {
                        if (a.type == type)
                        {
                            OperatorStr o = a.operatorStr;
                            switch (o)
                            {
                                case OperatorStr.加:
                                    value += a.value;
                                    break;
                                case OperatorStr.乘:
                                    value *= a.value;
                                    break;
                            }
                        }
                    }
                }
            }
        }


        if (!String.IsNullOrEmpty(xianSkill))
        {
            if (!Singleton<GlobalStoreMgr>.Instance.preloadSkill.ContainsKey(xianSkill))
            {
                Singleton<GlobalUiMgr>.Instance.tipJs.showException("异常仙术：" + xianSkill);
                return 0;
            }
            RoleSkill rs = Singleton<GlobalStoreMgr>.Instance.preloadSkill[xianSkill];

            if (rs.type == SkillTypes.被动)
            {
                foreach (ObjectAttribute a in rs.Attribute)
                {
                    if (a.type == type)
                    {
                        OperatorStr o = a.operatorStr;
                        switch (o)
                        {
                            case OperatorStr.加:
                                value += a.value;
                                break;
                            case OperatorStr.乘:
                                value *= a.value;
                                break;
                        }
                    }
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Prepares this instance as a temporary role of the given grade, with age 0 and maxAge 30. It
    /// learns up to 6 skills and gets an id from setRoleId. It returns itself for chaining.
    /// </summary>
    public Role getTempRole(int grade)
    {
        initData();
        this.grade = grade;
        age = 0;
        maxAge = 30;
        learnSkills();
        Singleton<GlobalDataMgr>.Instance.setRoleId(this);

        return this;

    }

    /// <summary>
    /// Replaces teXing with up to 3 features of rarity at least level−1 (minimum 1), each rolled at
    /// 5+level in 99. It then raises every aptitude by addLevel plus 0..addLevel−1, capped at 100.
    /// Example: level 3 adds 12–23 to each.
    /// </summary>
    public void getRole(int level)
    {
        initData();

        int minRarity = level - 1;
        if (minRarity < 1) minRarity = 1;
        teXing = new List<string>();

        int txCount = 0;
        int chance = 5 + level;
        foreach (KeyValuePair<string, FeatureBase> kv in Singleton<GlobalStoreMgr>.Instance.preloadFeature)
        {
            string fName = kv.Value.Name;
            if (UnityEngine.Random.Range(1, 100) < chance && txCount < 3)
            {
                if (kv.Value.ItemRarity >= minRarity && kv.Value.canGet)
                {
                    teXing.Add(fName);
                    txCount++;
                }
            }
        }

        int addLevel = level * 4;

        qili += UnityEngine.Random.Range(0, addLevel) + addLevel;
        tiZhi += UnityEngine.Random.Range(0, addLevel) + addLevel;
        xingYun += UnityEngine.Random.Range(0, addLevel) + addLevel;
        wuXing += UnityEngine.Random.Range(0, addLevel) + addLevel;

        if (qili > 100) qili = 100;
        if (tiZhi > 100) tiZhi = 100;
        if (xingYun > 100) xingYun = 100;
        if (wuXing > 100) wuXing = 100;

    }

    /// <summary>
    /// Keeps every entry in txs and tops it up to 3 from the current traits not already in it, then
    /// adopts the caller's list object. A txs with 3 or more entries gets nothing added.
    /// </summary>
    public void setTexing(List<string> txs)
    {
        int txCount = txs.Count;
        foreach (string tx in teXing)
        {
            if (txCount < 3 && !txs.Contains(tx))
            {
                txs.Add(tx);
                txCount++;
                if (txCount == 3)
                {
                    break;
                }
            }
        }
        teXing = txs;
    }

    /// <summary>
    /// Pads sks with old skills it lacks until it reaches the old count, then adopts it. Example: 5
    /// old and 2 new gives up to 3 old skills appended.
    /// </summary>
    public void setSkill(List<string> sks)
    {
        int newCount = sks.Count;
        int oldCount = skills.Count;
        foreach (string sk in skills)
        {
            if (newCount < oldCount && !sks.Contains(sk))
            {
                sks.Add(sk);
                newCount++;
                if (newCount == oldCount)
                {
                    break;
                }
            }
        }
        skills = sks;
    }

    /// <summary>
    /// False when any trait has a rarity above 5. If the lookup throws, the exception is printed
    /// and true is returned.
    /// </summary>
    public bool canModify()
    {
        bool result = true;
        try
        {
            foreach (string t in teXing)
            {
                if (Singleton<GlobalStoreMgr>.Instance.preloadFeature[t].ItemRarity > 5)
                {
                    return false;
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return result;
        }
        return result;
    }

    /// <summary>
    /// Matches the highest grade index, gradeInfo.Length − 1.
    /// </summary>
    public static int maxLv = 27;



}
