/*
 * Warms the object pool before play from lists set on the component. Each listed unit's prefab is
 * pooled along with its hit and death effects and the projectile of each of its weapons, then the
 * listed plain objects are pooled, then the common death, spawn and hit effects of both races.
 * Every prefab goes through PoolToolManager.Preload, which skips nulls and prefabs it has already
 * registered, so overlapping lists and missing effects do no harm.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class PreloadSetting : LevelSingleton<PreloadSetting>
    {
        public List<UnitIDEnum> preloadUnits = new List<UnitIDEnum>();
        public List<GameObject> preloadObjects = new List<GameObject>();

        public void Preload()
        {
            PreloadUnit(preloadUnits);
            PreloadObject(preloadObjects);
            PreloadCommonEffect();
        }

        protected void PreloadUnit(List<UnitIDEnum> units)
        {
            if (units == null || units.Count == 0)
            {
                return;
            }

            for (int i = 0; i < units.Count; i++)
            {
                PreloadUnit(units[i]);
            }
        }

        protected void PreloadUnit(UnitIDEnum id)
        {
            // Ids that have no prefab, such as None or ids below 100, return null and are skipped.
            BaseUnit t = PrefabsManager.GetPrefab(id);
            if (t == null)
            {
                return;
            }
            PoolToolManager.Preload(t.gameObject);

            EffectComponent ec = t.effectCom;
            if (ec)
            {
                PoolToolManager.Preload(ec.GetEventEffectPrefab(UnitEvent.GetHit));
                PoolToolManager.Preload(ec.GetEventEffectPrefab(UnitEvent.UnitDead));
            }

            BattleComponent bc = t.battle;
            if (bc && bc.equipments != null)
            {
                for (int i = 0; i < bc.equipments.Count; i++)
                {
                    // Equipment that is not a Weapon gives null from the cast and is skipped.
                    Weapon w = bc.equipments[i] as Weapon;
                    if (w != null)
                    {
                        PoolToolManager.Preload(w.projectilePrefab);
                    }
                }
            }
        }

        protected void PreloadObject(List<GameObject> objs)
        {
            if (objs == null || objs.Count == 0)
            {
                return;
            }

            for (int i = 0; i < objs.Count; i++)
            {
                PreloadObject(objs[i]);
            }
        }

        protected void PreloadObject(GameObject obj)
        {
            PoolToolManager.Preload(obj);
        }

        /// <summary>
        /// Covers three events for each of the two races, six preloads in all.
        /// </summary>
        protected void PreloadCommonEffect()
        {
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Union, UnitEvent.UnitDead));
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Alien, UnitEvent.UnitDead));
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Union, UnitEvent.UnitSpawn));
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Alien, UnitEvent.UnitSpawn));
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Union, UnitEvent.GetHit));
            PoolToolManager.Preload(EffectManager.GetEventEffectPrefab(Race.Alien, UnitEvent.GetHit));
        }
    }
}
