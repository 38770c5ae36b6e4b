/*
 * Adds each month's building output to the shared resource counters in GlobalDataMgr.commonInt. It
 * also lets the player appoint an elder to a building, or name an heir, through the disciple list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宗门建筑（BasePanel/build）：每月结算各建筑产出，任命长老与掌门继承人。
/// </summary>
public class Build : MonoBehaviour
{
    /// <summary>
    /// 每月每人产出 1，职位有长老时按其效率加成（Role.getChanLiang）。
    /// 灵矿(3)灵石，药园(4)草药，伏魔(5)兽丹，炼丹(6)丹方研究，炼器(7)法器研究。
    /// </summary>
    public void monthWork()
    {
        work("lingKuang", 3, "lingShi");
        work("yaoShan", 4, "caoYao");
        work("fuMo", 5, "caiLiao");
        work("danFang", 6, "danProgre");
        work("qiFang", 7, "qiProgre");
    }

    private void work(string people, int type, string ziYuan)
    {
        Dictionary<string, int> commonInt = Singleton<GlobalDataMgr>.Instance.commonInt;
        // Base output is the headcount: 5 disciples at lingKuang with no elder add 5 to lingShi.
        int value = commonInt[people];
        // The elder's role id is stored under "work" plus the type, for example "work3".
        Role zhangLao = Singleton<GlobalDataMgr>.Instance.getRole(commonInt["work" + type]);
        if (zhangLao != null)
        {
            value = zhangLao.getChanLiang(type, value);
        }
        commonInt[ziYuan] += value;
    }

    /// <summary>
    /// 任命按钮：3-7 建筑长老，8 掌门继承人。打开弟子任命列表，选中的弟子就任。
    /// </summary>
    public void renMing(int type)
    {
        Singleton<GlobalUiMgr>.Instance.pupilsJs.show(type, (Role r) => r.changeWork(type));
    }
}
