/*
 * Singleton holding pulilsSort, which saving stores and loading restores.
 */
using UnityEngine;

public class GlobalSetting : Singleton<GlobalSetting>
{
    public int pulilsSort;
}
