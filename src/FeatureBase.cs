/*
 * Asset for a role trait: icon, prefab, texts, rarity from 1 to 6, attribute modifiers, state
 * chances and attached skills. canGet and ItemRarity feed main's nest reward pool, which takes
 * only obtainable features with rarity above 3.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



[CreateAssetMenu(fileName = "New Feature",menuName = "Role/New Feature")]
public class FeatureBase : ScriptableObject
{
	protected const string LEFT_VERTICAL_GROUP = "Split/Left";
	protected const string RIGHT_VERTICAL_GROUP = "Split/Right";
	protected const string STATS_BOX_GROUP = "Split/Left/Stats";
	protected const string GENERAL_SETTINGS_VERTICAL_GROUP = "Split/Left/General Settings/Split/Right";
    public Texture Icon;
    public string Name;

    public GameObject Prefab;

    [TextArea(4, 14)]
    public string Description;

    [TextArea(4, 9)]
    public string Notes;

    public int commonValue = 1;

    [Range(1, 6)]
    public int ItemRarity;

    public List<ObjectAttribute> Attribute = new List<ObjectAttribute>();

    public bool canGet = true;//灵根是否能获取

    public List<StateRate> StateRate;

    public List<AttachSkill> attachSkills = new List<AttachSkill>();
}
