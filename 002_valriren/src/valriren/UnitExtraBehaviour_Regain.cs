/*
 * Once executed, heals the unit by m_regainHp every m_timeInterval seconds, starting after a 1
 * second delay, and reports the HP percent after each heal. When HP reaches full, it raises the
 * static completion event with the unit's Building_Base, if it has one, and removes itself.
 */
using UnityEngine;
namespace valriren
{
	[DisallowMultipleComponent]
	public class UnitExtraBehaviour_Regain : UnitExtraBehaviour
	{
		public static System.Action<Building_Base> OnRegainCompelete = delegate(Building_Base obj) { };
		public System.Action<float> OnAutoRegainCallback = delegate(float a) { };
		public float m_regainHp = 10;
		public float m_timeInterval = 6;
		
		void AutoRegain()
		{
			if(m_BattleComponent == null)
				return;
			
			m_BattleComponent.HpChange(m_regainHp, null);
			OnAutoRegainCallback(m_BattleComponent.hpPercent);
			// Example: full 100, current 95, regain 10 gives at least full, so regaining ends.
			if(m_BattleComponent.finalHp >= m_BattleComponent.fullHp)
			{
				//notify that this building need to start work
				var b = GetComponent<Building_Base>();
				if(b)
					OnRegainCompelete(b);
				Destroy(this);
			}
		}
		
		public override void Cancel()
		{
			if(m_BattleComponent == null)
				return;
			
			this.CancelInvoke("AutoRegain");
		}
		
		public override void Execute()
		{
			if(m_BattleComponent == null)
				return;
			
			// The existing repeat is cancelled first so that repeated Execute calls do not stack
			// heals.
			this.CancelInvoke("AutoRegain");
			this.InvokeRepeating("AutoRegain", 1,m_timeInterval);
		}
	}
}
