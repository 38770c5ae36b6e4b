using System.Linq;
using Xunit;

public class DataTest
{
    /// <summary>Every item name the code lists in its tables and in the nest's drops loads, with its text.</summary>
    [Fact]
    public void EveryListedItemLoadsWithItsDescription()
    {
        GlobalStoreMgr.Instance.loadResources();
        var data = GlobalDataMgr.Instance;
        var names = data.danyaoInfo
            .Concat(data.xianShiInfo.SelectMany(t => t))
            .Concat(data.danyaoPinJie.SelectMany(t => t))
            .Concat(data.fabaoInfo.SelectMany(t => t))
            .Concat(Enumerable.Range(0, 10).SelectMany(lv => new Gangs().getDropEquip(lv)))
            .Distinct();
        var missing = names.Where(n => !GlobalStoreMgr.Instance.preloadDic.ContainsKey(n) || string.IsNullOrEmpty(GlobalStoreMgr.Instance.preloadDic[n].Description));
        Assert.Empty(missing);
    }

    /// <summary>The special skills, the beast and the event the code loads by name or id are there.</summary>
    [Fact]
    public void NamedSkillsBossesAndTheFirstEventLoad()
    {
        GlobalStoreMgr.Instance.loadResources();
        foreach (var skill in new[] { "攻击", "停顿", "反击", "自爆" })
            Assert.NotNull(UnityEngine.Resources.Load<RoleSkill>("Scriptable/Role/Skill/" + skill));
        Assert.True(GlobalStoreMgr.Instance.preloadBoss[0].isShenShou);
        Assert.All(Enumerable.Range(102, 16), id => Assert.NotEmpty(GlobalStoreMgr.Instance.preloadBoss[id].skills));
        Assert.Equal(Script.Model.EventType.初始, GlobalStoreMgr.Instance.preloadEvent[6].eventType);
    }
}
