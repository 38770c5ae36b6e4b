/*
 * Item asset type covering skill books and features; Value holds the skill or feature name that
 * the item grants.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New OtherItem", menuName = "Item/New OtherItem")]
public class OtherItem : Item
{
    public override ItemTypes[] SupportedItemTypes => new ItemTypes[2]
    {
        ItemTypes.SkillBook,
        ItemTypes.Feature
    };

    public string Value;
    public bool ConsumeOverTime;
    public float Duration;
}
