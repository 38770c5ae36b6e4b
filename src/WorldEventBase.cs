/*
 * Event asset holding a title, an id, a description, branches, a duration, type and result
 * settings, a boss id with a level difference, and a final event id. canLeave defaults to true.
 */
using System.Collections.Generic;
using Script.Model;
using UnityEngine;

[CreateAssetMenu(fileName = "New Event", menuName = "Event/New BaseEvent")]
public class WorldEventBase : ScriptableObject
{
    public string title;
    public int id;
     [TextArea(4,14)]
    public string des;
    public bool canLeave = true;
    public List<EventBranch> EventBranchs;
    public int duration;
    public EventType eventType;
    public EventResult eventResult;
    public string result;
    public int bossId;
    public int lvlDiff;

    public int finalEventId;
}
