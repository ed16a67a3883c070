/*
 * Fog projector building with a scope value and no behaviour beyond the base start.
 */
using UnityEngine;
namespace valriren
{
	public class Tower_Fog : Building
	{
		public float m_scope = 1f;

		public override UnitIDEnum unitID { get { return UnitIDEnum.US_FogProjector;} }

		protected override void OnStart()
		{
			base.OnStart();

		}
	}
}
