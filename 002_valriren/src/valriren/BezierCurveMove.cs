/*
 * Moves an object along a quadratic Bézier arc from where it stands when SetTarget is called to
 * the target point. The curve is rebuilt on every SetTarget and its length cached. RealUpdate
 * accumulates moveLength at speed units per second, and NewPosition turns that distance into the
 * curve parameter.
 */
using UnityEngine;

namespace valriren
{
    public class BezierCurveMove : BaseObjectMove
    {
		protected QuadraticBezierCurve bezierCurve;

		protected float curveLength ;
        protected float moveLength;
        public float bendFactor = 1;
		
		protected Vector3 startPoint = Vector3.zero;
		protected Vector3 controlPoint = Vector3.zero;
		protected Vector3 endPoint = Vector3.zero;

		protected static readonly float yStandardOffset = 40;
		protected static readonly float xStandardOffset = 100;

        protected override void CleanUp()
        {
            base.CleanUp();
            moveLength = 0;
            bezierCurve = null;
            curveLength = 0;
            startPoint = controlPoint = endPoint = Vector3.zero;
        }

        public override void SetTarget(Vector3 pos)
        {
            base.SetTarget(pos);
			startPoint = this.transform.position;
			endPoint = pos;
			controlPoint = GetControlPoint(startPoint, endPoint);
			InitBezierCurve(startPoint, controlPoint, endPoint);
            moveLength = 0;
        }

		protected void InitBezierCurve (Vector3 start, Vector3 control, Vector3 end)
		{
			bezierCurve = new QuadraticBezierCurve(start, control, end);
			curveLength = bezierCurve.GetLength();
		}

        protected override void RealUpdate()
        {
            // Distance is added before base.RealUpdate, so NewPosition in the same frame already
            // uses this frame's advance.
            moveLength += PvpTime.deltaTime * speed;
            base.RealUpdate();
        }

		protected override Vector3 NewPosition
		{
			get{
				if (bezierCurve == null || curveLength == 0)
					return transform.position;
				// Travelled length over curve length is clamped at 1, so the object holds at the
				// end point once it has covered the curve. For example, a length of 200 at speed
				// 100 reaches 1 after two seconds.
				return bezierCurve.GetPoint(Mathf.Clamp01(moveLength / curveLength));
			}
		}

		protected virtual Vector3 GetControlPoint (Vector3 start, Vector3 end)
		{
			Vector3 pos1 = (start + end) * 0.5f;
			// The lift above the midpoint scales with the horizontal gap, at 40 per 100 units
			// times bendFactor. For example, a 250-unit gap with bendFactor 1 raises the control
			// point by 100.
			var offsetY = bendFactor * yStandardOffset  * Mathf.Abs(start.x - end.x)/xStandardOffset;
			Vector3 pos2 = new Vector3 (0, offsetY, 0);
			return (pos1 + pos2);
		}
    }
}
