using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// A path laid out in the level as a list of points (a convoy's way, for example).
    /// </summary>
    public class UGTweenPath : MonoBehaviour
    {
        public string pathName = string.Empty;
        public Color pathColor = Color.cyan;
        public List<Vector3> nodes = new List<Vector3>();

        void OnDrawGizmosSelected()
        {
            Gizmos.color = pathColor;
            for (int i = 1; i < nodes.Count; i++)
            {
                Gizmos.DrawLine(nodes[i - 1], nodes[i]);
            }
        }
    }
}
