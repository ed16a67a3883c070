/*
 * Spawns units by ID through a static prefab cache that lasts until Clear is called. Spawn
 * resolves the prefab, logs if a walking unit's position is not walkable, and calls
 * InstantiateUnit. InstantiateUnit takes a copy from the pool, loads config data before
 * activation, sets the tag and raises UnitSpawn.
 */
using UnityEngine;
using System.Collections.Generic;


namespace valriren
{
    public static class SpawnUnitManager
    {
        private static Dictionary<UnitIDEnum, Unit> mUnitPrefabs = new Dictionary<UnitIDEnum, Unit>();

        public static void Clear()
        {
            mUnitPrefabs.Clear();
        }

        public static Unit Spawn(UnitIDEnum unitId, Vector3 spawnPos, string unitTag)
        {
            Unit unitPrefab = null;

            if (!mUnitPrefabs.ContainsKey(unitId))
            {
                unitPrefab = PrefabsManager.GetPrefab(unitId) as Unit;
                // A null lookup result is cached too, so a missing ID is not fetched again until
                // Clear.
                mUnitPrefabs.Add(unitId, unitPrefab);
            }
            else
            {
                unitPrefab = mUnitPrefabs[unitId];
            }

            Unit unit = null;
            if (unitPrefab != null)
            {
                // An unwalkable position is only logged, and the unit is still spawned. Flying
                // units skip the check.
                if (!unitPrefab.isFlyUnit && !CheckSpawnPosition(spawnPos))
                {
                    UniLog.Log(string.Format("Player[{0}] Spawn Unit[{1}] @ Unavailable Position !!!",
                                                unitTag,
                                                unitId.ToString()));
                }

                unit = InstantiateUnit(unitPrefab, spawnPos, unitTag);
            }

            return unit;
        }

        private static Unit InstantiateUnit(Unit prefab, Vector3 spawnPos, string unitTag)
        {
            if (prefab == null)
            {
                return null;
            }

            GameObject unitGO = PoolUtil.InstantiateWithPool(prefab.gameObject, spawnPos, prefab.transform.rotation);

            if (unitGO == null)
            {
                return null;
            }
            BaseUnit unitComp = unitGO.GetComponent<BaseUnit>();
            // Config data is loaded while the object may still be inactive, so code that runs on
            // SetActive can see the loaded values.
            if (unitComp != null && unitComp.loadDataFromConfig)
            {
                unitComp.LoadConfigData();
            }

            unitGO.SetActive(true);
            Unit unit = unitGO.GetComponent<Unit>();
            if (unit == null)
            {
                return null;
            }

            unit.Tag = unitTag;

            unit.RaiseUnitEvent(UnitEvent.UnitSpawn, unit);
            return unit;
        }

        private static bool CheckSpawnPosition(Vector3 spawnPos)
        {
            // With no active AstarPath instance, every position counts as walkable.
            if (AstarPath.active)
            {
                return AstarPath.active.GetNearest(spawnPos).node.Walkable;
            }

            return true;
        }
    }
}
