/*
 * Mortar tower that narrows the base tower's attack range with a minimum-distance dead zone:
 * targets nearer than attackFadeZoneRange are rejected, and the editor gizmo draws that inner
 * radius.
 */
using UnityEngine;

namespace valriren
{
	public class MortarTower : Tower
	{
        public float attackFadeZoneRange = 300f;

		public override UnitIDEnum unitID { get { return UnitIDEnum.US_MortarTower; } }

        public override bool IsInAttackRange( GameObject go )
		{
            return base.IsInAttackRange(go) && !IsInDeadZone(go);
        }

        protected bool IsInDeadZone(GameObject go)
        {
            if (go == null)
                return false;

            float dis = Util2D.SqrDistance2DLogic(transform.position, go.transform.position, false);
            // Squared distances are compared, so no square root is needed; with the default 300,
            // anything under 90000 counts as too close.
            return dis < attackFadeZoneRange * attackFadeZoneRange;
        }

        protected override void DrawDebugInfo()
        {
            base.DrawDebugInfo();

			Gizmos.color = Color.yellow;
			Matrix4x4 m = new Matrix4x4();
			m.SetTRS(transform.position, Quaternion.identity, new Vector3(1f, 0.5f, 1f));
			Gizmos.matrix = m;
            Gizmos.DrawWireSphere(Vector3.zero, attackFadeZoneRange);
			Gizmos.matrix = Matrix4x4.identity;
        }

    }
}
