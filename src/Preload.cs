/*
 * Editor-created asset that holds lists of preloaded items, features, battle states, skills,
 * bosses and world events, all assigned by hand.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "new Storehouse", menuName = "Item/New Storehouse")]
public class Preload : ScriptableObject
{
    public List<Item> preloadList;
    public List<FeatureBase> preloadFeature;
    public List<BattleState> preloadState;
    public List<RoleSkill> preloadSkill;
    public List<Boss> preloadBoss;
    public List<WorldEventBase> preloadEvent;
}
