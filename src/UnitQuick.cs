/*
 * Battle-time copy of a Role with no scene object. Load derives HP, attack, defense, crit and
 * evasion, builds the skill list, and computes jianren. setAttrUp folds attribute modifiers from
 * equipment, features, battle states and passive skills into a value, with a floor for type 305.
 * setStateUp does the same using battle states only. TakeDamage keeps HP between 0 and maxHP.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitQuick
{
    /// <summary>
    /// Fraction of the incoming value that a type 305 result can never fall below in setAttrUp.
    /// </summary>
    static public double min305 = 0.15;
    public Role soul;
    public bool isPlayer;
    public string unitName;
    public int unitLevel;
    public string unitLevelStr;
    public int atk;
    public int mtk;
    public int def;
    public float cri;
    public float eva;
    public float criBonus;
    public int maxHP;
    public int currentHP;
    public List<RoleSkill> skills;    //魔法列表
    public List<string> lingGen;    //灵根列表
    public string equip;    //装备
    public List<string> texing;    //特性
    public List<BattleState> state;    //战斗状态
    public int jianren = 0;    //坚韧
    public RoleSkill CurSkill;

    public Image Hp;
    public Text SkillText;
    public Text curReleaseTime;
    public GameObject Avator;
    public Text NameText;
    public Text JingJieTex;

    public string xianSkill;

    //加载角色信息
    public void Load(Role role)
    {
        soul = role;
        unitName = role.name;
        unitLevel = role.grade;
        unitLevelStr = role.getJingJie();
        float atkUp = 1f;
        float defUp = 1f;
        //迦蓝出身的门派按气力与体质加成
        if(GlobalDataMgr.Instance.gangs.ContainsKey(soul.SuoShu) && GlobalDataMgr.Instance.gangs[soul.SuoShu].comeFrom == "迦蓝")
        {
            atkUp += (float)(soul.qili * 0.003);
            defUp += (float)(soul.tiZhi * 0.003);
        }
        // defUp scales both HP and defense, and HP is also multiplied by battleStatus, so 1000 ×
        // 1.6 × 0.5 gives 800. The casts truncate toward zero.
        maxHP = (int)(role.getHP() * defUp * role.battleStatus);
        currentHP = maxHP;
        atk = (int)(role.GetAtk() * atkUp);
        def = (int)(role.GetDef() * defUp);
        cri = role.getCRI();
        eva = role.getEVA();
        criBonus = 1.5f;
        lingGen = role.lingGen;
        // Skill order: the xianSkill first when it is set, then the role's own skills, then the
        // "攻击" skill last.
        skills = new List<RoleSkill>();
        if(!string.IsNullOrEmpty(role.xianSkill))
        {
            skills.Add(Resources.Load<RoleSkill>("Scriptable/Role/Skill/"+role.xianSkill));
        }
        foreach(string r in role.skills)
        {
            skills.Add(Resources.Load<RoleSkill>("Scriptable/Role/Skill/"+r));
        }
        skills.Add(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        equip = role.equip;
        texing = role.teXing;
        state = new List<BattleState>();
        
        // This must run after equip, texing, state and skills are set, because setAttrUp reads all
        // four. jianren is attribute type 317 starting from 0.
        jianren = (int)setAttrUp(317, 0);
        xianSkill = role.xianSkill;
    }

    //更新血量
    public bool TakeDamage(int dmg)
    {
        // A negative dmg heals. The result is clamped to 0..maxHP, so at 50 of 80 HP a dmg of -40
        // gives 80 and a dmg of 70 gives 0 and returns true.
        currentHP -= dmg;
        if (currentHP > maxHP)
        {
            currentHP = maxHP;
        }
        if (currentHP < 0)
        {
            currentHP = 0;
        }
        if (currentHP <= 0)
        {  
            return true;
        }
        else
        {
            return false;
        }
    }

    //更新头顶属性
    public void SetHud(Role soul)
    {
        if(soul != null)
        {
            maxHP = soul.getHP();
            currentHP = maxHP;
            unitName = soul.name;
            NameText.text = unitName;
            JingJieTex.text = soul.getJingJie();
        }
        Hp.fillAmount = 1;
    }

    //设置血量
    public void setHP(int hp)
    {
        Hp.fillAmount = ((float)hp)/maxHP;
    }

    //装备/特性/战斗状态/被动技能设置属性
    public float setAttrUp(int type, float value = 0)
    {
        // Sources are applied in a fixed order: equipment, features, battle states, then passive
        // skills, each attribute in list order. 加 adds and 乘 multiplies, so order matters: 10 with
        // +5 then ×2 gives 30, but ×2 then +5 gives 25. Other operators are ignored.
        double floor = 0;
        //先处理数量阈值
        if(type == 305){
            // The floor is taken from the incoming value: setAttrUp(305, 200) sets it to 30, and a
            // result lowered to 10 is raised back to 30.
            floor = value * min305;
        }
        //遍历装备
        if(!string.IsNullOrEmpty(equip))
        {
            // equip must name an EquipItem in preloadDic. A missing key throws
            // KeyNotFoundException, and any other type fails the cast.
            EquipItem e = (EquipItem)GlobalStoreMgr.Instance.preloadDic[equip];
            foreach (var attribute in e.Attribute)
            {
                if (attribute.type == type)
                {
                    switch (attribute.operatorStr)    //数学计算
					{
                        case OperatorStr.加: value += attribute.value; break;
                        case OperatorStr.乘: value *= attribute.value; break;
                    }
                }
            }
        }        
        //遍历特性
        if(texing.Count != 0)
        {
            foreach(string specAttributeKey in texing)
            {
                // Each feature name must exist in preloadFeature, or the lookup throws.
                FeatureBase specAttribute = GlobalStoreMgr.Instance.preloadFeature[specAttributeKey];
                foreach (var attribute in specAttribute.Attribute)
                {
                    if (attribute.type == type)
                    {
                        switch (attribute.operatorStr)    //数学计算
                        {
                            case OperatorStr.加: value += attribute.value; break;
                            case OperatorStr.乘: value *= attribute.value; break;
                        }
                    }
                }
            }
        }   
        //遍历战斗状态
        if(state.Count != 0)
        {
            foreach(BattleState attrState in state)
            {
                foreach (var attribute in attrState.Attribute)
                {
                    if (attribute.type == type)
                    {
                        switch (attribute.operatorStr)    //数学计算
                        {
                            case OperatorStr.加: value += attribute.value; break;
                            case OperatorStr.乘: value *= attribute.value; break;
                        }
                    }
                }
            }
        }  
        //遍历被动技能
        if(skills.Count != 0)
        {
            foreach(RoleSkill passiveSkill in skills)
            {
                // Only skills typed 被动 contribute; active skills in the list are skipped.
                if(passiveSkill.type == SkillTypes.被动)
                {
                    foreach (var attribute in passiveSkill.Attribute)
                    {
                        if (attribute.type == type)
                        {
                            switch (attribute.operatorStr)    //数学计算
                            {
                                case OperatorStr.加: value += attribute.value; break;
                                case OperatorStr.乘: value *= attribute.value; break;
                            }
                        }
                    }
                }
            }
        }  
        //阈值保底判定
        if(type ==305 && value < floor){
            value = (float)floor;
        }
        return value;
    }
    //战斗状态增加的属性
    public float setStateUp(int type, float value)
    {        
        //遍历战斗状态
        if(state.Count != 0)
        {
            // Same rules as the state pass of setAttrUp but with no floor, so equipment, features
            // and passives are not counted.
            foreach(BattleState attrState in state)
            {
                foreach (var attribute in attrState.Attribute)
                {
                    if (attribute.type == type)
                    {
                        switch (attribute.operatorStr)    //数学计算
                        {
                            case OperatorStr.加: value += attribute.value; break;
                            case OperatorStr.乘: value *= attribute.value; break;
                        }
                    }
                }
            }
        }
        return value;
    }
}
