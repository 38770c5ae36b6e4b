/*
 * Runs a panel with two sub-panels. One pairs two roles as spouses, and the other makes one role
 * the master of another. show picks the sub-panel and clears every slot. select opens the shared
 * role picker with a list from selectFilter and stores the pick in a slot field and its label.
 * jieHun or baishi then commit the pair and clear again. The four slot fields carry state between
 * these calls, and each commit does nothing until both of its slots are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class LianYin : BaseUI
{
    private Role boy;
    private Role girl;
    /// <summary>
    /// Set by show. Nothing in this class reads it.
    /// </summary>
    private int curType = 0;
    private Role shifu;
    private Role tudi;
    void Start()
    {
    }

    void FixedUpdate()
    {

    }
    /// <summary>
    /// Type 1 shows the first sub-panel and type 2 the second. Any other value leaves both hidden
    /// while the panel itself is shown.
    /// </summary>
    public void show(int type)
    {
        curType = type;
        this.gameObject.SetActive(true);
        clear();
        Transform LianYin = transform.Find("LianYin");
        LianYin.gameObject.SetActive(false);
        Transform BaiShi = transform.Find("BaiShi");
        BaiShi.gameObject.SetActive(false);
        if (type == 1)
        {
            LianYin.gameObject.SetActive(true);
        }
        else if (type == 2)
        {
            BaiShi.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Resets all four labels to the prompt text and empties every slot, so a later commit cannot
    /// reuse an earlier pick.
    /// </summary>
    void clear()
    {
        Transform LianYin = transform.Find("LianYin");
        LianYin.Find("boy").Find("Text").GetComponent<Text>().text = "点击选择";
        LianYin.Find("girl").Find("Text").GetComponent<Text>().text = "点击选择";
        Transform BaiShi = transform.Find("BaiShi");
        BaiShi.Find("boy").Find("Text").GetComponent<Text>().text = "点击选择";
        BaiShi.Find("girl").Find("Text").GetComponent<Text>().text = "点击选择";
        boy = null;
        girl = null;
        shifu = null;
        tudi = null;
    }
    public void select(int type)
    {
        Transform LianYin = transform.Find("LianYin");
        Transform BaiShi = transform.Find("BaiShi");
        Dictionary<string, string> exData = new Dictionary<string, string>();
        exData["title"] = "选择角色";
        exData["zizhi"] = "总资质";
        exData["equip"] = "功法强度";
        exData["renMing"] = "操作";
        // Type codes: 0 and 1 fill the girl and boy slots, 5 the master slot and 6 the apprentice
        // slot. Any other code gets an empty list, and its callback changes nothing.
        var selectList = selectFilter(type);
        Singleton<GlobalUiMgr>.Instance.pupilsJs.showMgr(exData, selectList, (role) =>
        {
            Singleton<GlobalUiMgr>.Instance.pupilsJs.hide();
            switch (type)
            {
                case 0:
                    girl = role;
                    LianYin.Find("girl").Find("Text").GetComponent<Text>().text = role.name;
                    break;
                case 1:
                    boy = role;
                    LianYin.Find("boy").Find("Text").GetComponent<Text>().text = role.name;
                    break;
                case 5:
                    shifu = role;
                    BaiShi.Find("boy").Find("Text").GetComponent<Text>().text = role.name;
                    break;
                case 6:
                    tudi = role;
                    BaiShi.Find("girl").Find("Text").GetComponent<Text>().text = role.name;
                    break;
            }
        });
    }
    List<Role> selectFilter(int type)
    {
        var candidates = new List<Role>();
        foreach (int roleItemId in Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].pupils)
        {
            var role = Singleton<GlobalDataMgr>.Instance.roleIndex[roleItemId];
            // For 0 or 1 the code is also the gender value. Only roles with spouse <= 0 qualify.
            if (type <= 1)
            {
                if (role.spouse <= 0 && role.gender == type)
                {
                    candidates.Add(role);
                }
            }
            else if (type == 5)
            {
                // A role with fewer than three pupils can be a master. Leaving out the chosen
                // apprentice means whichever slot is picked first narrows the other list.
                if (role.pupils.Count < 3 && role != tudi)
                {
                    candidates.Add(role);
                }
            }
            else if (type == 6)
            {
                // Only roles that have no master yet (master <= 0) are listed, and not the master
                // already chosen, so a role cannot become its own apprentice.
                if (role.master <= 0 && role != shifu)
                {
                    candidates.Add(role);
                }
            }
        }
        return candidates;
    }
    public void jieHun()
    {
        if (boy == null || girl == null)
        {
            return;
        }
        // On false nothing changes and both picks stay in place.
        if (!Singleton<GlobalDataMgr>.Instance.RedMoney(10000))
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("你并没有足够灵石为他们举办婚礼");
            return;
        }
        // Each side stores the other's id, and both gain 20 Relate.
        boy.spouse = girl.id;
        girl.spouse = boy.id;
        var npcReward = 20;
        boy.Relate += npcReward;
        girl.Relate += npcReward;
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("完美结缘，两人的忠诚度提升" + npcReward);
        clear();
    }
    public void baishi()
    {
        if (shifu == null || tudi == null)
        {
            return;
        }
        // Unlike jieHun, this commit charges nothing.
        shifu.pupils.Add(tudi.id);
        tudi.master = shifu.id;
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("成功拜师");
        clear();
    }
}
