/*
 * Sentry-style unit that cannot move, attack, take tactics or tasks, or be healed, and works only
 * as an alarm. With no alarm, it scans the units in sight once per detect interval; the first
 * enemy found starts a moving alarm and records where it was seen. Move targets are chosen in
 * priority order: the nearest troop tarmac, then the first unit of another team on patrol, then
 * the command center. A static alarm, set from outside through SetStaticAlarm, lasts
 * m_staticAlarmTimeLength seconds after its last call. While any alarm is active, friendly
 * non-idle units in sight receive the alarm position every update, and the stand animation
 * switches to its alarmed clip.
 */
using UnityEngine;

namespace valriren
{
    public class Unit_Agitator : Unit
    {
        /// <summary>
        /// Nearest troop tarmac, the first-choice move target.
        /// </summary>
        private Building m_targetBuilding;
        private Team m_targetTeam;
        /// <summary>
        /// Command center, the last fallback target.
        /// </summary>
        private Building m_targetBuilding2;
        /// <summary>
        /// Returned directly as the detector range.
        /// </summary>
        private int m_searchDistance = 10;

        /// <summary>
        /// A value of -1 means the sentry has not scanned yet, so the first update scans at once.
        /// </summary>
        private float m_lastDectectTime;
        private Vector3 m_alarmPosition;
        public float m_detectInterval = 1;


        private Vector3 m_spawnPosition;
        private SentryStateType m_alarmState;
        /// <summary>
        /// A value of -1 means no static alarm is being timed.
        /// </summary>
        private float m_staticAlarmStartTime;
        public float m_staticAlarmTimeLength = 2;
        private bool m_patrol;
        /// <summary>
        /// True from start until the first moving-alarm update.
        /// </summary>
        public bool m_atSpawn;

        public bool Patrol { get { return m_patrol; } }

        public override UnitIDEnum unitID { get { return UnitIDEnum.UU_Agitator; } }

        protected override void InitMask()
        {
            base.InitMask();

            this.ClearMask(
                UnitMask.canMove
                | UnitMask.canAttack
                | UnitMask.canTactics
                | UnitMask.canTask
                | UnitMask.canBeHeal);
        }

        protected override void InitUnitAnimation()
        {
            base.InitUnitAnimation();
        }

        /// <summary>
        /// The unit's own team is found first so it can be skipped; if the unit is in no team, the
        /// ID stays -1 and any patrolling team qualifies. The first patrolling team found wins.
        /// </summary>
        protected void GetMoveTeamTarget()
        {
            this.m_targetTeam = null;
            int selfTeamID = -1;
            foreach (var id in playerOwner.teamManager.AllTeams.Keys)
            {
                if (this.playerOwner.teamManager.AllTeams[id].TeamUnits.Contains(this))
                {
                    selfTeamID = id;
                    break;
                }
            }

            foreach (var id in playerOwner.teamManager.AllTeams.Keys)
            {               
                if (selfTeamID != id
                    && this.playerOwner.teamManager.AllTeams[id].CurCommandType == TeamCommandType.Patrol)
                {                    
                    this.m_targetTeam = this.playerOwner.teamManager.AllTeams[id];
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the nearest tarmac by 2D distance; for example, tarmacs at distance 5 and 3 choose
        /// the second. If several command centers exist, the last one listed is kept.
        /// </summary>
        protected void GetMoveTarget()
        {
            this.m_targetBuilding = null;
            this.m_targetBuilding2 = null;
            float nearestdis = float.MaxValue;
            for (int i = 0; i < playerOwner.playerBuildings.Count; ++i)
            {
                Building building = playerOwner.playerBuildings[i];
                if (building.unitID == UnitIDEnum.US_TroopTarmac_Light ||
                    building.unitID == UnitIDEnum.US_TroopTarmac_Air ||
                    building.unitID == UnitIDEnum.US_TroopTarmac_Heavy)
                {
                    float dis = Util2D.Distance2DLogic(this.transform.position, building.transform.position, false);
                    if (dis < nearestdis)
                    {
                        nearestdis = dis;
                        this.m_targetBuilding = building;
                    }
                }else if(building.unitID == UnitIDEnum.US_CommandCenter)
                {
                    this.m_targetBuilding2 = building;
                }
            }

            this.GetMoveTeamTarget();
        }

        protected override void OnStart()
        {
            base.OnStart();

            this.m_lastDectectTime = -1f;
            this.m_spawnPosition = this.m_alarmPosition = this.transform.position;
            this.GetMoveTarget();
            this.m_alarmState = SentryStateType.NoAlarm;
            this.m_staticAlarmStartTime = -1;
            m_atSpawn = true;
            m_patrol = false;
            // A unit spawned with a MoveAttack command is marked as patrolling.
            if (this.currentCommand != null && this.currentCommand.commandType == UnitCommandType.MoveAttack)
                this.m_patrol = true;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            float curtime = PvpTime.time;
            // Update only ever sets m_patrol to true and never resets it.
            if (this.currentCommand != null && this.currentCommand.commandType == UnitCommandType.MoveAttack)
            {
                m_patrol = true;
            }
            if (this.m_alarmState == SentryStateType.NoAlarm)
            {
                // Example: interval 1 and last scan at 5.0 mean the next scan happens on the first
                // update after 6.0.
                if (this.m_lastDectectTime < 0f || (curtime - this.m_lastDectectTime > this.m_detectInterval))
                {
                    this.m_lastDectectTime = curtime;
                    foreach(var u in this.unitsInSight)
                    {
                        if(u != null && u.IsEnemy(this))
                        {
                            this.m_alarmState = SentryStateType.MovingAlarm;
                            // Targets are searched again only when no tarmac is known.
                            if(this.m_targetBuilding == null)
                                this.GetMoveTarget();
                            // The position where the enemy was first seen becomes the alarm point
                            // sent to friends.
                            this.m_alarmPosition = this.transform.position;
                            this.SetAlarmStandAnimation(true);
                            break;
                        }
                    }
                }
            }else if(this.m_alarmState == SentryStateType.MovingAlarm)
            {
                // With no target of any kind, the search repeats on every update of the moving
                // alarm.
                if (m_targetBuilding == null && this.m_targetTeam == null && this.m_targetBuilding2 == null)
                {
                    this.GetMoveTarget();
                    this.SetAlarmStandAnimation(true);
                }
                // Nothing in this class leaves MovingAlarm except SetStaticAlarm; this branch also
                // clears the static timer.
                this.m_staticAlarmStartTime = -1;
                this.m_atSpawn = false;
            }
            else if (this.m_alarmState == SentryStateType.StaticAlarm 
                && m_staticAlarmStartTime > 0 && (curtime - m_staticAlarmStartTime) > m_staticAlarmTimeLength)
            {
                // Example: static alarm set at 10 with length 2 returns to NoAlarm on the first
                // update after 12.
                m_alarmState = SentryStateType.NoAlarm;
                this.SetAlarmStandAnimation(false);
            }

            if (this.m_alarmState != SentryStateType.NoAlarm)
            {
                // Runs on every update while alarmed, and idle friends are skipped.
                foreach (var u in this.unitsInSight)
                {
                    if (u && u.IsFriend(this) && u.BattleStateType != BattleState.Idle)
                    {
                        u.OnBattleEvent(new BattlePara(this.m_alarmPosition));
                    }
                }
            }
        }

        public void SetStaticAlarm()
        {
            // Every call restarts the static timer, even when the static alarm is already active.
            this.m_staticAlarmStartTime = PvpTime.time;

            if (this.m_alarmState != SentryStateType.StaticAlarm)
            {
                this.m_alarmState = SentryStateType.StaticAlarm;
                this.SetAlarmStandAnimation(true);
            }
        }

        public SentryStateType GetSentryState()
        {
            return m_alarmState;
        }

        public UnityEngine.Vector3 GetSpawnPos()
        {
            return this.m_spawnPosition;
        }

        public GameObject GetMoveToTarget()
        {
            GameObject target = null;
            // The team target is used only if that team still has at least one unit.
            if (this.m_targetBuilding != null)
                target = this.m_targetBuilding.gameObject;
            else if (this.m_targetTeam != null && this.m_targetTeam.TeamUnits.Count > 0)
                target = this.m_targetTeam.TeamUnits[0].gameObject;
            else if (this.m_targetBuilding2 != null)
                target = this.m_targetBuilding2.gameObject;

            return target;
        }

        protected override int rangeOfDetectorGT
        {
            get
            {
                return m_searchDistance;
            }
        }

        private void SetAlarmStandAnimation(bool b)
        {
            if (b)
            {
                // Clip names are built from the prefix: the _2 clip is used while alarmed and the
                // _1 clip while calm.
                m_animationDict[UnitAnimation.Stand] = string.Format("{0}_{1}_2", animationClipPrefix, UnitAnimation.Stand.ToString());
            }
            else
            {
                m_animationDict[UnitAnimation.Stand] = string.Format("{0}_{1}_1", animationClipPrefix, UnitAnimation.Stand.ToString());
            }
        }


        public override bool LoadConfigData()
        {
            // Config is loaded through the trap loader instead of the base unit loader.
            return LoadConfigDataForTrap();
        }
    }

}
