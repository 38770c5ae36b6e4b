/*
 * Random rolls and state bookkeeping for a battle, all read through the units' setStateUp and
 * setAttrUp modifiers and the skill's own attributes via setSkillAttrUp. addState is the one path
 * by which states are applied, whether from skill rolls, reflection or sect features. updateState
 * ticks them down and deals damage over time. Each roll draws from UnityEngine.Random, so results
 * vary per call.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Script.Battle
{
    /// <summary>
    /// 战斗规则：行动、闪避、暴击、状态与附加技能，供 BattleSystemQuick 调用。
    /// </summary>
    public class BattleLogic : Singleton<BattleLogic>
    {
        //附加技能最多连续触发的次数
        private static int MAX_ATTACH_TIME = 3;

        //无法行动（眩晕等）
        public bool canMove(UnitQuick unit)
        {
            // Starts from 0, so the unit can act unless its states raise the value above 0.
            return unit.setStateUp(307, 0) <= 0;
        }

        //麻痹
        public bool isParalysis(UnitQuick unit)
        {
            return unit.setStateUp(321, 0) > 0;
        }

        /// <summary>
        /// 闪避：目标的闪避率除以攻击者的命中（命中基数为1），对自身释放的技能不会被闪避。
        /// </summary>
        public bool isEvade(UnitQuick orign, UnitQuick target, BattleSkill skill)
        {
            if (orign == target)
            {
                // A skill aimed at oneself can never miss.
                return false;
            }
            float eva = target.setStateUp(105, target.eva);
            float hit = setSkillAttrUp(106, orign.setAttrUp(106, 1f), skill);
            // With evasion 0.2 and hit 1 the chance is 20%; a hit of 2 halves it to 10%.
            return UnityEngine.Random.Range(0, 1.0f) < eva / hit;
        }

        /// <summary>
        /// 暴击：攻击者的暴击率乘以目标的被暴击率（基数为1）。
        /// </summary>
        public bool isCritical(UnitQuick orign, UnitQuick target, BattleSkill skill)
        {
            float cri = setSkillAttrUp(104, orign.setStateUp(104, orign.cri), skill);
            // A 0.3 crit rate against a target whose factor is 1.5 crits 45% of the time.
            return UnityEngine.Random.Range(0, 1.0f) < cri * target.setAttrUp(107, 1f);
        }

        /// <summary>
        /// 按技能的状态几率附加状态，isBack 的状态加给攻击者自己；返回战斗日志文字。
        /// </summary>
        public string isAttachState(BattleSkill skill, UnitQuick orign, UnitQuick target)
        {
            string log = "";
            foreach (StateRate stateRate in skill.StateRate)
            {
                if (UnityEngine.Random.Range(0, 1.0f) >= stateRate.rate)
                {
                    continue;
                }
                UnitQuick to = stateRate.isBack ? orign : target;
                // addState may return the attacker instead of the intended unit when the receiver
                // reflects states.
                UnitQuick got = addState(orign, to, stateRate.State);
                if (got != to)
                {
                    log += ",<color=yellow>状态反转</color>";
                }
                // "自身获得" is added only when the attacker ends up with a state during an attack on
                // someone else.
                log += "," + (got == orign && target != orign ? "自身获得" : "") + stateRate.State.BattleLog;
            }
            return log;
        }

        /// <summary>
        /// 附加技能：几率加上攻击者的技能附加率(331)与目标的技能被附加率(332)，连续附加不超过 MAX_ATTACH_TIME 次。
        /// </summary>
        public BattleSkill getAttachSkill(UnitQuick orign, UnitQuick target, int attachTime, BattleSkill skill)
        {
            if (attachTime >= MAX_ATTACH_TIME)
            {
                return null;
            }
            // The bonus is added to every attach's own rate: 0.2 plus 0.1 gives 30%.
            float rateUp = orign.setAttrUp(331) + target.setAttrUp(332);
            foreach (AttachSkill attach in skill.attachSkills)
            {
                // The first attach that passes its roll wins, so list order decides priority.
                if (UnityEngine.Random.Range(0, 1.0f) < attach.rate + rateUp)
                {
                    return new BattleSkill(attach.skill);
                }
            }
            return null;
        }

        /// <summary>
        /// 给目标加一个状态的副本（已有同名状态则刷新时间）；目标有状态反转(319)时，别人加的状态反给来源。返回得到状态的一方。
        /// </summary>
        public UnitQuick addState(UnitQuick orign, UnitQuick target, BattleState state)
        {
            // Reflection applies only to states from another unit, so a unit's own states always
            // land on it.
            if (target != orign && target.setAttrUp(319) > 0)
            {
                target = orign;
            }
            BattleState cur = target.state.Find(s => s.Name == state.Name);
            if (cur == null)
            {
                // A copy is stored so that ticking CurDuration does not change the shared
                // preloaded state.
                cur = UnityEngine.Object.Instantiate(state);
                target.state.Add(cur);
            }
            // A duplicate name does not stack; it only resets the timer to the full duration.
            cur.CurDuration = state.Duration;
            return target;
        }

        /// <summary>
        /// 状态按经过的时间倒数，到时移除；伤害状态每单位时间造成最大生命 damageRate 的伤害（不致死）。
        /// </summary>
        public void updateState(UnitQuick unit, int time, Text log)
        {
            // Walks backwards so that RemoveAt does not skip the next state.
            for (int i = unit.state.Count - 1; i >= 0; i--)
            {
                BattleState state = unit.state[i];
                // Damage counts only the time the state still had: 3 units passed with 2 left
                // gives pass 2.
                int pass = Math.Min(time, state.CurDuration);
                if (state.isDamage && pass > 0)
                {
                    int dot = (int)unit.setAttrUp(313, unit.maxHP * state.damageRate * pass);
                    if (dot >= unit.currentHP)
                    {
                        // Capped one below current HP, so damage over time never kills; at 1 HP
                        // nothing is dealt.
                        dot = unit.currentHP - 1;
                    }
                    if (dot > 0)
                    {
                        unit.TakeDamage(dot);
                        string color = unit.isPlayer ? "#33a3dc" : "red";
                        // Only the part of dotLog before the first '|' is used.
                        log.text += "<color=" + color + ">【" + unit.unitName + "】</color>受到了<color=red>" + dot + "</color>" + state.dotLog.Split('|')[0] + "伤害\n";
                    }
                }
                state.CurDuration -= time;
                if (state.CurDuration <= 0)
                {
                    unit.state.RemoveAt(i);
                }
            }
        }

        //技能自身的属性
        public float setSkillAttrUp(int type, float value, BattleSkill skill)
        {
            foreach (ObjectAttribute attribute in skill.CurAttribute)
            {
                if (attribute.type == type)
                {
                    // Modifiers apply in list order: from 1, +0.2 then ×1.5 gives 1.8, while the
                    // reverse gives 1.7.
                    switch (attribute.operatorStr)
                    {
                        case OperatorStr.加: value += attribute.value; break;
                        case OperatorStr.乘: value *= attribute.value; break;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 门派战斗特性（见 Welcome.dropDownChange）：开场给自己加上门派秘术状态，返回战斗日志文字。
        /// 幻岛的闪避、迦蓝的气力体质、血煞殿的灵气转化和幽冥府的偷学在别处处理。
        /// </summary>
        public string addMenpaiFeature(UnitQuick unit)
        {
            GlobalDataMgr data = Singleton<GlobalDataMgr>.Instance;
            int challengeLv = data.commonInt["challengeLv"];
            string stateName = null;
            // The sect is found through the unit's SuoShu gang; sects not listed get no state.
            switch (data.gangs[unit.soul.SuoShu].comeFrom)
            {
                case "幻岛":
                    if (challengeLv >= 3) stateName = "闪避回复";
                    break;
                case "无忧谷":
                    stateName = "无忧秘术";
                    break;
                case "血煞殿":
                    if (challengeLv >= 3) stateName = "渴血";
                    break;
                case "丹鼎阁":
                    stateName = "丹鼎秘药";
                    break;
                case "器宗":
                    stateName = "器宗秘术";
                    break;
                case "五行门":
                    stateName = "五行加护";
                    break;
            }
            if (stateName == null)
            {
                return "";
            }
            // The state must exist in preloadState, or the indexer throws.
            BattleState state = Singleton<GlobalStoreMgr>.Instance.preloadState[stateName];
            // Applied with the unit as its own source, so reflection never redirects it.
            addState(unit, unit, state);
            string color = unit.isPlayer ? "#33a3dc" : "red";
            return "<color=" + color + ">【" + unit.unitName + "】</color>发动了门派秘术" + state.BattleLog + "\n";
        }

        /// <summary>
        /// 先攻方的开场技能：从品阶不超过先攻等级的技能中随机取一个，没有则从全部技能中取。
        /// </summary>
        public BattleSkill getRandomSkillByLevel(int level, List<BattleSkill> skills)
        {
            // Falls back to every skill when none is at or below level. skills must not be empty,
            // since the index comes from its count.
            List<BattleSkill> canUse = skills.FindAll(s => s.ItemRarity <= level);
            if (canUse.Count == 0)
            {
                canUse = skills;
            }
            return canUse[UnityEngine.Random.Range(0, canUse.Count)];
        }
    }
}
