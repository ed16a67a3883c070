/*
 * Describes the settlement JSON. The top level holds rank boundaries, bonus ratios, and per-level
 * configs keyed by level ID string. Each level holds weighted benchmarks with a Start/End range,
 * plus per-rank award arrays. Validate on each type checks the ranges, lengths and orderings that
 * LevelSettlement indexes into, and the top-level check calls each level's check.
 */
using System;
using System.Collections.Generic;
using ZenneRex.DataManager;

namespace valriren
{
    public class LevelSettlementConfig : IDataValidate
    {
        public LevelSettlementConfig()
        {
            this.Benchmark = null;
            this.Award = null;
        }

        public Dictionary<string, LevelSettlementBenchmarkConfig> Benchmark
        {
            get;
            private set;
        }

        public Dictionary<string, int[]> Award
        {
            get;
            private set;
        }

        /// <summary>
        /// Requires both maps, valid benchmarks whose weights sum to 1, and award arrays of exactly
        /// RANK_NUM entries.
        /// </summary>
        public bool Validate()
        {
            if(this.Benchmark == null || this.Award == null)
            {
                return false;
            }

            double totalWeight = 0;
            foreach (var item in this.Benchmark.Values)
            {
                if (!item.Validate())
                {
                    return false;
                }

                totalWeight += item.Weight;
            }
            // A tolerance is needed because sums like 0.1+0.2 are not exactly 1 in double
            // arithmetic.
            if (Math.Abs(totalWeight - 1) > 1e-9)
            {
                return false;
            }

            foreach (var rewards in this.Award.Values)
            {
                if (rewards.Length != LevelSettlement.RANK_NUM)
                {
                    return false;
                }

                // tmp starts at 0, so entries must be non-negative and non-decreasing:
                // [0,10,10,25] passes, while [5,3,8,9] fails.
                int i = 0;
                int tmp = 0;
                while (i < LevelSettlement.RANK_NUM)
                {
                    if (rewards[i] < tmp)
                    {
                        return false;
                    }

                    tmp = rewards[i++];
                }
            }

            return true;
        }
    }

    public class LevelsSettlementConfig : IDataValidate
    {
        public LevelsSettlementConfig()
        {
            this.RankBoundary = null;
            this.BonusRatio = null;
            this.LevelConfig = null;
        }

        public int[] RankBoundary
        {
            get;
            private set;
        }

        public double[] BonusRatio
        {
            get;
            private set;
        }

        public Dictionary<string, LevelSettlementConfig> LevelConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// Both arrays need RANK_NUM entries, boundaries must be non-negative and non-decreasing,
        /// ratios must lie in [0,1], and each level config must be non-null and valid. An empty
        /// LevelConfig map passes.
        /// </summary>
        public bool Validate()
        {
            if(RankBoundary == null || BonusRatio == null || this.LevelConfig == null)
            {
                return false;
            }

            if(RankBoundary.Length != LevelSettlement.RANK_NUM || BonusRatio.Length != LevelSettlement.RANK_NUM)
            {
                return false;
            }

            int i = 0;
            int tmp = 0;
            while(i < LevelSettlement.RANK_NUM)
            {
                if (RankBoundary[i] < tmp)
                {
                    return false;
                }

                if (BonusRatio[i] < 0 || BonusRatio[i] > 1)
                {
                    return false;
                }

                tmp = RankBoundary[i++];
            }

            foreach (var level in this.LevelConfig.Values)
            {
                if (level == null || !level.Validate())
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class LevelSettlementBenchmarkConfig : IDataValidate
    {
        public LevelSettlementBenchmarkConfig()
        {
            this.Weight = 0.0;
            this.Start = 0;
            this.End = 0;
        }

        public double Weight
        {
            get;
            private set;
        }

        public int Start
        {
            get;
            private set;
        }

        public int End
        {
            get;
            private set;
        }

        /// <summary>
        /// Weight must lie in [0,1] and 0 ≤ Start ≤ End; Start equal to End is allowed and has its
        /// own case in _fromFormula.
        /// </summary>
        public bool Validate()
        {
            if (Weight < 0 || Weight > 1)
            {
                return false;
            }

            if (Start < 0 || End < Start)
            {
                return false;
            }

            return true;
        }
    }
}
