/*
 * Defines the item kinds and the ScriptableObject fields that every item asset carries, with
 * getName for the label shown with its tier.
 */
using UnityEngine;

public enum ItemTypes
{
    Consumable,
    Equip,
    SkillBook,
    Feature
}

/// <summary>
/// 物品基类：丹药、装备、秘籍与兽血都从这里派生。
/// </summary>
public abstract class Item : ScriptableObject
{
    public Texture Icon;
    public string Name;
    [TextArea(4, 14)]
    public string Description;
    /// <summary>
    /// 稀有度，作为 levelColor 的下标。
    /// </summary>
    [Range(1, 6)]
    public int ItemRarity;
    public ItemTypes Type;
    /// <summary>
    /// 通用数值，含义由读取它的代码决定（例如丹药的年数或百分比）。
    /// </summary>
    public int commonValue;

    public abstract ItemTypes[] SupportedItemTypes { get; }

    public string getName()
    {
        // A Name "X" with ItemRarity 3 gives "X 3阶".
        return Name + " " + ItemRarity + "阶";
    }
}
