/*
 * Stores a copy of serialized graph bytes, then loads that copy into the pathfinding graphs.
 * cacheData must run before initMapData, which deserializes the copy and then lets any attached
 * MovePathRvoNavMesh run its post-scan step.
 */
using Pathfinding;

using UnityEngine;

namespace valriren {
    /// <summary>
    /// 离线服务器动态加载地图模块
    /// </summary>
    public class MovePathAstar : AstarPath {
        [SerializeField] byte[] m_MapGraphData;

        public MovePathAstar() : base() {
        }

        public void cacheData(byte[] MapGraphData) {
            // Cloned, so later writes to the caller's array leave the cached data unchanged.
            m_MapGraphData = MapGraphData.Clone() as byte[];

            long byteSum = 0;

            for (int i = 0; i < m_MapGraphData.Length; i++) {
                byteSum += m_MapGraphData[i];
            }

            UniLog.LogWarning("cacheData astarData:" + byteSum);
        }

        public void initMapData() {
            astarData.DeserializeGraphs(m_MapGraphData);

            MovePathRvoNavMesh rvoNavMesh = GetComponent<MovePathRvoNavMesh>();

            if (null != rvoNavMesh) {
                rvoNavMesh.OnLatePostScan();
            }
        }
    }
}
