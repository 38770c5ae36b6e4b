/*
 * Holds one battle log entry: the two units, the log text, each side's health as a number and as
 * display text, and each side's status text afterwards. The constructor copies every argument into
 * the field of the same name.
 */
using UnityEngine;

public class BattleHistoryLog
{
    public UnitQuick player;
    public UnitQuick enemy;
    public string log;
    public float playerHpPer;
    public string playerHpStr;
    public float enemyHpPer;
    public string enemyHpStr;
    public string playerAfterStatus;
    public string enemyAfterStatus;

    public BattleHistoryLog(UnitQuick player, UnitQuick enemy, string log, float playerHpPer, string playerHpStr,
        float enemyHpPer, string enemyHpStr, string playerAfterStatus, string enemyAfterStatus)
    {
        this.player = player;
        this.enemy = enemy;
        this.log = log;
        this.playerHpPer = playerHpPer;
        this.playerHpStr = playerHpStr;
        this.enemyHpPer = enemyHpPer;
        this.enemyHpStr = enemyHpStr;
        this.playerAfterStatus = playerAfterStatus;
        this.enemyAfterStatus = enemyAfterStatus;
    }
}
