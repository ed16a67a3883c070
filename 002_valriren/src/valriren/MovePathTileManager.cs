using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The level's register of moving units (MovePath) that want to hear of changes to the tiles
    /// they walk on; AstarUtil.GetTileManager finds it in the level.
    /// </summary>
    public class MovePathTileManager : MonoBehaviour
    {
        private readonly List<MovePath> m_listeners = new List<MovePath>();

        /// <summary>
        /// Registers the path and gives its listener id, its place in the register.
        /// </summary>
        public int addListener(MovePath listener)
        {
            m_listeners.Add(listener);
            return m_listeners.Count - 1;
        }
    }
}
