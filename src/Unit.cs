/*
 * Scene component that shows one fighter. Load copies a Role's name, grade, HP, attack and
 * defense; TakeDamage lowers HP and redraws the bar; SetHud, setHP and setSkill update the linked
 * UI image and texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Unit : MonoBehaviour
{
    public bool isPlayer;
    public string unitName;
    public int unitLevel;
    public int atk;
    public int mtk;
    public int def;
    public int maxHP;
    public int currentHP;
    public List<RoleSkill> skills;    //魔法列表
    public RoleSkill CurSkill;

    public Image Hp;
    public Text SkillText;
    public Text curReleaseTime;
    public GameObject Avator;
    public Text NameText;
    public Text JingJieTex;

    //加载角色信息
    public void Load(Role role)
    {
        unitName = role.name;
        unitLevel = role.grade;
        maxHP = role.getHP();
        currentHP = maxHP;
        atk = role.GetAtk();
        def = role.GetDef();
    }

    //更新血量
    public bool TakeDamage(int dmg)
    {
        // HP may drop below zero. Any value at or below zero returns true, so 30 HP hit for 50
        // leaves -20 and returns true.
        currentHP -= dmg;
        setHP(currentHP);
 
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
        // The bar is refilled even when soul is null.
        Hp.fillAmount = 1;
    }

    //设置血量
    public void setHP(int hp)
    {
        // This is a fraction of maxHP, so Load or SetHud must have set maxHP first.
        Hp.fillAmount = ((float)hp)/maxHP;
    }

    //设置技能属性
    public void setSkill(BattleSkill skill)
    {
        SkillText.text = skill.Name;
        curReleaseTime.text = skill.CurReleaseTime+"";
    }
}
