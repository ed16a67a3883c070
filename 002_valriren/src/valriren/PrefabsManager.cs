/*
 * Loads unit and skill prefabs from asset paths on first request and caches the wrappers in one
 * dictionary keyed by the enum member's name. Each static entry point creates the singleton on
 * first use and then returns the wrapper's component cast to BaseUnit or BaseSkill. Clear drops
 * every loaded component and empties the cache, so the next request builds and loads again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class PrefabsManager
    {
        /// <summary>
        /// Units and skills share this dictionary, keyed only by the enum member's name.
        /// </summary>
        private Dictionary<string, IPrefab> m_prefabPool;
        private static PrefabsManager mInstance;

        public static BaseUnit GetPrefab(UnitIDEnum id)
        {
            Init();
            return mInstance.GetPrefabReal(id);
        }

        public static BaseSkill GetPrefab(SkillIDEnum id)
        {
            Init();
            return mInstance.GetPrefabReal(id);
        }

        private BaseUnit GetPrefabReal(UnitIDEnum id)
        {
            if (id == UnitIDEnum.None)
            {
                return null;
            }

            string pn = id.ToString();
            if (!m_prefabPool.ContainsKey(pn) || m_prefabPool[pn] == null)
            {
                // Ids below 100 have no asset path and get no cache entry, so each request for
                // them returns null.
                if ((int)id < 100)
                {
                    return null;
                }
                UnitPrefab pu = new UnitPrefab(id);
                m_prefabPool.Add(pn, pu);
                // The wrapper loads its asset on this first Prefab read; if the load fails the
                // wrapper stays cached and retries on later reads.
                return pu.Prefab as BaseUnit;
            }
            return m_prefabPool[pn].Prefab as BaseUnit;
        }
        private BaseSkill GetPrefabReal(SkillIDEnum id)
        {
            if (id == SkillIDEnum.None)
            {
                return null;
            }

            string pn = id.ToString();
            if (!m_prefabPool.ContainsKey(pn) || m_prefabPool[pn] == null)
            {
                SkillPrefab ps = new SkillPrefab(id);
                m_prefabPool.Add(pn, ps);
                return ps.Prefab as BaseSkill;
            }
            return m_prefabPool[pn].Prefab as BaseSkill;
        }

        /// <summary>
        /// Does nothing before the first GetPrefab call, since the singleton does not exist yet.
        /// </summary>
        public static void Clear()
        {

            if (mInstance == null)
            {
                return;
            }

            foreach (var iter in mInstance.m_prefabPool)
            {
                if (iter.Value != null)
                {
                    iter.Value.Clear();
                }
            }

            mInstance.m_prefabPool.Clear();
        }
        private static void Init()
        {
            if (mInstance != null)
            {
                return;
            }
            mInstance = new PrefabsManager();
            mInstance.m_prefabPool = new Dictionary<string, IPrefab>();
        }
    }

    public class UnitPrefab : IPrefab
    {
        public UnitIDEnum unitId;
        public BaseUnit m_prefab;

        public UnitPrefab(UnitIDEnum id)
        {
            unitId = id;
        }

        public UnityEngine.Component Prefab
        {
            get
            {
                // The load is retried on every read while the component is missing, so a failed
                // load is not remembered.
                if (m_prefab == null)
                {
                    GameObject go = AssetsMgr.Load(path) as GameObject;
                    if (go != null)
                    {
                        m_prefab = go.GetComponent<BaseUnit>();
                    }
                }
                return m_prefab;
            }
        }

        public void Clear()
        {
            // Only the reference is dropped; the next Prefab read loads the asset again.
            m_prefab = null;
        }

        public string Name
        {
            get { return unitId.ToString(); }
        }

        /// <summary>
        /// Folder chosen by id range: 101 to 498 is Unit, 1001 to 1199 is Tower, 1200 to 1499 is
        /// Building, and anything else from 100 up is Misc. For example 1150 falls in the Tower
        /// range first, even though it also fits the Building test.
        /// </summary>
        private string path
        {
            get
            {
                int tId = (int)unitId;
                if (tId < 100)
                {
                    return null;
                }

                if (tId > 100 && tId < 499)
                {
                    return "Unit/" + Name;
                }

                if (tId > 1000 && tId < 1200)
                {
                    return "Tower/" + Name;
                }
                if (tId > 1100 && tId < 1500)
                {
                    return "Building/" + Name;
                }

                return "Misc/" + Name;
            }
        }
    }

    public class SkillPrefab : IPrefab
    {
        public SkillIDEnum skillId;
        public BaseSkill m_prefab;

        public SkillPrefab(SkillIDEnum id)
        {
            skillId = id;
        }

        public Component Prefab
        {
            get
            {
                if (m_prefab == null)
                {
                    GameObject go = AssetsMgr.Load(path) as GameObject;
                    // A failed load leaves m_prefab null, so the next read tries again.
                    if (go == null)
                    {
                        return null;
                    }

                    m_prefab = go.GetComponent<BaseSkill>();
                }
                return m_prefab;
            }
        }

        public void Clear()
        {
            m_prefab = null;
        }

        private string path
        {
            get
            {
                return "Skills/" + skillId.ToString();
            }
        }
    }
}
