/*
 * Builds the pathfinding navmesh for a tile-map level on top of the Recast graph. ScanInternal
 * sets fixed Recast settings and bounds taken from the tile map. It then creates temporary scene
 * meshes: collider quads for static obstacles first, then flat quads for every open tile that
 * those colliders do not cover. Only the quads are rasterized by the base scan, and all temporary
 * objects are destroyed afterwards. The other public methods answer tile-index, position and
 * reachability queries against the tile map and the built navmesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using Pathfinding.Serialization.JsonFx;

namespace valriren
{
    [JsonOptIn]
    [SerializeField]
	public class RhombusGridGraph : RecastGraph {
        /// <summary>
        /// Cache for the tileMap property; filled on first successful lookup.
        /// </summary>
        private tk2dTileMap m_tileMap = null;
		public Matrix4x4 m_logicMatrix;   
		public Vector3 m_Scale = Vector3.one;  
        public Vector3 m_startPos = Vector3.zero;  
		public bool m_bDrawGridLine = false;
        public override void Awake()
        {
            // Map data is only initialised when the active pathfinder is a MovePathAstar; any
            // other type leaves Awake doing nothing.
            MovePathAstar helpManAstar = AstarPath.active as MovePathAstar;
            if (null == helpManAstar)
            {
                return;
            }
            helpManAstar.initMapData();
        }

        public bool GetNearestCell(Vector3 position, int cellSize, ref int x, ref int y)
        {
            // Projects the world position onto the tile map's plane by folding z into y, so tile
            // lookup works on x and (y - z).
            Vector3 relativePos = Vector3.zero;
            relativePos.x = position.x;
            relativePos.y = position.y - position.z;
            int posx = 0;
            int posy = 0;
            tileMap.GetTileAtPosition(relativePos, out posx, out posy);

            // Shifts by half a tile and clamps into the map, so out-of-range positions snap to an
            // edge cell; e.g. posx 7 with cellSize 2 gives 6.5 / 2 = 3.25, truncated to 3, and
            // posx 0 clamps -0.5 up to 0.
            float cellsx = Mathf.Clamp(posx - 0.5f, 0, this.tileMap.width - 1);
            float cellsz = Mathf.Clamp(posy - 0.5f, 0, this.tileMap.height - 1);

            x = (int)(cellsx / cellSize);
            y = (int)(cellsz / cellSize);

            // Always reports success; the clamping above means some cell is always produced.
            return true;
        }

        /// <summary>
        /// Must run before initObstacleMesh, whose downward raycasts on layer 17 only see the
        /// colliders built here.
        /// </summary>
        private void initStaticObjObstacleMesh()
        {
            SwitchableObstacle[] arrObstacle = GameObject.FindObjectsOfType<SwitchableObstacle>();
            for (int i = 0; i < arrObstacle.Length; ++i)
            {
                bool isStatic = arrObstacle[i].checkStatic();
                if (!isStatic)
                    continue;
                List<Vector3> vectices = new List<Vector3>();
                List<int> trangles = new List<int>();
                Vector3[] colliderPos = arrObstacle[i].getObstacleList();
                for (int j = 0; j < colliderPos.Length; ++j)
                {
                    // Lifts each point 5 units so the collider sits above the walkable quads and
                    // is hit first by the raycast from y = 10.
                    vectices.Add(colliderPos[j] + 5 * Vector3.up);
                }
                // The two triangles use points 0 to 3 only, so each obstacle list is treated as a
                // four-corner quad.
                trangles.Add(2); trangles.Add(1); trangles.Add(0);
                trangles.Add(3); trangles.Add(2); trangles.Add(0);
                buildColliderMesh(vectices, trangles, "staticObstacleMesh:" + arrObstacle[i].gameObject.name);

                // Clearing is harmless because buildMesh copies the lists into arrays with
                // ToArray.
                vectices.Clear();
                trangles.Clear();
            }
        }

        private void initObstacleMesh()
        {
            int col = this.tileMap.width;
            int row = this.tileMap.height;
            float d = 48;
            List<Vector3> vectices = new List<Vector3>();
            List<int> trangles = new List<int>();
            int meshCount = 0;
            for (int y = 0; y < row; ++y)
            {
                for (int x = 0; x < col; ++x)
                {
                    if (!this.tileMap.IsObstacle(x, y))
                    {
                        // Converts the tile position to logic space and fixes the height at 10,
                        // above both the quads and the lifted obstacle colliders.
                        Vector3 nPos = AstarUtil.GameToLogicPos(tileMap.GetTilePosition(x, y));
                        nPos.y = 10;
                        // Layer 17 is the layer buildColliderMesh puts static-obstacle colliders
                        // on, so open tiles under such an obstacle get no walkable quad.
                        int layerNumber = 1 << 17;
                        if (Physics.Raycast(nPos, Vector3.down, Mathf.Infinity, layerNumber))//如果该位置有障碍物
                            continue;
                        int ccount = vectices.Count;
                        // Four corners of a d-sided square centred on the tile; two triangles
                        // (2,1,0) and (2,3,1) cover it.
                        vectices.Add(nPos + new Vector3(-0.5f, 0, -0.5f) * d);
                        vectices.Add(nPos + new Vector3(0.5f, 0, -0.5f) * d);
                        vectices.Add(nPos + new Vector3(-0.5f, 0, 0.5f) * d);
                        vectices.Add(nPos + new Vector3(0.5f, 0, 0.5f) * d);

                        trangles.Add(ccount + 2);
                        trangles.Add(ccount + 1);
                        trangles.Add(ccount + 0);

                        trangles.Add(ccount + 2);
                        trangles.Add(ccount + 3);
                        trangles.Add(ccount + 1);
                        meshCount++;
                    }
                    // Flushes a mesh every 4096 quads (16384 vertices, within a 16-bit index
                    // buffer) and at the last cell, which also builds a mesh when nothing is
                    // pending.
                    if (meshCount % 4096 == 0 && meshCount > 0 || (row - 1 == y && col - 1 == x))
                    {
                        meshCount = 0;
                        buildMesh(vectices, trangles, "TerrainBit", 15);
                        vectices.Clear();
                        trangles.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Every object made by buildMesh is recorded here so clearGraphList can remove them after
        /// the scan.
        /// </summary>
        List<GameObject> m_GraphSceneList = new List<GameObject>();
        public tk2dTileMap tileMap
        {
            get
            {
                if (null == this.m_tileMap)
                {
                    // Picks the first tk2dTileMap whose GameObject is named "TileMap"; if none
                    // exists it returns null and searches again on the next access.
                    tk2dTileMap[] allTms = GameObject.FindObjectsOfType<tk2dTileMap>();
                    for (int i = 0; i < allTms.Length; i++)
                    {
                        if ("TileMap" == allTms[i].gameObject.name)
                        {
                            this.m_tileMap = allTms[i];
                            break;
                        }
                    }
                }
                return this.m_tileMap;
            }
        }

        GameObject buildColliderMesh(List<Vector3> vectices, List<int> trangles, string name)
        {
            // Collider meshes go on layer 17, outside the scan mask, so they block tiles but are
            // never rasterized as walkable.
            GameObject go = buildMesh(vectices, trangles, name + "collider", 17);
            go.AddComponent<MeshCollider>();
            return go;
        }

        /// <summary>
        /// The object stays at the origin because vertices are already in logic-space coordinates.
        /// </summary>
        GameObject buildMesh(List<Vector3> vectices, List<int> trangles, string objName = "TerrainBit", int layerID = 15) //15 == PathFindCollider
        {
            Mesh mesh = new Mesh();
            GameObject go = new GameObject(objName);
            go.layer = layerID;
            mesh.vertices = vectices.ToArray();
            mesh.triangles = trangles.ToArray();
            go.transform.position = Vector3.zero;
            go.AddComponent<MeshFilter>().mesh = mesh;
            go.AddComponent<MeshRenderer>();
            m_GraphSceneList.Add(go);
            return go;
        }

        public int getAreaID(Vector3 pos)
        {
            Vector3 requestPos = AstarUtil.GameToLogicPos(pos);
            // Returns -1 when the logic-space point has no nearby MeshNode, otherwise the node's
            // connected-area ID.
            Pathfinding.MeshNode node = PointOnNavmesh(requestPos, NNConstraint.Default) as Pathfinding.MeshNode;
            if (node == null)
                return -1;
            return (int)node.Area;
        }

        public bool isReachable(Vector3 posA, Vector3 posB)
        {
            int areaA = getAreaID(posA);
            int areaB = getAreaID(posB);
            // Points off the navmesh are treated as unreachable; otherwise two points are
            // reachable when they share an area.
            if (0 > areaA || 0 > areaB)
                return false;
            return areaA == areaB;
        }

        public bool isGrowable(int x, int y)
        {
            bool isCanBuild = isWalkable(x, y);
            return isCanBuild;
        }

        public int getNodeIndex(int x, int y)
        {
            // Row-major index: width 10, cell (3,2) gives 2 * 10 + 3 = 23.
            return y * tileMap.width + x;
        }

        public bool isWalkable(int x, int y)
        {
            return !this.tileMap.IsObstacle(x, y);
        }

        public tk2dTileMap.TileState getObstacleMsg(int x, int y)
        {
            return tileMap.GetObstacleMsg(x, y);
        }

        public Int3 GetRhombusNodePosition(int index, int yOffset)
        {
            int x;
            // Inverse of getNodeIndex: width 10, index 23 gives z = 2 and x = 3, then the cell
            // centre (3.5, yOffset * 0.001, 2.5) goes through the graph matrix.
            int z = Math.DivRem(index, tileMap.width, out x);
            Int3 vec = (Int3)matrix.MultiplyPoint3x4(new Vector3(x + .5f, yOffset * 0.001f, z + .5f));
            return vec;
        }

        public Vector3 GetNodePositionV3(int x, int y)
        {
            int index = y * tileMap.width + x;
            // Negative indices and tiles rejected by isRationalTile yield Vector3.zero rather than
            // a tile position.
            if (0 > index || !tileMap.isRationalTile(x, y))
                return Vector3.zero;
            return tileMap.GetTilePosition(x, y);
        }

        void clearGraphList()
        {
            for (int i = 0; i < m_GraphSceneList.Count; ++i)
            {
                // Uses DestroyImmediate in the editor, where scans can run outside play mode, and
                // deferred Destroy at runtime.
                if (Application.isEditor)
                    GameObject.DestroyImmediate(m_GraphSceneList[i]);
                else
                    GameObject.Destroy(m_GraphSceneList[i]);
            }
            m_GraphSceneList.Clear();
        }
        
        public override void OnDrawGizmos(bool drawNodes)
        {
            if (!drawNodes)
            {
                return;
            }

            // Node data is in logic space, so gizmos are drawn through the logic-to-game matrix,
            // which is reset to identity at the end.
            Gizmos.matrix = AstarUtil.LogicToGameMtx;
            Gizmos.color = Color.white;
            Bounds bounds = this.forcedBounds;
            Gizmos.DrawWireCube(bounds.center, this.forcedBounds.size);
            PathHandler debugData = AstarPath.active.debugPathData;
            PathNode debugPathNode = null;

            GraphNodeDelegateCancelable del = delegate(GraphNode _node)
            {
                TriangleMeshNode node = _node as TriangleMeshNode;
                // With search-tree debugging, nodes in the last path's tree draw a line to their
                // parent, and outlines of nodes outside it fade to 10% alpha.
                if (AstarPath.active.showSearchTree && debugData != null)
                {
                    bool inSearchTree = NavGraph.InSearchTree(node, AstarPath.active.debugPath);
                    if (inSearchTree && showNodeConnections)
                    {
                        debugPathNode = debugData.GetPathNode(node);
                        if (debugPathNode.parent != null)
                        {
                            Gizmos.color = NodeColor(node, debugData);
                            Gizmos.DrawLine(node.position, debugData.GetPathNode(node).parent.node.position);
                        }
                    }
                    if (showMeshOutline)
                    {
                        Gizmos.color = (!node.Walkable) ? AstarColor.UnwalkableNode : NodeColor(node, debugData);
                        if (!inSearchTree)
                        {
                            Gizmos.color *= new Color(1f, 1f, 1f, 0.1f);
                        }
                        Gizmos.DrawLine(node.GetVertex(0), node.GetVertex(1));
                        Gizmos.DrawLine(node.GetVertex(1), node.GetVertex(2));
                        Gizmos.DrawLine(node.GetVertex(2), node.GetVertex(0));
                    }
                }
                else
                {
                    if (showNodeConnections)
                    {
                        Gizmos.color = NodeColor(node, null);
                        for (int i = 0; i < node.connections.Length; i++)
                        {
                            // Each connection line stops 60% of the way to the neighbour, so
                            // paired directions stay distinguishable.
                            Gizmos.DrawLine(node.position, Vector3.Lerp(node.connections[i].position, node.position, 0.4f));
                        }
                    }
                    if (showMeshOutline)
                    {
                        Gizmos.color = (!node.Walkable) ? AstarColor.UnwalkableNode : NodeColor(node, debugData);
                        Gizmos.DrawLine(node.GetVertex(0), node.GetVertex(1));
                        Gizmos.DrawLine(node.GetVertex(1), node.GetVertex(2));
                        Gizmos.DrawLine(node.GetVertex(2), node.GetVertex(0));
                    }
                }
                return true;
            };
            GetNodes(del);
            Gizmos.matrix = Matrix4x4.identity;
        }

        public Rect getWorldRect()
        {
            Rect rcValue = new Rect();
            int rectwh = 32;
            int posOffset = 16;
            // Uses the sum of both map dimensions, e.g. width 10 and height 6 give len 16, a 512
            // by 256 rect at (-192, -256).
            int len = tileMap.width + tileMap.height;
            rcValue.width = len * rectwh;
            rcValue.height = len * posOffset;
            rcValue.x = -tileMap.height * rectwh;
            rcValue.y = -len * posOffset;
            return rcValue;
        }

        public override IEnumerable<Progress> ScanInternal()
		{
            // The far-corner tile position sets the bounds' extent; depth is forced to 400, and
            // the centre sits at half the extent on z = 0 before conversion to logic space.
            Vector3 size = tileMap.GetTilePosition(tileMap.width - 1, tileMap.height - 1);
            size.z = 400;
            Vector3 center = size / 2;
            center.z = 0;
			forcedBoundsCenter 		= AstarUtil.GameToLogicPos(center) ;
			forcedBoundsSize 		= AstarUtil.GameToLogicDir(size) ;
			rasterizeMeshes 		= true;
			nearestSearchOnlyXZ 	= true;
			colliderRasterizeDetail = 10;
			showNodeConnections = false;  
            characterRadius = 20;
            minRegionSize = 45;
			useTiles = false;
			maxEdgeLength = 4096; 
			contourMaxError = 4;
			editorTileSize = 20;
			cellSize = 15;
			cellHeight = 0.01f;
			walkableClimb = 0.5f;
			walkableHeight = 2;
			maxSlope = 90;
            // Only layer 15, the walkable quads from buildMesh, is rasterized by the base scan.
            mask = (1 << 15);//15 == PathFindCollider

            // Static colliders must exist before initObstacleMesh raycasts, and both must exist
            // before base.ScanInternal rasterizes the scene.
            initStaticObjObstacleMesh();
            initObstacleMesh();
            foreach (var p in base.ScanInternal())
            {
                yield return p;
			}

            AstarPathManager helpManager = AstarPath.active.GetComponent<AstarPathManager>();
            if (null == helpManager)
                UniLog.LogError("AstarPathManager is null ");
            
            // Runs after the base scan has consumed the meshes, removing every temporary object
            // created for it.
            clearGraphList();
		}
	}
}
