/*
 * Extends the scene-scoped singleton so that its object is passed to DontDestroyOnLoad and is
 * grouped under a root named GlobalSingleton.
 */
using UnityEngine;

/// <summary>
/// 全局单例类，用于挂一些dontdestroy的数据处理类
/// </summary>
public abstract class GlobalSingleton<T> : LevelSingleton<T> where T : LevelSingleton<T>
{
    protected override void Initialize()
    {
        base.Initialize();
        // This runs after base.Initialize, so the object is already registered and parented under
        // that root.
        this.gameObject.DontDestroyOnLoad();
    }

    protected override string singletonRootName
    {
        get { return "GlobalSingleton"; }
    }
}
