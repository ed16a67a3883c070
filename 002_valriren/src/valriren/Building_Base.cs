/*
 * Runs the base building: on enable it makes itself its owner's base building and reports through
 * a static callback, and it shows or hides a selection mask. It also turns damage into resource
 * loot for the local attacking player. LoadConfigData sets per-resource loot caps through
 * InitResourceLoot. HandleResourceLoot pays out shares of those caps as HP drops and the unpaid
 * remainder on death, and CleanUp clears the running totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class Building_Base : Building
    {
        /// <summary>
        /// Static, so listeners need no reference to a building. OnEnable invokes it with true and
        /// OnDisable with false. The empty default lambda lets it be invoked without a null check.
        /// </summary>
        public static Action<Building_Base, bool> OnBaseBuildingActive = (a, b) => { };

        public Transform m_spawnGroundUnitTransform;

        public GameObject m_selectMask;

        public override UnitIDEnum unitID { get { return UnitIDEnum.US_CommandCenter; } }

        protected override void OnStart()
        {
            base.OnStart();

            // Starts unselected, so the select mask, if assigned, stays hidden until
            // OnSelected(true).
            OnSelected(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Claims the owner's baseBuilding slot on every enable, before OnBaseBuildingActive
            // runs, so listeners see the updated reference.
            if (playerOwner && playerOwner.baseBuilding != this)
            {
                playerOwner.baseBuilding = this;
            }
            OnBaseBuildingActive(this, true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            OnBaseBuildingActive(this, false);
        }

        public Vector3 SpawnGroundUnitPosition
        {
            get
            {
                // Requires m_spawnGroundUnitTransform to be assigned.
                return m_spawnGroundUnitTransform.position;
            }
        }

        public override void OnSelected(bool selected)
        {
            base.OnSelected(selected);

            if (m_selectMask)
            {
                m_selectMask.SetActive(selected);
            }
        }

        public override bool LoadConfigData()
        {
            bool r = base.LoadConfigData();
            // Loot caps are recomputed on every config load, after the base load has run.
            InitResourceLoot();

            return r;
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            preHpPercent = 1;
            // Zeroes the looted totals in place and keeps the four slots, so each index still
            // lines up with its ResourceType value.
            for (int i = 0; i < allLootResource.Count; i++) allLootResource[i] = 0;
        }

        /// <summary>
        /// Loot cap per resource is the stored amount minus the level's protected amount, floored
        /// at 0; for example, 5000 stored with 2000 protected gives 3000. Also records the current
        /// HP fraction as the starting point for hit loot. Does nothing without battle data, and
        /// skips the caps without cache data. Slot i of cacheData.storages fills slot i of
        /// maxLootResource, which has four slots.
        /// </summary>
        protected void InitResourceLoot()
        {
            if (battle == null)
            {
                return;
            }

            if (cacheData != null)
            {
                preHpPercent = battle.hpPercent;
                BuildingResLevelData cfg = BuildingResLevelData.Get(unitID, level);
                for (int i = 0; i < cacheData.storages.Count; i++)
                {
                    maxLootResource[i] = Mathf.Max(cacheData.storages[i] - cfg.ProtectedAmounts[i], 0);
                }
            }
        }

        protected override void HandleResourceLoot(UnitEvent uEvent)
        {
            if (battle == null)
            {
                return;
            }

            base.HandleResourceLoot(uEvent);

            if (uEvent == UnitEvent.GetHit)
            {
                // Only damage credited to the local player is turned into loot.
                Player player = battle.preAttackerPlayer;
                if (player == null || !player.isLocalPlayer)
                    return;

                float curHpPercent = battle.hpPercent;
                // Loot is paid in steps, and HP must have dropped by more than lootHpStep since
                // the last paid step. From 1.0, a hit to 0.98 pays nothing; a later hit to 0.96
                // pays 4% of each cap (40 of a 1000 cap) and moves preHpPercent to 0.96.
                if (preHpPercent - curHpPercent > lootHpStep)
                {
                    for (int i = 0; i < maxLootResource.Count; i++)
                    {
                        float resLoot = maxLootResource[i] * (preHpPercent - curHpPercent);
                        allLootResource[i] += resLoot;
                        // Slot i is reported as ResourceType i, so list order must follow that
                        // enum.
                        player.RecordResourceLoot((ResourceType)i, resLoot);
                    }
                    preHpPercent = curHpPercent;
                }
            }
            else if (uEvent == UnitEvent.UnitDead)
            {
                Player player = battle.preAttackerPlayer;
                if (player == null || !player.isLocalPlayer)
                    return;

                for (int i = 0; i < maxLootResource.Count; i++)
                {
                    // On death the attacker receives the part of each cap that hits did not
                    // already pay, truncated to an integer: a cap of 1000 with 40 already paid
                    // gives 960.
                    int resLoot = (int)(maxLootResource[i] - allLootResource[i]);
                    player.RecordResourceLoot((ResourceType)i, resLoot);
                }
            }
        }
        protected float preHpPercent = 1;
        protected readonly float lootHpStep = 0.03f;
        /// <summary>
        /// Four slots, one per ResourceType index. maxLootResource holds integer caps, and
        /// allLootResource holds the fractional amounts already paid out.
        /// </summary>
        protected List<int> maxLootResource = new List<int>() { 0, 0, 0, 0 };
        protected List<float> allLootResource = new List<float>() { 0, 0, 0, 0 };
    }

}
