/*
 * Building is a unit whose stats come from BuildingData, looked up by unitID. LoadConfigData
 * copies that data into the battle component and fog revealer. Several getters load the same data
 * lazily and return fallbacks when it is missing. RaiseUnitEvent passes each event to the base
 * class and then to HandleResourceLoot, which pays the last attacker on death. InitDefense sets up
 * outpost route controls. The cacheData setter reapplies the stored level.
 */
using System;
using System.Collections.Generic;
using valriren;
using ZenneRex;
using UnityEngine;

namespace valriren
{
    public class Building : BaseUnit
    {
        protected DefenseBuildingType m_buildingType = DefenseBuildingType.Empty;
        BuildingData mBuildingData;
        /// <summary>
        /// The type loads lazily. While BuildingData.Get returns null it stays Empty, and each
        /// later read tries the lookup again.
        /// </summary>
        public override DefenseBuildingType DefenseType
        {
            get
            {
                if (m_buildingType == DefenseBuildingType.Empty)
                {
                    mBuildingData = BuildingData.Get(unitID);
                    if (mBuildingData != null)
                    {
                        m_buildingType = (DefenseBuildingType)mBuildingData.Type;
                    }
                }
                return m_buildingType;
            }
        }
        protected override void Initialize()
        {
            base.Initialize();
            InitGridTrigger();
        }
        protected override void InitGridTrigger()
        {
            detectedGT = CreateDetected();
        }
        protected void SetLayer()
        {
            gameObject.layer = LayerMask.NameToLayer(SiegeConfig.layer_Building);
        }

        public override void OnTouchMe(Vector2 touchPos, Player p)
        {
            base.OnTouchMe(touchPos, p);
            FocusOnMe(touchPos, p);
        }

        protected override void InitMask()
        {
            base.InitMask();
            SetMask(UnitMask.Player_Normal);
        }

        // 事件
        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            // The base handler runs first, so loot is granted after the base class has handled the
            // same event.
            base.RaiseUnitEvent(uEvent, sender, eventData);
            HandleResourceLoot(uEvent);
        }

        // 资源掠夺
        protected virtual void HandleResourceLoot(UnitEvent uEvent)
        {
            if (null == battle)
                return; // 玩家购买的建筑可以摧毁 ... 吗 ?

            // Only UnitDead pays out. It adds mpLoot energy to preAttackerPlayer at this
            // building's position. With no battle component or no attacker, nothing is granted.
            Player attackPlayer = battle.preAttackerPlayer;
            if (null == attackPlayer)
                return; // 没有攻击者也可以摧毁 ... 吗 ?

            if(uEvent == UnitEvent.UnitDead)
            {
                attackPlayer.AddEnergy(mpLoot, transform.position);
            }
        }
        // 建筑类型
        public virtual DefenseBuildingType buildingType
        {
            // Unlike DefenseType, this does not load, so it stays Empty until DefenseType or
            // LoadConfigData has run.
            get { return m_buildingType; } // 这个类型还没有搞清楚各代表什么 ...
        }

        public int mpLoot
        {
            // Debris value from the data, or 0 before the data is loaded.
            get
            {
                if (null == mBuildingData)
                    return 0;
                return mBuildingData.Debris;
            }
        }
        public float resourceLootPercent
        {
            // LootNumber is a percentage, so 25 becomes 0.25. A LootType of 0 or missing data
            // gives 0.
            get
            {
                if (null == mBuildingData)
                    return 0f;
                if (mBuildingData.LootType == 0)
                    return 0f;
                return mBuildingData.LootNumber * 0.01f;
            }
        }

        // 不知道有什么用
        protected override void InitLevel()
        {
        }
        // 加载建筑配置数据
        public override bool LoadConfigData()
        {
            // On a failed lookup this returns false and leaves race and type untouched, so the
            // battle stats and fog range below stay unset.
            mBuildingData = BuildingData.Get(unitID);
            if (mBuildingData == null)
            {
                return false;
            }
            race = mBuildingData.Race; // 种族 ...
            m_buildingType = (DefenseBuildingType)mBuildingData.Type; // 建筑类别 ...
            if (null != battle)
            {
                // Both fullHp and hp start at Hp, so the building begins at full health.
                float maxHp = Hp;
                battle.fullHp = battle.hp = maxHp;
                battle.damage = Atk;
                battle.attackInterval = mBuildingData.AtkSpeed;
                battle.attackRange = mBuildingData.Range;
                battle.sightRange = mBuildingData.View;
            }
            // Adds the revealer only if the GameObject lacks one, then sizes its X and Y range
            // from FogRangeX and FogRangeY.
            FOWRevealer fow = NGUITools.AddMissingComponent<FOWRevealer>(gameObject); // 视野揭示控制器
            if (null != fow)
            {
                fow.range = new Vector2(mBuildingData.FogRangeX, mBuildingData.FogRangeY); // 视野范围
            }
            return true;
        }

        public override void InitDefense()
        {
            base.InitDefense();
            // 前哨站的点选控件
            if (unitID == UnitIDEnum.US_Outpost)
            {
                ui.outpostPoints = UI_DB_OutpostPoints.Create();
                List<Vector2> route = cacheData.outpost.route;
                // An empty outpost route is seeded with four points offset from the building:
                // (x,y), (x+200,y+100), (x+300,y), (x+450,y+200). The points are written back
                // before Bind.
                if (route.Count <= 0)
                {
                    UniLog.LogWarningFormat("{0}.cacheData.outpost.route init...", gameObject);
                    route.Add(new Vector2(transform.position.x, transform.position.y));
                    route.Add(new Vector2(transform.position.x + 200.0f, transform.position.y + 100.0f));
                    route.Add(new Vector2(transform.position.x + 300.0f, transform.position.y));
                    route.Add(new Vector2(transform.position.x + 450.0f, transform.position.y + 200.0f));
                    cacheData.outpost.route = route;
                }
                ui.outpostPoints.Bind(this);
            }
            TaskProgressCtrller.AddProgress(this);
            UI_DB_UpgradeableTip.Load(this);
        }

        public override CachedBuilding cacheData
        {
            get
            {
                return mCacheData;
            }
            // Assigning triggers ApplyLevel with the new object's level, so level must already be
            // set on the object you assign.
            set
            {
                mCacheData = value;
                ApplyLevel(mCacheData.level);
            }
        }
        public override int gridRadius
        {
            get
            {
                // A radius of 1 is used when the data is not loaded.
                return null == mBuildingData ? 1 : mBuildingData.Radius;
            }
        }
        /// <summary>
        /// Writes are ignored, so enabling or disabling behaviour has no effect on buildings.
        /// </summary>
        public override bool BehaviourEnabled { set { } }

        protected BuildingData buildingData
        {
            get
            {
                if (null == mBuildingData)
                    mBuildingData = BuildingData.Get(unitID);
                return mBuildingData;
            }
        }
    }
}
