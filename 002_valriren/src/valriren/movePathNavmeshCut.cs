/*
 * Navmesh cut placed at MovePath.rvoCenter(), converted to game coordinates, when a MovePath is on
 * the same object, and at the transform position otherwise.
 */
using Pathfinding;
using Pathfinding.ClipperLib;
using Pathfinding.Util;
using UnityEngine;


namespace valriren {
    /// <summary>
    /// 用于替代NavmeshCut,解决裁剪算法性能问题
    /// </summary>
    public class MovePathNavmeshCut : GamNavMeshCut {
        MovePath m_movePath;

        MovePath MovePath {
            get {
                return m_movePath;
            }
        }

        public override Vector3 GamePosition {
            get {
                if (null != MovePath) {
                    return AstarUtil.LogicToGamePos(MovePath.rvoCenter());
                }

                return traCach.position;
            }
        }

        /// <summary>
        /// base.Awake caches the transform used by the fallback. m_movePath is looked up only here,
        /// so a MovePath added later is not picked up.
        /// </summary>
        public override void Awake() {
            base.Awake();
            m_movePath = GetComponent<MovePath>();
        }
    }
}
