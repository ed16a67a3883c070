/*
 * Models a resource building that either produces resources over time (smelter) or only holds them
 * (reserver). currentResStorage works out the amount from cached storage plus hourly production
 * since the last collect. DoCollect takes as much as the player's free capacity allows, raises
 * CollectSucceed, and writes back the remainder and the collect time. LoadConfigData loads storage
 * and production for the level and then sets the loot cap. HandleResourceLoot pays that cap out to
 * the local attacking player as HP drops and on death.
 */
using UnityEngine;
using System;
using valriren.UI;
using valriren.UI.Framework;

namespace valriren
{
    public class ResourceBuilding : Building, IResourceCollect
    {
        public enum ResourceBuildingType
        {
            Smelter,
            Reserver
        }

        [SerializeField]
        protected UnitIDEnum m_buildingID;
        public ResourceBuildingType resourceBuildingType = ResourceBuildingType.Reserver;
        public int maxResStorage = 0;
        public int resProductionPerHour = 100;
        public CollectConditionData collectCondition = new CollectConditionData();

        valriren.UI.UI_ResourceCollect resUI;
        /// <summary>
        /// Set by currentResStorage on the smelter path and written to lastCollect by DoCollect.
        /// </summary>
        DateTime mCurrentTime;

        protected float preHpPercent = 1;
        protected readonly float lootHpStep = 0.03f;
        /// <summary>
        /// Lootable amount: stored amount minus the level's protected amount, at least 0.
        /// </summary>
        protected float maxLootResource;
        private float allResourLoot;

        public override UnitIDEnum unitID { get { return m_buildingID; } }
        public override DefenseBuildingType buildingType { get { return DefenseBuildingType.Res; } }
        public int currentResStorage
        {
            get
            {

                // Returns 0 without cache data, without a resource type, or while under
                // construction.
                if (cacheData == null || buildingType != DefenseBuildingType.Res || resourceType == ResourceType.None || cacheData.state == DefenseBuildingState.Building)
                {
                    return 0;
                }
                else if (isReserve)
                {
                    // Reservers report only what is stored; no production is added.
                    return cacheData != null ? cacheData.storage : 0;
                }
                else
                {
                    mCurrentTime = UtilTime.Now;

                    int seconds = UtilTime.Seconds(cacheData.lastCollect, mCurrentTime);

                    // Production accrues by the second. For example, 100 per hour over 1800
                    // seconds adds 50; with 30 stored that gives 80, and a maxResStorage of 60
                    // clamps it to 60.
                    int increase = Mathf.Max(0, Mathf.FloorToInt((resProductionPerHour / 3600f) * seconds));
                    int currentRes = cacheData.storage + increase;
                    currentRes = Mathf.Clamp(currentRes, 0, maxResStorage);

                    return currentRes;
                }
            }
        }

        public ResourceType resourceType
        {
            get
            {
                if (buildingData != null)
                {
                    return buildingData.ResType;
                }
                else
                    return ResourceType.None;
            }
        }

        public Vector3 collectPosition
        {
            get
            {
                if (resUI)
                {
                    return resUI.transform.position;
                }
                // Falls back to the building's own position. LoadOtherPrefabs loads the collect UI
                // only for smelters in AsyncPVP_EditMode.
                UniLog.LogErrorFormat("{0} 's resUI is NULL.", gameObject);
                return transform.position;
            }
        }

        public bool isSmelter
        {
            get { return resourceBuildingType == ResourceBuildingType.Smelter; }
        }

        public bool isReserve
        {
            get { return resourceBuildingType == ResourceBuildingType.Reserver; }
        }

        public double timeSincePreCollectTime
        {
            get { return cacheData == null ? 0 : UtilTime.Seconds(cacheData.lastCollect); }
        }

        public bool isCollectable
        {
            get
            {
                // When both UI singletons exist, collection also needs the defense UI to allow it
                // and this building not to be the currently touched unit. Without them, this check
                // passes.
                bool isResourceCollectPanelVisible = true;
                if (UI_Defense.Instance != null && UI_TouchOnDefense.Instance != null)
                {
                    isResourceCollectPanelVisible = UI_Defense.Instance.ShouldShowResourceCollect && UI_TouchOnDefense.Instance.CurrentUnit != this;
                }

                return isSmelter && isNormalState && checkCollectCondition && isResourceCollectPanelVisible;
            }
        }

        protected bool isNormalState { get { return cacheData != null && cacheData.state == DefenseBuildingState.Normal; } }
        protected bool checkCollectCondition { get { return collectCondition == null || collectCondition.CheckCollectCondition(this); } }

        public void CollectResource()
        {
            // Automatic path: every collect rule applies, and no full-storage tip is shown.
            if (isCollectable)
            {
                DoCollect(false);
            }
        }

        public void DoCollectByCollectButton()
        {
            // The collect button skips isCollectable, but shows a tip and stops when the player's
            // storage is full.
            DoCollect(true);
        }

        public void DoCollectByUpgradeButton()
        {
            // Before an upgrade, smelters hand over anything they have produced.
            if (isSmelter && currentResStorage > 0)
            {
                DoCollect(false);
            }
        }

        private void DoCollect(bool bTipFull)
        {
            // Free room in the player's stock for this resource; a maximum of 10000 with 9950 held
            // gives 50.
            int capacity = GameMgr.Data.userAsset.GetResourceMaxStorage(resourceType) - GameMgr.Data.userAsset.GetResource(resourceType);
            if (bTipFull && capacity <= 0)
            {
                UIAlert.ShowTip( UtilLocalization.GetDisplayName("Full"), UtilLocalization.GetDisplayDesc("Full"), AlertStyle.Normal);

                return;
            }

            if (capacity < 0)
            {
                UniLog.LogErrorFormat(" capcity < 0 ", UtilExtern.GetFullName(transform));
            }
            // A negative capacity is logged and treated as 0.
            capacity = Mathf.Max(capacity, 0);

            // On the smelter path, reading currentResStorage also refreshes mCurrentTime, so
            // lastCollect below matches the moment production was counted up to.
            int r = currentResStorage;
            // With 80 in the building and capacity 50, 50 is collected and 30 stays stored.
            int realCollect = Mathf.Min(r, capacity);
            if (realCollect >= 0)
            {
                RaiseUnitEvent(UnitEvent.CollectSucceed, realCollect);
            }
            if (cacheData != null)
            {
                cacheData.lastCollect = mCurrentTime;
                // The uncollected remainder becomes the new stored base, and production counts
                // again from mCurrentTime.
                cacheData.storage = Mathf.Clamp(r - realCollect, 0, maxResStorage);

                DefenseManager.Instance.CollectResource(this, realCollect);
            }
        }

        public override void LoadOtherPrefabs()
        {
            base.LoadOtherPrefabs();
            if (GameMgr.gameType == GameType.AsyncPVP_EditMode && isSmelter)
            {
                resUI = valriren.UI.UI_ResourceCollect.LoadFromPrefab(gameObject, this, ui.resIconPos);
            }
        }

        public override bool LoadConfigData()
        {
            bool r = base.LoadConfigData();
            BuildingResLevelData cfg = BuildingResLevelData.Get(unitID, level);
            if (cfg != null)
            {
                maxResStorage = cfg.Storage;
                resProductionPerHour = cfg.Production;
            }


            // Must run after the config values are set, because currentResStorage clamps to
            // maxResStorage.
            InitResourceLoot();

            return r;
        }


        protected override void CleanUp()
        {
            base.CleanUp();
            // Restores the full-HP starting point for loot steps.
            preHpPercent = 1;
        }

        protected void InitResourceLoot()
        {
            if (battle == null)
            {
                return;
            }

            preHpPercent = battle.hpPercent;
            BuildingResLevelData cfg = BuildingResLevelData.Get(unitID, level);
            maxLootResource = Mathf.Max(currentResStorage - cfg.ProtectedAmount, 0);
        }
        public override void BuildDone()
        {
            base.BuildDone();
        }
        public override void UpgradeDone()
        {
            base.UpgradeDone();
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
                Player player = battle.preAttackerPlayer;
                if (player == null || !player.isLocalPlayer)
                    return;

                float curHpPercent = battle.hpPercent;
                // The same stepped payout as the base building: a drop from 1.0 to 0.95 with a cap
                // of 2000 records 100 and moves preHpPercent to 0.95.
                if (preHpPercent - curHpPercent > lootHpStep)
                {
                    float resLoot = maxLootResource * (preHpPercent - curHpPercent);
                    allResourLoot += resLoot;
                    player.RecordResourceLoot(resourceType, resLoot);
                    preHpPercent = curHpPercent;
                }
            }
            else if (uEvent == UnitEvent.UnitDead)
            {
                Player player = battle.preAttackerPlayer;
                if (player == null || !player.isLocalPlayer)
                    return;

                // On death the unpaid remainder of the cap is paid out, truncated to an integer.
                int resLoot = (int)(maxLootResource - allResourLoot);
                player.RecordResourceLoot(resourceType, resLoot);
            }
        }

        public bool HasFull
        {
            get
            {
                // For smelters this includes unclaimed production, since currentResStorage adds
                // it.
                return currentResStorage >= maxResStorage;
            }
        }
    }
}
