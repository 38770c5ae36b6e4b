/*
 * Click handler for a list row that holds a role, a battle log id, a report id and type, or a
 * skill name, and opens the matching GlobalUiMgr panel. Learning a skill checks that the role can
 * be changed, that the pill its rarity requires is in stock, the six-skill cap and duplicates
 * before it takes one pill and adds the skill. Forgetting waits for confirmation.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelateItem : MonoBehaviour
{
    public Role role;
    public int logId;
    public string fid;
    public string fightType;
    public string skillName;

    public void showRole()
    {
        if (role == null)
        {
            return;
        }
        Singleton<GlobalUiMgr>.Instance.infoJs.show(role);
    }

    public void showBattleLog()
    {
        Singleton<GlobalUiMgr>.Instance.battleJs.showBattleLog(logId);
    }

    /// <summary>
    /// fightType "1" treats fid as a battle log id; any other type uses it as a key into
    /// tuxiHistoryLog. int.Parse throws if fid is not numeric.
    /// </summary>
    public void showZhanBao()
    {
        if (fid == null || fightType == null)
        {
            return;
        }
        if (fightType == "1")
        {
            Singleton<GlobalUiMgr>.Instance.battleJs.showBattleLog(int.Parse(fid));
            return;
        }
        List<Dictionary<string, string>> history = Singleton<GlobalBattleMgr>.Instance.tuxiHistoryLog[int.Parse(fid)];
        Singleton<GlobalUiMgr>.Instance.TuxiJs.show(history);
    }

    public void showSkill()
    {
        Singleton<GlobalUiMgr>.Instance.tipJs.showSkill(skillName);
    }

    /// <summary>
    /// Rarity 1 or 2 needs 练功丹, 3 needs 传功丹, 4 needs 一品丹, and any other value, including 0, needs
    /// 混元丹.
    /// </summary>
    public string getNeedYuJian()
    {
        string itemName;
        switch (Singleton<GlobalStoreMgr>.Instance.preloadSkill[skillName].ItemRarity)
        {
            case 1:
            case 2:
                itemName = "练功丹";
                break;
            case 3:
                itemName = "传功丹";
                break;
            case 4:
                itemName = "一品丹";
                break;
            default:
                itemName = "混元丹";
                break;
        }
        return itemName;
    }

    public void selectSkill()
    {
        string itemName = getNeedYuJian();
        if (!role.canModify())
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("学不会，不想学，再见", null);
            return;
        }
        if (Singleton<GlobalStoreMgr>.Instance.getItemNum(1, itemName) < 1)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("您没有足够的 " + itemName, null);
            return;
        }
        if (role.skills.Count >= 6)
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("已经满6个功法了，请遗忘一些", null);
            return;
        }
        if (role.skills.Contains(skillName))
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("已经有这个功法，不需要再学习", null);
            return;
        }
        // The pill is taken only after every check has passed, so a refused attempt costs nothing.
        Singleton<GlobalStoreMgr>.Instance.removeItem(itemName, 1, 1);
        role.skills.Add(skillName);
    }

    public void deleteSkill()
    {
        if (!role.canModify())
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("看门绝技忘不了", null);
            return;
        }
        // The skill is removed only inside the confirmation callback; dismissing the alert keeps
        // it.
        Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("确定遗忘功法" + skillName + "？（点击灰色背景取消）", new Tips.selectYes(() =>
        {
            role.skills.Remove(skillName);
        }));
    }
}
