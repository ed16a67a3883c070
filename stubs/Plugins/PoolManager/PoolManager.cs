// Stand-in for PathologicalGames' PoolManager (PoolManager, SpawnPool, PrefabPool): spawn reuses a despawned instance of the prefab or makes one, despawn deactivates and keeps it; both tell PoolUtil's per-object callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        /// <summary>The pools by poolName; a SpawnPool adds itself in Awake.</summary>
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        /// <summary>The prefab pools created when the pool wakes.</summary>
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        private List<PrefabPool> m_prefabPools = new List<PrefabPool>();

        private void Awake()
        {
            if (poolName == "")
            {
                poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
            }
            for (int i = 0; i < _perPrefabPoolOptions.Count; i++)
            {
                CreatePrefabPool(_perPrefabPoolOptions[i]);
            }
            PoolManager.Pools[poolName] = this;
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        /// <summary>
        /// Adds a pool for the prefab (once per prefab) and preloads preloadAmount despawned
        /// instances.
        /// </summary>
        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            if (GetPrefabPool(prefabPool.prefab) != null)
            {
                return;
            }
            prefabPool.spawnPool = this;
            m_prefabPools.Add(prefabPool);
            for (int i = 0; i < prefabPool.preloadAmount; i++)
            {
                Transform inst = prefabPool.Instantiate(Vector3.zero, Quaternion.identity);
                inst.gameObject.SetActive(false);
                prefabPool.despawned.Add(inst);
            }
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool = GetPrefabPool(prefab);
            if (prefabPool == null)
            {
                prefabPool = new PrefabPool(prefab);
                CreatePrefabPool(prefabPool);
            }

            Transform inst = null;
            while (inst == null && prefabPool.despawned.Count > 0)
            {
                // Instances destroyed while despawned are dropped.
                inst = prefabPool.despawned[prefabPool.despawned.Count - 1];
                prefabPool.despawned.RemoveAt(prefabPool.despawned.Count - 1);
            }
            if (inst == null)
            {
                inst = prefabPool.Instantiate(pos, rot);
            }
            else
            {
                inst.position = pos;
                inst.rotation = rot;
            }
            prefabPool.spawned.Add(inst);
            inst.gameObject.SetActive(true);
            PoolUtil.SendOnSpawnedEvent(inst.gameObject);
            return inst;
        }

        /// <summary>Deactivates a spawned instance and keeps it for the next Spawn.</summary>
        public void Despawn(Transform instance)
        {
            for (int i = 0; i < m_prefabPools.Count; i++)
            {
                PrefabPool prefabPool = m_prefabPools[i];
                if (prefabPool.spawned.Remove(instance))
                {
                    prefabPool.despawned.Add(instance);
                    PoolUtil.SendOnDespawnedEvent(instance.gameObject);
                    instance.gameObject.SetActive(false);
                    return;
                }
            }
            Debug.LogError(string.Format("SpawnPool {0}: {1} was not spawned by this pool", poolName, instance.name));
        }

        public bool IsSpawned(Transform instance)
        {
            for (int i = 0; i < m_prefabPools.Count; i++)
            {
                if (m_prefabPools[i].spawned.Contains(instance))
                {
                    return true;
                }
            }
            return false;
        }

        private PrefabPool GetPrefabPool(Transform prefab)
        {
            for (int i = 0; i < m_prefabPools.Count; i++)
            {
                if (m_prefabPools[i].prefab == prefab)
                {
                    return m_prefabPools[i];
                }
            }
            return null;
        }
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public SpawnPool spawnPool;
        public readonly List<Transform> spawned = new List<Transform>();
        public readonly List<Transform> despawned = new List<Transform>();

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        /// <summary>A new instance under the pool's object, named after the prefab and its number.</summary>
        internal Transform Instantiate(Vector3 pos, Quaternion rot)
        {
            Transform inst = Object.Instantiate(prefab, pos, rot);
            inst.name = prefab.name + (spawned.Count + despawned.Count + 1).ToString("000");
            inst.parent = spawnPool.transform;
            return inst;
        }
    }
}
