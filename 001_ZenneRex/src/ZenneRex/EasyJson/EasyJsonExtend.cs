using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// Once registered, EasyJson writes every object that has a public SaveToJson(EasyJsonWriter)
    /// method through that method instead of through its members. Reading is not changed.
    /// </summary>
    public static class EasyJsonExtend
    {
        private static readonly ConcurrentDictionary<Type, MethodInfo> _saveMethods = new ConcurrentDictionary<Type, MethodInfo>();

        internal static bool IsRegistered { get; private set; }

        public static void RegisterExtendController()
        {
            IsRegistered = true;
        }

        internal static MethodInfo GetSaveToJson(Type type)
        {
            return _saveMethods.GetOrAdd(type, t => t.GetMethod("SaveToJson", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(EasyJsonWriter) }, null));
        }
    }
}
