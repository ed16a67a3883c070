// Stand-in for Unity's Instantiate (not Unity API): copies a GameObject with its children and components, copying the serialized fields of scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Instantiator
    {
        internal static Transform TransformOf(Object obj)
        {
            if (obj is GameObject)
            {
                return ((GameObject)obj).transform;
            }
            if (obj is Component)
            {
                return ((Component)obj).transform;
            }
            return null;
        }

        /// <summary>The copy of a GameObject or of a component's GameObject (then the matching component); other objects are copied memberwise.</summary>
        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).gameObject;
            }
            if (source == null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.RefreshActive();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.activeSelf, false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component componentCopy = (Component)Activator.CreateInstance(c.GetType(), true);
                componentCopy.m_GameObject = copy;
                copy.m_Components.Add(componentCopy);
                if (componentCopy is MonoBehaviour)
                {
                    PlayerLoop.Register((MonoBehaviour)componentCopy);
                }
                map[c] = componentCopy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParentQuietly(copy.transform);
            }
            return copy;
        }

        /// <summary>Copies the fields Unity serializes: for scripts the public and [SerializeField] ones, for the engine's own components all but the [NonSerialized] ones.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)
                        || (!engineType && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType))))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour)
            {
                ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
            }
        }

        /// <summary>
        /// Fills the serialized fields of a new script that are null, as Unity's serializer leaves none null: a string
        /// gets "", an array or list an empty one, a serializable class a new instance (its own fields likewise, 7 levels deep).
        /// </summary>
        internal static void FillSerializedFields(object target, int depth)
        {
            // Fields are filled down to this nesting level here, while Unity's serializer stops at
            // a depth of 10.
            if (depth > 7)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType) || !IsSerializable(f.FieldType)
                        || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    object value;
                    if (type == typeof(string))
                    {
                        value = "";
                    }
                    else if (type.IsArray)
                    {
                        value = Array.CreateInstance(type.GetElementType(), 0);
                    }
                    else
                    {
                        value = NewInstance(type);
                        if (value == null)
                        {
                            continue;
                        }
                        if (!type.IsGenericType)
                        {
                            FillSerializedFields(value, depth + 1);
                        }
                    }
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>A new instance through a constructor without arguments (or with only a params array); null when there is none.</summary>
        static object NewInstance(Type type)
        {
            if (type.IsAbstract)
            {
                return null;
            }
            foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == 0)
                {
                    return ctor.Invoke(null);
                }
                if (ps.Length == 1 && ps[0].IsDefined(typeof(ParamArrayAttribute), false))
                {
                    return ctor.Invoke(new object[] { Array.CreateInstance(ps[0].ParameterType.GetElementType(), 0) });
                }
            }
            return null;
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return type.Assembly == typeof(Object).Assembly || type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>References into the copied hierarchy point at the copies; arrays and lists are new containers.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // Other reference values, such as instances of [Serializable] plain classes, are
            // shared with the original here, whereas Unity's Instantiate gives the copy its own
            // instances of such fields.
            return value;
        }
    }
}
