/*
 * Serializable save record for world boss state: an int-to-int levels map, a countdown, the
 * current boss id and a defeated flag. The default starts with an empty map, 360 on the countdown,
 * boss 0 and not defeated.
 */
using System;
using System.Collections.Generic;
namespace Script.Model
{
    [System.Serializable]
    public class WorldBossData
    {
        public WorldBossData()
        {
            this.levels = new Dictionary<int, int>();
            this.leftTime = 360;
            this.CurBossId = 0;
            this.defeated = false;
        }
        public WorldBossData(Dictionary<int,int> levels, int leftTime,int CurBossId,bool defeated)
        {
            // The passed dictionary is kept by reference, not copied.
            this.levels = levels;
            this.leftTime = leftTime;
            this.CurBossId = CurBossId;
            this.defeated = defeated;
        }
        public Dictionary<int, int> levels;
        public int leftTime;
        public int CurBossId;
        public bool defeated;
    }
}
