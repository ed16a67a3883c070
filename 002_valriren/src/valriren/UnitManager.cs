/*
 * Keeps a per-level registry of live units as an ordered list plus lookups by GameObject and by
 * network id, and broadcasts unit lifecycle events through one shared static callback. Units
 * report creation, destruction and death through the static On* methods, which update the
 * collections and fire UnitEventInfo to every subscriber. Query methods filter the list by type,
 * tag, id, owner, screen visibility or polygon, while circle queries come from grid triggers
 * instead of the list. Spawning takes objects from a pool, and waves are spawned over time by a
 * coroutine running on the singleton. Most static methods return null or an emptied list when no
 * instance exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using valriren;

namespace valriren
{
    public class UnitManager : LevelSingleton<UnitManager>
    {
        /// <summary>
        /// Starts as an empty lambda so it can be invoked without a null check; subscribers should
        /// use += because assigning replaces every other listener.
        /// </summary>
        public static Action<UnitEventInfo> OnUnitEventCallback = (a) => { };
        /// <summary>
        /// Ordered registry; whether a unit is in this list decides whether the create, destroy and
        /// dead events fire for it.
        /// </summary>
        protected List<BaseUnit> m_unitList;
        /// <summary>
        /// Filled and emptied together with m_unitsNetworkIDDict in OnUnitCreate and OnUnitDestroy,
        /// so the two maps hold the same units.
        /// </summary>
        protected Dictionary<GameObject, BaseUnit> m_unitsDict;
        /// <summary>
        /// Static, so cached population values outlive a level and are not touched by CleanUp.
        /// </summary>
        protected static Dictionary<UnitIDEnum, int> m_unitPopulationDict = new Dictionary<UnitIDEnum, int>();
        protected Dictionary<int, BaseUnit> m_unitsNetworkIDDict;

        public UnitManager()
            : base()
        {
            m_unitsNetworkIDDict = new Dictionary<int, BaseUnit>();
            m_unitList = new List<BaseUnit>();
            m_unitsDict = new Dictionary<GameObject, BaseUnit>();
        }

        /// <summary>
        /// Returns the live list itself, not a copy, so a caller that edits it edits the registry;
        /// null when no instance exists.
        /// </summary>
        public static List<BaseUnit> allUnits
        {
            get
            {
                return Instance == null ? null : Instance.m_unitList;
            }
        }
        /// <summary>
        /// Empties the three per-instance collections; the static population cache is kept.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            m_unitList.Clear();
            m_unitsDict.Clear();
            m_unitsNetworkIDDict.Clear();
        }

        /// <summary>
        /// Fires for any non-null unit, whether or not it is registered, unlike OnUnitDead.
        /// </summary>
        public static void NotifyUnitEvent(BaseUnit unit, UnitEvent e)
        {
            if (unit == null) return;
            OnUnitEventCallback(new UnitEventInfo(unit, null, e));
        }

        /// <summary>
        /// The maps and the list are checked separately, so a repeated call for the same unit
        /// neither adds it twice nor raises UnitCreate again.
        /// </summary>
        public static void OnUnitCreate(BaseUnit unit)
        {
            if (unit == null || Instance == null) return;

            if (!Instance.m_unitsDict.ContainsKey(unit.gameObject))
            {
                Instance.m_unitsDict.Add(unit.gameObject, unit);
                Instance.m_unitsNetworkIDDict.Add(unit.networkID, unit);
            }

            if (!Instance.m_unitList.Contains(unit))
            {
                // The event fires before the unit is appended, so a UnitCreate listener reading
                // allUnits does not yet see this unit.
                OnUnitEventCallback(new UnitEventInfo(unit, null, UnitEvent.UnitCreate));
                Instance.m_unitList.Add(unit);
            }
        }

        /// <summary>
        /// Keys are taken from the unit's current gameObject and networkID, the same values used
        /// when it was registered.
        /// </summary>
        public static void OnUnitDestroy(BaseUnit unit)
        {
            if (unit == null || Instance == null) return;

            if (Instance.m_unitsDict.ContainsKey(unit.gameObject))
            {
                Instance.m_unitsDict.Remove(unit.gameObject);
                Instance.m_unitsNetworkIDDict.Remove(unit.networkID);
            }

            if (Instance.m_unitList.Contains(unit))
            {
                // The event fires before removal, so UnitDestroy listeners still find the unit in
                // allUnits.
                OnUnitEventCallback(new UnitEventInfo(unit, null, UnitEvent.UnitDestroy));
                Instance.m_unitList.Remove(unit);
            }
        }

        /// <summary>
        /// Only notifies; the unit stays registered until OnUnitDestroy, and a unit not in the list
        /// raises nothing.
        /// </summary>
        public static void OnUnitDead(BaseUnit unit)
        {
            if (unit == null || Instance == null) return;

            if (Instance.m_unitList.Contains(unit))
            {
                OnUnitEventCallback(new UnitEventInfo(unit, null, UnitEvent.UnitDead));
            }
        }

        /// <summary>
        /// Registry lookup first, then GetComponent on the object, so objects not yet passed to
        /// OnUnitCreate still resolve.
        /// </summary>
        public static BaseUnit GetUnit(GameObject go)
        {
            if (go == null || Instance == null) return null;

            BaseUnit retU = null;

            if (Instance.m_unitsDict.ContainsKey(go)) retU = Instance.m_unitsDict[go];

            if (retU != null) return retU;

            return go.GetComponent<BaseUnit>();
        }

        /// <summary>
        /// Entries line up index for index with goList and may be null; a null or empty input gives
        /// null rather than an empty list.
        /// </summary>
        public static List<BaseUnit> GetUnit(List<GameObject> goList)
        {
            if (goList == null || goList.Count == 0) return null;

            List<BaseUnit> res = new List<BaseUnit>();
            foreach (GameObject go in goList) res.Add(GetUnit(go));

            return res;
        }

        /// <summary>
        /// The caller's list is cleared and refilled so it can be reused between calls; it must not
        /// be null, and it ends up empty when there is no instance.
        /// </summary>
        public static void GetUnitsByType<T>(ref List<T> result) where T : BaseUnit
        {
            result.Clear();
            if (Instance == null) return;
            foreach (BaseUnit u in Instance.m_unitList)
            {
                if (u is T)
                    result.Add(u as T);
            }
        }

        /// <summary>
        /// Matches with Unity's CompareTag on the GameObject tag, whereas GetUnitsByTags compares
        /// the unit's Tag property.
        /// </summary>
        public static void GetUnitsByTag<T>(string tagStr, ref List<T> result) where T : BaseUnit
        {
            result.Clear();
            if (Instance == null) return;
            foreach (BaseUnit u in Instance.m_unitList)
            {
                if (u != null && u is T && u.CompareTag(tagStr))
                    result.Add(u as T);
            }
        }

        public static void GetUnitsByTags<T>(List<string> tags, ref List<T> result) where T : BaseUnit
        {
            result.Clear();
            if (Instance == null) return;
            foreach (BaseUnit u in Instance.m_unitList)
            {
                if (!(u is T)) continue;

                // List.Contains is a linear scan of tags for each unit.
                if (tags.Contains(u.Tag))
                    result.Add(u as T);
            }
        }

        public static void GetUnitsByID<T>(string unitID, ref List<T> result) where T : BaseUnit
        {
            result.Clear();
            if (Instance == null) return;
            foreach (BaseUnit u in Instance.m_unitList)
            {
                if (u is T && u.id == unitID)
                    result.Add(u as T);
            }
        }

        public static void GetAllUnits(ref List<BaseUnit> ulist)
        {
            ulist.Clear();
            if (Instance == null) return;

            ulist.AddRange(Instance.m_unitList);
        }

        /// <summary>
        /// Converts the radius into a cell count, e.g. radius 5 with gridSize 2 gives
        /// CeilToInt(2.5) = 3. Grids that are inactive in the hierarchy, or whose contained
        /// component is not a BaseUnit, are skipped.
        /// </summary>
        static protected void GetUnitsInCircleByGridTrigger(Vector3 center, float radius, ref List<BaseUnit> result)
        {
            int range = Mathf.CeilToInt(radius / SiegeConfig.gridSize);
            GridsTrigger[] grids = GridsTrigger.GetDetectedInRange(center, range);

            result.Clear();
            for (int i = 0; i < grids.Length; i++)
            {
                GridsTrigger grid = grids[i];
                if (grid != null && grid.gameObject.activeInHierarchy)
                {
                    BaseUnit u = grid.toBeContainedComponent as BaseUnit;
                    if (u != null) result.Add(u);
                }
            }
        }

        /// <summary>
        /// With a null agent or a radius of zero or less, results is left as it was and is not
        /// cleared.
        /// </summary>
        public static void GetEnemyUnitsInCircle(BaseUnit agent, float radius, ref List<BaseUnit> results)
        {
            if (agent == null || radius <= 0) return;
            GetEnemyUnitsInCircle(agent.transform.position, radius, agent.Tag, ref results);
        }

        /// <summary>
        /// Non-enemies are first overwritten with null and then removed in one RemoveAll pass,
        /// which avoids index shifts from removing inside the loop.
        /// </summary>
        public static void GetEnemyUnitsInCircle(Vector3 center, float radius, string selfTag, ref List<BaseUnit> results)
        {
            GetUnitsInCircle(center, radius, ref results);
            Player selfP = PlayerManager.GetPlayer(selfTag);

            for (int i = 0; i < results.Count; i++)
            {
                if (!PlayerSetting.IsEnemy(results[i].playerOwner, selfP))
                {
                    results[i] = null;
                }
            }
            results.RemoveAll(IsUnitNull);
        }

        /// <summary>
        /// Skips units without a battle component, inactive objects and objects outside the screen.
        /// </summary>
        public static void GetEnemyUnitsInScreen(string selfTag, ref List<BaseUnit> results)
        {
            results.Clear();
            if (Instance == null) return;
            Player selfP = PlayerManager.GetPlayer(selfTag);


            for (int i = 0; i < Instance.m_unitList.Count; i++)
            {
                BaseUnit u = Instance.m_unitList[i];
                if (u == null || u.battle == null)
                    continue;

                if (PlayerSetting.IsEnemy(u.playerOwner, selfP)
                    && u.gameObject.activeSelf
                    && Util2D.IsInScreen(u.gameObject))
                {
                    results.Add(u);
                }
            }
        }

        /// <summary>
        /// A unit with no playerOwner is kept because the owner test short-circuits, while the
        /// enemy query passes such owners on to IsEnemy.
        /// </summary>
        public static void GetFriendlyUnitsInCircle(Vector3 center, float radius, string selfTag, ref List<BaseUnit> results)
        {
            GetUnitsInCircle(center, radius, ref results);
            Player selfP = PlayerManager.GetPlayer(selfTag);
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].playerOwner && !results[i].playerOwner.IsFriend(selfP))
                    results[i] = null;
            }
            results.RemoveAll(IsUnitNull);
        }
        public static void GetUnitsInCircle(Vector3 center, float radius, ref List<BaseUnit> results)
        {
            GetUnitsInCircleByGridTrigger(center, radius, ref results);
        }

        /// <summary>
        /// Flood fill: adds from, then recurses into each friendly Unit within range of it that is
        /// not yet in results. If A is in range of B and B of C but A is not in range of C, all
        /// three are collected. results is not cleared first, and recursion depth grows with the
        /// length of the chain.
        /// </summary>
        public static void GetFriendUnitsSpreadly(Unit from, float range, ref List<Unit> results)
        {
            if (from == null)
                return;
            List<BaseUnit> friends = new List<BaseUnit>();
            GetFriendlyUnitsInCircle(from.transform.position, range, from.Tag, ref friends);
            // Added before recursing so that neighbours skip it through the Contains check.
            results.Add(from);
            foreach (var u in friends)
            {
                if (null == u || null == u.battle)
                {
                    continue;
                }
                if (u is Unit)
                {
                    var uu = u as Unit;
                    if (results.Contains(uu))
                    {
                        continue;
                    }
                    GetFriendUnitsSpreadly(uu, range, ref results);
                }
            }
        }

        /// <summary>
        /// Treats points as polygon vertices and keeps only Unit instances that are active and
        /// whose battle allows tactics; null when no instance exists.
        /// </summary>
        public static List<BaseUnit> GetUnitsInRect(Vector3[] points)
        {
            if (Instance == null)
                return null;
            List<BaseUnit> ll = new List<BaseUnit>();
            foreach (var u in Instance.m_unitList)
            {
                var uu = u as Unit;
                if (uu == null)
                {
                    continue;
                }

                if (uu.battle == null || !uu.battle.canTactics)
                {
                    continue;
                }

                if (!uu.gameObject.activeSelf)
                {
                    continue;
                }

                if (Util2D.IsPointInPolygon(points, uu.transform.position))
                {
                    ll.Add(uu);
                }
            }
            return ll;
        }

        static private bool IsUnitNull(BaseUnit u)
        {
            return u == null;
        }

        /// <summary>
        /// Example: id 1200 gives true, while 999 and 1500 give false; the range is [1000, 1500).
        /// </summary>
        static public bool IsBuildingID(UnitIDEnum id)
        {
            int idInt = (int)id;
            return idInt >= 1000 && idInt < 1500;
        }

        /// <summary>
        /// Caches lazily; an id without UnitData gets population 1, and that default is cached too.
        /// </summary>
        static public int GetUnitPopulation(UnitIDEnum unitID)
        {
            if (m_unitPopulationDict.ContainsKey(unitID))
                return m_unitPopulationDict[unitID];
            var d = UnitData.Get(unitID);
            var v = (d == null) ? 1 : d.Population;
            m_unitPopulationDict.Add(unitID, v);
            return v;
        }

        public static BaseUnit GetUnit(int networkID)
        {
            if (Instance == null) return null;
            BaseUnit u = null;
            // On a miss TryGetValue leaves u null, which is returned.
            Instance.m_unitsNetworkIDDict.TryGetValue(networkID, out u);
            return u;
        }

        /// <summary>
        /// Returns null if the prefab is null, the pool yields nothing, or the object has no
        /// BaseUnit. The tag is set before UnitSpawn is raised, so listeners see the owner tag.
        /// </summary>
        public static BaseUnit CreateUnit(Vector3 spawnPos, BaseUnit unitPrefab, string unitTag)
        {
            if (unitPrefab == null)
                return null;

            GameObject go = PoolUtil.InstantiateWithPool(unitPrefab.gameObject, spawnPos);
            if (go == null)
                return null;

            BaseUnit u = GetUnit(go);
            if (u == null)
                return null;

            u.Tag = unitTag;
            u.RaiseUnitEvent(UnitEvent.UnitSpawn, u);

            return u;
        }

        /// <summary>
        /// Without an instance nothing runs and OnFinishedCallback is never called. Example:
        /// waveTime 2, three units, interval 0.1 spawns at about 2.0, 2.1 and 2.2 seconds and calls
        /// back after a final 0.1 wait.
        /// </summary>
        public static void CreateWave(Wave wave, Vector3 spawnPos, float spawnAreaRange, string unitTag, float interval = 0.1f, Action OnFinishedCallback = null)
        {
            if (LevelSingleton<UnitManager>.Instance)
                LevelSingleton<UnitManager>.Instance.StartCoroutine(LevelSingleton<UnitManager>.Instance.CreateWaveCoroutine(wave, spawnPos, spawnAreaRange, unitTag, interval, OnFinishedCallback));
        }

        protected IEnumerator CreateWaveCoroutine(Wave wave, Vector3 spawnPos, float spawnAreaRange, string unitTag, float interval, Action OnFinishedCallback)
        {
            // A missing or empty wave still calls the callback at once, so code waiting for
            // completion is released.
            if (wave == null || wave.unitsList.Count == 0)
            {
                if (OnFinishedCallback != null) OnFinishedCallback();
                yield break;
            }

            if (wave.waveTime > 0)
                yield return new WaitForSeconds(wave.waveTime);

            for (int i = 0; i < wave.units.Length; i++)
            {
                WaveUnitInfo info = wave.units[i];
                if (info == null
                    || info.unitPrefab == null
                    || info.number <= 0)
                    continue;
                for (int j = 0; j < info.number; j++)
                {
                    //Add random offset

                    Vector2 randomInCircle = PseudoRandom.insideUnitCircle;
                    // The offset lies in the x-y plane within spawnAreaRange of spawnPos; z is
                    // left unchanged.
                    Vector3 randomPos = spawnPos + new Vector3(randomInCircle.x * spawnAreaRange, randomInCircle.y * spawnAreaRange, 0);
                    BaseUnit u = CreateUnit(randomPos, info.unitPrefab, unitTag);
                    if (u && info.presetLevel)
                        u.level = info.presetLevelValue;

                    // The wait also follows the last unit, which delays the finish callback by one
                    // interval.
                    if (interval > 0)
                        yield return new WaitForSeconds(interval);
                }
            }

            if (OnFinishedCallback != null) OnFinishedCallback();
        }
    }
}
