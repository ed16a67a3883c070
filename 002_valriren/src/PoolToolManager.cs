/*
 * Pools spawned objects through a shared PoolManager pool registered as "Common", creating that
 * pool from the "Game/Pool_Common" asset when it is not yet registered. Callers either go through
 * PoolToolManager directly or through the PoolUtil extension methods, which fall back to plain
 * Instantiate and Destroy when no manager or pool exists. The spawnPool property looks up the
 * registry on every read instead of caching, so any code that needs the pool reads it again after
 * Initialize. Preload registers a prefab with the pool once per GameObject instance ID, and
 * PoolUtil keeps static per-object callback lists that callers fire by hand.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;

public class PoolToolManager : LevelSingleton<PoolToolManager>
{
    /// <summary>
    /// Set by Initialize, either adopted from the registry or taken from the instantiated pool
    /// object; spawnPool does not read it.
    /// </summary>
    private SpawnPool m_pool = null;
    /// <summary>
    /// Only set when this manager instantiated the pool itself, so CleanUp destroys a pool it
    /// created but never one that was already registered.
    /// </summary>
    private GameObject m_poolGameObject = null;
    /// <summary>
    /// Prefabs already passed to Preload, keyed by GameObject instance ID so the same prefab is
    /// registered with the pool once.
    /// </summary>
    private Dictionary<int, Transform> m_preloadObjs = new Dictionary<int, Transform>();
    private PoolToolManager()
    {
        NeedSync = false;
    }

    public SpawnPool spawnPool
    {
        get
        {
            // The registry is checked on every read, so the pool is found again after Initialize
            // registers it.
            if (PathologicalGames.PoolManager.Pools.ContainsKey("Common"))
            {
                return PathologicalGames.PoolManager.Pools["Common"];
            }

            // The pool is missing on this read, so it is built now and null is returned anyway.
            // Callers such as the three-argument Spawn and Preload read the property again to pick
            // up the new pool.
            Initialize();
            return null;
        }
    }

    protected override void CleanUp()
    {
        base.CleanUp();
        if (m_poolGameObject != null)
        {
            GameObject.Destroy(m_poolGameObject);
            m_poolGameObject = null;
        }
        m_preloadObjs.Clear();
    }

    /// <summary>
    /// Takes an existing "Common" pool if one is registered and otherwise loads and instantiates
    /// the pool asset; it does nothing once m_pool is set.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        if (null != m_pool)
        {
            return;
        }

        if (PathologicalGames.PoolManager.Pools.ContainsKey("Common"))
        {
            m_pool = PathologicalGames.PoolManager.Pools["Common"];
        }

        if (null != m_pool)
        {
            return;
        }

        Object mObj = valriren.AssetsMgr.Load("Game/Pool_Common");
        if (mObj != null)
        {
            m_poolGameObject = Instantiate(mObj, Vector3.zero, Quaternion.identity) as GameObject;
            // Unity appends "(Clone)" to instantiated objects, so the name is reset to the asset's
            // own name.
            m_poolGameObject.name = mObj.name;
            m_pool = m_poolGameObject.GetComponent<SpawnPool>();
        }

        // A fresh pool holds none of the earlier preloads, so the record of them is dropped.
        m_preloadObjs.Clear();
    }

    public Transform Spawn(Transform trans)
    {
        return Spawn(trans, Vector3.zero);
    }

    /// <summary>
    /// Unlike the three-argument overload, this one does not retry after the first read builds the
    /// pool, so the very first spawn can return null.
    /// </summary>
    public Transform Spawn(Transform trans, Vector3 pos)
    {
        if (null == spawnPool)
        {
            return null;
        }

        return spawnPool.Spawn(trans, pos, Quaternion.identity);
    }

    public Transform Spawn(Transform trans, Vector3 pos, Quaternion qua)
    {
        if (spawnPool == null)
        {
            // If the first read of spawnPool already ran Initialize, this call returns at once
            // because m_pool is set, and the second read finds the registered pool.
            Initialize();
            
            if (spawnPool == null)
            {
                return null;
            }
        }

        return spawnPool.Spawn(trans, pos, qua);
    }

    public void Despawn(Transform trans)
    {
        if (null == spawnPool)
        {
            return;
        }

        if (null == trans)
        {
            return;
        }
        spawnPool.Despawn(trans);
    }

    public void Despawn(GameObject obj)
    {
        if (null == spawnPool)
        {
            return;
        }

        if (null == obj)
        {
            return;
        }

        Despawn(obj.transform);
    }

    public static void Preload(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        if (PoolToolManager.Instance)
        {
            PoolToolManager.Instance.Preload(go.transform);
        }
    }

    /// <summary>
    /// Registers a prefab with the pool without preloading copies, then spawns and despawns one
    /// instance so the pool holds one inactive instance ready for later.
    /// </summary>
    protected void Preload(Transform trans)
    {
        if (trans == null)
        {
            return;
        }

        int mInstanceID = trans.gameObject.GetInstanceID();
        if (m_preloadObjs.ContainsKey(mInstanceID))
        {
            return;
        }

        PrefabPool prefabPool = new PrefabPool(trans);
        m_preloadObjs.Add(mInstanceID, trans);
        // Zero here means the pool creates no extra copies when the prefab pool is created; the
        // single warm instance comes from the spawn below.
        prefabPool.preloadAmount = 0;

        if (spawnPool == null)
        {
            Initialize();
        }

        // Uses Unity's object truth test, so a destroyed pool counts as missing just as null does.
        if (spawnPool)
        {
            // The prefab pool is added to the options list as well as created, so it appears in
            // the pool's per-prefab settings.
            spawnPool._perPrefabPoolOptions.Add(prefabPool);
            spawnPool.CreatePrefabPool(prefabPool);

            Transform guy = Spawn(trans);
            Despawn(guy);
        }
        else
        {
            UniLog.Log(string.Format("Preload {0} Failed, spawnPool == null", trans.name));
        }


    }
}

public static class PoolUtil
{
    /// <summary>
    /// Callbacks kept per GameObject. Nothing here fires them on spawn; a caller invokes
    /// SendOnSpawnedEvent itself.
    /// </summary>
    public static System.Collections.Generic.Dictionary<GameObject, System.Collections.Generic.List<System.Action>> m_goOnSpawnedEvents = new System.Collections.Generic.Dictionary<GameObject, System.Collections.Generic.List<System.Action>>();
    public static System.Collections.Generic.Dictionary<GameObject, System.Collections.Generic.List<System.Action>> m_goOnDespawnedEvents = new System.Collections.Generic.Dictionary<GameObject, System.Collections.Generic.List<System.Action>>();

    public static void ClearEvent()
    {
        m_goOnSpawnedEvents.Clear();
        m_goOnDespawnedEvents.Clear();
    }
    public static void RegisterOnSpawnedEvent(GameObject go, System.Action action)
    {
        if (!m_goOnSpawnedEvents.ContainsKey(go))
        {
            m_goOnSpawnedEvents.Add(go, new System.Collections.Generic.List<System.Action>());
        }
        // An action already in the list for this object is not added again, so registering twice
        // still runs it once per send.
        if (!m_goOnSpawnedEvents[go].Contains(action))
        {
            m_goOnSpawnedEvents[go].Add(action);
        }
    }

    public static void SendOnSpawnedEvent(GameObject go)
    {
        if (m_goOnSpawnedEvents.ContainsKey(go))
        {
            // Count is read again on each pass, so a callback that registers another action for
            // the same object also gets that action run in the same send.
            for (int i = 0; i < m_goOnSpawnedEvents[go].Count; ++i)
            {
                m_goOnSpawnedEvents[go][i]();
            }
        }
    }

    public static void RegisterOnDespawnedEvent(GameObject go, System.Action action)
    {
        if (!m_goOnDespawnedEvents.ContainsKey(go))
        {
            m_goOnDespawnedEvents.Add(go, new System.Collections.Generic.List<System.Action>());
        }
        if (!m_goOnDespawnedEvents[go].Contains(action))
        {
            m_goOnDespawnedEvents[go].Add(action);
        }
    }

    public static void SendOnDespawnedEvent(GameObject go)
    {
        if (m_goOnDespawnedEvents.ContainsKey(go))
        {
            for (int i = 0; i < m_goOnDespawnedEvents[go].Count; ++i)
            {
                m_goOnDespawnedEvents[go][i]();
            }
        }
    }

    /// <summary>
    /// Tries the pool first and falls back to a plain Instantiate when there is no manager or the
    /// spawn returns null. Callers therefore always get an object for a non-null prefab, pooled or
    /// not.
    /// </summary>
    public static GameObject InstantiateWithPool(this GameObject goPrefab, Vector3 position, Quaternion rotation)
    {
        if (goPrefab == null)
        {
            return null;
        }
        GameObject instance;
        if (PoolToolManager.Instance == null)
        {
            instance = GameObject.Instantiate(goPrefab, position, rotation) as GameObject;
            return instance;
        }
        Transform instanceTrans = PoolToolManager.Instance.Spawn(goPrefab.transform, position, rotation);
        if (instanceTrans == null)
        {
            GameObject golais = GameObject.Instantiate(goPrefab, position, rotation) as GameObject;
            return golais;
        }
        return instanceTrans.gameObject;
    }
    /// <summary>
    /// Uses the prefab's own stored position and rotation as the spawn pose.
    /// </summary>
    public static GameObject InstantiateWithPool(this GameObject goPrefab)
    {
        if (goPrefab == null)
        {
            return null;
        }
        return InstantiateWithPool(goPrefab, goPrefab.transform.position, goPrefab.transform.rotation);
    }

    public static GameObject InstantiateWithPool(this GameObject goPrefab, Vector3 pos)
    {
        if (goPrefab == null)
        {
            return null;
        }
        return InstantiateWithPool(goPrefab, pos, goPrefab.transform.rotation);
    }

    public static T InstantiateWithPool<T>(this T prefab) where T : Component
    {
        if (prefab == null)
        {
            return null;
        }
        return InstantiateWithPool<T>(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static T InstantiateWithPool<T>(this T prefab, Vector3 pos) where T : Component
    {
        if (prefab == null)
        {
            return null;
        }
        return InstantiateWithPool<T>(prefab, pos, prefab.transform.rotation);
    }

    /// <summary>
    /// The overload returns null when the spawned object has no component of type T.
    /// </summary>
    public static T InstantiateWithPool<T>(this T prefab, Vector3 pos, Quaternion rotation) where T : Component
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject go = InstantiateWithPool(prefab.gameObject, pos, rotation);
        return go != null ? go.GetComponent<T>() : null;

    }

    public static void DestroyWithPool(this Component com)
    {
        if (null == com)
        {
            return;
        }

        DestroyWithPool(com.gameObject);
    }
    public static void DestroyWithPool(this GameObject go)
    {
        if (null == go)
        {
            return;
        }

        // Objects the pool did not spawn, or any object when there is no pool, take the branch
        // below.
        if (PoolToolManager.Instance == null || PoolToolManager.Instance.spawnPool == null ||
            !PoolToolManager.Instance.spawnPool.IsSpawned(go.transform))
        {
            // An object still parented under the pool root but no longer counted as spawned has
            // been despawned before, so it is only hidden and logged, not destroyed.
            if (go.transform.parent != null && go.transform.parent.name == "Pool_Common")
            {
                UniLog.Log("Multi Despawn Obj = " + go.name);
                go.SetActive(false);
            }
            else
            {
                GameObject.Destroy(go);
            }
        }
        else
        {
            // The object is made active before it is handed back to the pool's Despawn.
            go.SetActive(true);
            PoolToolManager.Instance.Despawn(go.transform);
        }
    }
}
