/*
 * Plain pair of strings for a monster's main and secondary type.
 */
using UnityEngine;

namespace Script.Model
{
    public class MonsterType
    {
        public string mainType;
        public string secType;
    }
}
