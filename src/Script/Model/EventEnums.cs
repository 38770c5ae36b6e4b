/*
 * Event stages and the kinds of result an event can give.
 */
namespace Script.Model
{
    public enum EventType
    {
        初始,
        结果,
        context
    }

    public enum EventResult
    {
        技能,
        物品,
        灵气,
        突破率,
        灵石,
        门派关系,
        婴儿
    }
}
