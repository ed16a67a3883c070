using System;

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using Pathfinding;
using Pathfinding.Util;
using SimulatorNS = Pathfinding.RVO.Simulator;
using RWall = Pathfinding.RVO.ObstacleVertex;
using RVOSimulator = Pathfinding.RVO.RVOSimulator;
using RVOAgentType = Pathfinding.RVO.RVOAgentType;
using DWORD = System.UInt32;

namespace valriren
{
    [DisallowMultipleComponent]
    public class SwitchableObstacle : MonoBehaviour
    {
        public enum ObstacleType
        {
            OT_Auto,			    // 自动
            OT_Manual_Static,       // 静态
            OT_Manual_Dynamic		// 动态
        };
        /** 障碍形状 */
        public enum ObstacleShapeType
        {
            OST_Cube = 1,       // 方形
            OST_Rhombus = 2     // 菱形
        };
        public ObstacleType m_ObstacleType = ObstacleType.OT_Auto;

        //是否静态障碍
        [HideInInspector]
        [SerializeField]
        private bool m_isStaticObstacle = true;
        public ObstacleShapeType m_ShapeType = ObstacleShapeType.OST_Cube;
        public Vector2 m_size = new Vector2(100f, 100f);
        public Vector2 m_center = Vector2.zero;
        private Vector2 m_currentSize;

        private Vector3[] obstacleList  = new Vector3[8];
        private Vector3 m_V3Center;

        //navimesh动态障碍
        GamNavMeshCut m_NavMeshCut = null;

        //rvo动态障碍
        private RVOSimulator m_RVOSimulator = null;
        private int m_RVOID = -1;

        public bool checkStatic()
        {
            if (Application.isEditor)
            {
                switch (m_ObstacleType)
                {
                    case ObstacleType.OT_Auto:
                        BaseUnit unit = this.GetComponent<BaseUnit>();
                        if (null == unit)
                        {
                            m_isStaticObstacle = true;
                        }
                        else
                        {
                            m_isStaticObstacle = false;
                        }
                        break;
                    case ObstacleType.OT_Manual_Dynamic:
                        m_isStaticObstacle = false;
                        break;
                    case ObstacleType.OT_Manual_Static:
                        m_isStaticObstacle = true;
                        break;
                    default:
                        break;
                }
            }
	        
	        return m_isStaticObstacle;
        }

        private Vector2 currentSize
        {
            get {
                if (m_ShapeType == ObstacleShapeType.OST_Cube)
                {
                    m_currentSize = m_size;
                    m_currentSize.y *= 2f;
                    return m_currentSize;
                }
                else
                {
                    return m_size;
                }
            }
        }

        public Vector3[] getObstacleList()
        {
            initObstacleList();
            return obstacleList;
        }

        void Awake()
        {
            m_RVOSimulator = AstarUtil.getRVOSimulator();
            m_V3Center = AstarUtil.GameToLogicPos(new Vector3(m_center.x, m_center.y, 0f));
        }

        void OnEnable()
        {
            if (!m_isStaticObstacle)
            {
                initNavMeshCut();
                initRvoObstacle();
            }
        }

        void OnDisable()
        {
            if (m_isStaticObstacle)
                return;

            if (null != m_NavMeshCut)
            {
                m_NavMeshCut.enabled = false;
            }

            if (-1 != m_RVOID)
            {
                m_RVOSimulator.GetSimulator().RemoveActiveObstacle(m_RVOID);
            }
        }

        private void initNavMeshCut()
        {
            if (null == m_NavMeshCut)
            {
                m_NavMeshCut = NGUITools.AddMissingComponent<GamNavMeshCut>(this.gameObject);
            }
            m_NavMeshCut.type = Pathfinding.NavmeshCut.MeshType.Rectangle;
            m_NavMeshCut.rectangleSize = currentSize;
            m_NavMeshCut.height = 40f;
            m_NavMeshCut.center = m_V3Center;
            m_NavMeshCut.updateDistance = 10;
            m_NavMeshCut.cutsAddedGeom = true;
            m_NavMeshCut.useRotation = false;
            if (m_ShapeType == ObstacleShapeType.OST_Cube)
            {
                m_NavMeshCut.useRotation = true;
                m_NavMeshCut.angleRotation = cubeAngle;
            }
            m_NavMeshCut.enabled = true;
            m_NavMeshCut.ForceUpdate();
        }

        private static readonly Vector3 cubeAngle = new Vector3(0f, 45f, 0f);

        private void initObstacleList()
        {
            m_V3Center = AstarUtil.GameToLogicPos(new Vector3(m_center.x, m_center.y, 0f));
            Vector3 pos = AstarUtil.GameToLogicPos(transform.position) + m_V3Center;
            Vector2 size = currentSize / 2f;

            Matrix4x4 matrix = Matrix4x4.identity;
            if (m_ShapeType == ObstacleShapeType.OST_Cube)
            {
                Quaternion q = new Quaternion();
                q.eulerAngles = cubeAngle;
                matrix.SetTRS(Vector3.zero, q, Vector3.one);
            }

            Vector3 leftUp = matrix.MultiplyPoint3x4(new Vector3(-size.x, 0f, size.y));
            Vector3 rightUp = matrix.MultiplyPoint3x4(new Vector3(size.x, 0f, size.y));
            Vector3 rightDown = matrix.MultiplyPoint3x4(new Vector3(size.x, 0f, -size.y));
            Vector3 leftDown = matrix.MultiplyPoint3x4(new Vector3(-size.x, 0f, -size.y));

            if (obstacleList.Length != 8)
            {
                obstacleList = new Vector3[8];
            }

            obstacleList[7] = pos + leftDown;
            obstacleList[6] = pos + leftUp;

            obstacleList[5] = pos + leftUp;
            obstacleList[4] = pos + rightUp;

            obstacleList[3] = pos + rightUp;
            obstacleList[2] = pos + rightDown;

            obstacleList[1] = pos + rightDown;
            obstacleList[0] = pos + leftDown;
        }

        private void initRvoObstacle()
        {
            initObstacleList();
            m_RVOID = m_RVOSimulator.GetSimulator().AddActiveObstacle(obstacleList);
        }

        void OnDrawGizmos()
        {
            if (Application.isPlaying && m_isStaticObstacle)
                return;

            Gizmos.matrix = AstarUtil.LogicToGameMtx;
            Gizmos.color = !this.enabled ? Color.yellow / 4 : Color.yellow;

            initObstacleList();

            for (int i = 0; i < obstacleList.Length; i++)
            {
                Gizmos.DrawLine(obstacleList[i], obstacleList[(i + 1) % obstacleList.Length]);
            }

            Gizmos.matrix = Matrix4x4.identity;
        }

    }
}
