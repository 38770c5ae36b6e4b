/*
 * Serializable record pairing a branch id and description with a rate.
 */
using System;
using UnityEngine;


[Serializable]
public class EventBranch
{
    public int id;
    public string des;
    public float rate;
}
