/*
 * Holds two mission conditions. CheckCertainUnits subscribes to each listed unit's event callback,
 * removes a unit from the list when it raises the chosen event, and completes when the removed
 * count reaches the starting count. CheckCollectGold looks up a camp's player and completes when
 * that player's gold reaches a target.
 */
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Name("Check Units In Scene")]
	[Category("#Siege.Mission/Unit")]
	public class CheckCertainUnits : CheckMissionBase
	{
		public UnitEvent eventType = UnitEvent.UnitDead;
		/// <summary>
		/// The list is consumed: entries are removed as their events arrive, so its count is the
		/// number still outstanding.
		/// </summary>
		public List<valriren.BaseUnit> units = new List<valriren.BaseUnit>();
		
		private bool mComplete;
		private int mTargetNumber;
		private int mCurrentNumber;

		override protected bool DoCheck () {
			return mComplete;
		}

		override protected string OnInit ()
		{	
			if (units != null) {
				for (int i = 0, c = units.Count; i < c; i++) {
					if (units[i]) {
						units[i].UnitEventCallback += OnUnitEvent;
					}
				}
				mCurrentNumber = 0;
				// The target is fixed from the list size at init, so three listed units give a
				// target of 3 and an initial display of 0/3.
				mTargetNumber = units.Count;
			} else {
				UniLog.LogError ("CheckCertainUnit Param[baseUnit] Not Set!!! \n" + UtilExtern.GetFullName (agent.transform, false));
			}
			return base.OnInit ();
		}

		void OnDestroy ()
		{
			if (units != null) {
				for (int i = 0, c = units.Count; i < c; i++) {
					if (units[i]) {
						units[i].UnitEventCallback -= OnUnitEvent;
					}
				}
			}
		}

		void OnUnitEvent (UnitEventInfo info)
		{
			if (units == null) {
				return;
			}
			if (info.unitEvent != this.eventType) {
				return;
			}
			valriren.BaseUnit unit = info.sender;
			if (null == unit) {
				return;
			}

			for (int i = 0, c = units.Count; i < c; i++) {
				if (units[i] == unit) {
					units.RemoveAt(i);
					// Progress is derived from how many entries are gone: a target of 3 with 1
					// left gives 2.
					mCurrentNumber = mTargetNumber - units.Count;
					break;
				}
			}

			// Re-evaluated after every event that passes the type and null filters.
			mComplete = mCurrentNumber >= mTargetNumber;
		}

		public static string FormatDisplayInfo (string e, string n)
		{
			if (n == null) {
				return "<color=#ff0000ff>Unit Not Set</color>]";
			}
			return "<color=#008080ff><b>" + e + "</b></color>[<color=#ffa500ff><i>"+ n +"</i></color>]";
		}

		protected override bool NeedShowNumber {
			get {			
				// When shown inside a condition, the count appears only once mCurrentNumber meets
				// mConditionValue under mCompType.
				if (!mShowInCondition) {
					return true;
				}
				return valriren.SiegeCompratison.Check<int>(mCompType, mCurrentNumber, mConditionValue);
			}
		}

		public override string Text ()
		{
			if (NeedShowNumber) {
				return ColorText(text, string.Format("{0}/{1}", mCurrentNumber, mTargetNumber));
			}
			return text;
		}
	}

	[Category("#Siege.Mission/Gold")]
	[Name("Check Collect Gold")]
	public class CheckCollectGold : CheckMissionBase
	{
		public SiegeCamp camp;
		public int number;
		
		protected Player player;
		protected override string info {
			get {
				return "<color=#008080ff>Collect Gold</color>[<color=#ffa500ff><i>"+number+"</i></color>]";
			}
		}

		override protected bool DoCheck ()
		{
			// Uses >=, so reaching exactly the target amount completes it.
			return player.gold >= number;
		}

		void OnDestroy ()
		{
		}

		override protected string OnInit ()
		{
			// The player is looked up by the name of the camp enum value.
			player = PlayerManager.GetPlayer(camp.ToString());
			return base.OnInit ();
		}

		public override string Text ()
		{
			// Shows current gold over the target, such as 40/100.
			return ColorText(text, player.gold + "/" + number);
		}
	}

}
