/*
 * Holds one combatant's copy of a skill for a single battle. The constructor copies text, timing,
 * damage expression, target, element, type, animation clip and combo settings from a RoleSkill,
 * and the battle loop then counts CurCooldown and CurReleaseTime down on this copy.
 */
using System;
using System.Collections.Generic;


public class BattleSkill
{
    public String Name;
    public String Description;
    public String Notes;
    public int ItemRarity;

    public SkillTarget target;

    public SkillTypes type;
    public SkillElement element;
    public int comboMaxTime;
    public float comboUp;
    public float comboRate;
    public int comboInterval;
    public int curComboTime;
    public List<float> combo;

    public List<StateRate> StateRate;
    public List<ObjectAttribute> CurAttribute;

    public int Cooldown;
    float curCooldown;
    /// <summary>
    /// Cooldown and ReleaseTime keep the full values; these float counterparts are what the battle
    /// counts down and resets from them.
    /// </summary>
    public float CurCooldown { get { return curCooldown; } set { curCooldown = value; } }
    public int ReleaseTime;
    float curReleaseTime;
    public float CurReleaseTime { get { return curReleaseTime; } set { curReleaseTime = value; } }

    public string damageExpression;

    public List<AttachSkill> attachSkills = new List<AttachSkill>();

	public UnityEngine.AnimationClip ac;
    public BattleSkill(RoleSkill skill)
    {
        Name = skill.Name;
        Description = skill.Description;
        Notes = skill.Notes;
        ItemRarity = skill.ItemRarity;
        Cooldown = skill.Cooldown;
        curCooldown = skill.CurCooldown;
        ReleaseTime = skill.ReleaseTime;
        CurReleaseTime = skill.CurReleaseTime;
        damageExpression = skill.damageExpression;
        target = skill.Target;
        element = skill.Element;
        type = skill.type;
        ac = skill.ac;

        comboMaxTime = skill.comboMaxTime;
        comboUp = skill.comboUp;
        comboRate = skill.comboRate;
        comboInterval = skill.comboInterval;
        // The combo counter starts at 1 instead of being copied from the RoleSkill.
        curComboTime = 1;
        // List fields are assigned by reference, so changes to these lists also show on the
        // RoleSkill.
        this.StateRate = skill.StateRate;
        this.CurAttribute = skill.CurAttribute;

        this.attachSkills = skill.attachSkills;
    }
}
