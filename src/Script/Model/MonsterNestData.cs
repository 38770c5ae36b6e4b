/*
 * Serializable save record for a monster nest, holding a countdown and a defeated flag; a new nest
 * defaults to 1 and defeated.
 */
using System;
namespace Script.Model
{
    [System.Serializable]
    public class MonsterNestData
    {
        public MonsterNestData()
        {
            this.leftTime = 1;
            this.defeated = true;
        }
        public MonsterNestData(int leftTime, bool defeated)
        {
            this.leftTime = leftTime;
            this.defeated = defeated;
        }
        public int leftTime;
        public bool defeated;
    }
}
