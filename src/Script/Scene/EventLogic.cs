/*
 * Creates and resolves the game's random events. addEvent draws one initial event that is not yet
 * active from the preloaded set. It binds that event to a random role of the gang at
 * Gangs.OUR_GANG_ID and stores it in the shared active events map. processResult later applies a
 * result event's effect to that role, the store's items, other gangs or the treasury, and rewrites
 * the UI text to report it. Both methods read and write global state through the GlobalDataMgr and
 * GlobalStoreMgr singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine;
using Script.Model;
namespace Script.Scene
{
    namespace SheShi
    {
        public class EventLogic : Singleton<EventLogic>
        {
            public void addEvent()
            {
                // The role is drawn before checking whether any event is available, so it is
                // picked even when the method returns early.
                Role role = Singleton<GlobalDataMgr>.Instance.gangs[Gangs.OUR_GANG_ID].getRandomRole();
                Dictionary<int, WorldEventBase> tmpPreLoadEvent = Singleton<GlobalStoreMgr>.Instance.preloadEvent;
                Dictionary<int, EventEntity> tmpEvents = Singleton<GlobalDataMgr>.Instance.events;

                List<WorldEventBase> globalEvents = new List<WorldEventBase>();
                foreach(var it in tmpPreLoadEvent)
                {
                    if(it.Value.eventType == EventType.初始) 
                    {
                        // Active events are keyed by id and Add throws on a duplicate, so this
                        // skip only prevents that if each preload key equals its event's id.
                        if (!(tmpEvents.Keys.Contains(it.Key)))
                        {
                            globalEvents.Add(it.Value);
                        
                        }
                        
                    }
                    
                }
                // Only initial events that are not already active are drawn; with none left, no
                // event is added.
                if (globalEvents.Count == 0)
                {
                    return;
                }
                // Random.Range with int bounds excludes the upper bound, giving an index from 0 to
                // Count - 1.
                int torand = UnityEngine.Random.Range(0, globalEvents.Count);

                EventEntity newEvent = new EventEntity(globalEvents[torand]);
                newEvent.Role = role;
                // The constructor already copied duration into leftTime; the only change here is
                // that a zero duration becomes a countdown of 60.
                newEvent.leftTime = newEvent.duration;
                if (newEvent.leftTime == 0)
                {
                    newEvent.leftTime = 60;
                }
                tmpEvents.Add(newEvent.id, newEvent);
            }
            public void loadEvent()
            { 

            }
            /// <summary>
            /// True only for a 结果-type event whose result is 物品, the one case where processResult
            /// adds an item to the store.
            /// </summary>
            public bool isItemEvent(EventEntity e)
            {
                if(e.eventType == EventType.结果 && e.eventResult == EventResult.物品) 
                {
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Applies the effect of a 结果-type event and rewrites des to describe it; other event
            /// types leave des untouched and return true. It returns false only when a 灵石 cost
            /// exceeds the current balance. Any exception inside is logged, replaced by a fixed
            /// message, and still returns true.
            /// </summary>
            public bool processResult(EventEntity e,Text des)
            {
                try
                {
                    if (e.eventType == EventType.结果)
                    {
                        switch (e.eventResult)
                        {
                            case EventResult.技能:
                                // At six or more skills nothing is learned; an empty skill name
                                // from learnSkill also counts as nothing gained.
                                if (e.Role.skills.Count < 6) 
                                {
                                    RoleSkill roleSkill = e.Role.learnSkill(10);
                                    if(roleSkill.name != "") 
                                    {
                                        des.text = des.text.Replace(EventEntity.itemPh, Singleton<GlobalDataMgr>.Instance.renderString(roleSkill.name, roleSkill.ItemRarity));
                                        
                                    }
                                    else
                                    {
                                        des.text = "一无所获";
                                    }
                                }
                                else
                                {
                                    des.text = "一无所获";
                                }

                                break;
                            case EventResult.物品:
                                // The item is rolled only once and stored in e.result, so a repeat
                                // call reports the same item. Integer division sets the tier:
                                // grade 14 with lvlDiff 1 gives 14/6 + 1 = 3, and that tier must
                                // be a key of fabaoInfo.
                                if (e.result == "")
                                {
                                    int level = (e.Role.grade / 6) + e.lvlDiff;

                                    string[] curfabaoInfo = Singleton<GlobalDataMgr>.Instance.fabaoInfo[level];
                                    int random = UnityEngine.Random.Range(0, curfabaoInfo.Length);
                                    e.result = curfabaoInfo[random];
                                }
                                des.text = des.text.Replace(EventEntity.itemPh, "<color=#33a3dc>" + e.result + "</color>");
                                // The item is added on every call, not only on the call that
                                // rolled it.
                                Singleton<GlobalStoreMgr>.Instance.AddItem(e.result, 2, 1);
                                break;
                            case EventResult.灵气:
                                // The float overload includes both ends, so the change runs from
                                // -50% to +100% of the grade's maxLingQi. With a base of 200 and a
                                // roll of -0.3, the cast truncates -60.0 to -60, and lingqi is
                                // then floored at 0.
                                float randomValue = UnityEngine.Random.Range(-0.5f, 1);
                                int addLingqiBase = Singleton<GlobalDataMgr>.Instance.maxLingQi[e.Role.grade];
                                int addLingqi = (int)(addLingqiBase * randomValue);

                                e.Role.lingqi += addLingqi;

                                if(e.Role.lingqi < 0)
                                {
                                    e.Role.lingqi = 0;
                                }
                                // A roll of exactly 0 takes the loss branch with an amount of 0;
                                // the sign is flipped so the message shows a positive number.
                                if (randomValue <= 0)
                                {
                                    addLingqi = -addLingqi;

                                    des.text = "<color=green>"+ e.Role.name +"</color>走火入魔，损失了"+ addLingqi + "灵气";
                                }
                                else
                                {
                                    des.text = "<color=green>" + e.Role.name + "</color>获得了" + addLingqi + "灵气";
                                }

                                break;
                            case EventResult.突破率:

                                // The int overload excludes 30, so the change is -10 to 29. tuPo
                                // is then floored at 5: 8 with -7 gives 1, which is raised to 5. A
                                // change of 0 is reported as a drop.
                                int tuPoChange = UnityEngine.Random.Range(-10, 30);

                                e.Role.tuPo += tuPoChange;
                                if (e.Role.tuPo < 5)
                                {
                                    e.Role.tuPo = 5;
                                }
                                if(tuPoChange <= 0)
                                {
                                    des.text = "<color=green>"+ e.Role.name +"</color>走火入魔，突破率降低" + (-tuPoChange) + "%";
                                }
                                else
                                {
                                    des.text = "<color=green>" + e.Role.name + "</color>有所感悟，突破率提升" + tuPoChange + "%";
                                }

                                break;
                            case EventResult.灵石:
                                // e.result holds a signed amount, negative for a cost; text that
                                // does not parse as a 16-bit integer throws into the catch. With a
                                // balance of 50 and result "-80" the sum is -30, so nothing is
                                // charged and false is returned. On success des is left as it was.
                                int willcost = System.Convert.ToInt16(e.result);
                                if ((Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] + willcost) < 0)
                                {
                                    des.text = "灵石不足～";
                                    return false;
                                }
                                Singleton<GlobalDataMgr>.Instance.commonInt["lingShi"] += System.Convert.ToInt16(e.result);
                                break;
                            case EventResult.门派关系:
                                // The int overload excludes 9, so only gangs 2 through 8 can be
                                // picked, never gang 1, 0 or -1.
                                int gangId = UnityEngine.Random.Range(2, 9);
                                string gangName = Singleton<GlobalDataMgr>.Instance.gangs[gangId].name;
                                des.text = des.text.Replace(EventEntity.menpaiPh, "<color=red>" + gangName + "</color>");
                                // e.result is a signed change to the gang's waiJiao. Its magnitude
                                // and 降低 or 提升 replace the item placeholder, with 0 counted as 提升.
                                int curWaijiao = System.Convert.ToInt32(e.result);
                                Singleton<GlobalDataMgr>.Instance.gangs[gangId].waiJiao += curWaijiao;
                                if (curWaijiao < 0)
                                {
                                    curWaijiao = -curWaijiao;
                                    des.text = des.text.Replace(EventEntity.itemPh, "<color=red>"+"降低"+ curWaijiao + "</color>");
                                }
                                else
                                {
                                    des.text = des.text.Replace(EventEntity.itemPh, "<color=green>"+"提升"+ curWaijiao+"</color>");
                                }
                                break;
                            case EventResult.婴儿:
                                // The new role joins gang -1, which Welcome.beginGame creates
                                // under the entered gang name, and its name fills the item
                                // placeholder.
                                var son = new Role();
                                son.getRole(e.lvlDiff);
                                son.age = 0;
                                Singleton<GlobalDataMgr>.Instance.setRoleId(son);

                                Singleton<GlobalDataMgr>.Instance.gangs[-1].join(son);

                                des.text = des.text.Replace(EventEntity.itemPh, "<color=green>"+ son.name+"</color>");
                                break;
                        }
                    }

                }
                catch (Exception err)
                {
                    // Any failure above, such as a missing dictionary key or a null role, ends
                    // here; des is overwritten and true is still returned.
                    Debug.Log(err.Message);
                    des.text = "无事发生～";
                }
                return true;
            }
        }
    }
    
}
