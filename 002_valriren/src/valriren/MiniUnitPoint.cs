/*
 * Marks a layout point and draws it as a wire sphere colored by type: red for defense, green for
 * resource, blue otherwise. The radius is 100, doubled when the point is selected.
 */
using UnityEngine;
namespace valriren
{
	public class MiniUnitPoint : MonoBehaviour {
		
		public MUPType m_PointType = MUPType.EN_Def;
		
		private const int m_Range = 100;
		
		private Color m_color = Color.red;
		
		// Use this for initialization
		void Start () {
			if(m_PointType == MUPType.EN_Def)
			{
				m_color = Color.red;
			}else if(m_PointType == MUPType.EN_Res)
			{
				m_color = Color.green;
			}else
			{
				m_color = Color.blue;
			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		/// <summary>
		/// The color is recomputed here because Start runs only in play mode, while these gizmos
		/// are also drawn in the editor.
		/// </summary>
		void OnDrawGizmos()
		{
			if(m_PointType == MUPType.EN_Def)
			{
				m_color = Color.red;
			}else if(m_PointType == MUPType.EN_Res)
			{
				m_color = Color.green;
			}else
			{
				m_color = Color.blue;
			}
			Gizmos.color = m_color; 
			Gizmos.DrawWireSphere(this.transform.localPosition,m_Range);
		}
		
		void OnDrawGizmosSelected()
		{
			Gizmos.color = m_color; 
			Gizmos.DrawWireSphere(this.transform.localPosition,m_Range * 2);
			
		}
	}
}
