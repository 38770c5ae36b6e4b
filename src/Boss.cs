using System.Collections.Generic;

/// <summary>
/// 首领（宗门首领、神兽）：由首领 RoleData 资源生成的角色，按 bossId 存在 preloadBoss 中。
/// </summary>
public class Boss : Role
{
    public int bossId;
    public RoleData roleData;
    public bool isShenShou;
    /// <summary>
    /// 资源中的初始境界。
    /// </summary>
    public int baseGrade;

    /// <summary>
    /// 由 roleData 生成角色数据。
    /// </summary>
    public void init()
    {
        load(roleData);
        isShenShou = roleData.isShenShou;
        baseGrade = roleData.grade;
    }

    /// <summary>
    /// 该等级下的战利品：等级不超过 level 的所有掉落，不掷骰，面板显示的就是奖励。
    /// </summary>
    public List<DropInfo> getDrops(int level)
    {
        List<DropInfo> drops = new List<DropInfo>();
        foreach (DropInfo drop in roleData.Drops)
        {
            if (drop.level <= level)
            {
                drops.Add(drop);
            }
        }
        return drops;
    }
}
