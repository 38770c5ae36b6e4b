/*
 * One row of a list showing either a role or a gang. showMgr fills it for a role using a column
 * config kept in setData: baseShow writes the fixed fields, and setText renders the configurable
 * zizhi and equip cells. showRank instead fills the same labels for a ranking entry of a role or a
 * gang. operate hands the role to the owning Pupils list's playSelect, and more opens the role
 * info panel or, when role is null, the gang panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PupilItem : MonoBehaviour
{
    public Role role;
    /// <summary>
    /// The owning list: setText reads getInviteValue from it and operate calls its playSelect.
    /// </summary>
    public Pupils pupils;
    private int showType;
    public int rank;
    /// <summary>
    /// The column config: renMing, zizhi and equip choose cell modes, and work is read only for the
    /// efficiency column.
    /// </summary>
    private Dictionary<string, string> setData;
    public Gangs gangs;

    public void showMgr(Dictionary<string, string> data)
    {
        // A null config becomes one with empty renMing, zizhi and equip columns, the keys baseShow
        // reads.
        if (data == null)
        {
            setData = new Dictionary<string, string> { { "renMing", "" }, { "zizhi", "" }, { "equip", "" } };
        } else
        {
            setData = data;
        }
        baseShow();
    }

    void baseShow()
    {
        gameObject.SetActive(true);
        transform.Find("name").Find("Text").GetComponent<Text>().text = role.name;
        transform.Find("grade").GetComponent<Text>().text = role.getJingJie();
        transform.Find("age").GetComponent<Text>().text = role.age + "/" + role.maxAge;
        // renMing picks the mode of the action cell: "操作" shows a visible button, "灵根" hides it
        // and fills the linggen label, and any other value hides it.
        switch (setData["renMing"])
        {
            case "操作":
                transform.Find("renMing").gameObject.SetActive(true);
                transform.Find("renMing").Find("Text").GetComponent<Text>().text = "选择";
                break;
            case "灵根":
                transform.Find("renMing").gameObject.SetActive(false);
                string[] types = { "单灵根", "双灵根", "三灵根", "四灵根", "五灵根" };
                // A lingGen.Count from 1 to 5 maps to the five labels. Any other count falls
                // outside types.
                transform.Find("linggen").GetComponent<Text>().text = types[(role.lingGen.Count - 1)];
                break;
            default:
                transform.Find("renMing").gameObject.SetActive(false);
                break;
        }
        Text ZiZhiTxt = transform.Find("zizhi").GetComponent<Text>();
        setText(ZiZhiTxt, role, setData["zizhi"]);
        Text EquipTxt = transform.Find("equip").GetComponent<Text>();
        setText(EquipTxt, role, setData["equip"]);
    }

    void setText(Text cellText, Role r, string type)
    {
        // The color is reset first so a reused row does not keep an earlier rarity color.
        // Unmatched types, including the empty ones from a null config, leave the text unchanged.
        cellText.color = Color.white;
        switch (type)
        {
            case "装备":
                Item item;
                if (r.equip != null && r.equip != "")
                {
                    cellText.text = r.equip;
                    // The equip name indexes preloadDic, and that item's rarity indexes
                    // levelColor.
                    item = GlobalStoreMgr.Instance.preloadDic[r.equip];
                    cellText.color = GlobalDataMgr.Instance.levelColor[item.ItemRarity];
                }
                else
                {
                    cellText.text = "无";
                }
                break;
            case "所需灵石":
                cellText.text = pupils.getInviteValue(role) + "";
                break;
            case "总资质":
                cellText.text = (role.qili + role.wuXing + role.tiZhi + role.xingYun) + "";
                break;
            case "效率加成":
                // Needs a work entry in setData, which the default config built in showMgr does
                // not have.
                cellText.text = role.getXiaoLv(int.Parse(setData["work"])) + "%";
                break;
            case "战力":
                cellText.text = role.getZhanLi() + "";
                break;
            case "状态":
                // battleStatus is a fraction, so 0.756 shows as 75.6%.
                cellText.text = (role.battleStatus*100).ToString("0.0") + "%";
                break;
            case "职位":
                cellText.text = role.getWork();
                break;
            case "门派":
                cellText.text = GlobalDataMgr.Instance.gangs[role.SuoShu].name;
                break;
            case "功法强度":
                // The score sums squared rarities, so two skills of rarity 3 and 2 score 9 + 4 =
                // 13.
                int count = 0;
                foreach (var val in r.skills)
                {
                    int star = GlobalStoreMgr.Instance.preloadSkill[val].ItemRarity;
                    count += star * star;
                }
                cellText.text = count + "";
                break;
            case "特性强度":
                int tCount = 0;
                foreach (var val in r.teXing)
                {
                    int star = GlobalStoreMgr.Instance.preloadFeature[val].ItemRarity;
                    tCount += star * star;
                }
                cellText.text = tCount + "";
                break;
        }
    }

    public void operate()
    {
        // Does nothing when there is no owning list or it has no playSelect set.
        if (pupils != null && pupils.playSelect != null)
        {
            pupils.playSelect(role);
        }
    }

    public void more()
    {
        // When both are set, role wins over gangs.
        if (role != null)
        {
            GlobalUiMgr.Instance.infoJs.show(role);
        } else if (gangs != null)
        {
            GlobalUiMgr.Instance.menpaiJs.show(gangs);
        }
    }

    public void showRank(int type)
    {
        transform.Find("rank").gameObject.SetActive(true);
        transform.Find("rank").GetComponent<Text>().text = rank + "";
        // Type 1 shows a role, with its gang name in the action column and its zhanLi in the equip
        // column. Any other type shows a gang: pupil count, getZhanLi(false), and waiJiao or a
        // label for the player's own gang.
        if (type == 1)
        {
            Role r = role;
            transform.Find("name").Find("Text").GetComponent<Text>().text = r.name;
            transform.Find("action").GetComponent<Text>().text = GlobalDataMgr.Instance.gangs[r.SuoShu].name;
            transform.Find("grade").GetComponent<Text>().text = r.getJingJie();
            transform.Find("equip").GetComponent<Text>().text = r.getZhanLi()+"";
            transform.Find("renMing").gameObject.SetActive(false);
        }
        else
        {
            Gangs gang = gangs;
            transform.Find("name").Find("Text").GetComponent<Text>().text = gang.name;
            transform.Find("action").GetComponent<Text>().text = gang.pupils.Count + "";
            transform.Find("grade").GetComponent<Text>().text = gang.getZhanLi(false) + "";
            if (gang.id == Gangs.OUR_GANG_ID)
            {
                transform.Find("equip").GetComponent<Text>().text = "本门";
            } else
            {
                transform.Find("equip").GetComponent<Text>().text = gang.waiJiao+"";
            }
            transform.Find("renMing").gameObject.SetActive(false);
        }
    }
}
