/*
 * Asset describing a role state: display texts, a battle log line, a Duration, attribute modifiers
 * and optional damage over time scaled by damageRate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "新状态",menuName = "Role/New State")]
public class BattleState : ScriptableObject
{
    public string Name;

    [TextArea(4, 14)]
    public string Description;

    [TextArea(4, 14)]
    public string Notes;

    public string BattleLog;

    public int Duration;

    /// <summary>
    /// _curDuration and _damagePerTime are private without SerializeField, so Unity does not save
    /// them with the asset; they are runtime counters behind the two plain properties, shared by
    /// everything holding the same asset instance.
    /// </summary>
    private int _curDuration;

    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();

    public bool isDamage;//是否是伤害
    private int _damagePerTime;//计时器 用于生成伤害
    public float damageRate; //每毫秒伤害系数
    public string dotLog; //伤害计算日志 遵从统一格式填法： 唯一ID|
    public int CurDuration 
    {
        get
        {
            return _curDuration;
        }
        set 
        {
            _curDuration = value;
        }
    }
    public int DamagePerTime
    {
        get
        {
            return _damagePerTime;
        }
        set
        {
            _damagePerTime = value;
        }
    }
}
