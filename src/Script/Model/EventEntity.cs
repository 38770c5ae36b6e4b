/*
 * Holds one in-game event while it runs. The copying constructor takes the text, branches, timing,
 * type and result settings from a preloaded WorldEventBase and starts the countdown at the full
 * duration. The event also carries the role it happens to and an optional enemy. The parameterless
 * constructor leaves every field at its default.
 */
using System.Collections.Generic;
namespace Script.Model
{
    public class EventEntity
    {
        public string title;
        public int id;
        public string des;
        public List<EventBranch> EventBranchs;
        public int duration;
        public int leftTime;
        public EventType eventType;
        public EventResult eventResult;
        public string result;
        public Role enemy;
        public Role Role;
        public int lvlDiff;
        public int finalEventId;
        public bool canLeave;
        public EventEntity() { }
        public EventEntity(WorldEventBase web)
        {
            this.id = web.id;
            this.des = web.des;
            // The branch list is shared with the source by reference, so changing it through this
            // entity also changes the preloaded event.
            this.EventBranchs = web.EventBranchs;
            this.duration = web.duration;
            this.leftTime = web.duration;
            this.eventType = web.eventType;
            this.eventResult = web.eventResult;
            this.result = web.result;
            this.lvlDiff = web.lvlDiff;
            this.finalEventId = web.finalEventId;
            this.title = web.title;
            this.canLeave = web.canLeave;
            // A bossId of 0 means no enemy; any other id must be a key of preloadBoss or the
            // lookup throws.
            if (web.bossId != 0)
            {
                this.enemy = Singleton<GlobalStoreMgr>.Instance.preloadBoss[web.bossId];
            }
        }
        /// <summary>
        /// Placeholder tokens in description text; EventLogic replaces itemPh and menpaiPh with
        /// rendered names.
        /// </summary>
        public static string namePh = "%name%";
        public static string itemPh = "%item%";
        public static string menpaiPh = "%menpai%";
    }
}
