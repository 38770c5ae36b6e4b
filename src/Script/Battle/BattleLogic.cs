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
        public bool canMove(UnitQuick unit) { throw new NotImplementedException(); }
        public bool isParalysis(UnitQuick unit) { throw new NotImplementedException(); }
        public bool isEvade(UnitQuick orign, UnitQuick target, BattleSkill skill) { throw new NotImplementedException(); }
        public bool isCritical(UnitQuick orign, UnitQuick target, BattleSkill skill) { throw new NotImplementedException(); }
        public string isAttachState(BattleSkill skill, UnitQuick orign, UnitQuick target) { throw new NotImplementedException(); }
        public BattleSkill getAttachSkill(UnitQuick orign, UnitQuick target, int attachTime, BattleSkill skill) { throw new NotImplementedException(); }
        public void addState(UnitQuick orign, UnitQuick target, BattleState state) { throw new NotImplementedException(); }
        public void updateState(UnitQuick unit, int time, Text log) { throw new NotImplementedException(); }
        public float setSkillAttrUp(int type, float value, BattleSkill skill) { throw new NotImplementedException(); }
        public void addMenpaiFeature(UnitQuick unit) { throw new NotImplementedException(); }
        public BattleSkill getRandomSkillByLevel(int level, List<BattleSkill> skills) { throw new NotImplementedException(); }
    }
}
