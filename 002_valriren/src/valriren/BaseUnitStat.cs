/*
 * Tallies one level's unit events into per-unit-type counts and two scores. LevelSummaryStat.Start
 * registers RecordEvent as a BaseUnit event handler, and LevelSummaryStat.End unregisters it after
 * calling Clear. Each handled event reads the sender's unitID and tag, then increments the
 * dictionary for that event kind. Player-tagged and AI-tagged senders are routed to different
 * tallies. The dictionaries are created once in the constructor, and Clear empties them in place,
 * so references taken from the properties stay valid across levels.
 */
using System.Collections.Generic;

namespace valriren
{
    public class BaseUnitStat
    {
        /// <summary>
        /// Number of AI-tagged buildings destroyed. BuildkilledScore holds their weighted sum.
        /// </summary>
        public int Buildkilled;
        public int BuildkilledScore;
        public int RefineryKilled;
        public int DefKilled;
        /// <summary>
        /// Counts SkillStart events from player-tagged units only.
        /// </summary>
        public int UnitSkillUsedCount;
        /// <summary>
        /// Sum of population times level for each AI unit (not building) killed.
        /// LevelSummaryStat.GetTotalKilledScore caps this total.
        /// </summary>
        public int KillEnemyScore;

        public List<int> InstancePool = new List<int>();

        /// <summary>
        /// Every dictionary exists from construction, so RecordEvent can index into them without
        /// null checks.
        /// </summary>
        public BaseUnitStat()
        {
            Creation = new Dictionary<UnitIDEnum, int>();
            Death = new Dictionary<UnitIDEnum, int>();
            Infection = new Dictionary<UnitIDEnum, int>();
            Sale = new Dictionary<UnitIDEnum, int>();
            KillEnemy = new Dictionary<UnitIDEnum, int>();
            BuildDestroy = new Dictionary<UnitIDEnum, int>();
        }

        /// <summary>
        /// 玩家兵种造出数量统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> Creation { get; private set; }

        /// <summary>
        /// 玩家损失兵种数量统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> Death { get; private set; }

        /// <summary>
        /// 敌方兵种被感染数量统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> Infection { get; private set; }
        /// <summary>
        /// 玩家兵种出售统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> Sale { get; private set; }

        /// <summary>
        /// 被击杀的敌方兵种统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> KillEnemy { get; private set; }
        /// <summary>
        /// 被摧毁的敌方建筑统计
        /// </summary>
        public Dictionary<UnitIDEnum, int> BuildDestroy { get; private set; }

        /// <summary>
        /// Updates the tallies for one unit event. Events without a sender are ignored. Each
        /// dictionary entry starts at 0 or 1 on first sight of a unitID, then counts up.
        /// </summary>
        public void RecordEvent(UnitEventInfo uEvtInfo)
        {
            if (uEvtInfo.sender == null)
            {
                return;
            }
            BaseUnit sender = uEvtInfo.sender;
            UnitIDEnum id = sender.unitID;
            switch (uEvtInfo.unitEvent)
            {
                // Plain unit creation is ignored. Only PlayerCreateAction counts toward Creation.
                case UnitEvent.UnitCreate:
                    break;
                case UnitEvent.PlayerCreateAction:
                    if (!Creation.ContainsKey(id))
                    {
                        Creation[id] = 0;
                    }
                    Creation[id]++;
                    break;
                case UnitEvent.UnitDead:
                    {
                        // Dead player units count as losses. Dead AI units are split into
                        // buildings and units. Senders with any other tag are not counted.
                        if (sender.Tag == SiegeConfig.tagOfPlayer)
                        {
                            if (!Death.ContainsKey(id))
                            {
                                Death[id] = 0;
                            }
                            Death[id]++;
                        }
                        else if (sender.Tag == SiegeConfig.tagOfAI)
                        {
                            // The building cast is tried first, so a sender that is a Building
                            // never reaches the Unit branch.
                            Building build = sender as Building;
                            if (build != null)
                            {
                                Buildkilled++;
                                // temp is the side length of the building's footprint in grid
                                // cells. For example, gridRadius 1 and level 2 give temp 3, so the
                                // score increases by 2*3*3*2 = 36.
                                int temp = (build.gridRadius * 2 + 1);
                                BuildkilledScore += build.level * temp * temp * 2;
                                if (!BuildDestroy.ContainsKey(id))
                                {
                                    BuildDestroy[id] = 1;
                                }
                                else
                                    BuildDestroy[id]++;
                            }
                            else
                            {
                                Unit unit = sender as Unit;//敌方兵种被杀死
                                if (unit != null)
                                {
                                    if (!KillEnemy.ContainsKey(id))
                                    {
                                        KillEnemy[id] = 1;
                                    }
                                    else
                                        KillEnemy[id]++;
                                    // For example, a killed unit type with population 2 at level 3
                                    // adds 6.
                                    KillEnemyScore += UnitManager.GetUnitPopulation(id) * sender.level;
                                }
                            }
                        }
                        break;
                    }
                   

                case UnitEvent.PlayerSellAction:
                    {
                        if (!Sale.ContainsKey(id))
                        {
                            Sale[id] = 0;
                        }
                        Sale[id]++;
                        break;
                    }

                default:
                    // Secondary switch on the same event value. Events matching neither case are
                    // ignored.
                    switch (uEvtInfo.unitEvent)
                    {
                        case UnitEvent.PlayerOwnerChange:
                            // The single event-data item must be the new owner's tag as a string.
                            // A non-string item becomes null and matches nothing.
                            if (uEvtInfo.eventData != null && uEvtInfo.eventData.Length == 1)
                            {
                                string playeID = uEvtInfo.eventData[0] as string;

                                // Counted as an infection only when an AI-tagged unit passes to
                                // the player tag.
                                if (sender.Tag == SiegeConfig.tagOfAI && playeID == SiegeConfig.tagOfPlayer)
                                {
                                    if (!Infection.ContainsKey(id))
                                    {
                                        Infection[id] = 0;
                                    }
                                    Infection[id]++;
                                }
                            }
                            break;
                        case UnitEvent.SkillStart:
                            if (sender.Tag == SiegeConfig.tagOfPlayer)
                            {
                                UnitSkillUsedCount++;
                            }
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Empties every dictionary and the pool in place and zeroes every counter, ready for the
        /// next level.
        /// </summary>
        public void Clear()
        {
            Creation.Clear();
            Death.Clear();
            Infection.Clear();
            Sale.Clear();
            KillEnemy.Clear();
            if (BuildDestroy != null)
                BuildDestroy.Clear();
            RefineryKilled = 0;
            Buildkilled = 0;
            DefKilled = 0;
            UnitSkillUsedCount = 0;
            KillEnemyScore = 0;
            BuildkilledScore = 0;
            
            InstancePool.Clear();
        }

    }
}
