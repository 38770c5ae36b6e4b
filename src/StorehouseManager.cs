/*
 * Drives the storehouse panel, which lists items by category, shows details for the chosen item
 * and applies it. show sets useType and lays out the tabs and the action button for its mode.
 * RefreshItem then rebuilds the rows from either a given dictionary or GlobalStoreMgr's items for
 * useType; in mode 3 it first lets loadStore reroll the store stock. Each row calls chooseItem,
 * which sets choosedItem and fills the detail pane, and useItem acts on choosedItem according to
 * useType. DetailPannel is assigned only in show, and RefreshItem reads it through clearSelect, so
 * show must run before changeType or RefreshItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class StorehouseManager : BaseUI
{
    /// <summary>
    /// Current mode. Values 1, 2 and 4 are the category tabs handled in changeType, 3 is the store,
    /// and 99 lists one role's equipment. Defaults to 1.
    /// </summary>
    int useType = 1;
    public Preload preloadScript;
    public GameObject itemList;
    public ItemRow itemRowPrefab;
    /// <summary>
    /// Assigned in show and read by clearSelect and chooseItem.
    /// </summary>
    Transform DetailPannel;
    public Text itemDes;
    public Text itemName;
    Item choosedItem;
    /// <summary>
    /// Dictionary keys of skills that loadStore never offers as manuals.
    /// </summary>
    private List<string> specialSkill = new List<string>() {"反击", "自爆", "停顿"};

    /// <summary>
    /// Mode 3 shows only the store tab, a free-get button and a refresh tip. Mode 99 hides every
    /// tab and the button, then lists only r.equip. Any other mode shows the three category tabs
    /// with the first one disabled, so it looks selected, and labels the button as a gift.
    /// </summary>
    public void show(int type, Role r=null)
    {
        useType = type;
        var tabPanel = transform.Find("TabPannel");
        var detailPanel = transform.Find("DetailPannel");
        DetailPannel = detailPanel;
        var buyBtn = detailPanel.Find("buy");
        // Default tip; mode 3 overwrites it below.
        detailPanel.Find("tips").GetComponent<Text>().text="小提示：赠予装备或丹药，都能增加忠诚度";
        if (type == 3)
        {
            tabPanel.Find("yao").gameObject.SetActive(false);

            tabPanel.Find("equip").gameObject.SetActive(false);

            tabPanel.Find("other").gameObject.SetActive(false);

            tabPanel.Find("store").gameObject.SetActive(true);

            buyBtn.gameObject.SetActive(true);
            buyBtn.Find("Text").GetComponent<Text>().text = "  免费获得";
            buyBtn.Find("Image").gameObject.SetActive(true);
            detailPanel.Find("tips").GetComponent<Text>().text="小提示：仙市每"+Singleton<GlobalDataMgr>.Instance.storeReload+"年刷新一次，刷新时信息栏会通知";

            RefreshItem();
        }
        else if (type == 99)
        {
            tabPanel.Find("yao").gameObject.SetActive(false);

            tabPanel.Find("equip").gameObject.SetActive(false);

            tabPanel.Find("other").gameObject.SetActive(false);

            tabPanel.Find("store").gameObject.SetActive(false);

            buyBtn.gameObject.SetActive(false);
            Dictionary<string, int> dics;
            dics = new Dictionary<string, int>();
            // r must be non-null here, and a null equip name would make Add throw. The one-entry
            // dictionary with count 1 skips the GlobalStoreMgr lookup in RefreshItem.
            dics.Add(r.equip, 1);
            RefreshItem(dics);
        }
        else
        {
            tabPanel.Find("yao").gameObject.SetActive(true);

            tabPanel.Find("equip").gameObject.SetActive(true);

            tabPanel.Find("other").gameObject.SetActive(true);

            tabPanel.Find("store").gameObject.SetActive(false);

            tabPanel.Find("yao").GetComponent<Button>().interactable = false;
            tabPanel.Find("equip").GetComponent<Button>().interactable = true;
            tabPanel.Find("other").GetComponent<Button>().interactable = true;

            buyBtn.gameObject.SetActive(true);
            buyBtn.Find("Text").GetComponent<Text>().text = "赠予";
            buyBtn.Find("Image").gameObject.SetActive(false );
            
            RefreshItem();
        }

        // The panel is activated only after its content has been set up.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Tab handler. It re-enables all three tabs, then disables the one matching type so it reads
    /// as selected. For any other type, all three stay enabled. It then stores type in useType and
    /// rebuilds the list.
    /// </summary>
    public void changeType(int type)
    {
        var tabPanel = transform.Find("TabPannel");
        tabPanel.Find("yao").GetComponent<Button>().interactable = true;
        tabPanel.Find("equip").GetComponent<Button>().interactable = true;
        tabPanel.Find("other").GetComponent<Button>().interactable = true;
        if (type == 1)
        {
            tabPanel.Find("yao").GetComponent<Button>().interactable = false;
        }
        else if (type == 2)
        {
            tabPanel.Find("equip").GetComponent<Button>().interactable = false;
        }
        else if (type == 4)
        {
            tabPanel.Find("other").GetComponent<Button>().interactable = false;
        }

        useType = type;
        RefreshItem();
    }


    /// <summary>
    /// Rebuilds the rows. All children of itemList are hidden first. Then each dictionary entry
    /// that resolves to an item activates the next child of ItemList/Panel/List, moves it under
    /// itemList and fills it with the item's name, rarity color and count.
    /// </summary>
    public void RefreshItem(Dictionary<string, int> dics = null)
    {
        foreach (Transform item in itemList.transform)
        {
            item.gameObject.SetActive(false);
        }

        // In store mode the stock is rerolled first if its period has passed, so the rows below
        // read the current stock.
        if (useType == 3)
        {
            loadStore();
        }

        // When no dictionary is passed, the items for the current useType come from
        // GlobalStoreMgr.
        if (dics == null)
            dics = Singleton<GlobalStoreMgr>.Instance.getItemType(useType);


        int i = 0;

        // Every rebuild clears the selection, so the detail pane is emptied along with the old
        // rows.
        clearSelect();

        var pannel = transform.Find("ItemList").Find("Panel").Find("List");

        foreach (var entry in dics)
        {
            Item item = null;
            // Skill-book keys become OtherItem assets created at run time. The text between the
            // first and second '-' is the skill name; for example, key "秘籍-X" gives skill X and
            // the description, rarity and Value all follow from X. A key with no '-' or a skill
            // missing from preloadSkill throws, the error is logged, and the entry gets no row.
            if (entry.Key.Contains("秘籍"))
            {
                try
                {
                    string skill = entry.Key.Split('-')[1];

                    item = ScriptableObject.CreateInstance<OtherItem>();
                    item.Name = entry.Key;
                    item.name = entry.Key;
                    item.Description = "使用后学会" + skill + "，技能满了（6个）之后不可学习";
                    item.ItemRarity = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skill].ItemRarity;
                    item.Type = ItemTypes.SkillBook;
                    ((OtherItem) item).Value = skill;
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                    continue;
                }
            } else if (entry.Key.Contains("兽血"))
            {
                try
                {
                    string feature = entry.Key.Split('-')[1];

                    item = ScriptableObject.CreateInstance<OtherItem>();
                    item.Name = entry.Key;
                    item.name = entry.Key;
                    item.Description = "使用后获得" + feature + "特性，特性满三个时随机替换其中一个";
                    item.ItemRarity = Singleton<GlobalStoreMgr>.Instance.preloadFeature[feature].ItemRarity;
                    item.Type = ItemTypes.Feature;
                    ((OtherItem) item).Value = feature;
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                    continue;
                }
            }
            else
            {
                // Any other key must exist in preloadDic. A missing key throws
                // KeyNotFoundException here, and nothing catches it.
                item = Singleton<GlobalStoreMgr>.Instance.preloadDic[entry.Key];
            }

            var box = pannel.GetChild(i);
            box.gameObject.SetActive(true);
            ItemRow row = box.GetComponent<ItemRow>();
            row.gameObject.transform.SetParent(itemList.transform);

            row.item = item;
            row.itemName.text = item.Name;
            // Rarity is used as an index into levelColor, so it must fall within that list.
            row.itemName.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];
            row.num.text = entry.Value.ToString();
            // i advances only when a row is filled, so skipped entries leave no gap between rows.
            i++;
        }
    }

    /// <summary>
    /// Clears the chosen item and the detail texts and hides the scroll view; DetailPannel must
    /// already have been set by show.
    /// </summary>
    void clearSelect()
    {
        choosedItem = null;
        itemDes.text = "";
        itemName.text = "";
        DetailPannel.Find("scroll").gameObject.SetActive(false);
    }

    /// <summary>
    /// Rerolls the store stock once every storeReload years, with the year computed as month / 12
    /// using integer division. When at least storeReload years have passed, lastStoreReload is
    /// rounded down to a multiple of storeReload. For example, year 37 with reload 10 stores 30, so
    /// the next reroll comes at year 40 rather than 47.
    /// </summary>
    void loadStore()
    {
        int year = Singleton<GlobalDataMgr>.Instance.commonInt["month"] / 12;
        int lastReloadTime = Singleton<GlobalDataMgr>.Instance.commonInt["lastStoreReload"];
        int reload = Singleton<GlobalDataMgr>.Instance.storeReload;
        if (year - lastReloadTime >= reload)
        {
            Singleton<GlobalDataMgr>.Instance.commonInt["lastStoreReload"] =
                year / reload * reload;
            // The old stock is replaced as a whole, not merged.
            Singleton<GlobalStoreMgr>.Instance.ItemList = new Dictionary<string, int>();
            string[][] xianShi = Singleton<GlobalDataMgr>.Instance.xianShiInfo;
            // Tier rounds year / 100 to the nearest integer: year 49 gives 0, year 50 gives 1 and
            // year 160 gives 2. It is capped at 4, so xianShiInfo needs a row for each tier from 0
            // to 4.
            int lvl = (year+50)/100;
            if (lvl > 4)
            {
                lvl = 4;
            }
            // Copies the row so that picked names can be removed without changing xianShiInfo.
            List<string> allItem = new List<string>();
            foreach (var lvlItem in xianShi[lvl])
            {
                allItem.Add(lvlItem);
            }
            // add normal items
            for (int j = 0; j < 3; j++)
            {
                // Each pick is removed from the copy, so the three normal items differ from each
                // other. The row needs at least three names, and a name repeated in the row would
                // make Add throw on the duplicate key.
                int selectedIdx = UnityEngine.Random.Range(0, allItem.Count);
                string temp = allItem[selectedIdx];
                Singleton<GlobalStoreMgr>.Instance.ItemList.Add(allItem[selectedIdx],1);
                allItem.Remove(temp);
            }
            // add 3 skill manuals of a randomly rolled rarity
            for (int j = 0; j < 3; j++)
            {
                List<string> candidates = new List<string>();
                // The int overload of Random.Range excludes its upper bound, so the roll is 1 to
                // 99. Rolls 1-4 (4 values) pick rarity 5, 5-11 (7 values) pick 4, 12-31 (20
                // values) pick 3, and 32-99 (68 values) keep the default of 2.
                int lvlRan = UnityEngine.Random.Range(1, 100);
                int selectedLevel = 2;
                if (lvlRan < 5)
                {
                    // 5
                    selectedLevel = 5;
                }else if (lvlRan < 12)
                {
                    // 4
                    selectedLevel = 4;
                }else if (lvlRan < 32)
                {
                    // 3
                    selectedLevel = 3;
                }
                foreach (var pair in Singleton<GlobalStoreMgr>.Instance.preloadSkill)
                {
                    // A skill is excluded if its dictionary key is in specialSkill, if its asset
                    // name is already stocked as a manual in this reroll, or if its rarity differs
                    // from the roll. As a result, the three manuals are always distinct.
                    if (!specialSkill.Contains(pair.Key) &&
                        !Singleton<GlobalStoreMgr>.Instance.ItemList.Keys.Contains("秘籍-" + pair.Value.name) &&
                        pair.Value.ItemRarity == selectedLevel)
                    {
                        candidates.Add(pair.Value.name);
                    }
                }
                // At least one eligible skill must exist at the rolled rarity; an empty candidates makes
                // this index throw.
                Singleton<GlobalStoreMgr>.Instance.ItemList.Add("秘籍-"+candidates[UnityEngine.Random.Range(0,candidates.Count)],1);
            }
        }
    }

    /// <summary>
    /// Fills the detail pane from item. Only an item whose exact type is EquipItem (subclasses
    /// excluded) shows the scroll list. Each line from createDes fills a Content child, reusing
    /// existing children and cloning the first one when lines outnumber children; leftover children
    /// stay hidden. Content therefore needs at least one child to clone.
    /// </summary>
    public void chooseItem(Item item)
    {
        itemDes.text = item.Description;
        itemName.text = item.getName();
        itemName.color = Singleton<GlobalDataMgr>.Instance.levelColor[item.ItemRarity];

        choosedItem = item;
        var rightTransform = DetailPannel.Find("scroll");
        if (item.GetType() == typeof(EquipItem))
        {
            EquipItem equip = (EquipItem)item;
            rightTransform.gameObject.SetActive(true);
            Transform content = rightTransform.Find("Viewport").Find("Content");
            for (int j = 0; j < content.childCount; j++)
            {
                content.GetChild(j).gameObject.SetActive(false);
            }
            int i = 0;
            foreach (var des in equip.createDes())
            {
                GameObject text;

                if (i < content.childCount)
                {
                    text = content.GetChild(i).gameObject;
                }
                else
                {
                    text = GameObject.Instantiate(content.GetChild(0).gameObject);
                    text.transform.SetParent(content);
                    // SetParent keeps the world transform by default, which can change the clone's
                    // local scale, so the scale is reset to 1.
                    text.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                }

                text.SetActive(true);
                text.GetComponent<Text>().text = des;
                i++;
            }
        }
        else
        {
            rightTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing when no item is chosen. Mode 1 only shows a tip. Modes 2 and 4 open the role
    /// picker and apply the item in its callback. Mode 3 calls changeTimeStatus(0), stores the item
    /// in GlobalStoreMgr.adItem and invokes adCallback.
    /// </summary>
    public void useItem()
    {
        if (choosedItem == null)
            return;

        if (useType == 1)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("丹药可以在弟子页面快速服用");
        }
        else if (useType == 2)
        {
            Singleton<GlobalUiMgr>.Instance.pupilsJs.showItemUse((r) =>
            {
                // Mode 2 replaces the picked role's equip with the item's asset name, raises
                // relate by 5 and removes one unit from category 2. It then clears the selection,
                // hides the picker and rebuilds the list.
                r.equip = choosedItem.name;
                r.addRelate(5);
                Singleton<GlobalStoreMgr>.Instance.removeItem(choosedItem.name, 2, 1);
                choosedItem = null;
                itemDes.text = "";
                itemName.text = "";
                Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
                RefreshItem();
            });
        }
        else if (useType == 4)
        {
            Singleton<GlobalUiMgr>.Instance.pupilsJs.showItemUse((r) =>
            {
                // A role for which canModify returns false only gets a tip, and nothing is
                // consumed.
                if (!r.canModify())
                {
                    string info = "神兽无法使用";
                    Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(info);
                    return;
                }

                switch (choosedItem.Type)
                {
                    case ItemTypes.SkillBook:
                        // Six skills is the cap. A full role, or one that already knows the skill,
                        // returns before the item is removed.
                        if (r.skills.Count >= 6)
                        {
                            string info = "【" + r.name + "】 已经满6个功法了，请遗忘一些";
                            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(info);
                            return;
                        }

                        // A failed lookup is logged and then reaches break, so the code after the
                        // switch still raises relate and consumes the item.
                        try
                        {
                            string skillName = ((OtherItem) choosedItem).Value;
                            if (r.skills.Contains(skillName))
                            {
                                Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("【" + r.name + "】 已经掌握" + skillName);
                                return;
                            }

                            RoleSkill rs = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skillName];
                            string reSkillName =
                                Singleton<GlobalDataMgr>.Instance.renderString(rs.name, rs.ItemRarity);

                            string info = "【" + r.name + "】 学会了功法 " + reSkillName;
                            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(info);
                            r.skills.Add(skillName);
                        }
                        catch (Exception e)
                        {
                            Debug.Log(e.ToString());
                        }

                        break;
                    case ItemTypes.Feature:
                        // This branch has no try, so a feature missing from preloadFeature throws
                        // out of the callback before anything is consumed.
                        string feature = ((OtherItem) choosedItem).Value;

                        FeatureBase feb =
                            Singleton<GlobalStoreMgr>.Instance.preloadFeature[feature];
                        string featureName =
                            Singleton<GlobalDataMgr>.Instance.renderString(feb.name, feb.ItemRarity);
                        if (r.teXing.Contains(feature))
                        {
                            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("【" + r.name + "】 已拥有【" +
                                                                            featureName + "】特性");
                            return;
                        }

                        // A role holds at most three. When it is full, a random slot is
                        // overwritten; with three entries, Range(0, 3) picks index 0, 1 or 2.
                        if (r.teXing.Count < 3)
                        {
                            r.teXing.Add(feature);
                        }
                        else
                        {
                            r.teXing[Random.Range(0, r.teXing.Count)] = feature;
                        }

                        string info2 = "【" + r.name + "】 获得了【" +
                                       featureName + "】特性";
                        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert(info2);
                        break;
                }

                // This code runs after either case, and also for any other Type that matches no
                // case, so the item is removed in each of those paths.
                r.addRelate(5);
                Singleton<GlobalStoreMgr>.Instance.removeItem(choosedItem.name, 4, 1);
                choosedItem = null;
                itemDes.text = "";
                itemName.text = "";
                Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
                RefreshItem();
            });
        }
        else if (useType == 3)
        {
            Singleton<GlobalUiMgr>.Instance.changeTimeStatus(0);
            Singleton<GlobalStoreMgr>.Instance.adItem = choosedItem;
            Singleton<GlobalStoreMgr>.Instance.adCallback();
        }
    }
}
