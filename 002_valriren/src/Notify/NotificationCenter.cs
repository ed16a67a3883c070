using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Notify
{
    /// <summary>
    /// One posted notification: who posted it, its name and what it carries.
    /// </summary>
    public class Notification
    {
        public Component sender;
        public string name;
        public object data;

        public Notification(Component sender, string name, object data)
        {
            this.sender = sender;
            this.name = name;
            this.data = data;
        }
    }

    /// <summary>
    /// Notifications by name: an observer names a method of its own (public or not, taking the
    /// Notification or nothing), and each notification of that name posted afterwards calls it,
    /// in the order observers were added. Observers that are destroyed Unity objects are dropped.
    /// </summary>
    public static class NotificationCenter
    {
        private class Observer
        {
            public object target;
            public string method;
        }

        private static readonly Dictionary<string, List<Observer>> s_observers = new Dictionary<string, List<Observer>>();

        public static void AddObserver(object observer, string name, string method)
        {
            List<Observer> list;
            if (!s_observers.TryGetValue(name, out list))
            {
                list = new List<Observer>();
                s_observers.Add(name, list);
            }
            list.Add(new Observer { target = observer, method = method });
        }

        /// <summary>
        /// Removes every method of the observer for the name.
        /// </summary>
        public static void RemoveObserver(object observer, string name)
        {
            List<Observer> list;
            if (s_observers.TryGetValue(name, out list))
            {
                list.RemoveAll(o => o.target == observer);
            }
        }

        public static void PostNotification(Component sender, string name, object data = null)
        {
            List<Observer> list;
            if (!s_observers.TryGetValue(name, out list))
            {
                return;
            }

            Notification notification = new Notification(sender, name, data);
            // A copy, since an observer may add or remove observers while it is called.
            foreach (Observer observer in list.ToArray())
            {
                Object unityObject = observer.target as Object;
                if (observer.target is Object && unityObject == null)
                {
                    list.Remove(observer);
                    continue;
                }

                MethodInfo method = observer.target.GetType().GetMethod(observer.method,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null)
                {
                    Debug.LogWarning("NotificationCenter: " + observer.target.GetType() + " has no method " + observer.method);
                    continue;
                }
                method.Invoke(observer.target, method.GetParameters().Length == 1 ? new object[] { notification } : null);
            }
        }
    }

    public static class NotifyUtil
    {
        /// <summary>
        /// True when both components are on the same game object.
        /// </summary>
        public static bool IsInSameGameObject(Component a, Component b)
        {
            return a != null && b != null && a.gameObject == b.gameObject;
        }
    }
}
