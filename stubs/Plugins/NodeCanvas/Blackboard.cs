// Stand-in for NodeCanvas's Blackboard: keeps the graph variables by name.
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas
{
    public class Blackboard : MonoBehaviour
    {
        private Dictionary<string, object> m_variables = new Dictionary<string, object>();

        public void SetDataValue(string name, object value)
        {
            m_variables[name] = value;
        }

        /// <summary>
        /// A missing name, or a value of another type, gives the type's default.
        /// </summary>
        public T GetDataValue<T>(string name)
        {
            object value;
            if (name != null && m_variables.TryGetValue(name, out value) && value is T)
            {
                return (T)value;
            }
            return default(T);
        }
    }
}
