/*
 * Base for loot collected through a GridsTrigger. Its callbacks default to no-ops and are fired
 * through StartTrigger, CancelTrigger, StopTrigger and DestroyTrigger. OnDisable fires the disable
 * callback after the base handler. IsInvalidTrigger accepts only a BaseUnit whose Tag matches
 * m_camp while the source is CampUnit.
 */
using System;

using UnityEngine;

namespace valriren
{
	[RequireComponent( typeof( GridsTrigger ) )]
	public class SpaceTriggerLoot : BaseLoot
	{
		private TriggerSource m_triggerSource;

		private SiegeCamp m_camp;
		
		public Action<GridsTrigger> OnTriggerBeganCallback = new Action<GridsTrigger>( a => { } );
		
		public Action<GridsTrigger> OnTriggerCancelCallback = new Action<GridsTrigger>( a => { } );
		
		public Action<GridsTrigger> OnTriggerEndCallback = new Action<GridsTrigger>( a => { } );
			
		public Action<SpaceTriggerLoot> OnTriggerDestroyCallback = new Action<SpaceTriggerLoot>( a => { } );
		
		public Action<SpaceTriggerLoot> OnTriggerDisableCallback = new Action<SpaceTriggerLoot>( a => { } );

		/// <summary>
		/// Empty hook that subclasses override; SkillLoot calls it first thing in Start.
		/// </summary>
		public virtual void InitCollider()
		{

		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			
			OnTriggerDisableCallback( this );
		}

		protected void DestroyTrigger()
		{
			OnTriggerDestroyCallback(this);
		}

		protected void StartTrigger( GridsTrigger other )
		{
			OnTriggerBeganCallback( other );
		}

		protected void CancelTrigger( GridsTrigger other )
		{
			OnTriggerCancelCallback( other );
		}

		protected void StopTrigger( GridsTrigger other )
		{
			OnTriggerEndCallback( other );
		}

		protected bool IsInvalidTrigger( GridsTrigger other )
		{
			BaseUnit unit = other.GetComponent<BaseUnit>();
			if (unit == null)
			{
				return true;
			}

			if (CheckCampOfUnit(unit))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Any source other than CampUnit returns false, which makes every trigger invalid. For
		/// CampUnit, a camp value named X matches only a unit whose Tag is "X".
		/// </summary>
		protected bool CheckCampOfUnit( BaseUnit u )
		{
			if ( m_triggerSource != TriggerSource.CampUnit )
			{
				return false;
			}
			
			if ( u && u.Tag == m_camp.ToString() )
			{
				return true;
			}

			return false;

		}
	}
}
