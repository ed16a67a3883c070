// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask, and the layer names (Unity's built-in ones, then the project's in the order first asked for).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>The layer of a name; a name that is not built in gets the next free user layer (8 to 31), -1 when none is left.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = s_Names.IndexOf(layerName);
            if (index >= 0)
            {
                return index;
            }
            if (string.IsNullOrEmpty(layerName) || s_Names.Count >= 32)
            {
                return -1;
            }
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }
}
