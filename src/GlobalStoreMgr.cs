/*
 * Holds the lookup tables read from the Preload asset and the four counted item lists, storehouse
 * and market, keyed by item name. loadResources fills the tables and initSelf empties the lists
 * for a new game. Item counts pass through AddItem, removeItem and getItemNum, which all pick
 * their list with getItemType. The two ad callbacks finish a market claim or a backup recruitment
 * and report the result through GlobalUiMgr.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品管理：预加载的资源表，以及仓库与仙市的四个清单。
/// 清单类型：1 丹药 2 装备 3 仙市 4 秘籍与兽血（秘籍-X / 兽血-X）。
/// </summary>
public class GlobalStoreMgr : Singleton<GlobalStoreMgr>
{
    public Dictionary<string, Item> preloadDic = new Dictionary<string, Item>();
    public Dictionary<string, FeatureBase> preloadFeature = new Dictionary<string, FeatureBase>();
    public Dictionary<string, RoleSkill> preloadSkill = new Dictionary<string, RoleSkill>();
    public Dictionary<string, BattleState> preloadState = new Dictionary<string, BattleState>();
    public Dictionary<int, Boss> preloadBoss = new Dictionary<int, Boss>();
    public Dictionary<int, WorldEventBase> preloadEvent = new Dictionary<int, WorldEventBase>();

    public Dictionary<string, int> consumableList = new Dictionary<string, int>();
    public Dictionary<string, int> equipList = new Dictionary<string, int>();
    public Dictionary<string, int> ItemList = new Dictionary<string, int>();
    public Dictionary<string, int> otherList = new Dictionary<string, int>();

    /// <summary>
    /// 仙市里选中、等待免费获得的物品。
    /// </summary>
    public Item adItem;

    /// <summary>
    /// 从 Preload 资源读入所有物品、特性、技能、状态、首领与事件。
    /// </summary>
    public void loadResources()
    {
        Preload preload = Resources.Load<Preload>("Preload");
        preloadDic = new Dictionary<string, Item>();
        foreach (Item item in preload.preloadList)
        {
            // Keyed by display name; a later item with the same name replaces an earlier one.
            preloadDic[item.Name] = item;
        }
        preloadFeature = new Dictionary<string, FeatureBase>();
        foreach (FeatureBase f in preload.preloadFeature)
        {
            preloadFeature[f.Name] = f;
        }
        preloadSkill = new Dictionary<string, RoleSkill>();
        foreach (RoleSkill s in preload.preloadSkill)
        {
            // Skills and states are keyed by the asset's object name, not by a Name field.
            preloadSkill[s.name] = s;
        }
        preloadState = new Dictionary<string, BattleState>();
        foreach (BattleState s in preload.preloadState)
        {
            preloadState[s.name] = s;
        }
        preloadBoss = new Dictionary<int, Boss>();
        foreach (Boss b in preload.preloadBoss)
        {
            // init fills the boss's role data from its RoleData before it is stored under bossId.
            b.init();
            preloadBoss[b.bossId] = b;
        }
        preloadEvent = new Dictionary<int, WorldEventBase>();
        foreach (WorldEventBase e in preload.preloadEvent)
        {
            preloadEvent[e.id] = e;
        }
    }

    /// <summary>
    /// 新游戏：清空仓库与仙市。
    /// </summary>
    public void initSelf()
    {
        consumableList = new Dictionary<string, int>();
        equipList = new Dictionary<string, int>();
        ItemList = new Dictionary<string, int>();
        otherList = new Dictionary<string, int>();
    }

    public Dictionary<string, int> getItemType(int type)
    {
        switch (type)
        {
            case 1:
                return consumableList;
            case 2:
                return equipList;
            case 3:
                return ItemList;
            case 4:
                return otherList;
        }
        // Any other type gives null, so the add, remove and count methods that use it then fail on
        // the null list.
        return null;
    }

    public void AddItem(string name, int type = 1, int num = 1)
    {
        Dictionary<string, int> list = getItemType(type);
        if (list.ContainsKey(name))
        {
            // A repeated name adds to its count instead of making a second entry.
            list[name] += num;
        }
        else
        {
            list.Add(name, num);
        }
    }

    public void AddItem(Item item, int amount)
    {
        AddItem(item.Name, getItemListType(item), amount);
    }

    /// <summary>
    /// 数量减到 0 时从清单移除。
    /// </summary>
    public void removeItem(string name, int type, int num)
    {
        Dictionary<string, int> list = getItemType(type);
        // The name must already be in the list, since the dictionary indexer throws otherwise.
        list[name] -= num;
        if (list[name] <= 0)
        {
            list.Remove(name);
        }
    }

    public int getItemNum(int type, string name)
    {
        Dictionary<string, int> list = getItemType(type);
        if (list.ContainsKey(name))
        {
            return list[name];
        }
        return 0;
    }

    private int getItemListType(Item item)
    {
        switch (item.Type)
        {
            case ItemTypes.Consumable:
                return 1;
            case ItemTypes.Equip:
                return 2;
        }
        // Skill books and features both go to list 4; no item kind maps to the market list 3.
        return 4;
    }

    /// <summary>
    /// 仙市“免费获得”：选中的物品放入仓库并从仙市移除，时间继续。
    /// </summary>
    public void adCallback()
    {
        // The item goes to the storehouse list matching its kind and one copy leaves the market
        // list. Time resumes only after the storehouse view is refreshed.
        AddItem(adItem, 1);
        removeItem(adItem.name, 3, 1);
        Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, "获得了【" + adItem.Name + "】", false);
        adItem = null;
        Singleton<GlobalUiMgr>.Instance.StorehouseJs.RefreshItem();
        Singleton<GlobalUiMgr>.Instance.changeTimeStatus(1);
    }

    /// <summary>
    /// 天界支援：上界派来 canBackup 境界的弟子，用掉这次机会。
    /// </summary>
    public void adBackupCallback()
    {
        // The grade is read once, so every recruit gets it even though canBackup is cleared after
        // the first one joins.
        int grade = Singleton<GlobalDataMgr>.Instance.commonInt["canBackup"];
        for (int i = 0; i < 3; i++)
        {
            Role r = new Role();
            r.initData();
            r.grade = grade;
            r.setMaxAge();
            r.learnSkills();
            Singleton<GlobalDataMgr>.Instance.setRoleId(r);
            // Whether join took the recruit in is told afterwards only by SuoShu.
            Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].join(r);
            // 招募已满：没能加入的弟子不留在名册里，余下的也不再派
            if (r.SuoShu != Gangs.OUR_GANG_ID)
            {
                Singleton<GlobalDataMgr>.Instance.roleIndex.Remove(r.id);
                // Stops the loop: recruits who joined earlier stay, and the rest are not created.
                return;
            }
            Singleton<GlobalDataMgr>.Instance.commonInt["canBackup"] = 0;
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_GOOD, "上界派来了" + r.getJingJie() + "弟子【" + r.name + "】", false);
        }
    }
}
