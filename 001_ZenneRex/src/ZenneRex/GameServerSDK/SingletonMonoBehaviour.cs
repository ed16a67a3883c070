using UnityEngine;

namespace ZenneRex.GameServerSDK
{
    /// <summary>
    /// A MonoBehaviour with one instance. The first read of Instance creates it on a new
    /// GameObject of the type's name, kept across level loads; Initialize runs once on it.
    /// </summary>
    public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        private static T _instance;
        private static bool _applicationIsQuitting;

        private bool _initialized;

        /// <summary>
        /// Null once the application is quitting, so nothing is created then.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_applicationIsQuitting)
                {
                    return null;
                }
                if (_instance == null)
                {
                    var gameObject = new GameObject(typeof(T).Name);
                    ObjectExtend.DontDestroyOnLoad(gameObject);
                    _instance = gameObject.AddComponent<T>();
                    _instance.InitializeOnce();
                }
                return _instance;
            }
        }

        protected virtual void Initialize()
        {
        }

        private void InitializeOnce()
        {
            if (!_initialized)
            {
                _initialized = true;
                Initialize();
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = (T)this;
            }
            if (_instance == this)
            {
                InitializeOnce();
            }
            else
            {
                Destroy(this);
            }
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }
    }
}
