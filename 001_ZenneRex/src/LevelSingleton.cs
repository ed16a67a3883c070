/*
 * Gives each subclass T one shared instance, held in a static field. The instance is either
 * created on demand or claimed during RealAwake, then parented under a named root object.
 * Initialize registers the instance and sets the init flag. CleanUp clears the flag and runs only
 * when the flag is set.
 */
using UnityEngine;

/// <summary>
/// 可场景切换的singleton
/// </summary>
public abstract class LevelSingleton<T> : PvpBehaviour where T : LevelSingleton<T>
{
    private bool isInited = false;

    /// <summary>
    /// Static fields in a generic class belong to each closed type, so every T has its own slot.
    /// </summary>
    private static LevelSingleton<T> m_Instance = null;
    /// <summary>
    /// 当前对象实例
    /// </summary>
    public static T Instance
    {
        get
        {
            // Returns null with a log line instead of creating an instance, so callers must call
            // CreateInstance first.
            if (m_Instance == null)
            {
                Debug.Log(typeof(T).ToString() + " == Null");
                return null;
            }

            return (T)m_Instance;
        }
        protected set
        {
            m_Instance = value;
        }
    }

    /// <summary>
    /// 实例是否已经存在
    /// </summary>
    public static bool IsInstanceExist
    {
        get { return m_Instance != null; }
    }

    /// <summary>
    /// 创建实例对象
    /// </summary>
    public static void CreateInstance()
    {
        if (m_Instance == null)
        {
            // A T already in the scene is reused before any new GameObject is made.
            m_Instance = (LevelSingleton<T>)FindObjectOfType<T>();
            if (m_Instance == null)
            {
                GameObject obj = new GameObject(typeof(T).Name);
                m_Instance = (LevelSingleton<T>)obj.AddComponent<T>();
            }

            // The found component may already have initialized itself in RealAwake.
            if (!m_Instance.isInited)
            {
                m_Instance.Initialize();
            }
        }
    }

    /// <summary>
    /// 销毁实例对象
    /// </summary>
    public static void DestroyInstance()
    {
        if (m_Instance != null)
        {
            if (m_Instance.isInited)
            {
                m_Instance.CleanUp();
            }
            // Only the component is destroyed, not its GameObject. Its later OnDestroy skips
            // CleanUp once the flag has been cleared.
            GameObject.Destroy(m_Instance);
            m_Instance = null;
        }
    }

    protected virtual string singletonRootName
    {
        get { return "LevelSingleton"; }
    }

    /// <summary>
    /// 父节点，用于归类一次场景之内的单件
    /// </summary>
    protected GameObject singletonRoot
    {
        get
        {
            // The root is looked up by name on every access and created if missing.
            GameObject root = GameObject.Find(singletonRootName);
            if (root == null)
            {
                root = new GameObject(singletonRootName);
            }
            return root;
        }
    }

    protected sealed override void RealAwake()
    {
        // A second copy removes its own component and leaves its GameObject in place.
        if (m_Instance != null && m_Instance != this)
        {
            Destroy(this);
        }
        else if (!isInited)
        {
            Initialize();
        }
    }

    protected sealed override void OnDestroy()
    {
        base.OnDestroy();
        if (isInited)
        {
            CleanUp();
        }

        // After DestroyInstance has cleared the slot, this getter logs and returns null.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    protected virtual void Initialize()
    {
        // An existing instance is never overwritten, so a duplicate only sets its own flag and
        // parent.
        if (m_Instance == null)
        {
            m_Instance = this;
        }

        isInited = true;

        // Objects that already have a parent keep it.
        if (transform.parent == null)
        {
            transform.parent = singletonRoot.transform;
        }
    }

    protected virtual void CleanUp()
    {
        isInited = false;
    }
}
