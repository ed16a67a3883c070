/*
 * Converts points and directions between game space and the A* logic space with a fixed
 * scale-and-rotation matrix pair, and wraps queries against the active A* graph: area lookup,
 * nearest walkable point, nearest node and the RVO simulator. Public helpers take game-space
 * positions and convert before and after querying; only the two-argument getNearestWalkPos works
 * in logic space. Scene objects are found lazily and cached in static fields. It also holds RVO
 * layer and grouping constants, a node edge-width check, ID packers and a colour list converter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using Pathfinding;
using Pathfinding.RVO;

namespace valriren
{
	public class AstarUtil : MonoBehaviour
	{
		// Rvo：
		public static RVOLayer	TerrestrialUnit = RVOLayer.Layer10;	// 陆上单位
		public static RVOLayer	SkyUnit			= RVOLayer.Layer11;	// 飞行单位
		public static RVOLayer	MapObstacle		= RVOLayer.DefaultObstacle;	// 地图障碍
		public static RVOLayer	NullUnit1		= RVOLayer.Layer30;	// 占空碰撞单位1
		public static RVOLayer	NullUnit2		= RVOLayer.Layer29;	// 占空碰撞单位2	
	
		public static readonly bool StabilizeTeam = true;
		public static readonly bool TouchBuddyStop = true;

		public static readonly Vector2 GroupMaxSize = new Vector2( 1000.0f, 1000.0f );
		public static readonly float GroupSideRatio = 6.4f;
		public static readonly float GroupUnitAreaRatio = 5.0f;

		public static readonly float UnitMinRaidus = 40.1f;

        private static tk2dTileMap   m_tileMap = null;
		private static MovePathTileManager m_movePathTileMgr = null;

		/// <summary>
		/// Exact inverse of the logic-to-game matrix below, so a round trip returns the input up to
		/// float error.
		/// </summary>
		static private readonly Matrix4x4 m_GameToLogicMtx = (Matrix4x4.Scale(new Vector3( 1, 0.5f, 1 ))
			   	* Matrix4x4.TRS( Vector3.zero, Quaternion.Euler(45, 270, 270), Vector3.one )
				).inverse;

		/// <summary>
		/// Rotates by Euler(45, 270, 270), then halves y.
		/// </summary>
		static private readonly Matrix4x4 m_LogicToGameMtx = Matrix4x4.Scale( new Vector3( 1, 0.5f, 1 ) ) 
				* Matrix4x4.TRS( Vector3.zero, Quaternion.Euler(45, 270, 270), Vector3.one );

		static public Matrix4x4 GameToLogicMtx
		{
			get { return m_GameToLogicMtx; }
		}

		static public Matrix4x4 LogicToGameMtx
		{
			get { return m_LogicToGameMtx; }
		}

		static public Vector3 GameToLogicPos( Vector3 position )
		{
			return GameToLogicMtx.MultiplyPoint3x4( position );
		}

		static public Vector3 LogicToGamePos( Vector3 position )
		{
			return LogicToGameMtx.MultiplyPoint3x4( position );
		}

		/// <summary>
		/// MultiplyVector ignores translation; both matrices have none, so directions get the same
		/// rotation and y halving as points.
		/// </summary>
		static public Vector3 GameToLogicDir( Vector3 dir )
		{
			return GameToLogicMtx.MultiplyVector( dir );
		}

		static public Vector3 LogicToGameDir( Vector3 dir )
		{
			return LogicToGameMtx.MultiplyVector( dir );
		}

		/// <summary>
		/// Logic positions are flattened by dropping y; game positions below by dropping z.
		/// </summary>
		static public Vector3 Logic2DPos( Vector3 pos )
		{
			pos.y = 0; 
			return pos;	
		}
			
		static public Vector3 Game2DPos( Vector3 pos )
		{
			pos.z = 0; 
			return pos;	
		}			

		/// <summary>
		/// Takes a game-space position. Returns 0 both when no pathfinder is active and when no
		/// nearest node exists.
		/// </summary>
		static public uint getAreaID( Vector3 position )
		{
			if( null == AstarPath.active )
			{
				return 0;
			}

			NNInfo info = AstarPath.active.GetNearest( GameToLogicPos( position ), NNConstraint.Default );
			if( null != info.node ) 
			{
				return info.node.Area;
			}
			return 0;
		}

		static public Vector3 getNearestWalkPos( Vector3 pos )
		{
			Vector3 sourcePos = pos;
			int areaID = (int)AstarUtil.getAreaID( sourcePos );
			// The area is looked up from the game position first, so the search stays in the
			// region the point already lies in.
			return LogicToGamePos( getNearestWalkPos( GameToLogicPos( sourcePos ), areaID ) );
		}

		/// <summary>
		/// Takes and returns logic-space positions. Only walkable nodes in the given area count,
		/// with no tag or distance limit; the result is the point clamped onto the node.
		/// </summary>
		static public Vector3 getNearestWalkPos( Vector3 sourcePos, int areaID )
		{
			NNConstraint nnConstraint = NNConstraint.Default;
			nnConstraint.area = areaID;
			nnConstraint.constrainTags = false;
			nnConstraint.constrainDistance = false;
			nnConstraint.constrainWalkability = true;
			nnConstraint.walkable = true;
			NNInfo info = GetRhomGraph().GetNearest(sourcePos, nnConstraint);

			Vector3 ret = info.clampedPosition;
			return ret;
		}

        static public tk2dTileMap GetTileMap()
        {
            // A null cache causes a new scene search on every call until an object named "TileMap"
            // is found.
            if ( null == m_tileMap )
            {
                tk2dTileMap[] maps = UnityEngine.Object.FindObjectsOfType<tk2dTileMap>();
                for (int i = 0; i < maps.Length; ++i )
                {
                    if ("TileMap" == maps[i].gameObject.name )
                    {
                        m_tileMap = maps[i];
                        break;
                    }
                }
            }
            return m_tileMap;
        }

		/// <summary>
		/// Returns the nearest node's centre rather than a clamped point, with no walkability
		/// constraint.
		/// </summary>
		static public Vector3 getNearestPos( Vector3 pos )
		{
			NNConstraint nnConstraint = NNConstraint.Default;
			NNInfo info = AstarPath.active.GetNearest(GameToLogicPos(pos), nnConstraint);
			return LogicToGamePos( (Vector3)info.node.position );
		}

		/// <summary>
		/// Null also when graph 0 is not a RhombusGridGraph.
		/// </summary>
		static public RhombusGridGraph GetRhomGraph()
		{
			if( null != AstarPath.active && null != AstarPath.active.graphs && AstarPath.active.graphs.Length> 0 )
				return AstarPath.active.graphs[0] as RhombusGridGraph;

			return null;
		}

		static public MovePathTileManager GetTileManager()
		{
			if ( null == m_movePathTileMgr)
			{
				m_movePathTileMgr = UnityEngine.Object.FindObjectOfType<MovePathTileManager>() as MovePathTileManager;
			}
			return m_movePathTileMgr;
		}

		static public RVOSimulator getRVOSimulator()
		{
			if( null == AstarPath.active )
				return null;

			return AstarPath.active.GetComponent<RVOSimulator>();
		}

		// 节点外接圆半径
		static public bool checkRaidus( TriangleMeshNode node, float radius )
		{
			// Nodes with three neighbours pass at once. Otherwise each edge shared with a
			// neighbour must be wider than 2*radius: with radius 40.1, an 80.2 edge fails.
			if( node.connections.Length == 3 )
			{
				return true;
			}

			for( int i = 0; i < node.connections.Length; ++i )
			{
				TriangleMeshNode nextNode = node.connections[i] as TriangleMeshNode;
				if( null != nextNode )
				{
					int sharedIndex = node.SharedEdge( nextNode );
					int nextIndex = ( sharedIndex + 1 )%node.GetVertexCount();
					if( Vector3.Distance( (Vector3)node.GetVertex( sharedIndex ), (Vector3)node.GetVertex( nextIndex ) ) <= 2*radius )
					{
						return false;
					}
				}
			}
			return true;
		}



		/// <summary>
		/// 1048575, used as the stride for three-part IDs.
		/// </summary>
		static public long max2Pow20 = (1 << 20) - 1;
		static public long makeID(int x, int y, int width)
		{
			// Row-major index: x=3, y=2, width=10 gives 23. y is widened first so the product
			// cannot overflow int.
			return x + (long)y * width;
		}

		static public long makeLongID( int x, int y )
		{
			// (1, 1) gives 2147483648. IDs stay distinct while 0 ≤ x < int.MaxValue.
			return x + y * (long)( int.MaxValue );
		}

		static public long makeLongID( int x, int y, int z )
		{
			// Distinct while each part lies in 0..1048574; (1, 1, 0) gives 1048576.
			return x + y * max2Pow20 + z * max2Pow20 * max2Pow20;
		}

		static public List<Color> ToColor( List<Color32> list )
		{
			// Null input yields null, not an empty list.
			if( null == list )
			{
				return null;
			}
			List<Color> newList = new List<Color>();
			for( int i = 0, cnt = list.Count; i < cnt; ++i )
			{
				newList.Add((Color)list[i]);
			}
			return newList;
		}
	}
}
