/*
 * Completes a mission condition when one specific unit raises a chosen unit event, UnitDead by
 * default. If no unit is assigned, OnInit falls back to the BaseUnit on the behaviour-tree agent
 * and subscribes to that unit's event callback. OnUnitEvent sets a flag when a matching event from
 * that same unit arrives. DoCheck returns the flag, and CheckMissionBase latches the first true
 * result. OnDestroy removes the subscription.
 */
using UnityEngine;
using System;
using NodeCanvas.BehaviourTrees;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Mission/Unit")]
	[Name("Check Unit In Scene")]
	public class CheckCertainUnit : CheckMissionBase
	{
		public valriren.BaseUnit baseUnit;
		public UnitEvent eventType = UnitEvent.UnitDead;
		public bool showNumber = true;	
		
		private bool mDestroyBuilding;
		private string mCacheUnitName;

		override protected bool DoCheck () {
			return mDestroyBuilding;
		}

		override protected string OnInit ()
		{	
			if (baseUnit == null) {
				var btree = ownerSystem as BehaviourTree;
				if (btree != null) {
					Component agent = btree.agent;
					if (agent){
						GameObject obj = agent.gameObject;
						baseUnit = obj.GetComponent<BaseUnit>();
					}
				}
			}
			if (baseUnit) {
				baseUnit.UnitEventCallback += OnUnitEvent;
			} else {
				// Reached when neither the inspector nor the agent supplied a unit; the error
				// includes the agent transform's full name.
				UniLog.LogError ("CheckCertainUnit Param[baseUnit] Not Set!!! \n" + UtilExtern.GetFullName (agent.transform, false));
			}
			return base.OnInit ();
		}

		void OnDestroy ()
		{
			if (baseUnit) {
				baseUnit.UnitEventCallback -= OnUnitEvent;
			}
		}

		void OnUnitEvent (UnitEventInfo info)
		{
			if (baseUnit == null) {
				return;
			}
			if (info.unitEvent != this.eventType) {
				return;
			}
			valriren.BaseUnit unit = info.sender;
			if (null == unit) {
				return;
			}
			// Only events whose sender is the watched unit set the flag.
			if (!baseUnit.Equals (unit)) {
				return;
			}
			mDestroyBuilding = true;
		}

		override protected string info {
			get {
				return FormatDisplayInfo (eventType.ToString(), mCacheUnitName);
			}
		}

		/// <summary>
		/// With no unit name, the label shows a red warning instead of the event and name.
		/// </summary>
		public static string FormatDisplayInfo (string e, string n)
		{
			if (n == null) {
				return "<color=#ff0000ff>Unit Not Set</color>]";
			}
			return "<color=#008080ff><b>" + e + "</b></color>[<color=#ffa500ff><i>"+ n +"</i></color>]";
		}

		public override string Text ()
		{
			if (showNumber) {
				// The counter is 1/1 once the event has happened and 0/1 before it. ColorText
				// returns text alone for exactly these two strings.
				return ColorText(text, mDestroyBuilding?"1/1":"0/1");
			}
			return text;
		}
	}
}
