/*
 * Tracks a level's best rank and the awards taken when that rank improved.
 */
namespace valriren
{
    using System.Collections.Generic;

    public class LevelHistoryRecord
    {
        public LevelHistoryRecord()
        {
            this.Rank = -1;
            this.Award = null;
        }

        public int Rank { get; private set; }

        public Dictionary<string, int> Award { get; private set; }

        public bool Refresh(LevelSettlement settlement)
        {
            // Only a strictly higher rank counts, and the starting -1 lets any rank of 0 or more
            // replace it. Award keys are overwritten, while old keys stay.
            if (settlement.RankIndex > this.Rank)
            {
                this.Rank = settlement.RankIndex;
                if (this.Award == null)
                {
                    this.Award = new Dictionary<string, int>();
                }
                foreach (KeyValuePair<string, int> pair in settlement.Award)
                {
                    this.Award[pair.Key] = pair.Value;
                }
                return true;
            }
            return false;
        }
    }
}
