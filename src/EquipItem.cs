/*
 * Equipment item asset holding cooldown, duration, attribute modifiers, attached skills and state
 * chances, reporting only the Equip type. createDes turns each modifier into one display line, in
 * list order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenu(fileName = "New EquipItem", menuName = "Item/New EquipItem")]
public class EquipItem : Item
{

    public float Cooldown;

    public bool ConsumeOverTime;

    public float Duration;

    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();
    public List<AttachSkill> attachSkills = new List<AttachSkill>();

    public override ItemTypes[] SupportedItemTypes
    {
        get { return new[] { ItemTypes.Equip }; }
    }
    public List<StateRate> StateRate;
    public List<string> createDes()
    {
        List<string> attributeNames = new List<string>();
        foreach (var v in Attribute)
        {
            string display = "";
            string str = " ";
            if (v.operatorStr == OperatorStr.乘)
            {
                // A multiplier shows as a percentage change, so 1.2 shows "+20%" and 0.8 shows "
                // -20%".
                if (v.value > 1f)
                {
                    str = " +";
                }
                // A multiplier of exactly 1 gets no sign and shows " 0%".
                float val = (v.value - 1f) * 100f;
                display = v.getTypeName() + str + (int)Math.Round(val) + "%";
            }
            else
            {
                // Additive values above 1 show as raw numbers (5 gives "+5"); values up to 1 are
                // treated as fractions, so 0.15 gives "+15%" and exactly 1 gives "+100%". Only
                // positive values get the plus sign, and negatives carry their own minus.
                if (v.value > 0f)
                {
                    str = " +";
                }
                if (v.value > 1f)
                {
                    display = v.getTypeName() + str + v.value;
                }
                else
                {
                    display = v.getTypeName() + str + (int)Math.Round(v.value * 100) + "%";
                }
            }
            attributeNames.Add(display);
        }
        return attributeNames;
    }
}
