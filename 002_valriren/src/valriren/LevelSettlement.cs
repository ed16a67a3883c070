/*
 * Scores a finished level against the settlement config. Compute looks up the current LevelId's
 * config and runs one scoring function per benchmark key. Each function maps a raw stat onto the
 * rank-boundary scale. Scores are weighted into BasicScore, a bonus comes from the rank of the
 * average item score, the total picks a rank index, and each award amount is taken for that rank.
 * Reward then credits the awards to the user profile, and Reset clears everything between levels.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;
using valriren.UI.Framework;

namespace valriren
{
    public class LevelSettlement
    {
        /// <summary>
        /// These keys must match the Benchmark keys in the level config; any other key makes
        /// Compute throw.
        /// </summary>
        public static readonly string ARMY_LOST = "ArmyLost";
        public static readonly string GAME_TIME = "GameTime";
        public static readonly string BRANCH_MISSION = "BranchMission";
        public static readonly string CORE_ELEMENT = "CoreElement";

        /// <summary>
        /// Rank boundaries, bonus ratios and every award array have this many entries, which the
        /// config validators enforce.
        /// </summary>
        public static readonly int RANK_NUM = 4;

        public Dictionary<string, int> ItemScore
        {
            get;
            private set;
        }

        public int BasicScore
        {
            get;
            private set;
        }

        public int Bonus
        {
            get;
            private set;
        }

        /// <summary>
        /// -1 until Compute runs, and again after Reset.
        /// </summary>
        public int RankIndex
        {
            get;
            private set;
        }

        public Dictionary<string, int> Award
        {
            get;
            private set;
        }

        /// <summary>
        /// Fetched from LevelManager on the first Compute and kept for later ones.
        /// </summary>
        private LevelsSettlementConfig _levelsconfig;

        public LevelSettlement()
        {
            this.ItemScore = new Dictionary<string, int>();
            this.BasicScore = 0;
            this.Bonus = 0;
            this.RankIndex = -1;
            this.Award = new Dictionary<string, int>();

            this._funcDict = new Dictionary<string, _computeFunc>();
            this._funcDict[ARMY_LOST] = this._computeArmyLost;
            this._funcDict[GAME_TIME] = this._computeGameTime;
            this._funcDict[BRANCH_MISSION] = this._computeBranchMission;
            this._funcDict[CORE_ELEMENT] = this._computeCoreElement;
        }

        public void Reset()
        {
            this.ItemScore.Clear();
            this.BasicScore = 0;
            this.Bonus = 0;
            this.RankIndex = -1;
            this.Award.Clear();
        }
        #region compute
        private delegate int _computeFunc(LevelSummaryStat summaryStat, LevelSettlementBenchmarkConfig benchmarkConfig);
        private Dictionary<string, _computeFunc> _funcDict;
        /// <summary>
        /// Sums gold cost times count over deaths and infections, keyed by prefab; prefabs that are
        /// not Unit add nothing. Three deaths of a 50-gold unit plus one infection of an 80-gold
        /// unit give 230, which then goes through _fromFormula.
        /// </summary>
        private int _computeArmyLost(LevelSummaryStat summaryStat, LevelSettlementBenchmarkConfig benchmarkConfig)
        {
            int tmpResult = 0;

            foreach (var item in summaryStat.BaseUnit.Death)
            {
                BaseUnit u = PrefabsManager.GetPrefab(item.Key);
                Unit unit = u as Unit;

                if(unit != null)
                {
                    tmpResult += unit.goldCost * item.Value;
                }
            }

            foreach (var item in summaryStat.BaseUnit.Infection)
            {
                BaseUnit u = PrefabsManager.GetPrefab(item.Key);
                Unit unit = u as Unit;

                if(unit != null)
                {
                    tmpResult += unit.goldCost * item.Value;
                }
            }

            return this._fromFormula(tmpResult, benchmarkConfig);
        }

        private int _computeGameTime(LevelSummaryStat summaryStat, LevelSettlementBenchmarkConfig benchmarkConfig)
        {
            return this._fromFormula(summaryStat.GameTime, benchmarkConfig);
        }

        private int _computeBranchMission(LevelSummaryStat summaryStat, LevelSettlementBenchmarkConfig benchmarkConfig)
        {
            return 0;
        }

        private int _computeCoreElement(LevelSummaryStat summaryStat, LevelSettlementBenchmarkConfig benchmarkConfig)
        {
            return 0;
        }

        /// <summary>
        /// Lower raw values score higher. With boundaries [0,60,80,100], Start 100 and End 200: 50
        /// gives 100−20·0.5² = 95, 150 gives 80−20·0.5 = 70, 300 gives 60−60·0.5² = 45, and 400 or
        /// more gives 0.
        /// </summary>
        private int _fromFormula(int value, LevelSettlementBenchmarkConfig benchmarkConfig)
        {
            double tmpResult = 0.0;
            int[] _boundary = this._levelsconfig.RankBoundary;
            // The raw value is compared with the lowest boundary here. Because validation keeps
            // that boundary at 0 or above, a zero Start or End never reaches a division.
            if (value < _boundary[0])
            {
                return _boundary[0];
            }

            if (value < benchmarkConfig.Start)
            {
                int i = RANK_NUM - 1;
                double ratio = (double)value / benchmarkConfig.Start;
                tmpResult = _boundary[i] - (_boundary[i] - _boundary[i - 1]) * ratio * ratio;
            }
            else if (value <= benchmarkConfig.End)
            {
                int i = RANK_NUM - 2;
                // Start equal to End would divide by zero, so that case returns the middle
                // boundary directly.
                if (benchmarkConfig.Start - benchmarkConfig.End == 0)
                {
                    tmpResult = _boundary[i];
                }
                else
                {
                    double ratio = (value - benchmarkConfig.Start) / (double)(benchmarkConfig.End - benchmarkConfig.Start);
                    tmpResult = _boundary[i] - (_boundary[i] - _boundary[i - 1]) * ratio;
                }
            }
            else
            {
                int i = RANK_NUM - 3;
                if (value >= benchmarkConfig.End * 2)
                {
                    tmpResult = _boundary[i - 1];
                }
                else
                {
                    double ratio = ((double)(value - benchmarkConfig.End)) / benchmarkConfig.End;
                    tmpResult = _boundary[i] - (_boundary[i] - _boundary[i - 1]) * ratio * ratio;
                }
            }

            return (int)tmpResult;
        }

        /// <summary>
        /// Returns i−1 for the first boundary from index 1 that the score is below, or 3 if it is
        /// below none. With [0,60,80,100], 30 → 0, 70 → 1 and 100 → 3.
        /// </summary>
        private int _getRankIdx(int score)
        {
            int rankIdx = RANK_NUM - 1;
            for (int i = 1; i < RANK_NUM; ++i)
            {
                if (score < this._levelsconfig.RankBoundary[i])
                {
                    rankIdx = i - 1;
                    break;
                }
            }

            return rankIdx;
        }

        private int _getBonus()
        {
            if (this.ItemScore.Count == 0)
            {
                return 0;
            }

            // Integer division: a BasicScore of 85 over two items averages 42, and the bonus is 42
            // times the ratio for that average's rank.
            int avg = BasicScore / this.ItemScore.Count;
            int idx = _getRankIdx(avg);

            double bonus = avg * this._levelsconfig.BonusRatio[idx];
            return (int)bonus;
        }

        #endregion

        #region Compute & Reward

        /// <summary>
        /// Throws LevelSettlementException when there is no LevelId, no config for it, or an
        /// unsupported benchmark key.
        /// </summary>
        public void Compute()
        {
            LevelManager levelMgr = LevelManager.Instance;
            if (this._levelsconfig == null)
            {
                this._levelsconfig = levelMgr.SettlementConfig;
            }

            if (levelMgr.LevelId == null)
            {
                throw new LevelSettlementException("Can't get level id");
            }

            LevelSettlementConfig config = null;
            if (!this._levelsconfig.LevelConfig.TryGetValue(levelMgr.LevelId, out config))
            {
                throw new LevelSettlementException("No config for " + levelMgr.LevelId);
            }


            LevelSummaryStat summaryStat = levelMgr.SummaryStat;
            double BasicScore = 0.0;
            foreach (var item in config.Benchmark)
            {
                if (this._funcDict.ContainsKey(item.Key))
                {
                    // Items with zero weight get no ItemScore entry, so they are left out of the
                    // bonus average.
                    if (item.Value.Weight <= 0)
                    {
                        continue;
                    }

                    this.ItemScore[item.Key] = this._funcDict[item.Key](summaryStat, item.Value);
                    // For example, scores of 95 and 70 with weights 0.6 and 0.4 sum to 85 before
                    // truncation.
                    BasicScore += this.ItemScore[item.Key] * item.Value.Weight;
                }
                else
                {
                    throw new LevelSettlementException("Doesn't support settlement item " + item.Key);
                }
            }

            this.BasicScore = (int)BasicScore;
            this.Bonus = this._getBonus();
            this.RankIndex = this._getRankIdx(this.BasicScore + this.Bonus);

            foreach (var item in config.Award)
            {
                // Award arrays are validated to RANK_NUM entries, so any index from _getRankIdx is
                // in range.
                this.Award[item.Key] = item.Value[this.RankIndex];
            }
        }

        public void ComputeAPVP()
        {
        }

        public void ComputeSPVP()
        {
        }

        public void Reward()
        {
            UserProfile user = GlobalManager.Instance.UserProfile;

            // Every call credits the awards again; after Reset the dictionary is empty and nothing
            // is added.
            foreach (var award in this.Award)
            {
                user.AddValue(award.Key, award.Value);
            }
        }
        #endregion
    }
}
