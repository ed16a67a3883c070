/*
 * Provides the base for mercenary units, holding a victory point value. The value reads as 0 until
 * InitVictoryPoint sets it.
 */
namespace valriren
{
    /// <summary>
    /// 雇佣兵
    /// </summary>
    public class Unit_Mercenary : Unit
    {
        /// <summary>
        /// 胜点
        /// </summary>
        private int mVictoryPoint;
        public override int VictoryPoint { get { return mVictoryPoint; } }

        public void InitVictoryPoint(int v)
        {
            this.mVictoryPoint = v;
        }
    }
}
