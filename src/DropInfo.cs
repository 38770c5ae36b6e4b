/*
 * Serializable drop entry that pairs an item with a level, a rate and an amount.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DropInfo
{
    public int level;
    
    public Item item;

    public float rate;
    
    public int amount;
}
