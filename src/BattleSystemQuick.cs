/*
 * Runs one complete duel in a single synchronous call and writes it as rich text into BattleLog.
 * fight, fightBoss and testFight pick the two Roles, and SetupBattle resets all per-battle state,
 * builds each side's skill list and chooses the opening actions. Battle then loops until isEnd. On
 * each pass it takes each side's next skill from GetSkill and resolves whichever fires first
 * through actionSkill, or a clash when two physical skills land close together. It then advances
 * cooldowns and states by the elapsed time. actionSkill uses getDamage and may call itself for
 * counters, attached hits, self-destruct and reflected skills. When one side falls, or after 2000
 * actions, processEnd fills the HP bars, updates both Roles, stores a history entry and calls the
 * fightResult callback; showBattleLog only replays a stored entry.
 */
using Script.Battle;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;

public class BattleSystemQuick : MonoBehaviour
{
    /// <summary>
    /// Holds all battle narration. It also carries a signal between methods: getDamage appends the
    /// BATTLE_GEDANG marker when a block happens, and actionSkill or the clash code strips the
    /// marker out again.
    /// </summary>
    public Text BattleLog;

    //技能系统
    private BattleLogic _battleLogic;
    /// <summary>
    /// processEnd builds the dictionary passed to this callback. It holds the keys win, pstatus,
    /// estatus, pname, pgrade, pmhp, pchp, ename, egrade, emhp, echp and logId, and every value is
    /// a string.
    /// </summary>
    public delegate void FightResult(Dictionary<string, string> data);//战斗事件

    /// <summary>
    /// Both panels are found by child path: jingjie, name/Name, attr/atk, attr/def, attr/cri,
    /// attr/eva, attr/Slider, attr/Slider/Text, linggen, skill, texing, equip and afterStatus.
    /// Renaming any of these children in the scene makes Find return null here.
    /// </summary>
    public GameObject PlayerGo;
    public GameObject EnemyGo;
    /// <summary>
    /// fight compares the optional "type" entry only against BATTALE_TYPE_BOSS. Any other value, or
    /// no entry at all, loads the enemy through GlobalDataMgr.getRole, the same way as the player.
    /// </summary>
    public static int BATTALE_TYPE_BOSS = 1;
    public static int BATTALE_TYPE_NORMAL = 2;
    public static int BATTALE_TYPE_RANDOM = 3;


    private bool canMove = true;
    private Role player;
    private Role enemy;
    private UnitQuick playerUnit;
    private UnitQuick enemyUnit;
    /// <summary>
    /// Each side's pending action. Its CurReleaseTime is the time left before it fires. Null means
    /// that side had nothing ready, and Battle will ask GetSkill again on the next pass.
    /// </summary>
    private BattleSkill _curPlaySkill;
    private BattleSkill _curEnemySkill;
    /// <summary>
    /// Copies of the unit's non-passive skills. GetSkill removes the chosen skill and appends it
    /// again, so the order changes during a battle.
    /// </summary>
    private List<BattleSkill> _playerSkillList;
    private List<BattleSkill> _enemySkillList;
    private List<string> battleLog;
    /// <summary>
    /// Set when a unit dies or the action cap ends the battle. actionSkill, Battle's loop and
    /// updateState all stop once it is true.
    /// </summary>
    private bool isEnd = false;
    /// <summary>
    /// Never shown to the player: getDamage appends it on a block and later code removes it with
    /// Replace. Any other log text containing this exact string would be mistaken for a block.
    /// </summary>
    private static string BATTLE_GEDANG = "&&&格挡&&&";

    /// <summary>
    /// Called exactly once, as the last step of processEnd, so it must be assigned before Battle
    /// runs.
    /// </summary>
    public FightResult fightResult;

    //不能修改的技能
    private BattleSkill pause;//停顿
    /// <summary>
    /// These three are reloaded in every SetupBattle, and the code identifies them by reference
    /// (curSkill == pause, curSkill != selfBoom). A separately loaded copy of the same asset would
    /// not be treated as the special skill.
    /// </summary>
    private BattleSkill hitback;//反击
    private BattleSkill selfBoom;//自爆

    /// <summary>
    /// A side output of getDamage. actionSkill reads it right after its own getDamage call to
    /// choose the critical-hit wording, so no other getDamage call may happen in between.
    /// </summary>
    private bool isCri = false;

    /// <summary>
    /// Maps each element to the attribute id that getDamage passes to setAttrUp. The attacker's
    /// boost uses the id itself and the target's resistance uses id + 50; for example, 火 reads
    /// attribute 2 on the attacker and 52 on the target.
    /// </summary>
    Dictionary<SkillElement, int> elementMap = new Dictionary<SkillElement, int> {
                {SkillElement.水,1 },
                {SkillElement.火,2 },
                {SkillElement.土,3 },
                {SkillElement.风,4 },
                {SkillElement.雷,5 },
                {SkillElement.无,6 }
            };
    //战后状态
    private Dictionary<int, string> afterStatusMap = new Dictionary<int, string> {
             {0,"<color=white>未受伤</color>" },//无
             {1,"<color=yellow>轻伤</color>" },//轻伤
             {2,"<color=red>重伤</color>" },//重伤
             {3,"<color=magenta>濒危</color>" },//致命
            };

    /// <summary>
    /// dic must contain "player", "enemy" and "showDetail", while "type" is optional. The battle
    /// runs and writes to the UI texts even when showDetail is not 1; in that case the parent panel
    /// is simply not activated.
    /// </summary>
    public void fight(Dictionary<string, int> dic, FightResult result)
    {
        fightResult = result;
        player = Singleton<GlobalDataMgr>.Instance.getRole(dic["player"]);
        if (dic.ContainsKey("type") && dic["type"] == BATTALE_TYPE_BOSS)
        {
            // Boss mode takes the Role object from the preloaded boss table and overwrites its
            // grade with the level stored under the same id, on every boss fight.
            enemy = Singleton<GlobalStoreMgr>.Instance.preloadBoss[dic["enemy"]];
            enemy.grade = Singleton<GlobalDataMgr>.Instance.bossData.levels[dic["enemy"]];
        }
        else
        {
            enemy = Singleton<GlobalDataMgr>.Instance.getRole(dic["enemy"]);
        }
        if(dic["showDetail"] == 1)
        {
            transform.parent.gameObject.SetActive(true);
        }
        SetupBattle();
        Battle();
    }

    /// <summary>
    /// Takes both Roles directly from the caller and always shows the panel. The caller's callback
    /// receives the result when the battle ends.
    /// </summary>
    public void fightBoss(Role player, Role enemy, FightResult result)
    {
        fightResult = result;
        transform.parent.gameObject.SetActive(true);
        this.player = player;
        this.enemy = enemy;
        SetupBattle();
        Battle();
    }

    /// <summary>
    /// Calls reload here and again inside SetupBattle, so the log is cleared before the panel is
    /// shown.
    /// </summary>
    public void testFight(Role player, Role enemy)
    {
        reload();
        // A test fight reports to no one; processEnd would otherwise call a null or stale callback.
        fightResult = (data) => { };
        transform.parent.gameObject.SetActive(true);
        this.player = player;
        this.enemy = enemy;
        SetupBattle();
        Battle();
    }

    /// <summary>
    /// The history only keeps the 100 most recent ids (processEnd removes lastId - 100), so an
    /// older id shows the alert instead. Nothing is simulated: texts and sliders are restored from
    /// the snapshot stored at the end of that battle.
    /// </summary>
    public void showBattleLog(int logId)
    {
        if (!Singleton<GlobalBattleMgr>.Instance.battleHistoryLog.ContainsKey(logId))
        {
            Singleton<GlobalUiMgr>.Instance.tipJs.showAlert("战斗过于久远，已被世人遗忘。。。", null);
            return;
        }
        BattleHistoryLog log = Singleton<GlobalBattleMgr>.Instance.battleHistoryLog[logId];
        transform.parent.gameObject.SetActive(true);
        // The stored entry keeps the UnitQuick objects from that battle. reload creates new units
        // rather than resetting these, so the snapshot is not overwritten by later fights.
        setRoleInfo(PlayerGo, log.player);
        setRoleInfo(EnemyGo, log.enemy);
        BattleLog.text = log.log;
        PlayerGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = log.playerHpStr;
        PlayerGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = log.playerHpPer;
        EnemyGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = log.enemyHpStr;
        EnemyGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = log.enemyHpPer;
        EnemyGo.transform.Find("afterStatus").GetComponent<Text>().text = log.enemyAfterStatus;
        PlayerGo.transform.Find("afterStatus").GetComponent<Text>().text = log.playerAfterStatus;
    }

    //回合数量
    private int round = 0;

    /// <summary>
    /// 行动技能
    /// </summary>
    private void actionSkill(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill, string extLog = "", int attachTime = 0)
    {
        // Resolves one action by orignUnit against targetUnit, appending narration and applying HP
        // changes, and may call itself for follow-ups. The log is emptied once it passes 60000
        // characters, which also drops that text from the history entry processEnd stores later.
        if (BattleLog.text.Length > 60000)
        {
            BattleLog.text = "";
        }
        // There is a hard cap of 2000 actions. Every recursive call counts, so counters and combos
        // shorten the limit; reaching it ends the battle as a draw, unless it has already ended.
        if(round > 1999 && !isEnd)
        {
            //直接结束战斗,但是没有分胜负的图片可做，所以先不弹出了
            processEnd(orignUnit, targetUnit,true);
            isEnd = true;
            return;
        }
        // Counted before the end, pause and movement checks, so a skipped action or an idle pause
        // still uses up one of the 2000 actions.
        round++;
        // After the battle ends, queued recursive calls (counter, attached hit, reflection) do
        // nothing.
        if (isEnd)
            return;
        // The idle skill only fills time in Battle's timeline and does nothing when it fires.
        if (curSkill == pause)
            return;
        if (!_battleLogic.canMove(orignUnit))
            return;
        // Player names are shown in blue and enemy names in red; processEnd uses green and red
        // instead.
        string orignColor = (orignUnit.isPlayer ? "#33a3dc" : "red");
        string targetColor = (targetUnit.isPlayer ? "#33a3dc" : "red");
        string orignMenpai = ("<color=" + orignColor + ">【" + orignUnit.unitName + "】</color>");
        string targetMenpai = ("<color=" + targetColor + ">【" + targetUnit.unitName + "】</color>");
        // The combo label appears only from the second hit on: curComboTime 2 shows 第2次, and the
        // first hit shows nothing.
        string comboStr = curSkill.curComboTime > 1 ? "第" + curSkill.curComboTime + "次" : "";
        string releaseSkillStr = Singleton<GlobalDataMgr>.Instance.renderString(curSkill.Name,curSkill.ItemRarity);
        string castSkillStr = "使用了" + releaseSkillStr + comboStr;
        string attachStateStr = "";
        var r = UnityEngine.Random.Range(0, 1.0f);
        // A paralysed actor loses the action with 35% chance. Its cooldown was already set by
        // GetSkill, so the skill is spent anyway.
        if (_battleLogic.isParalysis(orignUnit))
        {
            if (r < 0.35)
            {
                BattleLog.text += orignMenpai + "<color=red>麻痹了</color>,无法使用" + releaseSkillStr + "\n";
                return;
            }
        }
        // Confusion chance is attribute 308 minus 0.025 per rarity step. For example, 0.3 with
        // rarity 4 gives 0.2, and a result at or below 0 can never trigger.
        bool isChaos = UnityEngine.Random.Range(0, 1.0f) < (orignUnit.setAttrUp(308) - curSkill.ItemRarity * 0.025);
        if (isChaos)
        {
            BattleLog.text += orignMenpai + "<color=red>混乱了</color>\n";
        }
        // Attached hits pass "附加" here, so their log line starts with that word instead of the
        // actor's name.
        if (extLog != "")
        {
            orignMenpai = extLog;
        }
        // Confusion reverses targeting. A self-target skill then hits the opponent, and an
        // offensive skill hits its own user.
        if ((curSkill.target == SkillTarget.自身 && !isChaos) || (curSkill.target != SkillTarget.自身 && isChaos))
        {
            targetUnit = orignUnit;
        }
        //闪避计算
        if (_battleLogic.isEvade(orignUnit, targetUnit, curSkill))
        {
            // An evaded action ends here: no damage, no states and no follow-ups.
            BattleLog.text += orignMenpai + castSkillStr + "，被对方<color=#50b7c1>闪避</color>了\n";
            // Attribute 330 heals the dodger by that fraction of maxHP, capped at maxHP. For
            // example, 0.05 with maxHP 2000 heals 100.
            if (targetUnit.setAttrUp(330) > 0)
            {
                int rechp = (int)(targetUnit.setAttrUp(330) * targetUnit.maxHP);
                BattleLog.text += targetMenpai + "闪避并回复了<color=green>" + rechp + "</color>生命\n";
                targetUnit.currentHP += rechp;
                if (targetUnit.currentHP > targetUnit.maxHP)
                {
                    targetUnit.currentHP = targetUnit.maxHP;
                }
            }
            return;
        }

        // States are attached before damage is worked out, so they apply even when the hit turns
        // out to be lethal.
        attachStateStr += _battleLogic.isAttachState(curSkill,  orignUnit, targetUnit);
        BattleSkill attackAddToSelfSkill;
        BattleSkill attackHitSelfSkill;

        //自爆之后不能吸血
        isCri = false;
        // getDamage sets isCri and may append the block marker to the log. Both are read just
        // below, so this call must come before the hit text is built.
        var harm = getDamage(orignUnit, targetUnit, curSkill);
        string lingGenUpStr = (lingGenUp(orignUnit, curSkill) ? ("<color=#f58220>(" + curSkill.element + "▴)</color>") : "");
        var hitHarmStr = "";
        var takeHarmStr = "";
        var reboundHarmStr = "";
        attackAddToSelfSkill = null;
        attackHitSelfSkill = null;
        /*先攻主动技能*/
        if (curSkill.type == SkillTypes.物理)
        {
            // The critical-hit wording depends on isCri from the getDamage call just above.
            if (isCri)
            {
                hitHarmStr = ("，造成了<color=red><size=30>" + harm + "</size></color>" + lingGenUpStr + "<color=red>暴击</color>伤害");
            }
            else
            {
                hitHarmStr = ("，造成了<color=red>" + harm + "</color>" + lingGenUpStr + "伤害");
            }
            // Lifesteal, rebound, counter, attached skills and the element buff apply only to
            // physical skills that were not turned onto the user.
            if (curSkill.target != SkillTarget.自身)
            {
                // The lifesteal fraction is attribute 310, plus the user's missing HP fraction
                // when 329 is active. For example, 0.1 + (1000 - 400) / 1000 = 0.7. Healing is
                // done through TakeDamage with a negative amount, and selfBoom never drains.
                float haemochromiaPer = orignUnit.setAttrUp(310);
                if (orignUnit.setAttrUp(329) > 0)
                {
                    haemochromiaPer += (float)(orignUnit.maxHP - orignUnit.currentHP) / orignUnit.maxHP;
                }
                if (haemochromiaPer > 0 && curSkill != selfBoom)
                {
                    int hemoharm = (int)(harm * haemochromiaPer);
                    if (hemoharm > 0)
                    {
                        takeHarmStr = ",吸取了<color=#b2d235>" + hemoharm + "</color>生命";
                    }
                    orignUnit.TakeDamage(-hemoharm);
                }
                // Attribute 311 on the target reflects that fraction of the hit back at the
                // attacker, capped to leave the attacker at least 1 HP. For example, harm 500 at
                // 0.2 is 100, but an attacker with 80 HP takes 79.
                float reboundAttackPer = targetUnit.setAttrUp(311);
                if (reboundAttackPer > 0)
                {
                    int reboundHarm = (int)(harm * reboundAttackPer);
                    if (reboundHarm > 0)
                    {
                        if (orignUnit.currentHP <= reboundHarm)
                        {
                            reboundHarm = orignUnit.currentHP - 1;
                        }
                        orignUnit.TakeDamage(reboundHarm);
                        reboundHarmStr = ",受到<color=red>" + reboundHarm + "</color>反弹伤害";
                    }
                }
                // Attribute 312 is the target's chance to strike back with hitback. The counter
                // only runs later, if the target survives.
                float hitbackPer = targetUnit.setAttrUp(312);
                if (hitbackPer > 0)
                {
                    if (UnityEngine.Random.Range(0.0f, 1.0f) < hitbackPer)
                    {
                        attackAddToSelfSkill = hitback;
                    }
                }
                // attachTime is how deep the chain of attached hits is; each follow-up calls
                // actionSkill again with attachTime + 1.
                attackHitSelfSkill = _battleLogic.getAttachSkill(orignUnit, targetUnit, attachTime, curSkill);
                // With attribute 333 the attacker gains the resistance buff for the skill's
                // element, with its CurDuration reset to Duration. The 无 element has no buff.
                if (orignUnit.setAttrUp(333) > 0)
                {
                    BattleState buff = null;
                    switch (curSkill.element)
                    {
                        case SkillElement.土:
                            buff = Singleton<GlobalStoreMgr>.Instance.preloadState["土抗性提升"];
                            buff.CurDuration = buff.Duration;
                            break;
                        case SkillElement.水:
                            buff = Singleton<GlobalStoreMgr>.Instance.preloadState["水抗性提升"];
                            buff.CurDuration = buff.Duration;
                            break;
                        case SkillElement.雷:
                            buff = Singleton<GlobalStoreMgr>.Instance.preloadState["雷抗性提升"];
                            buff.CurDuration = buff.Duration;
                            break;
                        case SkillElement.火:
                            buff = Singleton<GlobalStoreMgr>.Instance.preloadState["火抗性提升"];
                            buff.CurDuration = buff.Duration;
                            break;
                        case SkillElement.风:
                            buff = Singleton<GlobalStoreMgr>.Instance.preloadState["风抗性提升"];
                            buff.CurDuration = buff.Duration;
                            break;
                    }
                    if (buff != null)
                    {
                        _battleLogic.addState(orignUnit, orignUnit, buff);
                        attachStateStr += "," + buff.BattleLog;
                    }
                }
            }
        }
        // A heal is scaled by attribute 302 and then negated, so the TakeDamage call further down
        // adds HP instead of removing it.
        if (curSkill.type == SkillTypes.回复)
        {
            harm = (int)orignUnit.setAttrUp(302, harm);
            hitHarmStr = ("，回复了<color=#b2d235>" + harm + "</color>" + lingGenUpStr + "生命");
            harm = -harm;
        }
        // The marker can only be in the log if getDamage blocked during this action. It is removed
        // and the line is marked as blocked instead.
        if (BattleLog.text.Contains(BATTLE_GEDANG))
        {
            BattleLog.text = BattleLog.text.Replace(BATTLE_GEDANG, "");
            BattleLog.text += orignMenpai + castSkillStr + "<color=red>(被格挡)</color>" + hitHarmStr + attachStateStr + takeHarmStr + reboundHarmStr + "\n";
        }
        else
        {
            BattleLog.text += orignMenpai + castSkillStr + hitHarmStr + attachStateStr + takeHarmStr + reboundHarmStr + "\n";
        }
        //几率斩杀,目标hp在20%以内
        var hitHarm = targetUnit.currentHP - harm;
        // Execute: the chance comes from skill attribute 315 and applies only to physical hits. It
        // also needs the HP left after the hit to be under 20% of maxHP and under 10 × the
        // attacker's atk. For example, with maxHP 1000, 300 HP, harm 150 and atk 50, the 150 left
        // is under 200 and 500, so harm becomes all 300.
        if (UnityEngine.Random.Range(0, 1.0f) < _battleLogic.setSkillAttrUp(315, 0f, curSkill) && curSkill.type == SkillTypes.物理 && hitHarm < targetUnit.maxHP * 0.2 && hitHarm < orignUnit.atk * 10)
        {
            if (hitHarm < 0)
            {
                hitHarm = 0;
            }
            BattleLog.text += "额外造成<color=red><size=40>" + hitHarm + "</size></color>伤害,并将其斩杀\n";
            harm = targetUnit.currentHP;
        }
        else if (harm >= targetUnit.currentHP)
        {
            // Attribute 316: a target facing a lethal hit while above 1 HP retaliates with
            // selfBoom. Its damage formula is rewritten to "atk1*<fraction>", which
            // damageExpression reads as fraction × atk. The hit is applied here, and then the
            // target acts against the attacker.
            float unYapangziPer = targetUnit.setAttrUp(316);
            if (unYapangziPer > 0 && targetUnit.currentHP > 1)
            {
                selfBoom.damageExpression = "atk1*" + unYapangziPer;
                targetUnit.TakeDamage(harm);
                actionSkill(targetUnit, orignUnit, selfBoom);
            }
            // Attribute 304 gives a revival chance. maxHP is reset to the soul's base HP, and harm
            // becomes the negative gap to it. For example, maxHP 3000 with 200 left gives harm
            // -2800, which TakeDamage turns into a full heal.
            if (UnityEngine.Random.Range(0, 1.0f) < targetUnit.setAttrUp(304))
            {
                float restoration = 1.0f;
                targetColor = targetUnit.isPlayer ? "green" : "red";
                targetUnit.maxHP = (int)(targetUnit.soul.getHP() * restoration);
                BattleLog.text += "<color=" + targetColor + ">" + targetUnit.unitName + "</color><color=yellow><size=35>涅槃重生</size></color>，获得了" + targetUnit.maxHP + "生命\n";
                harm = -((int)(targetUnit.maxHP * restoration) - targetUnit.currentHP);
            }
            // Each jianren charge lets one lethal positive hit leave the target at 1 HP, for
            // example harm 900 against 300 HP becomes 299. This is checked after revival, so a
            // revived target keeps its charge.
            if (targetUnit.jianren > 0 && harm > 0)
            {
                targetUnit.jianren--;
                harm = targetUnit.currentHP - 1;
                targetColor = targetUnit.isPlayer ? "green" : "red";
                if (!isEnd)
                {
                    BattleLog.text += "<size=30><color=" + targetColor + ">" + targetUnit.unitName + "</color>保留了一口气</size>\n";
                }
            }
        }
        // A recursive self-destruct may already have ended the battle; this hit is then dropped.
        if (isEnd)
            return;
        // TakeDamage's return value is used as the death flag that stops the whole battle.
        isEnd = targetUnit.TakeDamage(harm);
        if (isEnd)
        {
            //受害方如果死了，下一个技能会跳过
            float lostSoulPerHP = targetUnit.setAttrUp(318) * (1 - orignUnit.setAttrUp(325));
            if (lostSoulPerHP > 0)
            {
                int lossSoul = (int)(orignUnit.maxHP * lostSoulPerHP);
                if (lossSoul > orignUnit.currentHP)
                {
                    lossSoul = orignUnit.currentHP;
                }
                if (lossSoul > targetUnit.atk * 10)
                {
                    lossSoul = targetUnit.atk * 10;
                }
                orignUnit.currentHP -= lossSoul;
                BattleLog.text += orignMenpai + "受到了<color=red>" + lossSoul + "</color><color=#8552a1>诅咒</color>伤害\n";
            }
            // The acting unit is passed as the winner and the target as the loser.
            processEnd(orignUnit, targetUnit);
        }
        else
        {
            // The counter runs first, then the next attached hit, and only while the target is
            // alive.
            if (attackAddToSelfSkill != null)
            {
                actionSkill(targetUnit, orignUnit, attackAddToSelfSkill);
            }
            if (attackHitSelfSkill != null)
            {
                actionSkill(orignUnit, targetUnit, attackHitSelfSkill, "附加", attachTime + 1);
            }
        }
        // Attribute 323 lets the target recast the same skill back at the attacker. This is
        // skipped for self-hits, the basic 攻击 skill, units that cannot move, or an ended battle.
        // Each reflection can be reflected again, so the chain is bounded only by chance and the
        // action cap.
        float dzxyPer = targetUnit.setAttrUp(323);
        if (dzxyPer > 0 && targetUnit != orignUnit && _battleLogic.canMove(targetUnit) && curSkill.Name != "攻击" && !isEnd)
        {
            if (UnityEngine.Random.Range(0, 1.0f) < dzxyPer)
            {
                targetColor = (targetUnit.isPlayer ? "#33a3dc" : "red");
                BattleLog.text += "<color=" + targetColor + ">【" + targetUnit.unitName + "】</color>发动了<color=yellow>斗转星移</color>,";
                actionSkill(targetUnit, orignUnit, curSkill);
            }
        }
    }

    /// <summary>
    /// 处理战斗结束
    /// </summary>
    private void processEnd(UnitQuick orignUnit, UnitQuick targetUnit, bool isDraw = false)
    {
        // Ends the battle: writes both HP bars, applies sect effects and role records, stores the
        // history entry and finally calls fightResult. A draw passes isDraw, which skips the win,
        // loss and skill-steal steps.
        string playerHpStr = playerUnit.currentHP + "/" + playerUnit.maxHP;
        PlayerGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = playerHpStr;
        // The decimal division keeps the ratio exact before it is converted to the float slider
        // value.
        float playerHpPer = (float)((decimal)playerUnit.currentHP / playerUnit.maxHP);
        PlayerGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = playerHpPer;
        string enemyHpStr = enemyUnit.currentHP + "/" + enemyUnit.maxHP;
        EnemyGo.transform.Find("attr").Find("Slider").Find("Text").GetComponent<Text>().text = enemyHpStr;
        float enemyHpPer = (float)((decimal)enemyUnit.currentHP / enemyUnit.maxHP);
        EnemyGo.transform.Find("attr").Find("Slider").GetComponent<Slider>().value = enemyHpPer;

        //血煞门
        if (Singleton<GlobalDataMgr>.Instance.gangs[player.SuoShu].comeFrom == "血煞殿")
        {
            // Each side whose gang comes from 血煞殿 converts half of the opponent's lost HP into
            // lingqi. Both checks run even in a draw.
            convertLingQi(playerUnit, enemyUnit);
        }
        if (Singleton<GlobalDataMgr>.Instance.gangs[enemy.SuoShu].comeFrom == "血煞殿")
        {
            convertLingQi(enemyUnit, playerUnit);
        }
        //设置战斗状态代表战斗中遗留的战斗实力
        player.battleStatus = (playerUnit.currentHP + playerUnit.setAttrUp(303) * playerUnit.maxHP) / player.getHP();
        // battleStatus (for both roles) is end HP plus attribute 303 × maxHP, divided by the
        // role's base HP and capped at 1. For example, (600 + 0.1 × 1000) / 1000 = 0.7.
        enemy.battleStatus = (enemyUnit.currentHP + enemyUnit.setAttrUp(303) * enemyUnit.maxHP) / enemy.getHP();
        if (player.battleStatus > 1f)
        {
            player.battleStatus = 1f;
        }
        if (enemy.battleStatus > 1f)
        {
            enemy.battleStatus = 1f;
        }

        Dictionary<string, string> result = new Dictionary<string, string>();
        // processEnd colours names green and red, unlike the blue and red used in actionSkill.
        string orignColor = orignUnit.isPlayer ? "green" : "red";
        string targetColor = targetUnit.isPlayer ? "green" : "red";
        string pAfterStatus = "";
        string eAfterStatus = "";

        // A draw reports win 0 with both statuses 0. It does not touch win and loss counts or the
        // afterStatus labels.
        if (isDraw)
        {
            BattleLog.text += "<size=30>双方大战了" + round + "回合，仍未分胜负，各自离去</size>\n";
            result["win"] = "0";
            result["pstatus"] = "0";
            result["estatus"] = "0";
        }
        else
        {
            BattleLog.text += "<size=40><color=" + orignColor + ">" + orignUnit.unitName + "</color>击败了<color=" + targetColor + ">" + targetUnit.unitName + "</color></size>\n";
            // targetUnit is the loser. If it is the enemy, the player won: zhanBai on the enemy
            // gives its injury level, and the player is shown as 未受伤 without colour markup.
            if (!targetUnit.isPlayer)
            {
                int status = enemy.zhanBai();
                pAfterStatus = "未受伤";
                eAfterStatus = afterStatusMap[status];
                player.win++;
                enemy.loss++;
                result["win"] = "1";
                result["pstatus"] = "0";
                result["estatus"] = status.ToString();
            }
            else
            {
                int status = player.zhanBai();
                pAfterStatus = afterStatusMap[status];
                eAfterStatus = "未受伤";

                player.loss++;
                enemy.win++;
                result["win"] = "0";
                result["estatus"] = "0";
                result["pstatus"] = status.ToString();
            }
            EnemyGo.transform.Find("afterStatus").GetComponent<Text>().text = eAfterStatus;
            PlayerGo.transform.Find("afterStatus").GetComponent<Text>().text = pAfterStatus;
        }
        //构建战斗记录
        result["pname"] = player.name;
        // Both grades are read through getJingJie(-1) for the result dictionary.
        result["pgrade"] = player.getJingJie(-1);
        result["pmhp"] = playerUnit.maxHP.ToString();
        result["pchp"] = playerUnit.currentHP.ToString();
        result["ename"] = enemy.name;
        result["egrade"] = enemy.getJingJie(-1);
        result["emhp"] = enemyUnit.maxHP.ToString();
        result["echp"] = enemyUnit.currentHP.ToString();
        // logId is lastId before the increment, so it matches the key under which this battle's
        // history entry is stored.
        result["logId"] = Singleton<GlobalBattleMgr>.Instance.lastId.ToString();
        // Dictionary.Add throws if this id is already present, so lastId must only grow.
        Singleton<GlobalBattleMgr>.Instance.battleHistoryLog.Add(Singleton<GlobalBattleMgr>.Instance.lastId,
            new BattleHistoryLog(playerUnit, enemyUnit, BattleLog.text, playerHpPer, playerHpStr, enemyHpPer, enemyHpStr, pAfterStatus, eAfterStatus));
        // Keeps a window of 100 entries: storing id 150 removes id 50 and leaves ids 51 to 150.
        if (Singleton<GlobalBattleMgr>.Instance.lastId > 99)
        {
            var delLogId = Singleton<GlobalBattleMgr>.Instance.lastId - 100;
            Singleton<GlobalBattleMgr>.Instance.battleHistoryLog.Remove(delLogId);
        }
        Singleton<GlobalBattleMgr>.Instance.lastId++;
        //鬼修可以在战斗结束后夺取对方功法
        if (!isDraw &&
            Singleton<GlobalDataMgr>.Instance.gangs[orignUnit.soul.SuoShu].comeFrom == "幽冥府" 
            && orignUnit.soul.skills.Count < 7 
            && UnityEngine.Random.Range(0, 100) < 8 
            && targetUnit.soul.skills.Count > 0)
        {
            // A winner whose gang comes from 幽冥府 and who has fewer than 7 skills gets an 8% chance
            // (Range(0, 100) below 8) to take one random skill key from the loser. The loser keeps
            // the skill. If the winner already has it, nothing happens and there is no second
            // pick.
            var origSoul = orignUnit.soul;
            var targetSoul = targetUnit.soul;
            var skillIndex = UnityEngine.Random.Range(0, targetSoul.skills.Count);
            var skillKey = targetSoul.skills[skillIndex];
            if (!origSoul.skills.Contains(skillKey))
            {
                origSoul.skills.Add(skillKey);
                //如果是玩家胜利，游戏内提示
                if (origSoul.SuoShu == Gangs.OUR_GANG_ID)
                {
                    // The toast appears only when the thief belongs to the player's gang.
                    RoleSkill skillFeature = Singleton<GlobalStoreMgr>.Instance.preloadSkill[skillKey];
                    string skillStr = Singleton<GlobalDataMgr>.Instance.renderString(skillKey, skillFeature.ItemRarity);
                    string eventToast = "【" + origSoul.name + "】偷取了功法 " + skillStr;
                    Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, eventToast, false);
                }
            }
        }

        // Runs after the history entry and lastId are updated, so the callback can look up logId
        // straight away.
        fightResult(result);
    }

    /// <summary>
    /// 转化灵气
    /// </summary>
    private void convertLingQi(UnitQuick xi, UnitQuick ta)
    {
        // lingqi gained is half of ta's missing HP, using integer division: maxHP 1001 with 0 left
        // gives 500.
        int lostMaxhp = ta.maxHP - ta.currentHP;
        int convLinqi = lostMaxhp / 2;
        xi.soul.lingqi += convLinqi;
        if (xi.soul.SuoShu == Gangs.OUR_GANG_ID)
        {
            // The event toast appears only for units in the player's gang.
            string convertLog = "【" + xi.soul.name + "】转化了灵气 +" + convLinqi;
            Singleton<GlobalUiMgr>.Instance.showEvent(GlobalUiMgr.EVENT_UI_NORMAL, convertLog, false);
        }
    }

    /// <summary>
    /// 获取技能
    /// 如果curSkill为null可能是第一次取法术，随机取一个，或者取下一个
    /// </summary>
    /// <param name="curSkill">null=下一个技能 不为null可能取连击</param>
    private BattleSkill GetSkill(ref List<BattleSkill> skillList, BattleSkill curSkill)
    {
        // The acting unit is the owner of the skill list.
        var unit = (skillList == _playerSkillList) ? playerUnit : enemyUnit;
        // The acting unit is found by comparing the list reference. Returning null when it cannot
        // move leaves that side idle in Battle.
        if (!_battleLogic.canMove(unit))
            return null;
        //必须先攻击，在闲置，否则多时间的会被少时间的才会先放技能
        if (curSkill != null)
        {
            //可能有连击状态
            var comboRand = UnityEngine.Random.Range(0, 1.0f);
            // A combo repeats the same skill while comboMaxTime > 1, curComboTime < comboMaxTime
            // and the roll is under comboRate. With comboMaxTime 3 at most hits 2 and 3 can
            // follow, and then the count resets to 1. Writing comboInterval into ReleaseTime also
            // changes the base value used the next time this skill is picked normally.
            if (curSkill.comboMaxTime > 1 && curSkill.curComboTime < curSkill.comboMaxTime && comboRand < curSkill.comboRate)
            {
                //触发连击
                curSkill.curComboTime++;
                curSkill.ReleaseTime = curSkill.comboInterval;
                return curSkill;
            }
            else
            {
                //清空连击计数
                curSkill.curComboTime = 1;
            }
        }
        BattleSkill nextSkill = null;
        //不一定是队头，需要等cooldown为0
        var playList = new List<BattleSkill>();
        var playSkillCount = 0;
        // Only skills whose cooldown has reached 0 and that are not passive can be chosen.
        foreach (var playSkill in skillList)
        {
            if (playSkill.CurCooldown <= 0 && playSkill.type != SkillTypes.被动)
            {
                playList.Add(playSkill);
                playSkillCount++;
            }
        }
        // With nothing ready the side idles; Battle then advances time by one unit when neither
        // side has an action.
        if (playSkillCount == 0)
        {
            return null;
        }
        nextSkill = playList[UnityEngine.Random.Range(0, playSkillCount - 1)];
        // Removing the skill here and adding it back below moves it to the end of the list.
        skillList.Remove(nextSkill);

        //是否触发技能进阶，如果进阶技能cd会变为0
        if (nextSkill.Cooldown == 0 || UnityEngine.Random.Range(0, 1.0f) < unit.setAttrUp(320))
        {
            // Attribute 320 gives a chance for an upgraded cast that leaves the cooldown at 0;
            // skills with a base Cooldown of 0 always stay ready.
            nextSkill.CurCooldown = 0;
        }
        else
        {
            // The cooldown also covers the skill's own release time and combo interval, because it
            // starts counting down from the pick. For example, 5 + 2 + 1 = 8 before attribute 306
            // scales it.
            nextSkill.CurCooldown = unit.setAttrUp(306, nextSkill.Cooldown + nextSkill.ReleaseTime + nextSkill.comboInterval);
        }
        // Release time is scaled by attribute 305; attribute 322 then gives a chance to cast
        // instantly with 0 release time.
        nextSkill.CurReleaseTime = unit.setAttrUp(305, nextSkill.ReleaseTime);
        if (UnityEngine.Random.Range(0.0f, 1.0f) < unit.setAttrUp(322))
        {
            nextSkill.CurReleaseTime = 0;
            string unitColor = (unit.isPlayer ? "#33a3dc" : "red");
            string unitMenpai = ("<color=" + unitColor + ">【" + unit.unitName + "】</color>");
            BattleLog.text += unitMenpai + "<color=yellow>瞬发!!!</color>\n";
        }
        skillList.Add(nextSkill);

        return nextSkill;

    }

    /// <summary>
    /// 获取技能，一般是为了加入闲置
    /// </summary>
    private BattleSkill GetSkill(BattleSkill skill, int releaseTime)
    {
        // Used for the opening attacks and for pause, which are not in any skill list. It sets a
        // fixed release time and the base cooldown, and updateCooldown never counts that cooldown
        // down.
        skill.CurCooldown = skill.Cooldown;
        skill.CurReleaseTime = releaseTime;
        return skill;
    }

    /// <summary>
    /// 重置属性
    /// </summary>
    private void reload()
    {
        // Clears all per-battle state. The units are replaced by new objects, so the UnitQuick
        // instances already stored in the history stay unchanged.
        isEnd = false;
        BattleLog.text = "";
        _curPlaySkill = null;
        _curEnemySkill = null;
        playerUnit = new UnitQuick();
        enemyUnit = new UnitQuick();
        round = 0;
    }

    /// <summary>
    /// 开始战斗
    /// </summary>
    private void SetupBattle()
    {
        //重置属性
        reload();
        //初始化
        _battleLogic = Singleton<BattleLogic>.Instance;
        // Reloaded for every battle. Code elsewhere compares these by reference, so they must be
        // the instances used in this battle.
        pause = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/停顿"));
        hitback = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/反击"));
        selfBoom = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/自爆"));
        // Both units must be loaded before setRoleInfo and addMenpaiFeature read them. Only the
        // player's unit gets isPlayer set here.
        playerUnit.Load(player);
        playerUnit.isPlayer = true;
        enemyUnit.Load(enemy);
        setRoleInfo(PlayerGo, playerUnit);
        setRoleInfo(EnemyGo, enemyUnit);

        // Sect features are added and logged before any action happens.
        BattleLog.text += _battleLogic.addMenpaiFeature(playerUnit);
        BattleLog.text += _battleLogic.addMenpaiFeature(enemyUnit);

        //获取双方技能
        _playerSkillList = new List<BattleSkill>();
        _enemySkillList = new List<BattleSkill>();
        // Each skill starts partly charged: Cooldown divided by a random 1.5 to 2.5, then scaled
        // by attribute 301. For example, Cooldown 10 starts between 4 and about 6.67.
        foreach (var skill in playerUnit.skills)
        {
            if (skill.type != SkillTypes.被动)
            {
                var battleSkill = new BattleSkill(skill);
                var randomCool = UnityEngine.Random.Range(1.5f, 2.5f);
                var skillCool = battleSkill.Cooldown / randomCool;
                skillCool = playerUnit.setAttrUp(301, skillCool);
                battleSkill.CurCooldown = skillCool;
                _playerSkillList.Add(battleSkill);
            }
        }
        // Sorted ascending by base Cooldown. List.Sort is not stable, so skills with equal
        // cooldowns can come out in any order.
        _playerSkillList.Sort((BattleSkill l, BattleSkill r) =>
        {
            return l.Cooldown.CompareTo(r.Cooldown);
        });
        foreach (var skill in enemyUnit.skills)
        {
            if (skill.type != SkillTypes.被动)
            {
                var battleSkill = new BattleSkill(skill);
                var randomCool = UnityEngine.Random.Range(1.5f, 2.5f);
                var skillCool = battleSkill.Cooldown / randomCool;
                skillCool = enemyUnit.setAttrUp(301, skillCool);
                battleSkill.CurCooldown = skillCool;
                _enemySkillList.Add(battleSkill);
            }
        }
        _enemySkillList.Sort((BattleSkill l, BattleSkill r) =>
        {
            return l.Cooldown.CompareTo(r.Cooldown);
        });
        //判断先后手
        var playerSpeed = (int)playerUnit.setAttrUp(324);
        // Speed is attribute 324 truncated to int. The faster side opens with a skill chosen by
        // getRandomSkillByLevel, released at time 1, while the other side opens with a basic
        // attack at time 3.
        var enemySpeed = (int)enemyUnit.setAttrUp(324);
        // Two separate basic-attack instances that live outside the skill lists, so their cooldown
        // never ticks.
        var playStart = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        var enemyStart = new BattleSkill(Resources.Load<RoleSkill>("Scriptable/Role/Skill/攻击"));
        // With equal speed, the higher unitLevel attacks at 6 and the other side at 8. The two
        // opening objects are loaded from the same asset, so swapping them between sides changes
        // nothing.
        if (playerSpeed == enemySpeed)
        {
            //速度一样先看品阶
            if (playerUnit.unitLevel > enemyUnit.unitLevel)
            {
                _curPlaySkill = GetSkill(playStart, 6);
                _curEnemySkill = GetSkill(enemyStart, 8);
            }
            else if (playerUnit.unitLevel < enemyUnit.unitLevel)
            {
                _curEnemySkill = GetSkill(playStart, 6);
                _curPlaySkill = GetSkill(enemyStart, 8);
            }
            else
            {
                //完全随机
                int rd = UnityEngine.Random.Range(1, 100);
                // rd is 1 to 99. Values below 40 let the player open first and 40 to 79 let the
                // enemy open first. From 80 up neither is set, so both stay null and Battle draws
                // normal skills: rd 85 has no opener.
                if (rd < 40)
                {
                    _curPlaySkill = GetSkill(playStart, 6);
                    _curEnemySkill = GetSkill(enemyStart, 8);
                    return;
                }
                else if (rd < 80)
                {
                    _curEnemySkill = GetSkill(playStart, 6);
                    _curPlaySkill = GetSkill(enemyStart, 8);
                    return;
                }
            }
        }
        else if (playerSpeed > enemySpeed)
        {
            // The speed value itself is passed to getRandomSkillByLevel as the level.
            _curPlaySkill = GetSkill(_battleLogic.getRandomSkillByLevel(playerSpeed, _playerSkillList), 1);
            _curEnemySkill = GetSkill(enemyStart, 3);
            BattleLog.text += "<color=#33a3dc>" + playerUnit.unitName + "</color>触发了<color=yellow>先攻</color>\n";
        }
        else
        {
            _curPlaySkill = GetSkill(playStart, 3);
            _curEnemySkill = GetSkill(_battleLogic.getRandomSkillByLevel(enemySpeed, _enemySkillList), 1);
            BattleLog.text += "<color=red>" + enemyUnit.unitName + "</color>触发了<color=yellow>先攻</color>\n";
        }
    }

    /// <summary>
    /// 设置角色信息
    /// </summary>
    private void setRoleInfo(GameObject go, UnitQuick role)
    {
        // Critical and evasion rates are shown as percentages with one decimal: 0.125 becomes
        // 12.5%.
        go.transform.Find("jingjie").GetComponent<Text>().text = role.unitLevelStr;
        go.transform.Find("name").Find("Name").GetComponent<Text>().text = role.unitName;
        go.transform.Find("attr").Find("atk").GetComponent<Text>().text = "攻击：" + role.atk;
        go.transform.Find("attr").Find("def").GetComponent<Text>().text = "防御：" + role.def;
        go.transform.Find("attr").Find("cri").GetComponent<Text>().text = "暴击：" + (role.cri * 100).ToString("0.0") + "%";
        go.transform.Find("attr").Find("eva").GetComponent<Text>().text = "闪避：" + (role.eva * 100).ToString("0.0") + "%";
        go.transform.Find("linggen").GetComponent<Text>().text = "灵根：" + string.Join(",", role.lingGen.ToArray());
        List<string> names = new List<string>();
        string nameStr = "";
        foreach (RoleSkill skill in role.skills)
        {
            nameStr = Singleton<GlobalDataMgr>.Instance.renderString(skill.Name,skill.ItemRarity);
            names.Add(nameStr);
        }
        go.transform.Find("skill").GetComponent<Text>().text = "功法：" + string.Join(",", names.ToArray());
        names = new List<string>();
        foreach (string featureKey in role.texing)
        {
            // Every trait key must exist in preloadFeature, or the lookup throws.
            FeatureBase feature = Singleton<GlobalStoreMgr>.Instance.preloadFeature[featureKey];
            nameStr = Singleton<GlobalDataMgr>.Instance.renderString(feature.Name,feature.ItemRarity);
            names.Add(nameStr);
        }
        go.transform.Find("texing").GetComponent<Text>().text = "特性：" + string.Join(",", names.ToArray());
        // An empty equip string shows only the label.
        if (!string.IsNullOrEmpty(role.equip))
        {
            Item equip = Singleton<GlobalStoreMgr>.Instance.preloadDic[role.equip];
            nameStr = Singleton<GlobalDataMgr>.Instance.renderString(equip.Name,equip.ItemRarity);
            go.transform.Find("equip").GetComponent<Text>().text = "装备：" + nameStr;
        }
        else
        {
            go.transform.Find("equip").GetComponent<Text>().text = "装备：";
        }
    }

    //战斗
    private void Battle()
    {
        // Each pass makes sure both sides have a pending action and resolves the one due first (or
        // a clash). It then advances cooldowns and states by the time that action took.
        while (!isEnd)
        {
            if (_curPlaySkill == null)
                _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
            if (_curEnemySkill == null)
                _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
            var spandTime = 0.0f;
            // When neither side can act, one time unit passes so cooldowns and states can change.
            if (_curPlaySkill == null && _curEnemySkill == null)
            {
                //都是null，动起来
                spandTime = 1.0f;
            }
            else if (_curPlaySkill == null && _curEnemySkill != null)
            {
                // Only the enemy has an action, so it fires and the clock advances by its release
                // time.
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                spandTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
            }
            else if (_curPlaySkill != null && _curEnemySkill == null)
            {
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                spandTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
            }
            //上一个如果是停顿，不用冲突
            else if (Math.Abs(_curPlaySkill.CurReleaseTime - _curEnemySkill.CurReleaseTime) < 0.8 && _curPlaySkill != pause && _curEnemySkill != pause && _curPlaySkill.type == SkillTypes.物理 && _curEnemySkill.type == SkillTypes.物理)
            {
                //时间几乎一样，在发生技能碰撞
                spandTime = _curPlaySkill.CurReleaseTime;
                // A clash happens when two physical, non-pause skills are due within 0.8 of each
                // other, and it takes the player's release time. These getDamage calls can append
                // the block marker, which is removed below.
                var playerAtk = getDamage(playerUnit, enemyUnit, _curPlaySkill);
                var enemyAtk = getDamage(enemyUnit, playerUnit, _curEnemySkill);
                // When the enemy's damage is 0 the ratio stays 100, which always falls into the
                // overpower branch.
                var atkMulti = 100.0f;
                if (enemyAtk != 0)
                {
                    atkMulti = ((float)playerAtk / enemyAtk);
                }
                BattleLog.text += "<color=#78cdd1>法术碰撞</color>,";
                BattleLog.text = BattleLog.text.Replace(BATTLE_GEDANG, "");
                // Overpower happens when the damage ratio is outside 0.5 to 2, or otherwise with
                // rd below 40. rd 40 to 69 cancels both hits and 70 to 99 explodes. For example,
                // 300 against 100 is a ratio of 3, so the player always wins the clash.
                var rd = UnityEngine.Random.Range(1, 100);
                // An integer Range excludes its upper bound, so the loser's extra delay is 1, 2 or
                // 3.
                var forceRC = UnityEngine.Random.Range(1, 4);
                if (atkMulti < 0.5f || atkMulti > 2 || rd < 40)
                {
                    BattleLog.text += _curPlaySkill.Name + "：" + playerAtk + "，" + _curEnemySkill.Name + "：" + enemyAtk + "\n";
                    // Equal damage goes to the enemy. The loser's next action becomes pause with
                    // the random delay.
                    if (playerAtk > enemyAtk)
                    {
                        BattleLog.text += "<color=green>" + playerUnit.unitName + "</color>压制了对手" + "\n";
                        actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                        _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
                        _curEnemySkill = GetSkill(pause, forceRC);
                    }
                    else
                    {
                        BattleLog.text += "<color=red>" + enemyUnit.unitName + "</color>压制了对手" + "\n";
                        actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                        _curPlaySkill = GetSkill(pause, forceRC);
                        _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
                    }
                }
                else if (rd < 70)
                {
                    //可能抵消，放空技能
                    BattleLog.text += "伤害被抵消了\n";
                    // Both sides turn into pause; the side with less damage (the player on a tie)
                    // waits forceRC longer.
                    if (playerAtk <= enemyAtk)
                    {
                        _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime + forceRC);
                        _curEnemySkill = GetSkill(pause, _curEnemySkill.ReleaseTime);
                    }
                    else
                    {
                        _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime);
                        _curEnemySkill = GetSkill(pause, _curEnemySkill.ReleaseTime + forceRC);
                    }
                }
                else
                {
                    //同归于尽，伤害叠加，可以致死
                    var boomBomb = (int)((playerAtk + enemyAtk) * 1.5);
                    // Blast damage is 1.5 × the sum of both hits, for example (200 + 100) × 1.5 =
                    // 450. If it would kill both, both are left at 1 HP instead and the battle
                    // continues.
                    BattleLog.text += "产生了大爆炸，";
                    if (boomBomb >= playerUnit.currentHP && boomBomb >= enemyUnit.currentHP)
                    {
                        BattleLog.text += "双方受到了<color=red><size=40>致命伤害</size></color>\n";
                        playerUnit.currentHP = 1;
                        enemyUnit.currentHP = 1;
                    }
                    else if (boomBomb >= playerUnit.currentHP && boomBomb < enemyUnit.currentHP)
                    {
                        //playerUnit死亡
                        playerUnit.TakeDamage(boomBomb);
                        enemyUnit.TakeDamage(boomBomb);
                        BattleLog.text += "双方受到了<color=red><size=40>" + boomBomb + "</size></color>伤害\n";
                        // isEnd is set before processEnd, which ends the loop after this pass.
                        isEnd = true;
                        processEnd(enemyUnit, playerUnit);
                    }
                    else if (boomBomb < playerUnit.currentHP && boomBomb >= enemyUnit.currentHP)
                    {
                        //enemyUnit死亡
                        playerUnit.TakeDamage(boomBomb);
                        enemyUnit.TakeDamage(boomBomb);
                        BattleLog.text += "双方受到了<color=red><size=40>" + boomBomb + "</size></color>伤害\n";
                        isEnd = true;
                        processEnd(playerUnit, enemyUnit);
                    }
                    else
                    {
                        //都不死亡
                        playerUnit.TakeDamage(boomBomb);
                        enemyUnit.TakeDamage(boomBomb);
                        BattleLog.text += "双方受到了<color=red>" + boomBomb + "</color>伤害\n";
                    }
                    // After any blast both sides pause for their skills' base release time.
                    _curPlaySkill = GetSkill(pause, _curPlaySkill.ReleaseTime);
                    _curEnemySkill = GetSkill(pause, _curEnemySkill.ReleaseTime);
                }
            }
            //法术碰撞后，会有剩余的技能一个时间是0
            else if (_curPlaySkill.CurReleaseTime < _curEnemySkill.CurReleaseTime)
            {
                // The earlier skill fires and the other side's remaining time drops by the same
                // amount. For example, player 2 and enemy 5 leaves the enemy 3, and the clock
                // moves 2. Equal times fall to the enemy branch.
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                _curEnemySkill.CurReleaseTime -= _curPlaySkill.CurReleaseTime;
                spandTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList, _curPlaySkill);
            }
            else
            {
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                _curPlaySkill.CurReleaseTime -= _curEnemySkill.CurReleaseTime;
                spandTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList, _curEnemySkill);
            }
            // Clamped so cooldowns and states are never moved backwards.
            if (spandTime < 0)
            {
                //不会有时间小于0的技能，这是为了代码容错处理
                spandTime = 0;
            }
            // Cooldowns are updated before states. updateState truncates the time to an int, so a
            // step of 0.7 does not advance states at all.
            updateCooldown(spandTime);
            updateState(spandTime);
        }
    }

    private void updateCooldown(float spandTime)
    {
        // Ticks every skill in both lists and clamps at 0. The opening attacks and pause are not
        // in the lists, so they never tick here.
        foreach (BattleSkill playSkill in _playerSkillList)
        {
            playSkill.CurCooldown -= spandTime;
            if (playSkill.CurCooldown < 0)
            {
                playSkill.CurCooldown = 0;
            }
        }
        foreach (BattleSkill enemySkill in _enemySkillList)
        {
            enemySkill.CurCooldown -= spandTime;
            if (enemySkill.CurCooldown < 0)
            {
                enemySkill.CurCooldown = 0;
            }
        }
    }
    private void updateState(float spandTime)
    {
        // States stop updating once the battle is over.
        if (isEnd)
            return;
        _battleLogic.updateState(playerUnit, (int)spandTime, BattleLog);
        _battleLogic.updateState(enemyUnit, (int)spandTime, BattleLog);
    }

    //计算伤害，简单处理，伤害为攻击者的攻击力和技能倍乘积
    //可以修改
    double damageExpression(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
    {
        //伤害计算flag
        double damage = 0;
        // damageExpression has the form name*multiplier, and only the part after the first '*' is
        // used. Without a '*' the damage is the state-boosted atk alone. For example, "atk1*1.5"
        // with a boosted atk of 200 gives 300. Any exception is logged and leaves the damage at 0.
        try
        {
            //伤害计算
            var formulas = curSkill.damageExpression.Split('*');
            var damageBase = orignUnit.setStateUp(101, orignUnit.atk);
            if (formulas.Length < 2)
            {
                damage = damageBase;
            }
            else
            {
                damage = Double.Parse(formulas[1]) * damageBase;
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
        return damage;
    }

    //计算伤害
    private int getDamage(UnitQuick orignUnit, UnitQuick targetUnit, BattleSkill curSkill)
    {
        // A skill of type 无 returns before the critical roll, so isCri keeps the value actionSkill
        // reset beforehand.
        if (curSkill.type == SkillTypes.无)
        {
            return 0;
        }
        //伤害计算flag
        double damage = damageExpression(orignUnit, targetUnit, curSkill);
        // Random spread of plus or minus 10%.
        damage = damage * (UnityEngine.Random.Range(0.9f, 1.1f));

        //暴击计算
        isCri = _battleLogic.isCritical(orignUnit, targetUnit, curSkill);
        if (isCri)
        {
            // The critical multiplier starts from the target's criBonus, then the skill's
            // attribute 314 and the attacker's 314 are applied to it.
            float criArg = targetUnit.criBonus;
            criArg = _battleLogic.setSkillAttrUp(314, criArg, curSkill);
            criArg = orignUnit.setAttrUp(314, criArg);
            damage = damage * criArg;
        }
        //连击递增攻击
        if (curSkill.curComboTime > 1)
        {
            // Each combo hit after the first multiplies by comboUp again: the third hit with
            // comboUp 1.2 deals × 1.44.
            for (int i = 1; i < curSkill.curComboTime; i++)
            {
                damage = damage * curSkill.comboUp;
            }
        }

        // Applies the attacker's bonus for the skill's element through elementMap.
        damage = orignUnit.setAttrUp(elementMap[curSkill.element], (float)damage);
        //计算防御
        if (curSkill.target != SkillTarget.自身)
        {
            // The target's resistance for that element (id + 50, with 1 as the default passed to
            // setAttrUp) divides the damage.
            damage = damage / targetUnit.setAttrUp(elementMap[curSkill.element] + 50, 1);
            // Defense formula (d² - d) / (2·D + d), where D is def boosted by state 102. For
            // example, d = 300 and D = 100 gives 89700 / 500 = 179.4.
            damage = (damage * damage - damage) / (targetUnit.setStateUp(102, targetUnit.def) * 2 + damage);//设置主动技能非主动防御，除2代表主动防御是被动的2倍
            // The ratio is taken against raw def: above 10 the damage is × 0.75, and above 5 it is
            // × 0.85.
            if (damage / targetUnit.def > 10)
            {
                damage *= 0.75;
            }
            else if (damage / targetUnit.def > 5)
            {
                damage *= 0.85;
            }
            // The two checks stack: def/atk above 3 applies both factors, for × 0.7225 in total.
            if ((float)targetUnit.def / orignUnit.atk > 2)
            {
                damage *= 0.85;
            }
            if ((float)targetUnit.def / orignUnit.atk > 3)
            {
                damage *= 0.85;
            }
            // Damage below the target's raw def is raised by 20%.
            if (damage / targetUnit.def < 1)
            {
                damage *= 1.2;
            }
            // Attribute 313 is the target's final modifier on incoming damage.
            damage = targetUnit.setAttrUp(313, (float)damage);
            // Attribute 327 is the block chance: it halves the damage and appends the marker,
            // which actionSkill or the clash code later turns into the blocked note.
            if (UnityEngine.Random.Range(0.0f, 1.0f) < targetUnit.setAttrUp(327))
            {
                //格挡
                damage *= 0.5;
                BattleLog.text += BATTLE_GEDANG;
            }
        }
        // Matching spirit root: × 1.4 for a gang from 五行门, otherwise × 1.25.
        if (lingGenUp(orignUnit, curSkill))
        {
            if (Singleton<GlobalDataMgr>.Instance.gangs[orignUnit.soul.SuoShu].comeFrom == "五行门")
            {
                damage *= 1.4;
            }
            else
            {
                damage *= 1.25;
            }
        }
        if(orignUnit.setAttrUp(328) > 0)
        {
            // Attribute 328 scales by the ratio of both units' 305 values applied to 1, times 328.
            // For example, 1.2 / 1.0 × 0.5 = × 0.6.
            damage *= (orignUnit.setAttrUp(305, 1f) / targetUnit.setAttrUp(305, 1f) * orignUnit.setAttrUp(328));
        }

        // Negative or NaN damage becomes 0, and the int cast truncates the fraction.
        if (damage < 0 || double.IsNaN(damage))
        {
            damage = 0;
        }
        return (int)damage;
    }

    //是否触发灵根伤害加成
    private bool lingGenUp(UnitQuick orignUnit, BattleSkill curSkill)
    {
        // Compares the element's enum name with the unit's lingGen strings.
        return orignUnit.lingGen.Contains(curSkill.element.ToString());
    }
}
