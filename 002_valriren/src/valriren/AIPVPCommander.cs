/*
 * Raises alarms for the own player's buildings so that idle friendly units nearby come to help.
 * Alarms have two sources: every 2 seconds UpdateBuildingWarning checks each building for an enemy
 * in sight, and OnBuildingUnderAttack alarms at most once per 2 seconds per building through
 * warningCdTimeDict. SendAlarm spreads an alarm from the source to every own building reachable
 * through chains of unitsInSight, and BuildingAlarm sends each assistable friend near those
 * buildings to attack toward the attacker or the source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class AIPVPCommander : BaseCommander
    {
        /// <summary>
        /// Seconds between polling passes, and between attack alarms for one building.
        /// </summary>
        private static readonly float buildingWarningInterval = 2f;


        /// <summary>
        /// Zero means no pass has run, so the first call always polls.
        /// </summary>
        private float preUpdateWarningTime = 0;
        /// <summary>
        /// Last attack-alarm time per building, used only by the attack path; polling neither
        /// checks nor records it.
        /// </summary>
        private Dictionary<Building, float> warningCdTimeDict = new Dictionary<Building, float>();

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        protected override void UpdateAI()
        {
            base.UpdateAI();

            UpdateBuildingWarning();
        }


        protected void UpdateBuildingWarning()
        {
            if (preUpdateWarningTime > 0 && (PvpTime.timeSinceLevelLoad - preUpdateWarningTime < buildingWarningInterval))
            {
                return;
            }
            preUpdateWarningTime = PvpTime.timeSinceLevelLoad;

            foreach (Building b in myBuildings)
            {
                if (HaveEnemyNear(b))
                {
                    SendAlarm(b);
                }
            }
        }

        protected override void OnBuildingUnderAttack(Building b)
        {
            base.OnBuildingUnderAttack(b);
            // The alarm is skipped while the building is in its cooldown; otherwise the time is
            // recorded before alarming.
            if (!CheckBuildingWarningCD(b))
            {
                return;
            }
            RecordWarningTime(b);
            SendAlarm(b);
        }

        protected override void OnUnitCreate(BaseUnit u)
        {
            base.OnUnitCreate(u);
        }

        protected override void OnUnitDestroy(BaseUnit u)
        {
            base.OnUnitDestroy(u);
        }

        // from near from ,
        protected void SendAlarm(Building from)
        {
            if (from == null)
            {
                return;
            }
            List<Building> result = new List<Building>();
            // The source goes in first, so it is alarmed too and the recursion never walks back
            // into it.
            result.Add(from);
            GetWarningBuildings(from, ref result);
            foreach (Building b in result)
            {
                BuildingAlarm(b, from);
            }
        }

        /// <summary>
        /// Depth-first over unitsInSight. The result list is the visited set, so cycles end;
        /// SendAlarm puts the source in it first.
        /// </summary>
        protected void GetWarningBuildings(Building b, ref List<Building> result)
        {
            if (b == null || result == null)
            {
                return;
            }
            foreach (BaseUnit u in b.unitsInSight)
            {
                Building tempUnit = u as Building;
                // Only buildings owned by this player extend the chain; other buildings in sight
                // stop it.
                if (tempUnit != null && tempUnit.playerOwner == player && !result.Contains(tempUnit))
                {
                    result.Add(tempUnit);
                    GetWarningBuildings(tempUnit, ref result);
                }
            }
        }

        // warning to , from from
        protected void BuildingAlarm(Building to, Building from)
        {
            if (to == null || from == null)
            {
                return;
            }
            int warningRange = 4;
            if (to.battle != null)
            {
                // The warning radius in grid cells is sight range divided by grid size, truncated,
                // e.g. 10 / 3 gives 3; without battle data it stays 4.
                warningRange = (int)(to.battle.sightRange / SiegeConfig.gridSize);
            }
            List<BaseUnit> result = GetFriendsNearTarget(to, warningRange);
            int num = 0;
            foreach (BaseUnit bu in result)
            {
                if (IsUnitAssistable(bu))
                {
                    Vector3 pos = from.transform.position;
                    // Helpers head for the enemy that last hit the source when one is known,
                    // otherwise for the source building.
                    if (from.battle != null && from.battle.enemyHitMe != null)
                    {
                        pos = from.battle.enemyHitMe.transform.position;
                    }
                    bu.Command(new UnitCommand_MoveAttack(pos));
                    num++;
                }
            }
            if (to is Building_Factory)
            {
                Building_Factory fac = to as Building_Factory;
                fac.OnBattleEvent(new BattlePara());
            }
        }

        // check and set warning cd time
        protected bool CheckBuildingWarningCD(Building b)
        {
            if (b == null)
            {
                return false;
            }
            float cdTimer = 0;
            warningCdTimeDict.TryGetValue(b, out cdTimer);
            // A missing entry reads as 0 and allows the alarm; otherwise more than 2 seconds must
            // have passed.
            if (cdTimer == 0 ||
                (PvpTime.timeSinceLevelLoad - cdTimer) > buildingWarningInterval)
            {
                return true;
            }
            return false;
        }

        protected void RecordWarningTime(Building b)
        {
            if (b == null)
            {
                return;
            }
            if (!warningCdTimeDict.ContainsKey(b))
            {
                warningCdTimeDict.Add(b, PvpTime.timeSinceLevelLoad);
            }
            else
            {
                warningCdTimeDict[b] = PvpTime.timeSinceLevelLoad;
            }
        }

        protected bool IsUnitAssistable(BaseUnit u)
        {
            if (u == null || !(u is Unit))
            {
                return false;
            }
            Unit unitTemp = u as Unit;
            // Only units with no command or on area defense, and not under attack themselves, are
            // pulled away.
            if (unitTemp.currentCommand == null ||
                unitTemp.currentCommand.commandType == UnitCommandType.AreaDefend)
            {
                if (!unitTemp.battle.isUnderAttack)
                {
                    return true;
                }
            }
            return false;
        }

        protected bool HaveEnemyNear(Building b)
        {
            if (b == null)
            {
                return false;
            }

            foreach (BaseUnit bu in b.unitsInSight)
            {
                if (isValidEnemy(bu))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
