/*
 * Defines the skill asset and its serializable parts. RoleSkill holds display data, cooldown and
 * release-time settings with runtime counters, a damage expression, combo tuning, state chances
 * and attached skills. ObjectAttribute pairs an integer attribute code with an operator and a
 * value, and turns the code and the operator into display text. Its TypeTree field lists the same
 * codes, grouped by category, as choices for an Odin inspector dropdown. StateRate and AttachSkill
 * each pair one reference with a rate.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(fileName = "New Skill", menuName = "Role/New Skill")]
public class RoleSkill : ScriptableObject
{
    protected const string LEFT_VERTICAL_GROUP = "Split/Left";
    protected const string STATS_BOX_GROUP = "Split/Left/Stats";
    protected const string GENERAL_SETTINGS_VERTICAL_GROUP = "Split/Left/General Settings/Split/Right";
    public Texture Icon;
    public string Name;
    [TextArea(4,14)]
    public string Description;
    [TextArea(4,9)]
    public string Notes;
    public GameObject Prefab;
    public int ItemRarity;
    /// <summary>
    /// Attribute is the authored list and CurAttribute is a second list of the same type; both
    /// start empty, so neither is null on a new asset.
    /// </summary>
    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();
    public List<ObjectAttribute> CurAttribute = new List<ObjectAttribute>();
    public int Cooldown;
    /// <summary>
    /// The field is private and has no SerializeField, so Unity does not save it with the asset and
    /// it starts at zero. It is a float while Cooldown is an int, so it can hold fractional
    /// progress.
    /// </summary>
    private float curCooldown;

    public float CurCooldown
    {
        get => curCooldown;
        set => curCooldown = value;
    }

    public int ReleaseTime;
    /// <summary>
    /// Works the same way as curCooldown: it is not saved with the asset, and it is a float paired
    /// with the int ReleaseTime.
    /// </summary>
    private float curReleaseTime;

    public float CurReleaseTime
    {
        get => curReleaseTime;
        set => curReleaseTime = value;
    }

    /// <summary>
    /// Defaults to 1.
    /// </summary>
    public int ItemStackSize = 1;
    public string damageExpression;
    public AnimationClip ac;
    public SkillTarget Target;
    public SkillTypes type;
    public SkillElement Element;
    public int comboMaxTime;
    public float comboUp;
    public float comboRate;
    public int comboInterval;
    public List<StateRate> StateRate;
    
    public List<AttachSkill> attachSkills = new List<AttachSkill>();

    /// <summary>
    /// Uses the Unity object name, not the Name field, then a space, the rarity and a suffix. For
    /// example, an asset named X with rarity 3 gives "X 3阶".
    /// </summary>
    public string getName()
    {
        return this.name + " " + this.ItemRarity + "阶";
    }
}

[System.Serializable]
public class ObjectAttribute
{
    /// <summary>
    /// Attribute code read by getTypeName; TypeTree supplies the editor choices for it.
    /// </summary>
    public int type;

    /// <summary>
    /// The table is rebuilt on every call. Codes run in bands: 1-6 element bonus, 51-56 resistance,
    /// 101-107 combat, 201-208 character, 301 up special effects. Unknown codes are logged and return
    /// an empty string.
    /// </summary>
    public string getTypeName()
    {
        // Code 205 appears neither here nor in TypeTree, so it takes the logging path. Codes 6 and
        // 56 both map to the same label.
        Dictionary<int,string> typeName = new Dictionary<int, string>();
        typeName.Add(1,"水属性");
        typeName.Add(2,"火属性");
        typeName.Add(3,"土属性");
        typeName.Add(4    ,"风属性");
        typeName.Add(5,"雷属性");
        typeName.Add(6,"无");
        typeName.Add(51,"水抗性");
        typeName.Add(52,"火抗性");
        typeName.Add(53,"土抗性");
        typeName.Add(54,"风抗性");
        typeName.Add(55,"雷抗性");
        typeName.Add(56,"无");
        typeName.Add(101,"攻击");
        typeName.Add(102,"防御");
        typeName.Add(103,"血量");
        typeName.Add(104,"暴击率");
        typeName.Add(105,"闪避");
        typeName.Add(106,"命中");
        typeName.Add(107,"被暴击率");
        typeName.Add(201,"年龄");
        typeName.Add(202,"修炼速度");
        typeName.Add(203,"灵石产量加成");
        typeName.Add(204,"种植产量加成");
        typeName.Add(206,"炼丹产量加成");
        typeName.Add(207,"炼器产量加成");
        typeName.Add(208,"突破率");
        typeName.Add(301,"初始冷却");
        typeName.Add(302,"治疗效果");
        typeName.Add(303,"战斗后回复");
        typeName.Add(304,"重生几率");
        typeName.Add(305,"释放速度");
        typeName.Add(306,"冷却速度");
        typeName.Add(307,"无法行动");
        typeName.Add(308,"混乱");
        typeName.Add(309,"伤害加成");
        typeName.Add(310,"吸血");
        typeName.Add(311,"反伤");
        typeName.Add(312,"反击");
        typeName.Add(313,"受到伤害");
        typeName.Add(314,"暴击伤害");
        typeName.Add(315,"斩杀");
        typeName.Add(316,"自爆");
        typeName.Add(317,"坚韧");
        typeName.Add(318,"诅咒");
        typeName.Add(319,"状态反转");
        typeName.Add(320,"重置冷却");
        typeName.Add(321,"麻痹");
        typeName.Add(322,"瞬发");
        typeName.Add(323,"技能反击");
        typeName.Add(324,"先攻");
        typeName.Add(325,"死亡诅咒抵抗");
        typeName.Add(326,"持续伤害加成");
        typeName.Add(327,"格挡");
        typeName.Add(328,"以静制动");
        typeName.Add(329,"渴血");
        typeName.Add(330,"闪避回复");
        typeName.Add(331,"技能附加率");
        typeName.Add(332,"技能被附加率");
        typeName.Add(333,"五行加护");
        if(typeName.ContainsKey(type))
        {
            return typeName[type];    
        }
        else
        {
            Debug.Log("不存在技能属性"+type);
        }

        return "";
    }

    /// <summary>
    /// Maps the operator to a symbol shown next to the value. Only the two listed enum values have
    /// entries, so any other OperatorStr value makes the indexer throw KeyNotFoundException.
    /// </summary>
    public string getOperateString()
    {
        Dictionary<OperatorStr,string> operateName = new Dictionary<OperatorStr, string>();
        operateName.Add(OperatorStr.加,"+" );
        operateName.Add(OperatorStr.乘,"×" );
        return operateName[operatorStr];
    }

    /// <summary>
    /// Dropdown source for type. Each label uses a slash to separate the category group from the
    /// entry name, and each int is the code stored in type. The codes match the getTypeName table,
    /// though some labels are shorter there.
    /// </summary>
    public IEnumerable TypeTree = new ValueDropdownList<int>()
    {
        {"属性加成/" + "水", 1},
        {"属性加成/" + "火", 2},
        {"属性加成/" + "土", 3},
        {"属性加成/" + "风", 4},
        {"属性加成/" + "雷", 5},
        {"属性加成/" + "无", 6},
        {"属性抗性/" + "水", 51},
        {"属性抗性/" + "火", 52},
        {"属性抗性/" + "土", 53},
        {"属性抗性/" + "风", 54},
        {"属性抗性/" + "雷", 55},
        {"属性抗性/" + "无", 56},
        {"战斗属性/"+"攻击", 101},
        {"战斗属性/"+"防御", 102},
        {"战斗属性/"+"血量", 103},
        {"战斗属性/"+"暴击", 104},
        {"战斗属性/"+"闪避", 105},
        {"战斗属性/"+"命中", 106},
        {"战斗属性/"+"抗暴", 107},
        {"人物属性/"+"年龄", 201},
        {"人物属性/"+"修炼速度", 202},
        {"人物属性/"+"灵矿加成", 203},
        {"人物属性/"+"种植加成", 204},
        {"人物属性/"+"炼丹加成", 206},
        {"人物属性/"+"炼器加成", 207},
        {"人物属性/"+"突破率", 208},
        {"特殊效果/"+"初始冷却", 301},
        {"特殊效果/"+"治疗效果", 302},
        {"特殊效果/"+"战斗后回复", 303},
        {"特殊效果/"+"重生几率", 304},
        {"特殊效果/"+"释放速度", 305},
        {"特殊效果/"+"冷却速度", 306},
        {"特殊效果/"+"无法行动", 307},
        {"特殊效果/"+"混乱", 308},
        {"特殊效果/"+"伤害加成", 309},
        {"特殊效果/"+"吸血", 310},
        {"特殊效果/"+"反伤", 311},
        {"特殊效果/"+"反击", 312},
        {"特殊效果/"+"受到伤害", 313},
        {"特殊效果/"+"暴击伤害", 314},
        {"特殊效果/"+"斩杀", 315},
        {"特殊效果/"+"自爆", 316},
        {"特殊效果/"+"坚韧", 317},
        {"特殊效果/"+"诅咒", 318},
        {"特殊效果/"+"状态反转", 319},
        {"特殊效果/"+"重置冷却", 320},
        {"特殊效果/"+"麻痹", 321},
        {"特殊效果/"+"瞬发", 322},
        {"特殊效果/"+"技能反击", 323},
        {"特殊效果/"+"先攻", 324},
        {"特殊效果/"+"死亡诅咒抵抗", 325},
        {"特殊效果/"+"持续伤害加成", 326},
        {"特殊效果/"+"格挡", 327},
        {"特殊效果/"+"以静制动", 328},
        {"特殊效果/"+"渴血", 329},
        {"特殊效果/"+"闪避回复", 330},
        {"特殊效果/"+"技能附加率", 331},
        {"特殊效果/"+"技能被附加率", 332},
        {"特殊效果/"+"五行加护", 333},
    };
    
    /// <summary>
    /// Together with value, this sets how the attribute applies; getOperateString renders it as +
    /// or ×.
    /// </summary>
    public OperatorStr operatorStr;
    public float value;
}

[System.Serializable]
public class StateRate
{
    /// <summary>
    /// Pairs a battle state with a chance rate and the two flags isResistance and isBack.
    /// </summary>
    public BattleState State;
    public float rate;
    public bool isResistance;
    public bool isBack;
}

[System.Serializable]
public class AttachSkill
{
    /// <summary>
    /// Entry in RoleSkill.attachSkills that links another skill with a rate.
    /// </summary>
    public RoleSkill skill;
    public float rate;
}
