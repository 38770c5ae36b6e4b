/*
 * Runs an automatic one-on-one fight between two Unit components on a shared timeline. SetupBattle
 * builds each side's BattleSkill list from the units' skills. Each frame, and only while canMove
 * is set, Battle takes the next ready skill for each side from GetSkill, lets the one with the
 * shorter remaining release time act through actionSkill, and advances every cooldown by the time
 * that passed. actionSkill works out damage in getDamage, applies it, shows a floating number and
 * starts the playAnim coroutine, which sets canMove again after about 1.1 seconds so actions are
 * paced on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Script.Tools;
using CodingSeb.ExpressionEvaluator;
using UnityEngine.UI;

public class BattleSystemNew : MonoBehaviour {
    public GameObject playerGO;
    public GameObject enemyGO;
    /// <summary>
    /// Cleared when a round of Battle starts and set again by playAnim once its wait ends, so
    /// Battle does nothing in between.
    /// </summary>
    bool canMove = true;
    Unit playerUnit;
    Unit enemyUnit;

    /// <summary>
    /// The skill each side will use next; null when none of that side's skills is off cooldown.
    /// </summary>
    BattleSkill _curPlaySkill;
    BattleSkill _curEnemySkill;
    List<BattleSkill> _playerSkillList;
    List<BattleSkill> _enemySkillList;

    public Image SkillAnim;
    Animator _skillAnimator;
    private AnimatorOverrideController animatorOverrideController;
    // Use this for initialization
    void Start () {
        SetupBattle();
    }

    // Update is called once per frame
    void Update () {
        Battle();
    }

    void Battle()
    {
        if (canMove)
        {
            if (_curPlaySkill == null)
            {
                _curPlaySkill = GetSkill(ref _playerSkillList);
            }
            if (_curEnemySkill == null)
            {
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }
            canMove = false;
            float releaseTime = 0;
            // With no ready skill on either side, one time unit passes and canMove stays true, so
            // this repeats every frame until some cooldown reaches 0.
            if (_curPlaySkill == null && _curEnemySkill == null)
            {
                releaseTime = 1;
                canMove = true;
            }
            else if (_curPlaySkill == null && _curEnemySkill != null)
            {
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                releaseTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }
            else if (_curPlaySkill != null && _curEnemySkill == null)
            {
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                releaseTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList);
            }
            else if (_curPlaySkill.CurReleaseTime == _curEnemySkill.CurReleaseTime)
            {
                releaseTime = _curPlaySkill.CurReleaseTime;
                int playerDamage = getDamage(playerUnit, enemyUnit, _curPlaySkill);
                int enemyDamage = getDamage(enemyUnit, playerUnit, _curEnemySkill);
                if (playerDamage > enemyDamage)
                {
                    actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                }else{
                    actionSkill(enemyUnit,playerUnit, _curEnemySkill);
                }
                _curPlaySkill = GetSkill(ref _playerSkillList);
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }
            else if (_curPlaySkill.CurReleaseTime < _curEnemySkill.CurReleaseTime)
            {
                actionSkill(playerUnit, enemyUnit, _curPlaySkill);
                _curEnemySkill.CurReleaseTime -= _curPlaySkill.CurReleaseTime;
                releaseTime = _curPlaySkill.CurReleaseTime;
                _curPlaySkill = GetSkill(ref _playerSkillList);
            }
            else
            {
                actionSkill(enemyUnit, playerUnit, _curEnemySkill);
                _curPlaySkill.CurReleaseTime -= _curEnemySkill.CurReleaseTime;
                releaseTime = _curEnemySkill.CurReleaseTime;
                _curEnemySkill = GetSkill(ref _enemySkillList);
            }
            if (_curPlaySkill != null)
            {
                playerUnit.setSkill(_curPlaySkill);
            }
            if (_curEnemySkill != null)
            {
                enemyUnit.setSkill(_curEnemySkill);
            }
            // This also runs on skills just drawn, whose full Cooldown GetSkill has already set.
            updateCooldown(releaseTime);
        }
    }

    /// <summary>
    /// Damage is applied at once; only the visuals wait. The coroutine's code up to its first yield
    /// runs inside StartCoroutine, so it reads the acting skill's clip before Battle replaces that
    /// skill.
    /// </summary>
    void actionSkill(Unit orignUnit,Unit targetUnit,BattleSkill curSkill)
    {
        StartCoroutine(playAnim(orignUnit, targetUnit));
        int damage = getDamage(orignUnit, targetUnit, curSkill);
        targetUnit.TakeDamage(damage);
        popDamage(targetUnit.transform, damage);
    }

    /// <summary>
    /// Returns the first skill in list order whose cooldown has run out, or null if none has. The
    /// chosen skill is moved to the end and its timers reset, so skills that are ready together are
    /// taken in turn. Returning right after Remove and Add keeps the foreach from stepping on to
    /// the changed list.
    /// </summary>
    BattleSkill GetSkill(ref List<BattleSkill> skillList)
    {
        BattleSkill rSkill = null;
        foreach (BattleSkill skill in skillList)
        {
            if (skill.CurCooldown <= 0)
            {
                rSkill = skill;
                skillList.Remove(skill);
                skill.CurCooldown = skill.Cooldown;
                skill.CurReleaseTime = skill.ReleaseTime;
                skillList.Add(skill);
                return rSkill;
            }
        }
        return rSkill;
    }
    void SetupBattle()
    {
        playerUnit = playerGO.GetComponent<Unit>();
        enemyUnit = enemyGO.GetComponent<Unit>();
        // The units are loaded only when the manager holds player data, but SetHud is called
        // either way.
        if (Singleton<GlobalBattleMgr>.Instance.player != null)
        {
            playerUnit.Load(Singleton<GlobalBattleMgr>.Instance.player);
            enemyUnit.Load(Singleton<GlobalBattleMgr>.Instance.enemy);
        }

        playerUnit.SetHud(Singleton<GlobalBattleMgr>.Instance.player);
        enemyUnit.SetHud(Singleton<GlobalBattleMgr>.Instance.enemy);

        Singleton<GlobalBattleMgr>.Instance.player = null;
        Singleton<GlobalBattleMgr>.Instance.enemy = null;
        animatorOverrideController = new AnimatorOverrideController();
        _playerSkillList = new List<BattleSkill>();
        _enemySkillList = new List<BattleSkill>();
        foreach (RoleSkill skill in playerUnit.skills)
        {
            BattleSkill battleSkill = new BattleSkill(skill);
            // Each skill starts with a third of its cooldown left; Cooldown is an int, so this is
            // integer division and 10 gives 3.
            battleSkill.CurCooldown = battleSkill.Cooldown / 3;
            _playerSkillList.Add(battleSkill);
        }
        // Sorting by ascending Cooldown makes GetSkill try shorter-cooldown skills first.
        _playerSkillList.Sort(delegate (BattleSkill l,BattleSkill r) { return l.Cooldown.CompareTo(r.Cooldown); });

        foreach (RoleSkill skill in enemyUnit.skills)
        {
            BattleSkill battleSkill = new BattleSkill(skill);
            battleSkill.CurCooldown = battleSkill.Cooldown / 3;
            _enemySkillList.Add(battleSkill);
        }
        _enemySkillList.Sort(delegate (BattleSkill l, BattleSkill r) { return l.Cooldown.CompareTo(r.Cooldown); });

        _skillAnimator = SkillAnim.GetComponent<Animator>();
    }

    private void popDamage(Transform t,int damage)
    {
        HUDTextInfo data = new HUDTextInfo(t,"-" + damage);
        data.Color = Color.red;
        data.Size = 42;
        data.Speed = 1f;
        data.VerticalAceleration = 1;
        // Each damage number gets a random vertical scale between 1.2 and 3.
        data.VerticalFactorScale = UnityEngine.Random.Range(1.2f, 3f);
 
        data.Side = bl_Guidance.Left;
        data.VerticalPositionOffset = 0;
        data.AnimationSpeed = 1f;
        data.ExtraDelayTime = 0.1f;
        data.FadeSpeed = 200f;
        data.ExtraFloatSpeed = -8;
        bl_UHTUtils.GetHUDText.NewText(data);
    }
    
    IEnumerator playAnim(Unit orignUnit,Unit targetUnit)
    {
        int transX = 0;
        // The effect is mirrored, and the attacker nudged, in opposite directions for the player
        // and the enemy.
        if (orignUnit.isPlayer)
        {
            transX = 1;
            SkillAnim.transform.localScale = new Vector3(-1, 1, 1);
            animatorOverrideController = new AnimatorOverrideController(_skillAnimator.runtimeAnimatorController);
            // The override controller swaps the clip bound to the "Skill" state for the acting
            // skill's clip, so one Animator plays every skill.
            animatorOverrideController["Skill"] = _curPlaySkill.ac;
            _skillAnimator.runtimeAnimatorController = animatorOverrideController;
        }else
        {
            transX = -1;
            SkillAnim.transform.localScale = new Vector3(1, 1, 1);
            animatorOverrideController = new AnimatorOverrideController(_skillAnimator.runtimeAnimatorController);
            animatorOverrideController["Skill"] = _curEnemySkill.ac;
            _skillAnimator.runtimeAnimatorController = animatorOverrideController;
        }
        // The effect is placed by moving the parent of SkillAnim onto the target.
        SkillAnim.transform.parent.position = targetUnit.transform.position;
        _skillAnimator.Play("Skill",0,0);
        orignUnit.Avator.transform.Translate(transX, 0, 0);
        yield return new WaitForSeconds(0.1f);
        orignUnit.Avator.transform.Translate(-transX, 0, 0);
        // The 0.1 second nudge plus this 1 second wait make up the gap between actions.
        yield return new WaitForSeconds(1);
        canMove = true;
    }

    /// <summary>
    /// Subtracts the elapsed time from every skill on both sides and clamps at 0, so a ready skill
    /// holds exactly 0 for GetSkill's test.
    /// </summary>
    void updateCooldown(float spandTime)
    {
        foreach (BattleSkill skill in _playerSkillList)
        {
            skill.CurCooldown -= spandTime;
            if (skill.CurCooldown<0)
            {
                skill.CurCooldown = 0;
            }
        }
        foreach (BattleSkill skill in _enemySkillList)
        {
            skill.CurCooldown -= spandTime;
            if (skill.CurCooldown < 0)
            {
                skill.CurCooldown = 0;
            }
        }
    }

    /// <summary>
    /// Wraps the skill's expression in a lambda that is called at once, with only the placeholders
    /// the text contains as parameters: atk1 and mtk1 read the attacker, def2 the defender. For
    /// "atk1*2" with atk 10 the evaluated string is ((atk1) =&gt; atk1*2)((double)10); text using
    /// none of them becomes (() =&gt; expr)().
    /// </summary>
    int getDamage(Unit orignUnit,Unit targetUnit,BattleSkill curSkill)
    {
        ExpressionEvaluator evaluator = new ExpressionEvaluator();
        string expression = curSkill.damageExpression;
        
        List<string> stringArr = new List<string>();
        List<string> valueArr = new List<string>();
        // Contains is a plain substring test, so any occurrence of the name adds the parameter.
        if (expression.Contains("atk1"))
        {
            stringArr.Add("atk1");
            valueArr.Add("(double)" + orignUnit.atk);
        }
        if (expression.Contains("mtk1"))
        {
            stringArr.Add("mtk1");
            valueArr.Add("(double)" + orignUnit.mtk);
        }
        if (expression.Contains("def2"))
        {
            stringArr.Add("def2");
            valueArr.Add("(double)" + targetUnit.def);
        }
        expression = "(" + "(" + string.Join(",", stringArr) + ")" + " => " + expression + ")" + "(" + string.Join(",", valueArr) + ")";
        double damage = evaluator.Evaluate<double>(expression);
        // Defence then scales the raw value: raw 20 against def 5 gives (400 - 20) / 25 = 15.2,
        // cut to 15. Raw values between 0 and 1 come out negative and are raised to 0, as is the
        // 0 / 0 of a raw 0 against def 0.
        damage = (damage * damage - damage) / (targetUnit.def + damage);
        if (damage < 0 || double.IsNaN(damage))
        {
            damage = 0;
        }
        return (int)damage;
    }
}
