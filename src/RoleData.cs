/*
 * Editor-created asset of one role's starting data: integer stats, the string lists lingGen,
 * teXing and skills, drop entries, an equipment name and flags.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "新角色", menuName = "Role/New Role")]
public class RoleData : ScriptableObject
{
    public int index;
    public string roleName;
    public int grade;
    public int relate;
    public int tuPo;
    public List<string> lingGen;
    public List<string> teXing;
    public List<string> skills;
    /// <summary>
    /// Starts as an empty list, so a new asset never has a null Drops.
    /// </summary>
    public List<DropInfo> Drops = new List<DropInfo>();
    public int maxAge;
    public int age;
    public int qili;
    public int tiZhi;
    public int wuXing;
    public int xingYun;
    public int gender;
    public string equip;
    public bool isShenShou;
    public string xianSkill;
    public int suoShu;
}
