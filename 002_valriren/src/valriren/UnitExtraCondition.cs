/*
 * Serializable base condition that holds its owning behaviour so subclasses can call the owner's
 * Execute.
 */
using UnityEngine;
namespace valriren
{
	[System.Serializable]
	public class UnitExtraCondition
	{
		//use by sub class
		protected UnitExtraBehaviour m_owner;		
		public UnitExtraCondition(){}
		
		public virtual void OnStart()
		{
		}

		public virtual void OnDestroy()
		{
			// Drops the owner reference when the condition is destroyed.
			if(m_owner)
				m_owner = null;
		}

		public void SetOwner(UnitExtraBehaviour o)
		{
			m_owner = o;
		}
	}
}
