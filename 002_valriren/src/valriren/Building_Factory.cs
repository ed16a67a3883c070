/*
 * Runs a building that spawns mercenary waves while an alarm is active. Hits, attack-building
 * events and, in PvP destroy modes, enemies in sight set an alarm that lasts alarmDuration.
 * RealUpdate then calls MercaneryStart, which runs SpawnMercaneryCoroutine to create units one at
 * a time after a spawn delay. Spawned units collect in newSpawnUnits and go to one
 * AI_MercaneryTeam created on first use, both when a run ends and when spawning is stopped. A
 * cooldown starts only after a full wave, and the building's victory points fall as mercenaries
 * are produced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class Building_Factory : Building
    {
        /// <summary>
        /// Raised from OnPlayerOwnerChange after spawning state is reset and before currentCount is
        /// cleared.
        /// </summary>
        public static Action<Building_Factory> FactoryChangeCampCallback = (a) => { };

        [Header("-------Mercenary--------")]
        public UnitIDEnum factoryID = UnitIDEnum.US_TroopTarmac_Light;
        public MercenaryID mercenaryID;
        /// <summary>
        /// mercenaryCount is the size of one wave. maxMercenaryCount caps the total spawned until
        /// CleanUp or an owner change, and a value of 0 or less means no cap.
        /// </summary>
        public int mercenaryCount = 5;
        public float waveCD = 20;
        public float spawnInterval= 0.5f;
        public int maxMercenaryCount= 20;
        /// <summary>
        /// Mercenaries spawned since the last CleanUp or owner change; feeds
        /// isMaxMercaneryNumberCreated and VictoryPoint.
        /// </summary>
        public int currentCount;
        public MercaneryTargetPriority mercaneryTargetPriority = MercaneryTargetPriority.DefenseBuildingFirst;

        /// <summary>
        /// Units spawned toward the current wave. The count survives interrupted runs, so a wave
        /// cut short by a lapsed alarm carries on when the alarm returns.
        /// </summary>
        protected int currentWaveCount;
        /// <summary>
        /// -1 means no wave has completed yet, and isMercenaryCD treats that as ready.
        /// </summary>
        private float preWaveTime = -1;
        private float preAlarmTime = -1;
        private float alarmDuration = 5;

        private bool m_isSpawning = false;
        private bool isApplicationQuiting;
        private float m_unitSpawnProgress;
        protected List<Unit> newSpawnUnits = new List<Unit>();

        protected AI_MercaneryTeam mercaneryTeamAI;

        private int mTroopVictoryPoint;
        private int mTotalVictoryPoint;

        public override UnitIDEnum unitID { get { return factoryID; } }

        /// <summary>
        /// True when a wave may start: either no wave has completed yet, or more than waveCD
        /// seconds have passed since the last one finished.
        /// </summary>
        public bool isMercenaryCD { get { return (preWaveTime <= 0) || (PvpTime.time - preWaveTime > waveCD); } }
        public float mercenaryCDPercent
        {
            get
            {
                if (waveCD <= 0|| preWaveTime<0)
                {
                    return 1;
                }
                // With waveCD 20 and 5 seconds since the last wave this gives 0.25; it reaches 1
                // once the wait is over.
                return Mathf.Clamp01((PvpTime.time - preWaveTime)/ waveCD);
            }
        }

        /// <summary>
        /// True for alarmDuration seconds after the last TriggerAlarm; a preAlarmTime of 0 or less
        /// means no alarm.
        /// </summary>
        protected bool isAlarming { get { return !(preAlarmTime <=0 || PvpTime.time - preAlarmTime > alarmDuration); } }

        public Unit mercenaryPrefab
        {
            get
            {
                return PrefabsManager.GetPrefab((UnitIDEnum)mercenaryID) as Unit;
            }
        }

        protected float preEnemyInSightAlarmTime = -1;
        protected float enemyInSightAlarmInterval = 2.5f;

        protected bool isPvpDestroyMode { get { return GameMgr.gameType == GameType.ASyncPVP || GameMgr.gameType == GameType.AsyncPVP_Replay || GameMgr.gameType == GameType.SyncPVP || GameMgr.gameType == GameType.SyncPVP_Replay || GameMgr.gameType == GameType.PVE_MiniLv; } }
        protected bool isPveOccupyMode { get { return GameMgr.gameType == GameType.PVE; } }

        public float unitSpawnProgress { get { return m_unitSpawnProgress; } }

        public bool isSpawning { get { return m_isSpawning; } }

        public bool isMaxMercaneryNumberCreated { get { return maxMercenaryCount > 0 && currentCount >= maxMercenaryCount; } }

        public override void OnBattleEvent(BattleEventPara eventPara)
        {
            base.OnBattleEvent(eventPara);

            if(eventPara.m_eventType == BattleEventType.ATTACK_BUILDING)
            {
                TriggerAlarm();
            }
        }

        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            base.RaiseUnitEvent(uEvent, sender, eventData);
            if (uEvent == UnitEvent.GetHit)
            {
                TriggerAlarm();
            }
        }

        public void TriggerAlarm() {
            preAlarmTime = PvpTime.time;
        }

        protected override void Initialize()
        {
            base.Initialize();
            InitFactory();
            InitTroopVictoryPoint();
        }

        protected override void InitGridTrigger()
        {
            detectedGT = CreateDetected();
            detectorGT = CreateDetector(rangeOfDetectorGT);
        }

        protected override void CleanUp()
        {
            // mercaneryTeamAI is cleared before MercaneryStop, so units from an interrupted run
            // are handed to a newly created team.
            currentCount = 0;
            mercaneryTeamAI = null;
            preWaveTime = -1;
            preAlarmTime = -1;
            MercaneryStop();
            newSpawnUnits.Clear();

            base.CleanUp();
        }

        protected override void RealUpdate()
        {
            base.RealUpdate();

            if (isPvpDestroyMode)
            {
                UpdateEnemyInSightAlarm();
            }

            // Runs every update, so an active alarm starts a run as soon as MercaneryStart's
            // checks pass.
            HandleAlarm();
        }

        protected void HandleAlarm()
        {
            if (isAlarming && !m_isSpawning)
            {
                MercaneryStart();
            }
        }

        protected void UpdateEnemyInSightAlarm()
        {
            if (isAlarming || isSpawning)
            {
                return;
            }

            // Enemy sight raises at most one alarm per enemyInSightAlarmInterval seconds. The
            // check is skipped while already alarmed or spawning.
            if(PvpTime.time - preEnemyInSightAlarmTime < enemyInSightAlarmInterval)
            {
                return;
            }

            if (hasEnemyUnitInSight)
            {
                TriggerAlarm();
                preEnemyInSightAlarmTime = PvpTime.time;
            }
        }

        protected void InitFactory()
        {
            // In PvP destroy modes the building is removed when it dies.
            battle.destroyOnDead = isPvpDestroyMode;

            if (spawn)
            {
                // Sets the spawner's own population cap to 1000. The factory's limit is checked
                // separately through isMaxMercaneryNumberCreated.
                int mercenaryPopulation = 1000;
                spawn.maxPopulation = mercenaryPopulation;
            }
        }

        public override void OnPlayerOwnerChange()
        {
            base.OnPlayerOwnerChange();

            // Stops before the team reference is cleared, so units from an interrupted run join
            // the existing team.
            MercaneryStop();
            mercaneryTeamAI = null;
            preAlarmTime = -1;
            preWaveTime = -1;
            newSpawnUnits.Clear();

            FactoryChangeCampCallback(this);
            currentCount = 0;
        }

        public void MercaneryStart()
        {
            // A run starts only if the cooldown is over, a prefab exists for mercenaryID, the wave
            // size is non-zero, a spawner exists, no run is active and the lifetime cap is not
            // reached.
            if (!isMercenaryCD || mercenaryPrefab == null || mercenaryCount == 0 || spawn == null || m_isSpawning || isMaxMercaneryNumberCreated)
            {
                return;
            }

            StartCoroutine(SpawnMercaneryCoroutine());
        }

        public void MercaneryStop()
        {
            if (m_isSpawning)
            {
                // StopAllCoroutines ends every coroutine on this component, not just the spawn
                // run. Units already created are still handed to the team AI.
                StopAllCoroutines();
                m_isSpawning = false;
                OnMercanerySpawn(newSpawnUnits);
            }
        }

        IEnumerator SpawnMercaneryCoroutine()
        {
            // Same checks as MercaneryStart, except the spawning flag, which this coroutine sets
            // itself.
            if (!isMercenaryCD || mercenaryPrefab == null || mercenaryCount == 0 || spawn == null || isMaxMercaneryNumberCreated)
            {
                yield break;
            }

            m_isSpawning = true;

            // Ends after mercenaryCount units or once the lifetime cap is reached.
            for (int i = 0; i < mercenaryCount && !isMaxMercaneryNumberCreated; i++)
            {
                m_unitSpawnProgress = 0;

                // A stun at the start of a unit costs only one frame here; stuns during the delay
                // are handled in the loop below.
                if (isStunned)
                {
                    yield return null;
                }

                if (spawnInterval > 0)
                {
                    float startTime = PvpTime.time;
                    float progressBeforeStuned = -1;
                    // With spawnInterval at 0 or less there is no delay, and units appear one per
                    // frame.
                    while (m_unitSpawnProgress < 1)
                    {
                        if (isStunned)
                        {
                            progressBeforeStuned = m_unitSpawnProgress;
                            yield return null;
                            continue;
                        }
                        else
                        {
                            if (progressBeforeStuned != -1)
                            {
                                // Rebases the start time so progress resumes where the stun froze
                                // it. With spawnInterval 0.5 and progress 0.4, startTime becomes
                                // now minus 0.2, and progress reads 0.4 again.
                                startTime = PvpTime.time - m_unitSpawnProgress * spawnInterval;
                                progressBeforeStuned = -1;
                            }
                            m_unitSpawnProgress = Mathf.Clamp01((PvpTime.time - startTime) / spawnInterval);
                            yield return null;
                        }
                    }
                }

                GameObject go = spawn.SpawnUnit(spawn.spawnPositionRandom, mercenaryPrefab, true, level);
                Unit_Mercenary u = UnitManager.GetUnit(go) as Unit_Mercenary;
                // Only results that are Unit_Mercenary are counted and handed on.
                if (u)
                {
                    // Each mercenary carries mTroopVictoryPoint, the same share that VictoryPoint
                    // removes from the building.
                    u.InitVictoryPoint(mTroopVictoryPoint);
                    newSpawnUnits.Add(u);
                    currentCount++;
                    currentWaveCount++;
                }

                yield return null;

                // In PvP destroy modes the run ends once the alarm has lapsed, leaving the wave
                // partly spawned; currentWaveCount keeps its progress.
                if (isPvpDestroyMode && !isAlarming)
                {
                    break;
                }
            }

            OnMercanerySpawn(newSpawnUnits);

            // The cooldown starts only after a whole wave exists. For example, mercenaryCount 5
            // spawned as 3 and then 2 over two runs starts it after the second run.
            if (currentWaveCount >= mercenaryCount)
            {
                preWaveTime = PvpTime.time;
                currentWaveCount = 0;
            }

            m_isSpawning = false;
        }

        private void OnMercanerySpawn(List<Unit> units)
        {
            // With no owner the units stay in the list. Nothing is created while the application
            // is quitting.
            if (units == null || units.Count == 0 || playerOwner == null || isApplicationQuiting)
            {
                return;
            }

            // One team AI per factory until CleanUp or an owner change clears it; later units join
            // that same team.
            if (mercaneryTeamAI == null)
            {
                GameObject go = new GameObject("AI_MercaneryTeam");
                mercaneryTeamAI = go.AddComponent<AI_MercaneryTeam>();
                mercaneryTeamAI.InitAI(playerOwner, mercaneryTargetPriority);
            }

            mercaneryTeamAI.AddUnit(units);
            // Every call here passes newSpawnUnits, so this empties the factory's buffer.
            units.Clear();
        }

        void OnApplicationQuit()
        {
            isApplicationQuiting = true;
        }

        private void InitTroopVictoryPoint()
        {
            var data = BuildingDefLevelData.Get(unitID, level);
            mTotalVictoryPoint = data.VictoryPoints;
            // Integer division: a total of 100 with maxMercenaryCount 20 gives 5 per mercenary,
            // and a total of 50 gives 2. With no cap, each mercenary gets 0.
            mTroopVictoryPoint = maxMercenaryCount > 0 ? mTotalVictoryPoint / maxMercenaryCount : 0;
        }
        public override int VictoryPoint
        {
            get
            {
                // For example, a total of 100 at 5 per troop with 4 spawned gives 80.
                int vp = mTotalVictoryPoint - currentCount * mTroopVictoryPoint;
                return vp;
            }
        }
    }

}
