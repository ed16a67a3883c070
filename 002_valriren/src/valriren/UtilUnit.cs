/*
 * Spawns units from prefabs through the pool at the world origin and sets their Tag. The enum
 * overload looks up the prefab in PrefabsManager. Both overloads log an error and return null when
 * there is no prefab.
 */
using UnityEngine;

namespace valriren
{
    public static class UtilUnit
    {
        public static BaseUnit Create(UnitIDEnum unitId, string tag)
        {
            BaseUnit unit = PrefabsManager.GetPrefab(unitId);

            if (unit == null)
            {
                UniLog.LogError(unitId.ToString() + " 's prefab NOT FOUND !!!");
                return null;
            }

            return Create(unit, tag);
        }

        public static BaseUnit Create(BaseUnit unit, string tag)
        {
            if (unit == null)
            {
                UniLog.LogError("prefab is NULL !!!");
                return null;
            }

            GameObject newUnit = PoolUtil.InstantiateWithPool(unit.gameObject, Vector3.zero);
            // Expects the BaseUnit on the instance's root object, not on a child.
            BaseUnit unit1 = newUnit.GetComponent<BaseUnit>();
            unit1.Tag = tag;
            return unit1;
        }
    }
}
