/*
 * Runs a timer once StartCorruption is called, either at start or by an outside caller, and
 * reports progress each frame through OnProgressChange. When the elapsed PvpTime reaches
 * corruptionTime, it spawns corruptionUnit from the pool as an AI-tagged unit with the corruption
 * effect, strengthening it if it is already AI. It then kills or destroys itself. If the dish
 * receives UnitDead first, the unit is spawned as a player unit instead, unless its prefab is
 * AI-tagged. The isCreated flag lets each dish spawn at most once.
 */
using UnityEngine;
using System;

namespace valriren
{
    public class LevelElement_CorruptionDish : LevelElement
    {
        public enum ActiveMode
        {
            OnStart,
            OnCustomEvent
        }

        public float corruptionTime = 10f;
        public ActiveMode activeMode = ActiveMode.OnCustomEvent;
        public Unit corruptionUnit;
        public bool m_ignorTimerPause = false;

        protected bool mIsCorrupting;
        protected bool isCreated;
        private float mCorruptionTickTime;
        public Action<float> OnProgressChange = (a) => {};
        /// <summary>
        /// Percent bonuses used by StrengthenAI: 10 means plus 10 percent.
        /// </summary>
        public float m_hpStrengPercent = 10f;
        public float m_damageStrengPercent = 5f;

        public bool isCorrupting { get { return mIsCorrupting; } }
        protected override void OnStart()
        {
            base.OnStart();
            if (activeMode == ActiveMode.OnStart)
                StartCorruption();
        }

        public void StartCorruption()
        {
            // Repeat calls while the timer is running are ignored, so the start time is not pushed
            // back.
            if (mIsCorrupting)
                return;
            mIsCorrupting = true;

            mCorruptionTickTime = PvpTime.time;
        }

        void Update()
        {
            if (!mIsCorrupting)
                return;

            var tick = PvpTime.time - mCorruptionTickTime;
            // Example: with corruptionTime 10 and a start at time 5, the first frame at time 15 or
            // later gives a tick of at least 10 and completes the timer.
            if (corruptionTime <= tick)
            {
                mIsCorrupting = false;
                OnCorruptionCompleted();
            }
            // Progress is still reported on the completing frame, so the last value is at or above
            // 1.
            OnProgressChange(tick / corruptionTime);
        }

        void OnCorruptionCompleted()
        {
            CreateUnit(corruptionUnit);

            // If dying raises UnitDead back into RaiseUnitEvent, the isCreated flag set by a
            // successful spawn above blocks a second spawn.
            if (battle)
                battle.Die();
            else Destroy(gameObject);
        }

        public override void RaiseUnitEvent(UnitEvent e, BaseUnit sender, params object[] eventData)
        {
            base.RaiseUnitEvent(e, sender, eventData);

            if (e == UnitEvent.UnitDead)
            {
                // An AI-tagged prefab is not handed to the player when the dish dies.
                if (corruptionUnit.Tag == SiegeConfig.tagOfAI)
                {
                    return;
                }

                CreateUnit(corruptionUnit, false);
            }
        }

        void CreateUnit(Unit prefab, bool infect = true)
        {
            // A dish spawns at most one unit, whether by completion or by breakup.
            if (isCreated)
                return;

            if (prefab == null)
                return;

            // The unit is placed at the dish with the prefab's rotation, and it is only activated
            // after its tag and effects are set.
            var obj = PoolUtil.InstantiateWithPool(prefab.gameObject, transform.position, prefab.transform.rotation);
            if (obj == null)
                return;

            var unit = obj.GetComponent<Unit>();
            if (unit == null)
                return;

            if (infect)
            {
                // A unit that is already AI gets stronger stats; any other unit is turned to the
                // AI side.
                if (unit.Tag == SiegeConfig.tagOfAI)
                {
                    StrengthenAI(unit.battle);
                }
                else
                {
                    unit.Tag = SiegeConfig.tagOfAI;
                }
                // Adds the corruption effect if it is absent and sets it to full strength, 1.
                var corruption = NGUITools.AddMissingComponent<Effect_Corruption>(unit.gameObject);
                if (corruption)
                    corruption.SetEffectValue(1f);
            }
            else
            {
                // Breakup path: the unit joins the player, and the event is raised on the dish and
                // also sent through UnitManager.
                unit.Tag = SiegeConfig.tagOfPlayer;
                RaiseUnitEvent(UnitEvent.CorruptionDishBreakup);
                UnitManager.NotifyUnitEvent(unit, UnitEvent.CorruptionDishBreakup);
            }
            unit.gameObject.SetActive(true);
            isCreated = true;
        }

        void StrengthenAI(BattleComponent battle)
        {
            if (battle == null)
                return;
            // Example: hp 200 with 10 percent gives 220, and fullHp is set to 220 so the unit
            // starts at full health. Damage 40 with 5 percent gives 42.
            battle.hp *= 1f + (m_hpStrengPercent / 100f);
            battle.fullHp = battle.hp;
            battle.damage *= 1f + (m_damageStrengPercent / 100f);
        }

        protected override void InitGridTrigger()
        {
            // All existing grid triggers are replaced by a single detection trigger.
            RemoveAllGridTirgger();

            detectedGT = CreateDetected();

        }

        protected override void Initialize()
        {
            base.Initialize();
            InitGridTrigger();
        }
    }
}
