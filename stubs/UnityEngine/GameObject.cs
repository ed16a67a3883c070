// Stand-in for UnityEngine.GameObject: an object of the scene with its components, children (through Transform), tag, layer and active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveCached;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, true);
        }

        /// <summary>A GameObject that wakes none of its components until RefreshActive is called (for clones).</summary>
        internal GameObject(string name, bool activeSelf, bool wake)
        {
            m_ActiveSelf = activeSelf;
            Init(name, wake);
        }

        void Init(string name, bool wake)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_ActiveCached = wake && m_ActiveSelf;
            PlayerLoop.Register(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, whereas Unity throws when a tag that is not defined in
            // the project is assigned.
            set { m_Tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = m_Transform.parent;
                return m_ActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            RefreshActive();
        }

        /// <summary>Wakes, enables or disables the components of this object and its children whose active state changed.</summary>
        internal void RefreshActive()
        {
            if (m_Destroyed)
            {
                return;
            }
            bool now = activeInHierarchy;
            if (now == m_ActiveCached)
            {
                return;
            }
            m_ActiveCached = now;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                if (now)
                {
                    mb.Activate();
                }
                else
                {
                    mb.RefreshEnabled();
                    PlayerLoop.StopCoroutines(mb, null);
                }
                if (m_ActiveCached != now)
                {
                    return;
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.RefreshActive();
            }
        }

        public Component AddComponent(Type componentType)
        {
            // Only the first type a RequireComponent names is added here, while Unity adds each of
            // the up to three types it lists.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Instantiator.FillSerializedFields(mb, 0);
                PlayerLoop.Register(mb);
                if (m_ActiveCached)
                {
                    mb.Activate();
                }
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        /// <summary>The first component whose class has that name.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.GetType().Name == type)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectComponents(found, false, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T));
        }

        public Component GetComponentInChildren(Type type)
        {
            if (!activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectComponents(found, true, includeInactive);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectComponents(result, true, includeInactive);
        }

        void CollectComponents<T>(List<T> found, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (Transform child in m_Transform.m_Children)
                {
                    child.gameObject.CollectComponents(found, true, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the method of that name on every script of this object; with RequireReceiver, a missing receiver is an error.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        bool Deliver(string methodName, object value)
        {
            if (m_Destroyed || !activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    received |= PlayerLoop.SendMessageTo(mb, methodName, value);
                }
            }
            return received;
        }

        /// <summary>Destroys the object with its children: OnDisable and OnDestroy for their scripts.</summary>
        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            m_Transform.DetachFromParent();
            DestroyTree();
        }

        void DestroyTree()
        {
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    mb.Shutdown();
                }
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
            PlayerLoop.Unregister(this);
        }

        /// <summary>A cube object: mesh filter, mesh renderer and box collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            // Every primitive type gets a BoxCollider here, while Unity gives a sphere a
            // SphereCollider, a capsule a CapsuleCollider and a plane or quad a MeshCollider.
            go.AddComponent<BoxCollider>();
            return go;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in PlayerLoop.LiveObjects())
                {
                    if (go.transform.parent == null && go.name == rootName && go.activeInHierarchy)
                    {
                        Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy)
                        {
                            return t.gameObject;
                        }
                    }
                }
                return null;
            }
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
