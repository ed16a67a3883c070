/*
 * Draws an arrow line from the bottom centre of a unit's collider to a target point through
 * UI_ArrowLine. LoadFromPrefab creates the line object and binds it to the unit.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class UI_UnitLine : MonoBehaviour 
	{		
		public UI_ArrowLine m_arrowLine;
		private BaseUnit m_unit;

		BoxCollider m_Collider;
		Vector3 mFrom = Vector3.zero;

		public void DrawLine(Vector3 to)
		{
			DrawLine (to, false, 10f);
		}

		private void DrawLine(Vector3 to, bool showArrow = false, float we = 10f)
		{
			// The collider is looked up until one is found. Without one, nothing is drawn.
			if (m_Collider == null) {
				m_Collider = m_unit.GetComponent<BoxCollider> ();
			}
			if (m_Collider) {
				// Start point: horizontal centre of the collider bounds, bottom edge, z of 0.
				mFrom.x = m_Collider.bounds.center.x;
				mFrom.y = m_Collider.bounds.min.y;
				mFrom.z = 0;
				DrawLine (mFrom, to, false,10f);
			}
		}

		private void DrawLine(Vector3 from, Vector3 to, bool showArrow , float we )
		{
			if (m_unit == null)
			{
				return;
			}
			if(m_arrowLine)
				m_arrowLine.Show(from, to, showArrow, 5f, we);
		}

		public void ClearLine()
		{
			if(m_arrowLine)
				m_arrowLine.Hide ();
		}

		public void BindUnit(BaseUnit unit)
		{
			m_unit = unit;
			if(unit){
				unit.lineUI = this;
				transform.parent = unit.unitTransform;
				transform.localPosition = Vector3.zero;
			}
		}

		public static void LoadFromPrefab(BaseUnit unit)
		{
			GameObject renderT = UtilGO.Load (SiegeConfig.UIPrefab_UnitLine);
			if (renderT) 
			{
				Transform t = renderT.transform;
				// BindUnit then reparents the object to unit.unitTransform and registers it as the
				// unit's lineUI.
				t.parent = unit.transform;
				t.localPosition = Vector3.zero;

				UI_UnitLine ret = renderT.GetComponent<UI_UnitLine>();
				if(ret)
					ret.BindUnit(unit);
			}
		}
	}
}
