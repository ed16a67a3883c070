/*
 * Flies a projectile along a quadratic Bézier arc from its launch point to the target's position
 * at launch, then collects enemy units around where it lands. Initialize builds the curve and a
 * flight time once a live target is known. OnUpdate advances the elapsed time t, and IsHit,
 * NewPosition and HitTargets all read t against m_TotalTime. SetTarget calls Initialize again, so
 * the curve is rebuilt from the position held when the target is assigned.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class BezierProjectileComponent : ProjectileComponent
	{
		protected float t;
		
		protected IBezierCurve bezierCurve;
		protected float m_TotalTime;
		
		//parameters
		public int damageRadius = 3;
		public float speed = 10;
		public float bendFactor = 1;
		
		private Vector3 startPoint = Vector3.zero;
		private Vector3 controlPoint = Vector3.zero;
		private Vector3 endPoint = Vector3.zero;

		protected static readonly float yStandardOffset = 40;
		protected static readonly float xStandardOffset = 100;

		protected override void Initialize ()
		{
			base.Initialize ();
			if (null == targetObjTrans)
				return;
			BaseUnit target = UnitManager.GetUnit(targetObjTrans.gameObject);
			// A missing, dead or inactive target leaves the previous curve and flight time
			// untouched.
			if (target == null || target.isDead || !target.gameObject.activeInHierarchy)
			{
				return;
			}
			startPoint = this.transform.position;
			endPoint = (targetObjTrans).transform.position;
			var deltaX = endPoint.x - startPoint.x;
			var deltaY = endPoint.y - startPoint.y;
			// Flight time grows with the natural log of a squared distance whose vertical part is
			// doubled, not with the distance itself. For example, deltaX 100 and deltaY 0 give
			// ln(10000) ≈ 9.21, so at speed 10 the flight lasts about 0.92 seconds.
			var distance = Mathf.Log(Mathf.Pow(deltaX, 2) + Mathf.Pow(deltaY * 2, 2));
			m_TotalTime = distance / speed;
			controlPoint = GetControlPoint(startPoint, endPoint);
			bezierCurve = new QuadraticBezierCurve(startPoint, controlPoint, endPoint);
		}

		protected override void CleanUp()
		{
			targetObjTrans = null;
			t = 0;
			// With t at 0 and flight time at 10, a reused projectile reports no hit until a new
			// flight time is computed or 10 seconds pass.
			m_TotalTime = 10;
		}

		public override void SetTarget (GameObject go)
		{
			base.SetTarget (go);
			Initialize ();
		}

		protected override void OnUpdate ()
		{
			t += PvpTime.deltaTime ;
			base.OnUpdate ();
		}

		protected override Vector3 NewPosition
		{
			get{
				return bezierCurve.GetPoint(Mathf.Clamp01(t/m_TotalTime));
			}
		}

		protected override Vector3 ExplosionPosition
		{
			get
			{
				return endPoint;
			}
		}

		protected override void ShowExplosion ()
		{
			//explosion effects
			base.ShowExplosion ();
		}

		protected override bool IsHit
		{
			get{
				// The hit registers strictly after the flight time has elapsed, by which point
				// NewPosition has already clamped to the end point.
				return t > m_TotalTime;
			}
		}

		protected override List<GameObject> HitTargets
		{
			get
			{
		        m_hitTargets.Clear();
				var player= PlayerManager.GetPlayer(gameObject.tag);
		        var targets = GridsTrigger.GetDetectedInRange(gameObject.transform.position, damageRadius);
		        for (int i = 0; i < targets.Length; ++i)
		        {
					var targetUnit = UnitManager.GetUnit(targets[i].gameObject);
					var targetPlayer = PlayerManager.GetPlayer(targets[i].gameObject.tag);
					// Only objects that resolve to a Unit and whose owning player, looked up by
					// tag, differs from this projectile's owner are collected. The shared list is
					// cleared on every read.
					if (targetUnit is Unit && targetPlayer != player)
		                m_hitTargets.Add(targets[i].gameObject);
		        }
		        return m_hitTargets;
			}
		}
		protected virtual Vector3 GetControlPoint (Vector3 start, Vector3 end)
		{
			Vector3 pos1 = (start + end) * 0.5f;
			var offsetY = bendFactor * yStandardOffset  * Mathf.Abs(start.x - end.x)/xStandardOffset;
			Vector3 pos2 = new Vector3 (0, offsetY, 0);
			return (pos1 + pos2);
		}

			/// <summary>
			/// Solves both lines in A·x + B·y = C form by Cramer's rule, using only x and y.
			/// Parallel or identical lines give a zero determinant and return Vector2.zero. For
			/// example, (0,0)-(2,2) and (0,2)-(2,0) give (1,1).
			/// </summary>
			private Vector2 LineIntersectionPoint(Vector3 ps1, Vector3 pe1, Vector3 ps2, Vector3 pe2) {
			    // Get A,B,C of first line - points : ps1 to pe1
			    float A1 = pe1.y-ps1.y;
			    float B1 = ps1.x-pe1.x;
			    float C1 = A1*ps1.x+B1*ps1.y;

			    // Get A,B,C of second line - points : ps2 to pe2
			    float A2 = pe2.y-ps2.y;
			    float B2 = ps2.x-pe2.x;
			    float C2 = A2*ps2.x+B2*ps2.y;

			    float det = A1*B2 - A2*B1;
			    if (det == 0){
			        //Lines are parallel
			        print ("Error Lines are parallel");
			        return Vector2.zero;
			    }
			    else{
			        float x = (B2*C1 - B1*C2)/det;
			        float y = (A1*C2 - A2*C1)/det;
			        return new Vector2(x,y);
			    }
			}

			/// <summary>
			/// Returns where the line through point with slope tan crosses x = 0, from b = y −
			/// tan·x, keeping point's z. For example, (2,5) with slope 1 gives (0,3).
			/// </summary>
			private Vector3 FindAnotherPointInLine(Vector3 point, float tan){
				float b = point.y - (tan * point.x);
				return new Vector3(0, b, point.z);
			}
	}
}
