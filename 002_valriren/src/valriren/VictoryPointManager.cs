/*
 * Follows the enemy units of the local player and turns their deaths into progress through phases
 * 0 to 3. Unit create and owner-change events register enemies, and death events add the unit's
 * VictoryPoint to the current total and fire OnCurVitoryPointChange. The first Update fixes the
 * maximum as the sum of the points of all enemies registered so far. Later Updates advance at most
 * one phase per frame as the total passes one third and two thirds of the maximum, and again when
 * it reaches the full maximum. Reaching phase 1 gives the local player energy; phase 2 or above
 * counts as a win, and phase 3 is the bonus with a 1.5x multiplier.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class VictoryPointManager : LevelSingleton<VictoryPointManager>
    {
        private const int PHASE_0 = 0;
        private const int PHASE_1 = 1;
        private const int PHASE_2 = 2;
        private const int PHASE_3 = 3;
        private const int mAwardEnergy = 10;
        /// <summary>
        /// Fractions of the maximum. The first two are compared with &gt; and the last with &gt;=.
        /// For example, with a maximum of 90, phase 1 starts above 30, phase 2 above 60, and phase
        /// 3 at 90.
        /// </summary>
        public static readonly float[] MILESTONES = { 1.0f / 3.0f, 2.0f / 3.0f, 1f };
        /// <summary>
        /// The level and points recorded by InitMaxVictory, compared against the live values when
        /// the unit dies.
        /// </summary>
        private struct EnemyPointInfo
        {
            public int level;
            public int point;
        }
        public VictoryPointManager() 
        {
            base.NeedSync = false;
        }

        /// <summary>
        /// Units added after the first Update keep a zeroed record and are not part of the maximum,
        /// though their points still count toward the current total when they die.
        /// </summary>
        private Dictionary<BaseUnit, EnemyPointInfo> mEnemies = new Dictionary<BaseUnit, EnemyPointInfo>();
        private int m_maxVictoryPoint;
        public int MaxVictoryPoint { get { return m_maxVictoryPoint; } }

        private int m_curVictoryPoint;
        public int CurVictoryPoint { get { return m_curVictoryPoint; } }


        private int m_phase;
        public int Phase { get { return m_phase; } }

        public void Init()
        { 
        }

        public bool IsWin()
        { 
            return m_phase >= PHASE_2;
        }

        public bool isBonus()
        {
            return this.m_phase == 3;
        }

        public float GetBounsMultiply()
        {
            if (this.m_phase != 3)
            {
                return 1f;
            }
            return 1.5f;
        }

        private int GetVictoryPoint(BaseUnit unit)
        { 
            return unit.VictoryPoint;
        }

        private void AddUnit(BaseUnit unit)
        { 
            // Ownerless or non-enemy units only log a warning; that includes an owner change to a
            // friendly player. A duplicate enemy is ignored.
            if (unit.playerOwner && unit.playerOwner.IsEnemy(PlayerManager.localPlayer))
            {
                if (!mEnemies.ContainsKey(unit))
                {
                    mEnemies.Add(unit, new EnemyPointInfo());
                }
            }
            else
            {
                UniLog.LogWarningFormat("***************{0} AddUnit ignor...", unit.gameObject);
            }
        }

        private void RemoveUnit(BaseUnit unit) 
        {
            // Only registered enemies are credited, using the unit's VictoryPoint at death rather
            // than the recorded value; a mismatch is only logged. An unregistered enemy logs an
            // error and adds nothing.
            if (unit.playerOwner && unit.playerOwner.IsEnemy(PlayerManager.localPlayer))
            {
                if (!mEnemies.ContainsKey(unit))
                {
                    UniLog.LogErrorFormat("ERROR[not in mEnemies] : {0}, LV.{1} = VP.{2}", unit.gameObject,
                        unit.level, unit.VictoryPoint);
                }
                else
                {
                    if (mEnemies[unit].point != GetVictoryPoint(unit))
                    {
                        UniLog.LogErrorFormat("ERROR[VictoryPoint Not Match]: {0}, now({1}, {2}) <> init({3}, {4})",
                            unit.gameObject, unit.level, unit.VictoryPoint, mEnemies[unit].level, mEnemies[unit].point);
                    }

                    m_curVictoryPoint += GetVictoryPoint(unit);
                    OnCurVitoryPointChange();

                    mEnemies.Remove(unit);
                }
            }   
        }

        private void OnUnitEvent(UnitEventInfo info)
        { 
            // Create and owner-change events register the unit, and death credits it. Other events
            // are ignored.
            if(info.unitEvent == UnitEvent.UnitCreate || info.unitEvent == UnitEvent.PlayerOwnerChange)
            {
                AddUnit(info.sender);
            }
            else if(info.unitEvent == UnitEvent.UnitDead)
            {
                RemoveUnit(info.sender);
            }
        }

        /// <summary>
        /// Static and initialised to empty delegates, so they can be invoked without a null check.
        /// Subscriptions outlive any single instance, which is why CleanUp removes AddPlayerEnergy.
        /// </summary>
        public static System.Action OnPhase1Clear = () => { };
        public static System.Action OnPhase2Clear = () => { };
        public static System.Action OnPhase3Clear = () => { };
        public static System.Action OnCurVitoryPointChange = () => { };
        private bool bInited = false;
        /// <summary>
        /// Runs once until bInited is reset. The keys are copied into a list because assigning
        /// mEnemies[unit] while enumerating mEnemies.Keys would throw. A level of zero or below, or
        /// a maximum of zero or below, is logged as an error.
        /// </summary>
        private void InitMaxVictory()
        { 
            if(bInited)
                return;
            bInited = true;
            m_maxVictoryPoint = 0;
            Player localPlayer = PlayerManager.localPlayer;
            List<BaseUnit> list = new List<BaseUnit>(mEnemies.Keys);
            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                BaseUnit unit = list[i];
                if (unit.playerOwner == null || !unit.playerOwner.IsEnemy(localPlayer))
                {
                    continue;
                }
                var info = mEnemies[unit];
                info.point = GetVictoryPoint(unit);
                info.level = unit.level;
                mEnemies[unit] = info;
                m_maxVictoryPoint += mEnemies[unit].point;
                if (mEnemies[unit].level <= 0)
                {
                    UniLog.LogErrorFormat("{0} LV.{1} = VP.{2}", unit.gameObject, mEnemies[unit].level, mEnemies[unit].point);                    
                }
                else
                {
                    UniLog.LogFormat("{0} LV.{1} = VP.{2}", unit.gameObject, mEnemies[unit].level, mEnemies[unit].point);
                }
            }
            UniLog.LogFormat("mEnemies.Count = {0}, MaxPoint = {1}", mEnemies.Count, m_maxVictoryPoint);
            if (m_maxVictoryPoint <= 0)
            {
                UniLog.LogErrorFormat("InitMaxVictory ERROR: mEnemies.Count = {0}, MaxPoint = {1}", mEnemies.Count, m_maxVictoryPoint);
            }
        }

        // Update is called once per frame
        void Update()
        {
            InitMaxVictory();
            // With no maximum or no points earned yet, the phase checks are skipped.
            if (m_maxVictoryPoint == 0 || m_curVictoryPoint == 0)
                return;

            // Only one phase can change per frame, so a jump straight to the full maximum takes
            // three frames to reach phase 3.
            switch (m_phase)
            {
                case PHASE_0:
                    {
                        if(m_curVictoryPoint > m_maxVictoryPoint * MILESTONES[0])
                        {
                            m_phase = PHASE_1;
                            OnPhase1Clear();
                        }
                    }
                    break;
                case PHASE_1:
                    {
                        if (m_curVictoryPoint > m_maxVictoryPoint * MILESTONES[1])
                        {
                            m_phase = PHASE_2;
                            OnPhase2Clear();
                        }                   
                    }
                    break;
                case PHASE_2:
                    {
                        if (m_curVictoryPoint >= m_maxVictoryPoint * MILESTONES[2])
                        {
                            m_phase = PHASE_3;
                            OnPhase3Clear();
                        } 
                    }
                    break;
                default:
                    break;
            }    
        }

        private void Start()
        {
            UnitManager.OnUnitEventCallback += OnUnitEvent;
            OnPhase1Clear += AddPlayerEnergy;
            // Clearing the flag makes the next Update compute the maximum again.
            bInited = false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The phase itself is not reset here.
            m_maxVictoryPoint = 0;
            m_curVictoryPoint = 0;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
            OnPhase1Clear -= AddPlayerEnergy;
        }

        private void AddPlayerEnergy()
        {
            // Grants the fixed award of 10 energy when phase 1 is cleared.
            PlayerManager.localPlayer.AddEnergy(mAwardEnergy);
        }
    }
}
