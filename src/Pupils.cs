/*
 * Builds and fills one scrolling list of roles for several screens: the gang roster, appointments,
 * battle selection, contract choice, gifting, invitations, new applicants, children, and a ranking
 * of roles or gangs. Most screens gather roles from GlobalDataMgr, build a dictionary of title and
 * column header texts, and hand it to pupilsJs.showMgr together with a callback. showMgr stores
 * the headers in paramSet, the roles in list and the callback in playSelect, then showItem sorts
 * list and reuses or clones row objects under the scroll content. The sort choice is kept in
 * GlobalSetting.pulilsSort and shared with the dropdown, and tempRoleList is rebuilt to hold the
 * shown roles in display order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Pupils : BaseUI
{
    /// <summary>
    /// Signature of the callback a screen supplies for acting on a chosen role; the current one is
    /// held in playSelect.
    /// </summary>
    public delegate void selectRole(Role r);

    public selectRole playSelect;
    public Dropdown dropdown;
    /// <summary>
    /// Header texts and options from the last showMgr call; showItem passes them to every row, so
    /// chooseSort can redraw with the same headers.
    /// </summary>
    private Dictionary<string, string> paramSet;
    /// <summary>
    /// Roles currently shown. showItem sorts it in place, so when it refers to newDizi the global
    /// applicant list itself is reordered.
    /// </summary>
    private List<Role> list = new List<Role>();

    private void Start()
    {
        if (dropdown != null)
        {
            // Restores the saved sort choice into the dropdown so it matches the order showItem
            // will use.
            dropdown.value = Singleton<GlobalSetting>.Instance.pulilsSort;
        }
    }

    /// <summary>
    /// Lists every role of our gang with a combat power column; sel is passed through unchanged as
    /// the row callback.
    /// </summary>
    public void showShiZhe(selectRole sel = null)
    {
        playSelect = sel;
        Dictionary<string, string> data = new Dictionary<string, string>();
        transform.Find("menu").gameObject.SetActive(false);
        data["title"] = "选择一位签订契约";
        data["zizhi"] = "战力";
        data["equip"] = "装备";
        data["renMing"] = "操作";
        list = new List<Role>();
        foreach (int id in Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils)
        {
            Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            list.Add(role);
        }
        // Rendering goes through the shared pupilsJs instance, not necessarily this component.
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, list, sel);
    }

    public int getInviteValue(Role r)
    {
        // Base cost grows with combat power and the square of grade and falls with Relate, e.g.
        // zhanLi 100, grade 2, Relate 10 gives 2000 + 800 - 1000 = 1800.
        int value = r.getZhanLi() * 20 + r.grade * r.grade * 200 - r.Relate * r.grade * 50;
        // Integer division makes the multiplier step every three levels: challengeLv 0 to 2 keeps
        // 1800, 3 to 5 doubles it to 3600.
        value *= 1 + Singleton<GlobalDataMgr>.Instance.commonInt["challengeLv"] / 3;
        // A high Relate can push the sum below zero; the cost is floored at 0 instead.
        if (value < 0)
        {
            value = 0;
        }
        return value;
    }

    /// <summary>
    /// Candidates are friends of our pupils whose Relate is at least 20, taken only if they exist,
    /// belong to some other gang (not -1), have work below 9 and are not already listed.
    /// </summary>
    public void showInvite()
    {
        List<Role> candidates = new List<Role>();
        foreach (int id in Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils)
        {
            Role pupil = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            if (pupil.Relate >= 20)
            {
                foreach (int friendId in pupil.friends)
                {
                    Role friend = Singleton<GlobalDataMgr>.Instance.getRole(friendId);
                    if (friend != null && friend.SuoShu != Gangs.OUR_GANG_ID && friend.SuoShu != -1 && !candidates.Contains(friend) && friend.work < 9)
                    {
                        candidates.Add(friend);
                    }
                }
            }
        }
        // In game mode 4 every role of gang 0 is added as well, without the duplicate check used
        // above.
        if (PlayerPrefs.GetInt("gameMode") == 4)
        {
            foreach (int id in Singleton<GlobalDataMgr>.Instance.gangs[0].pupils)
            {
                Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
                candidates.Add(role);
            }
        }
        // Row callback: refuses monster-nest roles, charges the invite cost through RedMoney, and
        // only on a successful charge moves the role into our gang.
        playSelect = (Role role) =>
        {
            if (role.suoShu == Gangs.MONSTER_NEST_ID)
            {
                Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, "妖族无法招募", false);
                return;
            }
            int cost = getInviteValue(role);
            if (Singleton<GlobalDataMgr>.Instance.RedMoney(cost))
            {
                // Only gangs with an id above 1 lose 20 diplomacy points when one of their members
                // is taken.
                if (role.SuoShu > 1)
                {
                    int change = -20;
                    Gangs gang = Singleton<GlobalDataMgr>.Instance.gangs[role.SuoShu];
                    gang.changeWaiJiao(change);
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, "<" + gang.name + "> 与我派关系降低" + change, false);
                }
                Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].join(role);
                // Rebuilds the candidate list and redraws after the join.
                showInvite();
                return;
            }
            // Reached only when RedMoney reports the charge failed.
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NOTICE, "您没有足够的灵石", false);
        };
        list = candidates;
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["title"] = "邀请高忠诚度弟子的好友或仙侣加入我派";
        data["zizhi"] = "所需灵石";
        data["equip"] = "门派";
        data["renMing"] = "操作";
        data["menu"] = "1";
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, candidates, playSelect);
    }

    /// <summary>
    /// Replaces list with the roles looked up in roleIndex for each id, in id order.
    /// </summary>
    private void convertToList(List<int> ids)
    {
        list = new List<Role>();
        foreach (int id in ids)
        {
            Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            list.Add(role);
        }
    }

    public void showItemUse(selectRole sel = null)
    {
        convertToList(Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils);
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["title"] = "选择要赠予的弟子";
        data["zizhi"] = "职位";
        data["equip"] = "装备";
        data["renMing"] = "操作";
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, list, sel);
    }

    /// <summary>
    /// Applicant screen: reloadData may first replace the batch; accepting a role gives it an id,
    /// joins it to our gang, removes it from newDizi and redraws.
    /// </summary>
    public void showNew()
    {
        reloadData();
        playSelect = (Role role) =>
        {
            Singleton<GlobalDataMgr>.Instance.setRoleId(role);
            Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].join(role);
            Singleton<GlobalDataMgr>.Instance.newDizi.Remove(role);
            showNew();
        };
        // list refers to newDizi itself, so the removal in the callback shrinks what the redraw
        // shows.
        list = Singleton<GlobalDataMgr>.Instance.newDizi;
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["title"] = "入门审核(每" + Singleton<GlobalDataMgr>.Instance.diziReload + "年更新一批新的申请名单)";
        data["zizhi"] = "总资质";
        data["equip"] = "特性强度";
        data["renMing"] = "操作";
        data["menu"] = "1";
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, list, playSelect);
    }

    /// <summary>
    /// Adds canBackup as 0 when absent so the lookup below cannot fail; the backup call proceeds
    /// only when the value is positive.
    /// </summary>
    public void tianJieZhiYuan()
    {
        if (!Singleton<GlobalDataMgr>.Instance.commonInt.ContainsKey("canBackup"))
        {
            Singleton<GlobalDataMgr>.Instance.commonInt.Add("canBackup", 0);
        }
        if (Singleton<GlobalDataMgr>.Instance.commonInt["canBackup"] <= 0)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("上界很忙，每50年才能派一次", null);
            return;
        }
        Singleton<GlobalStoreMgr>.Instance.adBackupCallback();
    }

    /// <summary>
    /// Regenerates the applicant batch once the configured number of years has passed; game modes 3
    /// and above always get an empty batch.
    /// </summary>
    private void reloadData()
    {
        if (PlayerPrefs.GetInt("gameMode") >= 3)
        {
            Singleton<GlobalDataMgr>.Instance.newDizi = new List<Role>();
            return;
        }
        // Game time is stored in months; twelve make one year.
        int year = Singleton<GlobalDataMgr>.Instance.commonInt["month"] / 12;
        int lastReload = Singleton<GlobalDataMgr>.Instance.commonInt["lastReload"];
        int interval = Singleton<GlobalDataMgr>.Instance.diziReload;
        // Example with interval 5: lastReload 10, year 17 gives 7 ≥ 5, so lastReload becomes 17 /
        // 5 * 5 = 15, a multiple of the interval, and the next batch comes at year 20.
        if (year - lastReload >= interval)
        {
            Singleton<GlobalDataMgr>.Instance.commonInt["lastReload"] = year / interval * interval;
            Singleton<GlobalDataMgr>.Instance.newDizi = new List<Role>();
            // Each reload replaces the old batch with exactly four freshly initialised roles.
            for (int i = 0; i < 4; i++)
            {
                Role role = new Role();
                role.initData();
                Singleton<GlobalDataMgr>.Instance.newDizi.Add(role);
            }
        }
    }

    /// <summary>
    /// Lists the roles of gang -1 with no callback, so rows have nothing to act on through
    /// playSelect.
    /// </summary>
    public void showChild()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        transform.Find("menu").gameObject.SetActive(false);
        data["title"] = "弟子子女";
        data["zizhi"] = "总资质";
        data["equip"] = "特性强度";
        data["renMing"] = "灵根";
        data["menu"] = "1";
        list = new List<Role>();
        foreach (int id in Singleton<GlobalDataMgr>.Instance.gangs[-1].pupils)
        {
            Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            list.Add(role);
        }
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, list, null);
    }

    /// <summary>
    /// data must hold title, zizhi, equip and renMing; the mere presence of a menu key shows the
    /// menu, whatever its value.
    /// </summary>
    public void showMgr(Dictionary<string, string> data, List<Role> inputList, selectRole sel)
    {
        playSelect = sel;
        paramSet = data;
        gameObject.SetActive(true);
        transform.Find("title").GetComponent<Text>().text = data["title"];
        Transform nav = transform.Find("nav");
        nav.Find("zizhi").GetComponent<Text>().text = data["zizhi"];
        nav.Find("equip").GetComponent<Text>().text = data["equip"];
        nav.Find("renMing").GetComponent<Text>().text = data["renMing"];
        if (data.ContainsKey("menu"))
        {
            transform.Find("menu").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("menu").gameObject.SetActive(false);
        }
        list = inputList;
        showItem();
    }

    /// <summary>
    /// type 0 is the roster, 1 to 9 are appointment screens with the type stored as work, and 10 or
    /// more is battle selection; negative types get appointment headers but no filtering.
    /// </summary>
    public void show(int type, selectRole sel = null)
    {
        playSelect = sel;
        Dictionary<string, string> data = new Dictionary<string, string>();
        transform.Find("menu").gameObject.SetActive(false);
        if (type == 0)
        {
            data["title"] = "内门弟子";
            data["zizhi"] = "总资质";
            data["equip"] = "特性强度";
            data["renMing"] = "灵根";
        }
        else if (type < 10)
        {
            data["title"] = "弟子任命";
            data["zizhi"] = "职位";
            data["equip"] = "效率加成";
            data["renMing"] = "操作";
            data["work"] = type.ToString();
        }
        else
        {
            data["title"] = "选择出战";
            data["zizhi"] = "战力";
            data["equip"] = "状态";
            data["renMing"] = "操作";
        }
        list = new List<Role>();
        foreach (int id in Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils)
        {
            Role role = Singleton<GlobalDataMgr>.Instance.roleIndex[id];
            // On appointment screens, roles whose work is 9 are left out; all other screens keep
            // every role.
            if (type <= 0 || type >= 10 || role.work != 9)
            {
                list.Add(role);
            }
        }
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(data, list, sel);
    }

    /// <summary>
    /// Every existing row is hidden first so rows left over from a longer list stay hidden.
    /// </summary>
    private void showItem()
    {
        Dictionary<string, string> data = paramSet;
        Transform content = transform.Find("scroll").Find("Viewport").Find("Content");
        int index = 0;
        for (; index < content.childCount; index++)
        {
            content.GetChild(index).gameObject.SetActive(false);
        }
        // Sorting happens before rows are filled, so row order follows the saved sort choice.
        sort(list, Singleton<GlobalSetting>.Instance.pulilsSort);
        Singleton<GlobalDataMgr>.Instance.tempRoleList = new List<Role>();
        index = 0;
        foreach (Role role in list)
        {
            GameObject item;
            if (index < content.childCount)
            {
                item = content.GetChild(index).gameObject;
            }
            else
            {
                // New rows are clones of the first child, which must therefore exist as a
                // template.
                item = Instantiate(content.GetChild(0).gameObject);
                item.transform.SetParent(content);
                // SetParent keeps the world scale by default, which can change the local scale
                // under a scaled canvas, so it is reset to 1.
                item.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
            item.SetActive(true);
            PupilItem pupilItem = item.GetComponent<PupilItem>();
            pupilItem.role = role;
            // List rows get rank 0; showRank gives ranking rows 1-based positions.
            pupilItem.rank = 0;
            pupilItem.pupils = this;
            pupilItem.showMgr(data);
            index++;
            Singleton<GlobalDataMgr>.Instance.tempRoleList.Add(role);
        }
    }

    /// <summary>
    /// Saves the dropdown choice and redraws the same list with the same headers.
    /// </summary>
    public void chooseSort()
    {
        Singleton<GlobalSetting>.Instance.pulilsSort = dropdown.value;
        showItem();
    }

    /// <summary>
    /// Types 0 to 2 sort descending by grade, combat power or the sum of four attributes; 3 puts
    /// the shortest remaining lifespan first, 4 the fewest lingGen entries; any other value leaves
    /// the order unchanged.
    /// </summary>
    public void sort(List<Role> list, int type)
    {
        switch (type)
        {
            case 0:
                list.Sort((Role l, Role r) => -l.grade.CompareTo(r.grade));
                break;
            case 1:
                list.Sort((Role l, Role r) => -l.getZhanLi().CompareTo(r.getZhanLi()));
                break;
            case 2:
                list.Sort((Role l, Role r) => -(l.qili + l.wuXing + l.tiZhi + l.xingYun).CompareTo(r.qili + r.wuXing + r.tiZhi + r.xingYun));
                break;
            case 3:
                list.Sort((Role l, Role r) => (l.maxAge - l.age).CompareTo(r.maxAge - r.age));
                break;
            case 4:
                list.Sort((Role l, Role r) => l.lingGen.Count.CompareTo(r.lingGen.Count));
                break;
        }
    }

    /// <summary>
    /// type 1 ranks all roles by combat power and shows at most 20; any other type ranks gangs,
    /// leaving out ids 0, -1 and the monster nest.
    /// </summary>
    public void showRank(int type)
    {
        gameObject.SetActive(true);
        Transform content = transform.Find("scroll").Find("Viewport").Find("Content");
        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
        Transform nav = transform.Find("nav");
        if (type == 1)
        {
            transform.Find("title").GetComponent<Text>().text = "个人战力前20情况";
            nav.Find("jingjie").GetComponent<Text>().text = "境界";
            nav.Find("work").GetComponent<Text>().text = "门派";
            nav.Find("age").GetComponent<Text>().text = "战力";
            // Sorted pairs are copied into a dictionary and iterated to fill the rows.
            Dictionary<int, Role> sortedRoles = Singleton<GlobalDataMgr>.Instance.roleIndex
                .OrderByDescending(o => o.Value.getZhanLi())
                .ToDictionary(p => p.Key, o => o.Value);
            Singleton<GlobalDataMgr>.Instance.tempRoleList = new List<Role>();
            int index = 0;
            foreach (KeyValuePair<int, Role> pair in sortedRoles)
            {
                Role role = pair.Value;
                GameObject item;
                if (index < content.childCount)
                {
                    item = content.GetChild(index).gameObject;
                }
                else
                {
                    item = Instantiate(content.GetChild(0).gameObject);
                }
                item.SetActive(true);
                // Both reused and cloned rows are parented here; unlike showItem, the scale is not
                // reset.
                item.transform.SetParent(content);
                PupilItem pupilItem = item.GetComponent<PupilItem>();
                pupilItem.role = role;
                pupilItem.rank = index + 1;
                pupilItem.showRank(type);
                index++;
                Singleton<GlobalDataMgr>.Instance.tempRoleList.Add(pair.Value);
                // Stops after the twentieth row.
                if (index >= 20)
                {
                    return;
                }
            }
        }
        else
        {
            transform.Find("title").GetComponent<Text>().text = "门派情况（点击门派名可操作）";
            nav.Find("jingjie").GetComponent<Text>().text = "门派战力";
            nav.Find("work").GetComponent<Text>().text = "人数";
            nav.Find("age").GetComponent<Text>().text = "友好度";
            Dictionary<int, Gangs> sortedGangs = Singleton<GlobalDataMgr>.Instance.gangs
                .OrderByDescending(o => o.Value.getZhanLi(true))
                .ToDictionary(p => p.Key, o => o.Value);
            // These ids are removed after sorting, so they never take a ranking position.
            sortedGangs.Remove(0);
            sortedGangs.Remove(-1);
            sortedGangs.Remove(Gangs.MONSTER_NEST_ID);
            int index = 0;
            foreach (KeyValuePair<int, Gangs> pair in sortedGangs)
            {
                Gangs gang = pair.Value;
                GameObject item;
                if (index < content.childCount)
                {
                    item = content.GetChild(index).gameObject;
                }
                else
                {
                    item = Instantiate(content.GetChild(0).gameObject);
                }
                item.SetActive(true);
                item.transform.SetParent(content);
                PupilItem pupilItem = item.GetComponent<PupilItem>();
                pupilItem.gangs = gang;
                pupilItem.role = null;
                pupilItem.rank = index + 1;
                pupilItem.pupils = this;
                pupilItem.showRank(type);
                index++;
                // Leaves once every remaining gang has a row.
                if (index >= sortedGangs.Count)
                {
                    return;
                }
            }
        }
    }
}
