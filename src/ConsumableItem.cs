/*
 * Item asset for consumables with cooldown, duration and an over-time flag, reporting only the
 * Consumable type.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "New ConsumableItem", menuName = "Item/New ConsumableItem")]
public class ConsumableItem : Item
{
    public float Cooldown;
    public bool ConsumeOverTime;
    public float Duration;

    public override ItemTypes[] SupportedItemTypes
    {
        get { return new[] { ItemTypes.Consumable }; }
    }
}
