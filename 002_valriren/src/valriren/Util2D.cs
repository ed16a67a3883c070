/*
 * Static helpers for a 2D game built on 3D vectors. They cover distances in a logical plane where
 * y counts double and z acts as height, flattening vector math and random 2D paths. They also
 * convert between main camera, UI camera and screen, run point-in-polygon, overlap and segment
 * tests, and do visibility checks against the main camera's corners. Picking returns what lies
 * under a screen point by raycast with a sphere-cast fallback. Most methods are independent;
 * pickers, screen checks and touch positions depend on Camera.main.
 */
#pragma warning disable 219

using System;
using UnityEngine;

#pragma warning restore 219

namespace valriren
{
    public static class Util2D
    {
        /// <summary>
        /// Maximum cast length for mouseRayHitPosition only; the pickers take their own distance.
        /// </summary>
        public static float rayDistance = 1000f;

        public static Vector3 RandomUnitPosition(Vector3 pos, float range)
        {
            // The result's z is set to 0, not pos.z, so the returned point lies on the z = 0 plane
            // and is at most range from pos in x and y.
            Vector3 nextPos = PseudoRandom.insideUnitSphere*range+pos;

            nextPos.z = 0;
            return nextPos;
        }

        //根据两个坐标随机生成一条路径
        public static Vector3[] GenerateRandomPath2D(Transform from, Transform to,int pointCount)
        {
            // Missing transforms give null, the same result as a degenerate request in the
            // overload.
            if (from == null || to == null)
                return null; 
            
            return GenerateRandomPath2D(from.position, to.position, pointCount);
        }
		
		public static Vector3[] GenerateRandomPath2D(Vector3 from,Vector3 to,int pointCount)
        {
            // to is moved into from's depth before comparing, so endpoints that differ only in z
            // count as equal and yield null.
            to.z = from.z;
			// Example: from (0,0), to (10,0), pointCount 4 gives distance 10, fragment 10/4*0.5 =
			// 1.25 and an array of 6. The middle points sit at x = 1.25, 2.5, 3.75 and 5, each
			// shifted sideways by up to ±1.25, and the last point is (10,0).
			if (from==to || pointCount <= 0)
                return null;
			
			//起点与目标点的总距离
			float dis = Vector3.Distance (from, to);
            //路点数量 = 输入的路点数量 + 起点 + 目标点
            Vector3[] points = new Vector3[pointCount + 2];
            //每个点片段的长度
            float fragment = dis / pointCount * 0.5f;
            //设置随机范围（暂定为当前片段长度）
            float random = 1;
			//随机值
			float point1 = fragment * random;
            //添加起点与目标点坐标
            points[0] = from;
			// The endpoints are stored exactly; only the intermediate points get random offsets.
			points[pointCount + 1] = to;
            //当前朝向（单位矢量）
            Vector3 direction = (to - from).normalized;
            //向量叉积，获得一个与朝向垂直的平面的与direction垂直的向量
            Vector3 cross = Vector3.Cross (direction, new Vector3 (0, 0, 1));
			// cross is direction crossed with +z, a unit vector perpendicular to the path in the
			// xy plane, so each offset is purely sideways.
			for (int n=1;n<pointCount+1;++n)
			{
                //获取根据朝向分布的路点坐标
                points[n] = from + direction * fragment * n + cross * PseudoRandom.Range (-point1, point1);
			}
			return points;
		}
		
		/// <summary>
		/// Extension form; a null argument returns 0, which callers cannot tell apart from two
		/// coincident positions.
		/// </summary>
		public static float Distance2DLogic( this MonoBehaviour from,GameObject to )
		{
			if( from == null || to == null )
				return 0;
			
			return Util2D.Distance2DLogic( from.transform.position, to.transform.position );
		}
		
		public static float Distance2DLogic( this MonoBehaviour from, Vector3 to )
		{
			if( from == null)
				return 0;
			
			return Util2D.Distance2DLogic( from.transform.position, to );
		}
		
		/// <summary>
		/// The y difference is weighted by 2 (y² × 4). Example for (0,0,0) to (3,2,0): sqrt(9 + 16)
		/// = 5. Without skipZ each point's z is first subtracted from its y. So (0,0,0) to (0,3,1)
		/// compares y 0 with 2, giving sqrt(16) = 4; with skipZ it gives 6.
		/// </summary>
		public static float Distance2DLogic( Vector3 from, Vector3 to, bool skipZ=false )
		{
			if( skipZ ) {
				Vector3 tmp = to-from;
				
				return Mathf.Sqrt(tmp.x*tmp.x + tmp.y*tmp.y*4);
			} else {
				Vector3 fromPos = from;
				Vector3 toPos = to;

				fromPos.y -= fromPos.z;
				toPos.y -= toPos.z;

				Vector3 tmp = toPos-fromPos;

				return Mathf.Sqrt(tmp.x*tmp.x + tmp.y*tmp.y*4);
			}
		}

		/// <summary>
		/// Same metric as Distance2DLogic without the square root, for comparing against squared
		/// thresholds.
		/// </summary>
		public static float SqrDistance2DLogic( Vector3 from, Vector3 to, bool skipZ=false )
		{
			if( skipZ ) {
				Vector3 tmp = to-from;

				return tmp.x*tmp.x + tmp.y*tmp.y*4;
			} else {
				Vector3 fromPos = from;
				Vector3 toPos = to;
				
				fromPos.y -= fromPos.z;
				toPos.y -= toPos.z;

				Vector3 tmp = toPos-fromPos;

				return tmp.x*tmp.x + tmp.y*tmp.y*4;
			}
		}

		public static float SqrDistance2DLogic( GameObject from,GameObject to )
		{
			if( from == null || to == null )
				return 0;

            return Util2D.SqrDistance2DLogic(from.transform.position, to.transform.position);
        }

		public static float SqrDistance2DLogic( Transform from,Transform to )
		{
			if( from == null || to == null )
				return 0;
			
			return Util2D.SqrDistance2DLogic( from.position, to.position );
		}

		public static float Distance2DLogic( GameObject from,GameObject to )
		{
			if( from == null || to == null )
				return 0;

            return Util2D.Distance2DLogic(from.transform.position, to.transform.position);
        }

		/// <summary>
		/// Plain Euclidean xy distance with no y weighting and no z folding, so it differs from
		/// Distance2DLogic: (3,4) gives 5 here but sqrt(9 + 64) there.
		/// </summary>
		public static float Distance2D(Vector3 from, Vector3 to)
		{
			Vector3 pos = to - from;
			pos.z = 0;
			return pos.magnitude;
		}

		public static Vector3 Subtraction2D(Vector3 v1, Vector3 v2)
		{
			Vector3 tmp = v1 - v2;

			tmp.z = 0;
			return tmp;
		}

		public static Vector3 Add2D(Vector3 v1, Vector3 v2)
		{
			Vector3 tmp = v1 + v2;
			
			tmp.z = 0;
			return tmp;
		}

		/// <summary>
		/// Equal xy inputs give the zero vector, since Unity's normalized returns zero for
		/// near-zero vectors.
		/// </summary>
		public static Vector3 SubNormal2D(Vector3 v1, Vector3 v2)
		{
			Vector3 tmp = v1 - v2;
			
			tmp.z = 0;
			return tmp.normalized;
		}

		public static Vector3 GameWorldToUI(Vector3 pos)
		{
			Camera cam = UICamera.mainCamera;
			// The world point is projected to the screen through the main camera, then unprojected
			// through the UI camera.
			Vector3 uiPos = Camera.main.WorldToScreenPoint (pos);

			// The depth is the UI camera's distance from z = 0, so a UI camera facing along z
			// unprojects onto that plane.
			uiPos.z = Mathf.Abs(cam.transform.position.z);
			Vector3 worldPos = cam.ScreenToWorldPoint (uiPos);

			worldPos.z = 0;
			return worldPos;
		}

        //得到射线碰撞点击地图坐标
        public static Vector3 mouseRayHitPosition
        {
            get
            {
                if (Camera.main == null)
                    return Vector3.zero;

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;

                // The hit result is not checked; on a miss hitInfo keeps its default, so
                // Vector3.zero is returned, the same as with no camera. Each read also logs the
                // point.
                Physics.Raycast(ray, out hitInfo, rayDistance);
                UniLog.Log(hitInfo.point);
                return hitInfo.point;
            }
        }

        public static Vector3 touchPositionOnMap
        {
            get
            {
                if (Camera.main == null)
                    return Vector3.zero;

                Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                // Whatever depth the unprojection produced, z is replaced by the configured map
                // plane depth.
                p.z = SiegeConfig.ZofMap;
                return p;
            }
        }

        public static Vector3 touchPositionOnUI
        {
            get
            {
                // Chains the map-plane touch point through GameWorldToUI to get UI-camera
                // coordinates.
                return GameWorldToUI(touchPositionOnMap);
            }
        }

        /// <summary>
        /// Same as touchPositionOnMap but for a caller-supplied screen point instead of the mouse.
        /// </summary>
        public static Vector3 touchPositionOnMapX(Vector3 tp)
        {
            if (Camera.main == null)
                return Vector3.zero;

            Vector3 p = Camera.main.ScreenToWorldPoint(tp);

            p.z = SiegeConfig.ZofMap;
            return p;
        }	

    	/// <summary>
    	/// Even-odd test: it counts polygon edges crossed by a horizontal ray running right from
    	/// the point, and an odd count means inside. Horizontal edges are skipped, which also
    	/// avoids dividing by zero. The half-open y range stops a shared vertex being counted
    	/// twice. Example: square (0,0),(2,0),(2,2),(0,2) with point (1,1) crosses only the x = 2
    	/// edge, so count 1 means inside. An empty array returns false.
    	/// </summary>
    	public static bool IsPointInPolygon(Vector3[] polygon, Vector3 point)
    	{          
       		int count = 0;
        	int ic = 0;    
       		for (int i = 0; i < polygon.Length; i++)
        	{
				ic = (i + 1) % polygon.Length; 
 
				if (polygon[i].y != polygon[ic].y)
				{
					if ( (point.y >= polygon[i].y && point.y < polygon[ic].y) || 
					     (point.y >= polygon[ic].y && point.y < polygon[i].y))
					{
						if (point.x < (polygon[ic].x - polygon[i].x) * (point.y - polygon[i].y) / (polygon[ic].y - polygon[i].y) + polygon[i].x)
						{
							count++;
						}
					}
				}
          	}
            return count % 2 > 0;
        }

        public static bool IsOutScreen(Bounds bounds)
        {
            Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);

            // Both the bounds' min and max corners must lie inside the camera's corner polygon, so
            // partly visible bounds count as out.
            return ! ( IsPointInPolygon(corners, bounds.min) && IsPointInPolygon(corners, bounds.max) );
        }

        public static bool IsInScreen(Vector3 pos)
        {
            Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);

            return IsPointInPolygon(corners, pos);
        }

        public static bool IsInScreen( GameObject o )
        {
			// Requires a Renderer on the object. Unlike IsOutScreen this is an overlap test, so
			// partly visible objects count as in.
			return IsInScreen (o.GetComponent<Renderer>().bounds);
        }
		
		public static bool IsInScreen(Bounds b)
		{
			Vector3[] corners = NGUITools.GetWorldCorners(Camera.main);
			
			// corners[0] and corners[2] are treated as opposite corners of an axis-aligned
			// rectangle.
			return Overlaps(corners[0],corners[2],b.min,b.max);
		}
		
		public static bool Overlaps(Vector3 aMin,Vector3 aMax,Vector3 bMin,Vector3 bMax)
		{
			// Strict inequalities, so rectangles that only touch along an edge do not overlap.
			return bMax.x > aMin.x && bMin.x < aMax.x && bMax.y > aMin.y && bMin.y < aMax.y;
		}

        /// <summary>
        /// Bounding-box rejection first, then two straddle tests using cross products. Only
        /// strictly negative products reject, so touching or collinear contact counts as
        /// intersecting. Example: (0,0)-(2,2) against (0,2)-(2,0) gives products (-4)(-4) = 16 and
        /// 4·4 = 16, so true. z is dropped when the points pass to mult.
        /// </summary>
        public static bool Intersect(Vector3 aa, Vector3 bb, Vector3 cc, Vector3 dd)
        {
            if (Mathf.Max(aa.x, bb.x) < Mathf.Min(cc.x, dd.x))
            {
                return false;
            }

            if (Mathf.Max(aa.y, bb.y) < Mathf.Min(cc.y, dd.y))
            {
                return false;
            }

            if (Mathf.Max(cc.x, dd.x) < Mathf.Min(aa.x, bb.x))
            {
                return false;
            }

            if (Mathf.Max(cc.y, dd.y) < Mathf.Min(aa.y, bb.y))
            {
                return false;
            }

            if (mult(cc, bb, aa) * mult(bb, dd, aa) < 0)
            {
                return false;
            }

            if (mult(aa, dd, cc) * mult(dd, bb, cc) < 0)
            {
                return false;
            }

            return true;
        }

        public static GameObject PickObject(Vector2 screenPos, int layerMask)
        {
            return PickObject(Camera.main, screenPos, layerMask);
        }

        public static GameObject PickObject(Camera camera, Vector2 screenPos, int layerMask)
        {
            Ray ray = camera.ScreenPointToRay(screenPos);

            RaycastHit hitInfo;

            // Only layers in layerMask are hit, and the result is the hit collider's own
            // GameObject.
            if (Physics.Raycast(ray, out hitInfo,float.MaxValue, layerMask))
            {
                return hitInfo.collider.gameObject;
            }

            return null;
        }

        /// <summary>
        /// The exact ray is tried first; the wider sphere cast of radius range runs only when the
        /// ray misses.
        /// </summary>
        public static GameObject PickExactlyAndEasily(Vector2 screenPos, int layerMask ,float range = 30.0f)
        {
            GameObject go = PickByRaycast(screenPos, layerMask);

            if (go)
                return go;

            go = PickBySphereCast(screenPos, layerMask, range);

            if (go)
                return go;

            return null;
        }

        public static GameObject PickByRaycast(Vector2 screenPos, int layerMask,float distance = float.MaxValue)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPos);

            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, distance, layerMask))
            {
                return hitInfo.collider.gameObject;
            }

            return null;
        }

        public static GameObject PickBySphereCast(Vector2 screenPos, int layerMask ,float range = 30.0f,float distance = float.PositiveInfinity)
        {
            Ray ray = Camera.main.ScreenPointToRay(screenPos);

            RaycastHit hitInfo;

            // Unity's SphereCast does not report colliders that already overlap the sphere at the
            // ray origin.
            if (Physics.SphereCast(ray, range, out hitInfo, distance, layerMask))
            {
                return hitInfo.collider.gameObject;
            }

            return null;
        }


        public static T PickExactlyAndEasily<T>(Vector2 screenPos, int layerMask, float range = 30.0f) where T:Component
        {
            // If the ray hits an object lacking T, this still falls through to the sphere cast.
            T t = PickByRaycast<T>(screenPos, layerMask);

            if (t)
                return t;

            t = PickBySphereCast<T>(screenPos, layerMask, range);

            if (t)
                return t;

            return null;
        }

        public static T PickByRaycast<T>(Vector2 screenPos, int layerMask, float distance = float.MaxValue) where T : Component
        {
            // Only the first object hit is examined; a T on something farther along the ray is not
            // found.
            GameObject go = PickByRaycast(screenPos, layerMask, distance);

            if (go)
            {
                T t = go.GetComponent<T>();

                if (t)
                    return t;
            }

            return null;
        }

        public static T PickBySphereCast<T>(Vector2 screenPos, int layerMask, float range = 30.0f, float distance = float.PositiveInfinity) where T : Component
        {
            GameObject go = PickBySphereCast(screenPos, layerMask, range, distance);

            if (go)
            {
                T t = go.GetComponent<T>();

                if (t)
                    return t;
            }

            return null;
        }

        public static T PickObject<T>(Camera camera, Vector2 screenPos, int layerMask) where T : Component
        {
            GameObject go = PickObject(camera, screenPos, layerMask);

            if (go)
            {
                T t = go.GetComponent<T>();

                if (t)
                    return t;
            }

            return null;
        }

        static double mult(Vector2 a, Vector2 b, Vector2 c) {      
			// Cross product of (a − c) and (b − c); its sign tells which side of line c→a point b
			// lies on.
			return (a.x - c.x) * (b.y - c.y) - (b.x - c.x) * (a.y - c.y);     
		}

        public static tk2dTileMap GetTileMap()
        {
            // Only the first pathfinding graph is considered. Null results when there is no active
            // pathfinder, when there are no graphs, or when graphs[0] is not a RhombusGridGraph.
            if (AstarPath.active == null || AstarPath.active.graphs == null || AstarPath.active.graphs.Length == 0)
                return null;

            RhombusGridGraph grid = AstarPath.active.graphs[0] as RhombusGridGraph;

            if (grid == null)
                return null;

            return grid.tileMap;
        }
		
		public static Vector3 DepthZ(Vector3 sourcePos,int layer=0)
		{
			Vector3 pos = sourcePos;
			
			// Higher y gives larger z, and each layer step subtracts a whole unit, so layer
			// outweighs y while |y| < 10000. Example: y = 500, layer 1 gives 0.05 − 1 = −0.95.
			pos.z = sourcePos.y / 10000.0f - layer;
			return pos;
		}
    }
}
