/*
 * Holds the wash-point kinds, numbered from 1, nested inside Tools.
 */
namespace Script.Util
{
    public class Tools
    {
        /// <summary>
        /// 洗点类型；teXing 也作为巢穴妖兽学习的技能数。
        /// </summary>
        public enum WashPointType
        {
            ziZhi = 1,
            lingGen = 2,
            teXing = 3
        }
    }
}
