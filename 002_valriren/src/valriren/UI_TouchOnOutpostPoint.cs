using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Touch handler of the outpost editor: while enabled, dragging a route point of the edited
    /// outpost moves it. The first point stays pinned to the building and cannot be dragged.
    /// </summary>
    public class UI_TouchOnOutpostPoint : UI_TouchBase
    {
        /// <summary>
        /// How near to a point, in map units, a drag must start to pick it up.
        /// </summary>
        public float m_pickRadius = 60f;

        private Building mBuilding;
        private UI_DB_OutpostPoint mDragPoint;

        /// <summary>
        /// Shows the outpost's route points for editing.
        /// </summary>
        public void SetOutpostBuilding(Building b)
        {
            mBuilding = b;
            mDragPoint = null;
            mBuilding.ui.outpostPoints.Show(true);
        }

        protected override bool OnDragStart(Gesture gesture)
        {
            mDragPoint = null;
            if (mBuilding == null)
            {
                return false;
            }
            Vector3 pos = Util2D.touchPositionOnMapX(gesture.position);
            UI_DB_OutpostPoint[] points = mBuilding.ui.outpostPoints.m_points;
            float nearest = m_pickRadius;
            for (int i = 1; i < points.Length; i++)
            {
                float distance = Vector2.Distance(points[i].transform.position, pos);
                if (distance <= nearest)
                {
                    nearest = distance;
                    mDragPoint = points[i];
                }
            }
            return mDragPoint != null;
        }

        protected override bool OnDrag(Gesture gesture)
        {
            if (mDragPoint == null)
            {
                return false;
            }
            mBuilding.ui.outpostPoints.SetPosition(mDragPoint, Util2D.touchPositionOnMapX(gesture.position));
            return true;
        }

        protected override bool OnDragEnd(Gesture gesture)
        {
            if (mDragPoint == null)
            {
                return false;
            }
            mDragPoint = null;
            return true;
        }
    }
}
