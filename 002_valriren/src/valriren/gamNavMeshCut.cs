using System.Collections.Generic;
using Pathfinding;
using Pathfinding.ClipperLib;
using Pathfinding.Util;
using UnityEngine;

namespace valriren {
    /// <summary>
    /// 用于替代NavmeshCut,解决裁剪算法性能问题
    /// </summary>
    public class GamNavMeshCut : NavmeshCut {
        /// <summary>
        /// traCach also fills this lazily, in case it is read before Awake.
        /// </summary>
        Transform m_transfom;

        /// <summary>
        /// These Euler angles are read only when useRotation builds LogicTransformMtx.
        /// </summary>
        public Vector3 angleRotation;

        /// <summary>
        /// Reused on every call so that building the matrix allocates nothing.
        /// </summary>
        Quaternion m_currentRotation = new Quaternion();

        Matrix4x4 m_LogicTransformMtx = new Matrix4x4();

        protected Transform traCach {
            get {
                if (null == m_transfom) {
                    m_transfom = GetComponent<Transform>();
                }

                return m_transfom;
            }
        }

        public virtual Vector3 GamePosition {
            get {
                return traCach.position;
            }
        }

        private Vector3 LogicPosition {
            get {
                return AstarUtil.GameToLogicPos(GamePosition);
            }
        }

        public override void OnEnable() {
            // Cache the transform, which is faster than accessing it each time (not that important though)
            tr = transform;
            // An infinite last position makes any real position count as moved.
            lastPosition = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);

            // Define by script
            height = 40;

            // The cut is registered here, while removal is done in OnDisable; OnDestroy is empty,
            // so destroying the object adds no second cleanup.
            AddCut(this);
        }

        public void OnDisable() {
            base.OnDestroy();
        }

        public override void Awake() {
            m_transfom = GetComponent<Transform>();
        }

        public override void OnDestroy() {
        }

        /// <summary>
        /// lastPosition is stored as LogicPosition, so the distance is measured in logic space.
        /// Example: updateDistance 0.4 needs a squared move above 0.16.
        /// </summary>
        public override bool RequiresUpdate() {
            // Prevent unnecessary updates
            return wasEnabled != enabled || (wasEnabled && (LogicPosition - lastPosition).sqrMagnitude > updateDistance * updateDistance);
        }

        public override void NotifyUpdated() {
            wasEnabled = enabled;
            if (wasEnabled) {
                lastPosition = LogicPosition;
                lastBounds = GetBounds();
            }
        }

        /// <summary>Bounds in X and Z space for the contour(s)</summary>
        public override Bounds GetBounds() {
            // Bounds are in logic space.
            Bounds res = new Bounds();

            //Checks if rectangular or circular
            switch (type) {
                case MeshType.Rectangle:

                    // The box covers the eight transformed corners at ±size/2 and ±height/2.
                    // Example: rectangleSize (4,2) with height 40 gives local corners at x ±2, y
                    // ±20, z ±1. center is added after the transform, so it is not rotated.
                    if (useRotation) {
                        //本地坐标系为　-1,0,-1  1,0,-1  1,0,1   -1,0,1
                        Matrix4x4 m = LogicTransformMtx;
                        res = new Bounds(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, -height, -rectangleSize.y) * 0.5f), Vector3.zero);
                        //Encapsulate all bounding points
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, -height, -rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, -height, rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, -height, rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, height, -rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, height, -rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, height, rectangleSize.y) * 0.5f));
                        res.Encapsulate(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, height, rectangleSize.y) * 0.5f));
                    } else {
                        //这里修正了bounds的y值为负
                        res = new Bounds(LogicPosition + center, new Vector3(rectangleSize.x, height, rectangleSize.y));
                    }

                    break;
                case MeshType.Circle:

                    if (useRotation) {
                        //This case is much simpler since a matrix transformation doesn't affect the bounds
                        //Just expand to cover the new radius as well as the new position
                        res = new Bounds(LogicTransformMtx.MultiplyPoint3x4(Vector3.zero) + center, new Vector3(circleRadius * 2, height, circleRadius * 2));
                    } else {
                        //This case is much simpler since a matrix transformation doesn't affect the bounds
                        //Just expand to cover the new radius as well as the new position
                        res = new Bounds(LogicPosition + center, new Vector3(circleRadius * 2, height, circleRadius * 2));
                    }

                    break;
                default:
                    throw new System.Exception("Invalid mesh type");
            }

            return res;
        }

        /// <summary>
        /// Rebuilt on every read from the current position and angleRotation with unit scale.
        /// Matrix4x4 is a struct, so callers get a copy.
        /// </summary>
        Matrix4x4 LogicTransformMtx {
            get {
                m_currentRotation.eulerAngles = angleRotation;
                m_LogicTransformMtx.SetTRS(AstarUtil.GameToLogicPos(traCach.position), m_currentRotation, Vector3.one);
                return m_LogicTransformMtx;
            }
        }

        /// <summary>
        /// Outputs a contour of the navmesh cutout as a list.
        /// For circle areas, a polygon with circleResolution vertices is returned.
        /// For rectangle areas, a rectangle in XZ space is returned.
        ///
        /// The vertices are laid out in clockwise order when viewed from above (XZ space)
        /// </summary>
        /// <param name="buffer">List to buffer the result in. This is faster than creating a new list every time you call this function.
        /// If buffer is cleared before this is called, it will contain the result.</param>
        public override void GetContour(List<List<IntPoint>> buffer) {
            // Fewer than three points cannot form an area; the clamp is written back to the field.
            if (circleResolution < 3) {
                circleResolution = 3;
            }
            //获得当前逻辑坐标
            Vector3 lpos = LogicPosition;

            List<IntPoint> pts;

            switch (type) {
                case MeshType.Rectangle:

                    // The pooled list is handed over to buffer, which then owns it.
                    pts = ListPool<IntPoint>.Claim();

                    if (useRotation) {
                        //本地坐标系为　-1,0,-1  1,0,-1  1,0,1   -1,0,1
                        Matrix4x4 m = LogicTransformMtx;
                        pts.Add(V3ToIntPoint(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, 0, -rectangleSize.y) * 0.5f)));
                        pts.Add(V3ToIntPoint(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, 0, -rectangleSize.y) * 0.5f)));
                        pts.Add(V3ToIntPoint(center + m.MultiplyPoint3x4(new Vector3(rectangleSize.x, 0, rectangleSize.y) * 0.5f)));
                        pts.Add(V3ToIntPoint(center + m.MultiplyPoint3x4(new Vector3(-rectangleSize.x, 0, rectangleSize.y) * 0.5f)));
                    } else {
                        lpos = lpos + center;
                        //这里修正了bounds的y值为负
                        pts.Add(V3ToIntPoint(lpos + new Vector3(-rectangleSize.x, 0, -rectangleSize.y) * 0.5f));
                        pts.Add(V3ToIntPoint(lpos + new Vector3(rectangleSize.x, 0, -rectangleSize.y) * 0.5f));
                        pts.Add(V3ToIntPoint(lpos + new Vector3(rectangleSize.x, 0, rectangleSize.y) * 0.5f));
                        pts.Add(V3ToIntPoint(lpos + new Vector3(-rectangleSize.x, 0, rectangleSize.y) * 0.5f));
                    }

                    buffer.Add(pts);
                    break;
                case MeshType.Circle:

                    // Point i sits at angle i·2π/n. Example: a circleResolution of 6 gives 60°
                    // steps.
                    pts = ListPool<IntPoint>.Claim(circleResolution);

                    if (useRotation) {
                        Matrix4x4 m = LogicTransformMtx;
                        for (int i = 0; i < circleResolution; i++) {
                            pts.Add(V3ToIntPoint(center + m.MultiplyPoint3x4(new Vector3(Mathf.Cos(i * 2 * Mathf.PI / (float)circleResolution), 0, Mathf.Sin(i * 2 * Mathf.PI / (float)circleResolution)) * circleRadius)));
                        }
                    } else {
                        lpos = lpos + center;
                        for (int i = 0; i < circleResolution; i++) {
                            pts.Add(V3ToIntPoint(lpos + new Vector3(Mathf.Cos(i * 2 * Mathf.PI / (float)circleResolution), 0, Mathf.Sin(i * 2 * Mathf.PI / (float)circleResolution)) * circleRadius));
                        }
                    }

                    buffer.Add(pts);
                    break;
            }
        }

        Color currentColor {
            get {
                return enabled ? NavmeshCut.GizmoColor : NavmeshCut.GizmoColor / 2;
            }
        }

        public void OnDrawGizmos() {
            // Contours and bounds are in logic space, so they are mapped to game space for
            // drawing. The matrix is reset at the end so later gizmos are unaffected.
            Gizmos.matrix = AstarUtil.LogicToGameMtx;
            var buffer = ListPool<List<IntPoint>>.Claim();
            GetContour(buffer);

            Gizmos.color = currentColor;

            // Make sure the height is enough to be visible even if the navmesh is at the same height as this object
            Bounds b = GetBounds();
            // The outline is drawn at the bottom of the bounds and again one bounds-height higher,
            // with vertical lines joining the corners.
            float y = b.min.y;
            Vector3 upOffset = Vector3.up * (b.max.y - y);

            for (int j = 0; j < buffer.Count; j++) {
                List<IntPoint> pts = buffer[j];

                for (int i = 0; i < pts.Count; i++) {
                    Vector3 v1 = IntPointToV3(pts[i]);
                    v1.y = y;
                    // The modulo joins the last point to the first to close the polygon.
                    Vector3 v2 = IntPointToV3(pts[(i + 1) % pts.Count]);
                    v2.y = y;
                    Gizmos.DrawLine(v1, v2);
                    Gizmos.DrawLine(v1 + upOffset, v2 + upOffset);
                    Gizmos.DrawLine(v1, v1 + upOffset);
                    Gizmos.DrawLine(v2, v2 + upOffset);
                }
            }

            ListPool<List<IntPoint>>.Release(buffer);
            Gizmos.matrix = Matrix4x4.identity;
        }

        public void OnDrawGizmosSelected() {
            Gizmos.matrix = AstarUtil.LogicToGameMtx;
            Gizmos.color = Color.Lerp(currentColor, new Color(1, 1, 1, 0.2f), 0.4f);
            Bounds b = GetBounds();
            Gizmos.DrawCube(b.center, b.size);
            Gizmos.DrawWireCube(b.center, b.size);
            Gizmos.matrix = Matrix4x4.identity;
        }
    }
}
