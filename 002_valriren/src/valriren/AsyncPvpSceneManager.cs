/*
 * Builds the opponent's base for an asynchronous PvP battle and records damage to its command
 * center and resource buildings. Start passes the stored PvP data to InitScene. InitScene turns
 * the opponent's team leaders into a lookup table, then spawns each building on the tile map and
 * hands outposts to DefenseSceneManager, which builds their defense teams from that table. Each
 * watched building gets a record seeded with its starting hp and an event handler that sets the
 * record's hp to 0 when the building dies or is destroyed. AttackedBuildings reads those records,
 * and CleanUp removes the handlers.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using ZenneRex.EasyJson;
using ZenneRex;

namespace valriren
{
    public class AsyncPvpSceneManager : LevelSingleton<AsyncPvpSceneManager>
    {
        /// <summary>
        /// Every unit spawned by InitScene, with duplicates kept out by AddBuilding; each InitScene
        /// call on scene data replaces it with a new list.
        /// </summary>
        private List<BaseUnit> mBuildings;
        /// <summary>
        /// Opponent leaders keyed by leader id. The AsyncPvpData overload of InitScene rebuilds
        /// this table, and it is passed to every outpost team this manager creates.
        /// </summary>
        private Dictionary<TeamLeaderID, TeamLeader> mOpponentLeaders;

        #region NEW

        /// <summary>
        /// Builds a new list on each read. A record whose hp is 0 or less is added as it is. Any
        /// other record is compared with the building's live hp; if they differ, the record is
        /// updated and added. Example: a command center seeded at 500 hp and now at 320 is returned
        /// with hp 320. A later read while it is still at 320 leaves it out, so each hp change is
        /// reported once.
        /// </summary>
        public List<valriren.GameServer.Models.AttackedBuilding> AttackedBuildings
        {
            get
            {
                List<valriren.GameServer.Models.AttackedBuilding> result = 
                    new List<valriren.GameServer.Models.AttackedBuilding>();

                foreach(KeyValuePair<Building, valriren.GameServer.Models.AttackedBuilding> kv in mAttackedBuilding)
                {
                    valriren.GameServer.Models.AttackedBuilding data = kv.Value;
                    Building building = kv.Key;
                    // Once the death handler has set a record's hp to 0, it never rises again, so
                    // that building appears in every later result and its live hp is no longer
                    // read.
                    if(data.hp <= 0)
                    {
                        result.Add(data);
                    }
                    else
                    {
                        if (data.hp != building.battle.hp)
                        {
                            data.hp = building.battle.hp;
                            result.Add(data);
                        }
                    }
                }
                    
                return result;
            }
        }

        private BaseUnit mCommandCenter;
        /// <summary>
        /// Keyed by the Building instance. Each value holds the unit id, the cache index and the
        /// last hp reported through AttackedBuildings.
        /// </summary>
        private Dictionary<Building, valriren.GameServer.Models.AttackedBuilding> mAttackedBuilding = 
            new Dictionary<Building, valriren.GameServer.Models.AttackedBuilding>();

        #endregion

        /// <summary>
        /// Scene setup reads the PvP data that GameMgr stored before this level loaded.
        /// </summary>
        private void Start()
        {
            InitScene(GameMgr.Data.battleDataContainer.pvpData);
        }

        /// <summary>
        /// The handlers are removed before the references are dropped, so surviving buildings no
        /// longer call back into this manager.
        /// </summary>
        protected override void CleanUp()
        {
            foreach (KeyValuePair<Building, valriren.GameServer.Models.AttackedBuilding> ab in mAttackedBuilding)
            {
                Building building = ab.Key;
                building.UnitEventCallback -= HandleOnUnitEventCallback;
            }
            mBuildings = null;
            mAttackedBuilding = null;
            base.CleanUp();
        }

        public void InitScene(AsyncPvpData pvpData)
        {
            // Both null checks return before any state is touched, which leaves the scene unbuilt.
            if(pvpData == null)
            {
                UniLog.LogError("AsyncPvpSceneManager.InitScene : pvpData is NULL @type[AsyncPvpData]");
                return;
            }

            if(pvpData.playerBase == null)
            {
                UniLog.LogError("pvpData.playerBase is NULL @type[valriren.GameServer.Models.Base]");
                return;
            }

            CachedSceneData sceneData = new CachedSceneData(pvpData.playerBase);
            if (sceneData == null)
            {
                UniLog.LogError("AsyncPvpSceneManager.Start : sceneData from pvp opponent is NULL.");
                return;
            }

            // If two leaders share an id, only the first is kept.
            mOpponentLeaders = new Dictionary<TeamLeaderID, TeamLeader>();
            List<valriren.GameServer.Models.TeamLeader> pvpLeaders = pvpData.opponentLeaders;
            for(int i = 0, imax = pvpLeaders.Count; i < imax; ++i)
            {
                valriren.GameServer.Models.TeamLeader pvpLeaderData = pvpLeaders[i];
                if(!mOpponentLeaders.ContainsKey((TeamLeaderID)pvpLeaderData.id))
                {
                    TeamLeader leader = new TeamLeader();
                    leader.SetActive(true);
                    leader.SetByServerData(pvpLeaderData);
                    mOpponentLeaders.Add((TeamLeaderID)pvpLeaderData.id, leader);
                }
            }

            GlobalData pdm = GameMgr.Data;
            pdm.leaderData.GetCurData();

            // Hands the converted base to the CachedSceneData overload, which does the spawning.
            this.InitScene(sceneData);
        }

        public void InitScene(CachedSceneData sceneData)
        {
            if(sceneData == null)
            {
                UniLog.LogError("AsyncPvpSceneManager.InitScene : sceneData is NULL.");
                return;
            }

            // Building records come from the cached scene; each one carries an id, a tile
            // position, a state and an index.
            List<CachedBuilding> buildingData = sceneData.buildings;

            // A missing or empty building list ends setup with only a log message, and no units
            // are created.
            if (buildingData == null || buildingData.Count <= 0)
            {
                // file missed
                UniLog.Log("DefenseEditConfig file missed.");
                return;
            }
            
            tk2dTileMap tileMap = Util2D.GetTileMap();
            // All spawned buildings share this tag, and it is also passed on to the outpost teams.
            string tag = PlayerTag.PlayerAI.ToString();
            mBuildings = new List<BaseUnit>();
            UniLog.LogFormat("InitScene.buildings.Count = {0}", buildingData.Count);
            for (int i = 0, imax = buildingData.Count; i < imax; ++i)
            {
                CachedBuilding building = buildingData[i];
                // Records in the DefenseBuildingState.Building state are skipped and get no unit.
                if (building.state == DefenseBuildingState.Building) continue;
                BaseUnit unit = UtilUnit.Create(building.id, tag);
                if (unit)
                {
                    unit.cacheData = building;
                    // position
                    Vector3 pos = tileMap.GetTilePosition(building.x, building.y);
                    // z is set to 0 so every building sits on the same plane, whatever depth the
                    // tile map returns.
                    pos.z = 0;
                    unit.transform.position = pos;

                    // 建筑导入
                    this.AddBuilding(unit);
                    unit.HasInstantiated = true;
                    unit.BehaviourEnabled = true;
                    // 据点
                    if (unit.unitID == UnitIDEnum.US_Outpost)
                    {
                        // The outpost record has to be set before CreateAsyncPvpOutpostTeam runs,
                        // because that method reads unit.cacheData.outpost to get the leader id
                        // and route.
                        unit.cacheData.outpost = DefenseSceneManager.FindOutpostTeam(sceneData.teams, unit.unitID, unit.cacheData.index);
                        LevelSingleton<DefenseSceneManager>.Instance.CreateAsyncPvpOutpostTeam(unit, tag, mOpponentLeaders);
                    }

                    // 重要建筑/资源建筑监控,记录
                    if (unit.unitID == UnitIDEnum.US_CommandCenter || unit is ResourceBuilding)
                    {
                        // Dictionary.Add requires each Building to be registered only once. The
                        // seeded hp is the baseline that AttackedBuildings compares against.
                        Building b = unit as Building;
                        mAttackedBuilding.Add(b, new valriren.GameServer.Models.AttackedBuilding()
                        {
                            id = (int)b.unitID,
                            index = b.cacheData.index,
                            hp = b.battle.hp
                        });
                        b.UnitEventCallback += HandleOnUnitEventCallback;
                    }

                    // 主城位置
                    if (unit.unitID == UnitIDEnum.US_CommandCenter)
                    {
                        // The command center's position becomes the camera's starting point; if
                        // there are several, the last one processed wins.
                        CameraController.instance.firstPosition = unit.unitTransform.position;
                    }
                }
            }
        }

        /// <summary>
        /// Null or destroyed units are ignored, and so is any unit already in the list.
        /// </summary>
        void AddBuilding(BaseUnit b)
        {
            if (b && !mBuildings.Contains(b))
                mBuildings.Add(b);
        }

        private void HandleOnUnitEventCallback(UnitEventInfo info)
        {
            // Only death and destroy events matter; units that are not tracked are ignored.
            if (info.unitEvent == UnitEvent.UnitDead || info.unitEvent == UnitEvent.UnitDestroy)
            {
                Building bd = info.sender as Building;
                if (bd && mAttackedBuilding.ContainsKey(bd))
                {
                    mAttackedBuilding[bd].hp = 0;
                }
            }
        }
    }

}
