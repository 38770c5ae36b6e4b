/*
 * Shared battle state: the two fighting roles, replay logs, and a history of battle logs keyed by
 * id.
 */
using Script.Model;
using System.Collections.Generic;
using UnityEngine;

public class GlobalBattleMgr : Singleton<GlobalBattleMgr>
{
    public Role player;
    public Role enemy;
    //图息回放使用方式
    public List<List<Dictionary<string, string>>> tuxiHistoryLog;
    //记录战斗记录 id, log
    public Dictionary<int, BattleHistoryLog> battleHistoryLog;
    public int lastId; //存储的ID
    
    public void init()
    {
        // Resets the id counter and throws away all earlier history.
        lastId = 0;
        battleHistoryLog = new Dictionary<int, BattleHistoryLog>();
        tuxiHistoryLog = new List<List<Dictionary<string, string>>>();
    }
}
